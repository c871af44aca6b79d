using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework;
using TalmeVo.Framework.Physics.Collision;
using TalmeVo.Framework.ScreenManagement;
using RAD_Infinitum;
using RAD_Infinitum.Screens;
using Xunit;

namespace RADInfinitum.Tests
{
    /// <summary>
    /// The real game, created once and driven frame by frame on one thread of its own (OpenGL
    /// and SDL answer only the thread that made the window). Tests hand it work with Run.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public RAD_Infinitum_Game Game { get; private set; }

        /// <summary>
        /// The controller stand-in, joined as the start command joins it.
        /// </summary>
        public VirtualGamePad Pad { get; private set; }

        public GameFixture()
        {
            _thread = new Thread(() =>
            {
                foreach (Action action in _work.GetConsumingEnumerable())
                    action();
            });
            _thread.IsBackground = true;
            _thread.Start();
            Run(() =>
            {
                Game = new RAD_Infinitum_Game();
                Pad = new VirtualGamePad(Game);
                Game.Components.Add(Pad);
                _platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
                _pollEvents = _platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
                Game.RunOneFrame();
            });
            Frames(2);
            StartScreens = Run(() => ScreenManager.GetScreens());
        }

        /// <summary>
        /// The screens the game showed once it had started.
        /// </summary>
        public GameScreen[] StartScreens { get; private set; }

        /// <summary>
        /// Goes back to the title as the game's own quit path does, and waits for the splash.
        /// </summary>
        public void ToTitle()
        {
            Pad.Buttons = 0;
            Pad.LeftStick = Pad.RightStick = Vector2.Zero;
            Pad.LeftTrigger = Pad.RightTrigger = 0;
            Run(() => ScreenManager.Load(false, null, new MainBackground(), new StartSplash()));
            Until(() => ScreenManager.GetScreens().Length == 2 && ScreenManager.GetScreens()[1] is StartSplash, 90, "the title");
            Frames(3);
        }

        /// <summary>
        /// The colour at the middle of what was last drawn.
        /// </summary>
        public Color CentrePixel()
        {
            return Run(() =>
            {
                Color[] pixel = new Color[1];
                Rectangle centre = new Rectangle(Game.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, Game.GraphicsDevice.PresentationParameters.BackBufferHeight / 2, 1, 1);
                Game.GraphicsDevice.GetBackBufferData(centre, pixel, 0, 1);
                return pixel[0];
            });
        }

        /// <summary>
        /// Runs the action on the game's thread and waits for it; its exception is the test's.
        /// </summary>
        public void Run(Action action)
        {
            if (Thread.CurrentThread == _thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the game thread: " + error.Message, error);
        }

        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Run(() => { result = function(); });
            return result;
        }

        /// <summary>
        /// Runs whole game frames (update and draw) on the game's thread.
        /// </summary>
        public void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    // Game.Run would take SDL's events (keys, the pad arriving) before each tick;
                    // RunOneFrame does not, so the platform's own event pass runs first.
                    _pollEvents.Invoke(_platform, null);
                    Game.RunOneFrame();
                }
            });
        }

        private object _platform;
        private MethodInfo _pollEvents;

        /// <summary>
        /// Draws into a small target on the game's thread and counts the pixels that are not
        /// black.
        /// </summary>
        public int LitPixels(Action draw)
        {
            return Run(() =>
            {
                GraphicsDevice device = Game.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(device, 320, 180, false, SurfaceFormat.Color, DepthFormat.Depth24))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    draw();
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[320 * 180];
                    target.GetData(pixels);
                    return pixels.Count(c => c.R + c.G + c.B > 30);
                }
            });
        }

        /// <summary>
        /// Runs the body with a new scene started under a spare identifier, then removes it and
        /// starts the scene that was running before.
        /// </summary>
        public void InScene(Action<Scene> body)
        {
            Run(() =>
            {
                int previous = SceneManager.CurrentScene;
                Scene scene = new Scene();
                SceneManager.AddScene(SpareScene, scene);
                SceneManager.StartScene(SpareScene);
                try
                {
                    body(scene);
                }
                finally
                {
                    SceneManager.RemoveScene(SpareScene);
                    CollisionManager.Clear(SpareScene);
                    if (previous > 0)
                        SceneManager.StartScene(previous);
                }
            });
        }

        public const int SpareScene = 900;

        /// <summary>
        /// Runs one collision pass (the game tests every 0.2 seconds).
        /// </summary>
        public void CollisionPass()
        {
            Run(() => Game.Components.OfType<CollisionManager>().Single().Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.2))));
        }

        /// <summary>
        /// Holds buttons on the pad for a few frames, then lets go for a few more.
        /// </summary>
        public void Press(Buttons buttons, int frames = 3)
        {
            Pad.Buttons = buttons;
            Frames(frames);
            Pad.Buttons = 0;
            Frames(frames);
        }

        /// <summary>
        /// Takes every screen off the stack.
        /// </summary>
        public void ClearScreens()
        {
            Run(() =>
            {
                foreach (GameScreen screen in ScreenManager.GetScreens())
                    ScreenManager.RemoveScreen(screen);
            });
        }

        /// <summary>
        /// Runs frames until the condition holds, or fails after the given number of frames.
        /// </summary>
        public void Until(Func<bool> condition, int frames, string what)
        {
            for (int i = 0; i < frames; i++)
            {
                if (Run(condition))
                    return;
                Frames(1);
            }
            Assert.Fail("Not reached in " + frames + " frames: " + what);
        }

        /// <summary>
        /// The screen of that type on the stack, or null.
        /// </summary>
        public T Screen<T>() where T : GameScreen
        {
            return Run(() => ScreenManager.GetScreens().OfType<T>().LastOrDefault());
        }

        public void Dispose()
        {
            _work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
