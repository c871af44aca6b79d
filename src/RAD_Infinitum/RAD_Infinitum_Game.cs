/*
 * Sets up a 1280x720 game running at a fixed 30 updates per second. It initialises the framework
 * managers and shared gameplay objects before the base initialisation, so they are ready when
 * content loads. LoadContent then pushes the first two screens and registers every sound effect
 * under a string key that other code plays by name. It also keeps three looping sound instances in
 * GameSettings so other screens can control them, and starts only the menu music.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using TalmeVo.Framework;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Physics.Collision;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.ScreenManagement;

using RAD_Infinitum.Screens;

using Microsoft.Xna.Framework.GamerServices;

namespace RAD_Infinitum
{
    public class RAD_Infinitum_Game : Microsoft.Xna.Framework.Game
    {

        GraphicsDeviceManager graphics;

        #region Constructor

        public RAD_Infinitum_Game()
        {
            // The preferred back buffer is 1280x720, and ApplyChanges is called straight away in
            // the constructor.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";


            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;

            graphics.ApplyChanges();

            // This fixed step of one thirtieth of a second makes the game aim for 30 updates a
            // second.
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 30.0);
            
        }

        #endregion

        #region Initialize
        protected override void Initialize()
        {
            // The managers are initialised before base.Initialize, because in XNA that call runs
            // LoadContent, which already uses ScreenManager and AudioManager.
            AudioManager.Initialise(this);
            CollisionManager.Initialise(this);
            InputManager.Initialise(this);
            SceneManager.Initialise(this);

            ScreenManager.Initialise(this);

            GameplayObjects.Initialise();


            // MainMenu reads Guide.IsTrialMode, which comes from the gamer services this component
            // provides.
            Components.Add(new GamerServicesComponent(this));

            base.Initialize();

        }
        #endregion

        #region LoadContent
        protected override void LoadContent()
        {
            // Activate the first screens.
            ScreenManager.AddScreen(new MainBackground(), null);
            // The splash is added after the background screen, and both are added with no
            // controlling player.
            ScreenManager.AddScreen(new StartSplash(), null);

            // Each key given here, such as "Laser" or "Confirm", is the name other code uses to
            // play the sound, so renaming a key means updating every caller.
            AudioManager.AddSoundEffect("Distant_Boom", Content.Load<SoundEffect>(@"Audio\distant_boom"));

            AudioManager.AddSoundEffect("Background", Content.Load<SoundEffect>(@"Audio\empty_space_background"));
            // The engine, menu and tension instances are all made with the same settings. They are
            // stored so other code can start and stop these exact instances rather than new ones.
            GameSettings.EngineBackground = AudioManager.CreateSoundInstance("Background", new SoundEffectInstanceSettings(1f, 0f, 0f, true));

            AudioManager.AddSoundEffect("Explosion", Content.Load<SoundEffect>(@"Audio\explosion"));
            AudioManager.AddSoundEffect("FTL", Content.Load<SoundEffect>(@"Audio\ftl_jump"));
            AudioManager.AddSoundEffect("Laser", Content.Load<SoundEffect>(@"Audio\laser"));

            AudioManager.AddSoundEffect("Menu_Background", Content.Load<SoundEffect>(@"Audio\memories"));
            GameSettings.BackgroundMusic = AudioManager.CreateSoundInstance("Menu_Background", new SoundEffectInstanceSettings(1f, 0f, 0f, true));


            AudioManager.AddSoundEffect("Confirm", Content.Load<SoundEffect>(@"Audio\menu_select"));
            AudioManager.AddSoundEffect("Change", Content.Load<SoundEffect>(@"Audio\menu_move"));
            AudioManager.AddSoundEffect("Pause", Content.Load<SoundEffect>(@"Audio\pause"));


            AudioManager.AddSoundEffect("Rocket", Content.Load<SoundEffect>(@"Audio\rocket"));
            AudioManager.AddSoundEffect("Shield", Content.Load<SoundEffect>(@"Audio\shields"));

            AudioManager.AddSoundEffect("Tension", Content.Load<SoundEffect>(@"Audio\tension_background"));
            GameSettings.TensionMusic = AudioManager.CreateSoundInstance("Tension", new SoundEffectInstanceSettings(1f, 0f, 0f, true));

            // Of the three stored instances, only the menu music is started here.
            AudioManager.Play(GameSettings.BackgroundMusic);

            CollisionManager.SetMaxElapsedTime(0.2f);
        }
        #endregion

        #region Draw
        protected override void Draw(GameTime gameTime)
        {
            // The screen is cleared to black before base.Draw lets the components draw over it.
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
        #endregion
    }
}
