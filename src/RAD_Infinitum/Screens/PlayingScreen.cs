/*
 * Drives the whole campaign and the survival mode as a chain of scenes keyed by id. Load builds
 * shared skyboxes and carrier templates, then fills _levels with a setup method and a start method
 * for each story level and cut-scene, and builds and starts scene 1 directly. Each setup method
 * builds a fresh Scene containing a camera, the player, obstacles, a pool of enemy bolts, hidden
 * drone waves and a chain of waypoints. The waypoints' collision handlers reveal the next
 * waypoint, release waves, resize the level bounds and queue HUD messages, and then the method
 * replaces any earlier scene stored under the same id. Handlers and cut-scene callbacks never
 * switch scenes themselves: they write GameplayObjects.NextScene, and AfterJumpScene for where a
 * cut-scene should lead. Update sees NextScene differ from CurrentScene and runs the setup and
 * start methods registered for it.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.AI.Behaviours;
using TalmeVo.Framework.Audio;
using TalmeVo.Framework.Graphics;
using TalmeVo.Framework.Graphics.GPUParticles;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.Interfaces;
using TalmeVo.Framework.Physics.Collision;
using TalmeVo.Framework.ScreenManagement;
using MessageBox = TalmeVo.Framework.ScreenManagement.MessageBox;
using RAD_Infinitum.Behaviours;
using RAD_Infinitum.Components;
#endregion

namespace RAD_Infinitum.Screens
{

    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class PlayingScreen : GameScreen
    {

        #region Fields
        /// <summary>
        /// Forward speed given to the MovementBehaviour that AddEnemyCruiserAI attaches to the
        /// enemy carrier; nothing else in this class reads it.
        /// </summary>
        readonly float _ENEMY_CARRIER_SPEED = 20.0f;

        /// <summary>
        /// Cube textures used as skyboxes. Each story scene enables one of them, and _nebula8 also
        /// backs scene 9 and the jump-in, victory and survival-death cut-scenes. SetupGlobalContent
        /// fills all eight, so they are null until Load has run.
        /// </summary>
        TextureCube _nebula1;
        TextureCube _nebula2;
        TextureCube _nebula3;
        TextureCube _nebula4;
        TextureCube _nebula5;
        TextureCube _nebula6;
        TextureCube _nebula7;
        TextureCube _nebula8;

        /// <summary>
        /// Prototype entities built once in SetupGlobalContent and cloned wherever a scene or
        /// cut-scene needs a carrier. The human and broken templates already carry a composite
        /// collider, while the enemy template carries an EnemyStatistics component and gets its
        /// collider per clone.
        /// </summary>
        Entity _enemyCarrierTemplate;
        Entity _humanCarrierTemplate;
        Entity _brokenCarrierTemplate;

        /// <summary>
        /// Maps a scene id to its setup and start pair. Update indexes this with NextScene, so any
        /// id written to GameplayObjects.NextScene must be registered here or the dictionary
        /// indexer throws KeyNotFoundException.
        /// </summary>
        Dictionary<int, LevelMethods> _levels;

        /// <summary>
        /// Created inside SetupGlobalContent rather than at declaration, so it stays null until
        /// that method runs; Load relies on this order before calling _hud.Load.
        /// </summary>
        HUD _hud;
        /// <summary>
        /// Kept from Load so that waypoint handlers and AI closures can load message textures at
        /// the moment they fire, long after Load has returned.
        /// </summary>
        ContentManager _contentManager;
        GraphicsDevice _graphicsDevice;

        /// <summary>
        /// Counts completed player-destruction cut-scenes since the last Load; the fifth one
        /// unlocks the easy difficulty.
        /// </summary>
        int _deathCount;
        #endregion

        #region Base Methods
        /// <summary>
        ///  
        /// Draws the Game objects to the screen
        /// 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The HUD is drawn after the base draw, so it sits on top of whatever the base draw
            // puts on screen.
            base.Draw(gameTime);
            // Cut-scenes (jump, docking, death, victory) run without the HUD.
            if (GameSettings.GameMode != GameMode.CutScene)
            {
                _hud.Draw();
            }
        }

        /// <summary>
        /// 
        /// Input handling for this screen
        /// 
        /// </summary>
        /// <param name="gameTime"></param>
        public override void HandleInput(GameTime gameTime)
        {
            // Both shortcuts are ignored while GameMode is CutScene, so the jump, docking and
            // death animations can't be paused or quit from here.
            if (InputManager.IsPressed(Buttons.Back) && GameSettings.GameMode != GameMode.CutScene)
            {
                // The scene is paused before the dialogue opens. Update resumes it once the screen
                // is no longer covered, which is what happens when the player picks any option
                // other than 0.
                SceneManager.PauseScene();
                MessageBox.ShowDialogueBox("Are you sure you want to quit?\nYour progress will be lost.", delegate(int option, PlayerIndex index)
                {
                    // Only option 0 leaves the game, reloading the main background and start
                    // splash so the current run is discarded; every other option just closes the
                    // box.
                    switch (option)
                    {
                        case 0:
                            ScreenManager.Load(false, null, new MainBackground(), new StartSplash());
                            break;
                        default:
                            break;
                    }
                }, ControllingPlayer);
            }
            else if (InputManager.IsPressed(Buttons.Start) && GameSettings.GameMode != GameMode.CutScene && SceneManager.IsActive)
            {
                // Requiring SceneManager.IsActive on this branch keeps a second Start press from
                // stacking another options menu while the scene is already paused.
                AudioManager.Play("Pause");
                SceneManager.PauseScene();
                ScreenManager.AddScreen(new OptionsMenuScreen(), ControllingPlayer);
            }
            base.HandleInput(gameTime);
        }

        /// <summary>
        /// Loads the shared content, registers all levels and starts the first scene.
        /// </summary>
        /// <param name="contentManager"></param>
        /// <param name="graphicsDevice"></param>
        public override void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            // Both references must be stored before SetupGlobalContent, which loads every asset
            // through _contentManager.
            _contentManager = contentManager;
            _graphicsDevice = graphicsDevice;

            // Reset on every Load, so each new run counts deaths toward the easy unlock from zero.
            _deathCount = 0;
            SetupGlobalContent();
            // Must follow SetupGlobalContent, because that is where _hud is created.
            _hud.Load(contentManager, graphicsDevice);
            AudioManager.DistanceScale = 100f;

            // Nine story levels and five cut-scenes are registered. The keys are the SceneObject
            // constants that handlers later write into NextScene.
            _levels = new Dictionary<int, LevelMethods>();
            _levels.Add(SceneObject.SCENE_1, new LevelMethods(Setup_Scene_1, Start_Scene_1));
            _levels.Add(SceneObject.SCENE_2, new LevelMethods(Setup_Scene_2, Start_Scene_2));
            _levels.Add(SceneObject.SCENE_3, new LevelMethods(Setup_Scene_3, Start_Scene_3));
            _levels.Add(SceneObject.SCENE_4, new LevelMethods(Setup_Scene_4, Start_Scene_4));
            _levels.Add(SceneObject.SCENE_5, new LevelMethods(Setup_Scene_5, Start_Scene_5));
            _levels.Add(SceneObject.SCENE_6, new LevelMethods(Setup_Scene_6, Start_Scene_6));
            _levels.Add(SceneObject.SCENE_7, new LevelMethods(Setup_Scene_7, Start_Scene_7));
            _levels.Add(SceneObject.SCENE_8, new LevelMethods(Setup_Scene_8, Start_Scene_8));
            _levels.Add(SceneObject.SCENE_9, new LevelMethods(Setup_Scene_9, Start_Scene_9));
            _levels.Add(SceneObject.DEATH_SCENE, new LevelMethods(Setup_Player_Destruction_Scene, Start_Player_Destruction_Scene));
            _levels.Add(SceneObject.DEATH_SCENE_WAVE, new LevelMethods(Setup_Survival_Death_Scene, Start_Survival_Death_Scene));
            _levels.Add(SceneObject.DOCKING_SCENE, new LevelMethods(Setup_Docking_Scene, Start_Docking_Scene));
            _levels.Add(SceneObject.JUMP_SCENE_IN, new LevelMethods(Setup_FTL_Jump_In_Scene, Start_FTL_Jump_In_Scene));
            _levels.Add(SceneObject.JUMP_SCENE_OUT, new LevelMethods(Setup_FTL_Jump_Out_Scene, Start_FTL_Jump_Out_Scene));
            _levels.Add(SceneObject.VICTORY_SCENE, new LevelMethods(Setup_Carrier_Destruction_Scene, Start_Carrier_Destruction_Scene));
            // The first level is built and started directly, not through NextScene. Setup has to
            // come first because Start_Scene_1 asks SceneManager to start the id that
            // Setup_Scene_1 registers.
            Setup_Scene_1();
            Start_Scene_1();

            base.Load(contentManager, graphicsDevice);
        }

        /// <summary>
        /// Clears the scene
        /// </summary>
        public override void Unload()
        {
            SceneManager.Clear();
            base.Unload();
        }

        /// <summary>
        /// 
        /// Updates the HUD and switches to the next scene when requested
        /// 
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="hasFocus"></param>
        /// <param name="covered"></param>
        public override void Update(GameTime gameTime, bool hasFocus, bool covered)
        {
            base.Update(gameTime, hasFocus, covered);

            // While a cut-scene plays, the HUD is not updated and a paused scene is not resumed
            // here.
            if (GameSettings.GameMode != GameMode.CutScene)
            {
                _hud.Update(gameTime);
                // Resumes a scene paused by HandleInput, or by the death cut-scene's easy-unlock
                // message, once no dialogue or menu covers this screen.
                if (!SceneManager.IsActive && !covered)
                {
                    SceneManager.ResumeScene();
                }
            }

            // Scene changes happen only here. Handlers just write NextScene, so a value written
            // several times in one frame takes effect once, on the next update.
            if (GameplayObjects.CurrentScene != GameplayObjects.NextScene)
            {
                // Only ids numerically below JUMP_SCENE_OUT are stored as PreviousScene; leaving a
                // scene whose id is at or above it leaves PreviousScene unchanged.
                if (GameplayObjects.CurrentScene < SceneObject.JUMP_SCENE_OUT)
                {
                    GameplayObjects.PreviousScene = GameplayObjects.CurrentScene;
                }
                // CurrentScene is updated before the setup runs, so a second difference is not
                // detected while the new scene is being built.
                GameplayObjects.CurrentScene = GameplayObjects.NextScene;
                // Runs the registered pair for the new id. An id missing from _levels throws here
                // rather than being skipped.
                _levels[GameplayObjects.NextScene].SetupAndStart();
            }
        }
        #endregion

        #region Scene Setup Methods
        /// <summary>
        /// First text scene of the actual game. Showing a panel to the player
        /// </summary>
        void Setup_Scene_1()
        {
            // A brand-new Scene is built on every call, so returning to this level, for example
            // after the death cut-scene, starts it from a clean state.
            Scene scene = new Scene();
            Random r = new Random(42); // Random non-random

            #region Setup Entities

            // Shared effects go in first; the cut-scene callbacks later fetch particle effects
            // from a scene by name through GetComponent.
            GameplayObjects.AddEffectsToScene(scene);
            scene.EnableSkybox(_nebula1);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            // ControllingPlayer is a nullable PlayerIndex, and .Value throws
            // InvalidOperationException if the screen has no controlling player.
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            // The player starts far out on positive z, while every waypoint of this level lies at
            // z -5000 or beyond.
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #endregion

            #region Scattering of Asteroids
            // Asteroids fill a 12 x 8 x 4 grid of cells (i from -6 to 5, j from -4 to 3, k from -2
            // to 1), 384 cells in all, each kept with 20% chance. The collected list later serves
            // as the drones' obstacle set.
            List<Entity> entities = new List<Entity>();
            for (int i = -6; i < 6; i++)
            {
                for (int j = -4; j < 4; j++)
                {
                    for (int k = -2; k < 2; k++)
                    {
                        if (r.NextDouble() < 0.2)
                        {
                            Entity asteroid = GameplayObjects.AddAsteroidToScene(scene);
                            // Each asteroid lands at a random point of its cell. Example: i=-6,
                            // j=0, k=-2 gives x in [-12000,-10000), y in [0,1000) and z in
                            // (-6000,-4000], since the z jitter is subtracted.
                            asteroid.Transform.Position = new Vector3(i * 2000 + (float)(r.NextDouble() * 2000), j * 1000 + (float)(r.NextDouble() * 1000), k * 2000 - (float)(r.NextDouble() * 2000));
                            asteroid.Transform.Rotation = new Vector3((float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360));
                            // Multiplies the default scale by one uniform factor in [0.5, 2.5), so
                            // asteroids keep their proportions.
                            asteroid.Transform.Scale *= new Vector3((float)(r.NextDouble() * 2) + 0.5f);
                            entities.Add(asteroid);
                        }
                    }
                }
            }

            // A pool of 50 enemy bolts shared by both waves, with each drone handed two of them by
            // index. The highest index reached is bolts[19 + 20 + 5] = bolts[44] for the last
            // drone of wave two, which is inside the pool.
            Entity[] bolts = new Entity[50];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Enemy Wave 1
            // Slot 0 becomes the rally point and slots 1 to 5 become drones.
            Entity[] waveOne = new Entity[6];
            Entity[] waveOneObstacles = entities.ToArray();
            // Every slot first gets a plain entity, so the array holds no nulls while it is passed
            // by ref to AddEnemyDroneToScene. Each drone slot is then overwritten with the entity
            // that call returns.
            for (int i = 0; i < waveOne.Length; i++)
            {
                waveOne[i] = new Entity();
            }

            //Rallypoint
            waveOne[0].Name = "RallyPoint";
            // The rally point is a bare named entity with no model; the later death check skips
            // entries named "RallyPoint".
            waveOne[0].Transform.Position = new Vector3(21000, 0, -7500);
            scene.AddEntity(waveOne[0]);
            for (int i = 1; i < waveOne.Length; i++)
            {
                // Drone i targets only the player, uses bolts i and i+6, and gets the asteroid
                // array as obstacles. Example: drone 5 uses bolts 5 and 11.
                waveOne[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref waveOne, new Entity[] { bolts[i], bolts[i + (waveOne.Length)] }, ref waveOneObstacles);
                // The drones start hidden and disabled; waypoint 2's handler switches on the whole
                // wave.
                waveOne[i].Enabled = false;
                waveOne[i].Visible = false;
                // The drones line up 250 apart toward negative x from the rally point: drone 1 at
                // x 20750, drone 5 at 19750.
                waveOne[i].Transform.Position = new Vector3(21000 - i * 250, 0, -7500);
            }
            #endregion

            #region Wave 2
            // Twenty drones are split by index parity into two squads, and each squad gets its own
            // rally point.
            Entity[] waveTwo = new Entity[20];
            List<Entity> squadOne = new List<Entity>();
            List<Entity> squadTwo = new List<Entity>();
            for (int i = 0; i < waveTwo.Length; i++)
            {
                waveTwo[i] = new Entity();
                if (i % 2 == 0)
                {
                    squadOne.Add(waveTwo[i]);
                }
                else
                {
                    squadTwo.Add(waveTwo[i]);
                }
            }

            // Each rally point is appended after its squad's entities, so each squad list ends
            // with its rally point.
            Entity rallyPointCarrier1 = new Entity();
            rallyPointCarrier1.Name = "RallyPoint";
            rallyPointCarrier1.Transform.Position = new Vector3(2500, 0, -7500);
            squadOne.Add(rallyPointCarrier1);
            scene.AddEntity(rallyPointCarrier1);

            Entity rallyPointCarrier2 = new Entity();
            rallyPointCarrier2.Name = "RallyPoint";
            rallyPointCarrier2.Transform.Position = new Vector3(0, 0, -5000);
            squadTwo.Add(rallyPointCarrier2);
            scene.AddEntity(rallyPointCarrier2);

            // For drone i, its own squad becomes the squad array, and the other squad plus every
            // asteroid becomes the obstacle array, so members of one squad are obstacles to the
            // other.
            Vector3 rallyPosition;
            Entity[] squad;
            List<Entity> squadObstacles;
            for (int i = 0; i < waveTwo.Length; i++)
            {
                if (i % 2 == 0)
                {
                    rallyPosition = rallyPointCarrier1.Transform.Position;
                    squad = squadOne.ToArray();
                    squadObstacles = new List<Entity>(squadTwo.ToArray());
                }
                else
                {
                    rallyPosition = rallyPointCarrier2.Transform.Position;
                    squad = squadTwo.ToArray();
                    squadObstacles = new List<Entity>(squadOne.ToArray());
                }

                squadObstacles.AddRange(entities.ToArray());
                Entity[] obstacles = squadObstacles.ToArray();

                // Drone i gets bolts i+5 and i+25; for i = 19 that is bolts 24 and 44.
                waveTwo[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref squad, new Entity[] { bolts[i + 5], bolts[i + waveTwo.Length + 5] }, ref obstacles);
                waveTwo[i].Name = "Drone";
                waveTwo[i].Enabled = false;
                waveTwo[i].Visible = false;
                // Drones are spread along the x/z diagonal from their squad's rally point.
                // Example: i=0 (squad one, rally point (2500,0,-7500)) starts at (0,0,-10000);
                // i=19 (squad two, rally point (0,0,-5000)) starts at (2250,0,-2750).
                waveTwo[i].Transform.Position = rallyPosition + new Vector3(i * 250 - 2500, 0, i * 250 - 2500);
            }
            #endregion

            #region Spawn Carrier
            // A hidden clone of the broken carrier; waypoint 1's handler reveals it.
            Entity brokenCarrier = _brokenCarrierTemplate.Clone();
            brokenCarrier.Enabled = false;
            brokenCarrier.Visible = false;
            brokenCarrier.Transform.Position = new Vector3(20000, 0, -15000);
            scene.AddEntity(brokenCarrier);
            #endregion

            #region Setup Waypoints
            // Five waypoints form a chain. Each handler hides its own waypoint and reveals the
            // next one, and waypoint 0 is the only one not hidden during setup.
            Entity[] waypoints = new Entity[5];
            Collider[] wpColliders = new Collider[5];

            waypoints[0] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[0]);
            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            // Handlers react only when the entering collider's parent is named "Player" or
            // "Shield"; bolts, drones and asteroids passing through have no effect.
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-4"), 3f);
                    // Widens the bounds to x -5000..15000 and z -20000..0 so the route to waypoint
                    // 1 at (10000,0,-15000) stays in bounds.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -20000), new Vector3(15000, 5000, 0f));
                }
            };

            waypoints[1] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[1]);
            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(10000, 0, -15000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                    // The broken carrier only appears once the player reaches the second waypoint.
                    brokenCarrier.Enabled = true;
                    brokenCarrier.Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-5"), 3f);
                    // Shifts the bounds to x 5000..25000 so the carrier at x 20000 and waypoint 2
                    // are both inside.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(5000, -5000, -20000), new Vector3(25000, 5000, 0f));
                }
            };

            waypoints[2] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[2]);
            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(20000, 0, -10000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    // A one-off death check is attached to wave one's rally point. On every update
                    // it scans waveOne, and once nothing but its owner and the rally points is
                    // enabled, it reveals waypoint 3, queues a message and disables its owner.
                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < waveOne.Length; i++)
                        {
                            // A drone counts as alive while it is Enabled, so the wave is cleared
                            // once every drone has been disabled, whatever disabled it.
                            if (own != waveOne[i] && !waveOne[i].Name.Equals("RallyPoint") && waveOne[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-7"), 3f);
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    // waveOne[0] is the rally point, already added to the scene during setup; the
                    // loop below switches it on together with the drones.
                    waveOne[0].Add(deathCheck);
                    for (int i = 0; i < waveOne.Length; i++)
                    {
                        waveOne[i].Enabled = true;
                        waveOne[i].Visible = true;
                    }
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-6"), 3f);
                }
            };

            waypoints[3] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[3]);
            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(10000, 0, -10000);
            wpColliders[3].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[3].Enabled = false;
                    waypoints[3].Visible = false;
                    waypoints[4].Enabled = true;
                    waypoints[4].Visible = true;
                    // Restores the bounds used after waypoint 0, covering the way back to waypoint
                    // 4 at (0,0,-5000).
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -20000), new Vector3(15000, 5000, 0f));
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-8"), 3f);
                    // Wave two is released on the way back and has no death check, so waypoint 4
                    // can be reached without clearing it.
                    for (int i = 0; i < waveTwo.Length; i++)
                    {
                        waveTwo[i].Enabled = true;
                        waveTwo[i].Visible = true;
                    }
                }
            };

            waypoints[4] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[4]);
            waypoints[4].Enabled = false;
            waypoints[4].Visible = false;
            waypoints[4].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[4].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[4].Enabled = false;
                    waypoints[4].Visible = false;
                    // Starts the timed countdown that ends in a jump out with SCENE_2 as the
                    // destination.
                    AddCountdownJumpBehaviour(playerEntity, SceneObject.SCENE_2);
                }
            };
            #endregion

            #region Remove and re-add scene
            // The previous build of this level is removed and its collision registrations cleared
            // before the new scene is stored, so a rebuilt level does not keep colliders from an
            // earlier build.
            SceneManager.RemoveScene(SceneObject.SCENE_1);
            CollisionManager.Clear(SceneObject.SCENE_1);
            SceneManager.AddScene(SceneObject.SCENE_1, scene);
            #endregion
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_1()
        {
            // Any mode other than CutScene turns the HUD and the pause/quit shortcuts back on.
            GameSettings.GameMode = GameMode.OpenWorld;
            // The opening box spans x and y ±5000 and z -10000..10000. It contains both the spawn
            // at z 9500 and waypoint 0 at z -5000; later waypoint handlers replace it.
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -10000), new Vector3(5000, 5000, 10000));
            // Must run after Setup_Scene_1, which is what registered this id with SceneManager.
            SceneManager.StartScene(SceneObject.SCENE_1);
            // ResetHUDValues empties the message queue, so it has to come before the intro
            // messages or they would be discarded.
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-1"), 3);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-2"), 3);
            // A null texture with a one-second duration sits in the queue between the second and
            // third messages.
            HUD.QueueMessage(null, 1);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\1-3"), 3);
        }

        /// <summary>
        /// Second messages scene. Informing player about wave situation
        /// </summary>
        void Setup_Scene_2()
        {
            // Same construction pattern as scene 1: a fresh scene with a fixed seed, effects,
            // skybox, camera and player.
            Scene scene = new Scene();
            Random r = new Random(12); // Random non-random

            #region Setup Entities
            GameplayObjects.AddEffectsToScene(scene);
            scene.EnableSkybox(_nebula2);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #endregion

            #region Scatter Asteroids
            // Asteroids fill an 8 x 8 x 6 grid (384 cells, 20% each), shifted +10000 in x and
            // -10000 in z. The x jitter here is only 200, so i=-4 gives x in [2000,2200).
            List<Entity> asteroids = new List<Entity>();
            for (int i = -4; i < 4; i++)
            {
                for (int j = -4; j < 4; j++)
                {
                    for (int k = -3; k < 3; k++)
                    {
                        if (r.NextDouble() < 0.2)
                        {
                            Entity asteroid = GameplayObjects.AddAsteroidToScene(scene);
                            asteroid.Transform.Position = new Vector3((i * 2000) + (float)r.NextDouble() * 200 + 10000, j * 1000 + (float)r.NextDouble() * 1000, (k * 2000) + (float)r.NextDouble() * 2000 - 10000);
                            asteroid.Transform.Rotation = new Vector3((float)r.NextDouble() * 360, (float)r.NextDouble() * 360, (float)r.NextDouble() * 360);
                            asteroid.Transform.Scale *= new Vector3((float)r.NextDouble() * 2 + 0.5f);
                            asteroids.Add(asteroid);
                        }
                    }
                }
            }
            #endregion

            #region Setup Lasers
            // 160 bolts: wave E uses indices 1 to 21 and wave two uses 12 to 72 (drone 30 takes
            // bolts 41 and 72).
            Entity[] bolts = new Entity[160];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Setup wave 1
            // Index 0 of each array is a rally point, so wave E holds 10 drones and wave two holds
            // 30.
            Entity[] waveE = new Entity[11];
            Entity[] waveTwo = new Entity[31];
            //Rallypoint
            Entity rallyPoint = new Entity();
            // Both rally points sit at (21000,1000,-5000) but are separate entities, each heading
            // its own array and able to carry its own death check.
            rallyPoint.Name = "RallyPoint";
            rallyPoint.Transform.Position = new Vector3(21000, 1000, -5000);
            waveE[0] = rallyPoint;
            scene.AddEntity(rallyPoint);

            Entity waveTwoRallyPoint = new Entity();
            waveTwoRallyPoint.Name = "RallyPoint";
            waveTwoRallyPoint.Transform.Position = new Vector3(21000, 1000, -5000);
            waveTwo[0] = waveTwoRallyPoint;
            scene.AddEntity(waveTwoRallyPoint);
            Entity[] obstacles = asteroids.ToArray();

            for (int i = 1; i < waveE.Length; i++)
            {
                waveE[i] = new Entity();
            }

            for (int i = 1; i < waveTwo.Length; i++)
            {
                waveTwo[i] = new Entity();
            }

            for (int i = 1; i < waveE.Length; i++)
            {
                waveE[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref waveE, new Entity[] { bolts[i], bolts[i + waveE.Length] }, ref obstacles);
                // Wave E is live from the start, lined up at z 6000 between the spawn and waypoint
                // 0, from x -1000 (i=1) to 1250 (i=10).
                waveE[i].Enabled = true;
                waveE[i].Visible = true;
                waveE[i].Transform.Position = new Vector3(i * 250 - 1250, 0, 6000);
            }
            #endregion

            #region Setup wave 2
            for (int i = 1; i < waveTwo.Length; i++)
            {
                waveTwo[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref waveTwo, new Entity[] { bolts[i + waveE.Length], bolts[i + waveE.Length + waveTwo.Length] }, ref obstacles);
                // Wave two waits hidden in a line at z -9000, from x 20750 (i=1) down to 13500
                // (i=30).
                waveTwo[i].Enabled = false;
                waveTwo[i].Visible = false;
                waveTwo[i].Transform.Position = new Vector3(21000 - i * 250, 0, -9000);
            }

            // A hidden human carrier that waypoints 1 and 2 reveal; it also marks the area where
            // waypoint 3 triggers the docking cut-scene.
            Entity carrier = _humanCarrierTemplate.Clone();
            carrier.Enabled = false;
            carrier.Visible = false;
            carrier.Transform.Position = new Vector3(20000, 0, -13000);
            scene.AddEntity(carrier);

            #endregion

            #region Setup waypoints
            Entity[] waypoints = new Entity[4];
            Collider[] wpColliders = new Collider[4];

            // All four waypoints are created in one loop; waypoints 1 to 3 are hidden below, so
            // only waypoint 0 is active at first.
            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[i]);
            }

            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;

                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-3"), 2f);
                    // Opens x -5000..15000 and z -20000..0 for the leg to waypoint 1.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -20000), new Vector3(15000, 5000, 0f));
                }
            };

            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(10000, 0, -15000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                    carrier.Enabled = true;
                    carrier.Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-4"), 4f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-5"), 2f);
                    // Moves the bounds to x 5000..25000 to take in the carrier at x 20000.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(5000, -5000, -20000), new Vector3(25000, 5000, 0f));
                }
            };

            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(20000, 0, -8000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    // Death check on wave two's rally point. It reveals the docking waypoint and
                    // queues a message once every drone of wave two is disabled.
                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < waveTwo.Length; i++)
                        {
                            if (own != waveTwo[i] && !waveTwo[i].Name.Equals("RallyPoint") && waveTwo[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-6"), 3f);
                            own.Enabled = false;
                            own.Visible = false;
                        }
                        return;
                    }));
                    // waveTwo[0] is the rally point; the loop below also switches it on together
                    // with the 30 drones.
                    waveTwo[0].Add(deathCheck);
                    carrier.Enabled = true;
                    carrier.Visible = true;
                    for (int i = 0; i < waveTwo.Length; i++)
                    {
                        waveTwo[i].Enabled = true;
                        waveTwo[i].Visible = true;
                    }
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-7"), 3f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-8"), 3f);
                }
            };

            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(20000, 1000, -8750);
            // Waypoint 3 gets an enlarged collider scaled (5,3,4) and reacts on OnCollisionStay
            // rather than OnCollisionEnter, so it fires on every frame the player stays inside it.
            wpColliders[3].Transform.Scale = new Vector3(5, 3, 4);
            wpColliders[3].OnCollisionStay += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    // Leads to the docking cut-scene, whose end runs the jump-in scene, which then
                    // moves on to SCENE_3 through AfterJumpScene. Repeated firing while the player
                    // stays inside just writes the same values again.
                    GameplayObjects.NextScene = SceneObject.DOCKING_SCENE;
                    GameplayObjects.AfterJumpScene = SceneObject.SCENE_3;
                }
            };
            #endregion

            SceneManager.RemoveScene(SceneObject.SCENE_2);
            CollisionManager.Clear(SceneObject.SCENE_2);
            SceneManager.AddScene(SceneObject.SCENE_2, scene);
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_2()
        {
            GameSettings.GameMode = GameMode.OpenWorld;
            // Same opening box as scene 1; the first waypoint handler replaces it.
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -10000), new Vector3(5000, 5000, 10000));
            SceneManager.StartScene(SceneObject.SCENE_2);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-1"), 3);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\2-2"), 2);
        }

        /// <summary>
        /// First area encounter. Player is introduced to a "free-roam" area.
        /// </summary>
        void Setup_Scene_3()
        {
            // Fixed seed, so the debris field is identical on every rebuild.
            Random r = new Random(73); // Random non-random
            Scene scene = new Scene(); ;

            #region Setup Entities
            GameplayObjects.AddEffectsToScene(scene);
            scene.EnableSkybox(_nebula3);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #endregion

            #region Scatter Asteroids
            // Wreckage instead of asteroids: a 4 x 4 x 6 grid (96 cells) kept with 10% chance.
            // Each kept cell places a cockpit, a wing, a fuselage and an engine at independent
            // random spots, and the fuselage uses a 1000 step in x and z instead of 2000.
            List<Entity> entities = new List<Entity>();
            for (int i = -2; i < 2; i++)
            {
                for (int j = -2; j < 2; j++)
                {
                    for (int k = -3; k < 3; k++)
                    {
                        if (r.NextDouble() < 0.1)
                        {
                            Entity cockpit = GameplayObjects.AddBrokenCockpitToScene(scene);
                            cockpit.Transform.Position = new Vector3(i * 2000 + (float)(r.NextDouble() * 2000), j * 1000 + (float)(r.NextDouble() * 1000), k * 2000 - (float)(r.NextDouble() * 2000));
                            cockpit.Transform.Rotation = new Vector3((float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360));
                            entities.Add(cockpit);
                            Entity wing = GameplayObjects.AddBrokenWingToScene(scene);
                            wing.Transform.Position = new Vector3(i * 2000 + (float)(r.NextDouble() * 2000), j * 1000 + (float)(r.NextDouble() * 1000), k * 2000 - (float)(r.NextDouble() * 2000));
                            wing.Transform.Rotation = new Vector3((float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360));
                            entities.Add(wing);
                            Entity fuselage = GameplayObjects.AddBrokenFuselageToScene(scene);
                            fuselage.Transform.Position = new Vector3(i * 1000 + (float)(r.NextDouble() * 2000), j * 1000 + (float)(r.NextDouble() * 1000), k * 1000 - (float)(r.NextDouble() * 2000));
                            fuselage.Transform.Rotation = new Vector3((float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360));
                            entities.Add(fuselage);
                            Entity engine = GameplayObjects.AddBrokenEngineToScene(scene);
                            engine.Transform.Position = new Vector3(i * 2000 + (float)(r.NextDouble() * 2000), j * 1000 + (float)(r.NextDouble() * 1000), k * 2000 - (float)(r.NextDouble() * 2000));
                            engine.Transform.Rotation = new Vector3((float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360), (float)(r.NextDouble() * 360));
                            entities.Add(engine);
                        }
                    }
                }
            }
            #endregion

            #region Setup Lasers
            // 250 bolts: the first wave uses indices 1 to 61 and the second wave 32 to 232 (drone
            // 100 takes bolts 131 and 232).
            Entity[] bolts = new Entity[250];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Setup wave 1
            // Both waves in this level are handed this empty array as their obstacles.
            Entity[] noObstacles = new Entity[0];
            Entity[] firstWave = new Entity[31];


            Entity rallypoint = new Entity();
            rallypoint.Name = "RallyPoint";
            rallypoint.Transform.Position = new Vector3(0f, 0f, -6000);
            firstWave[0] = rallypoint;
            scene.AddEntity(rallypoint);
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref noObstacles);
                firstWave[i].Enabled = true;
                firstWave[i].Visible = true;
                // The first wave is live from the start at z 11000, 1500 past the spawn point,
                // spread from x -1000 to 6250.
                firstWave[i].Transform.Position = new Vector3(i * 250 - 1250, 0, 11000);
            }
            #endregion

            #region Setup wave 2
            // One rally point plus 100 drones, released 20 at a time by AddDroneSpawnAIOpenworld
            // rather than all at once.
            Entity[] secondWave = new Entity[101];

            Entity secondWaveRallyPoint = new Entity();
            secondWaveRallyPoint.Name = "RallyPoint";
            secondWaveRallyPoint.Transform.Position = new Vector3(8000, 0f, -6000f);
            // This rally point is not added to the scene here; waypoint 2's handler adds it later.
            secondWave[0] = secondWaveRallyPoint;
            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
            }
            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref secondWave, new Entity[] { bolts[i + firstWave.Length], bolts[i + firstWave.Length + secondWave.Length] }, ref noObstacles);
                secondWave[i].Enabled = false;
                secondWave[i].Visible = false;
                // (i % 20) * 1000 - 2000 repeats every 20 drones at z -6000. Example: i=1 gives x
                // -1000, i=19 gives 16000, and i=20 wraps back to -2000.
                secondWave[i].Transform.Position = new Vector3((i % 20) * 1000 - 2000, 0f, -6000f);
            }
            // Batches of 20, one every 30 - 2 * Difficulty seconds.
            AddDroneSpawnAIOpenworld(secondWaveRallyPoint, secondWave, 20);
            #endregion

            #region Setup Waypoints
            Entity[] waypoints = new Entity[4];
            Collider[] wpColliders = new Collider[4];

            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[i]);
            }

            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-4"), 3f);
                    // Bounds for the leg to waypoint 1 at (2000,0,-15000); waypoint 1's handler
                    // sets the same box again.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -20000), new Vector3(15000, 5000, 0f));
                }
            };

            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(2000, 0, -15000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-5"), 3f);
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -20000), new Vector3(15000, 5000, 0f));
                }
            };

            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(6000, 0, -6000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    // A timer starts at waypoint 2. After 180 seconds of game time it reveals
                    // waypoint 3 and queues two messages, and the done flag keeps them from being
                    // queued again on every later frame. countDown and done are captured per
                    // handler run.
                    AICore counter = new AICore();
                    float countDown = 0f;
                    bool done = false;
                    counter.AddBehaviour("Countdown", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        countDown += (float)gt.ElapsedGameTime.TotalSeconds;
                        if (countDown >= 180f && !done)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-8"), 1f);
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-9"), 2f);
                            done = true;
                        }
                        return;
                    })); ;
                    // The timer rides on the first wave's rally point, which nothing in this level
                    // disables.
                    firstWave[0].Add(counter);
                    // The second wave's rally point, which carries the spawn behaviour, is put
                    // into the scene only at this point.
                    scene.AddEntity(secondWaveRallyPoint);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-6"), 3f);
                    // A null entry holds the queue for five seconds between the two messages.
                    HUD.QueueMessage(null, 5f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-7"), 3f);
                }
            };

            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(8000, 0, -15000);
            wpColliders[3].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[3].Enabled = false;
                    waypoints[3].Visible = false;
                    // The countdown ends in a jump out toward SCENE_4.
                    AddCountdownJumpBehaviour(playerEntity, SceneObject.SCENE_4);
                }
            };
            #endregion

            #region Remove and re-add Scene
            SceneManager.RemoveScene(SceneObject.SCENE_3);
            CollisionManager.Clear(SceneObject.SCENE_3);
            SceneManager.AddScene(SceneObject.SCENE_3, scene);
            #endregion
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_3()
        {
            // Same opening box as the earlier levels.
            GameSettings.GameMode = GameMode.OpenWorld;
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -10000), new Vector3(5000, 5000, 10000));
            SceneManager.StartScene(SceneObject.SCENE_3);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-1-1"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-1-2"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-2"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\3-3"), 3f);
        }

        /// <summary>
        /// First fight with a carrier under after a medium wave of enemies
        /// </summary>
        void Setup_Scene_4()
        {
            // Unlike the other levels, this one has no random scatter and no obstacles.
            Scene scene = new Scene();

            #region Setup Entities
            GameplayObjects.AddEffectsToScene(scene);
            scene.EnableSkybox(_nebula4);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            // The player spawns closer in, at z 2000.
            playerEntity.Transform.Position = new Vector3(0f, 0f, 2000);
            #endregion

            #region Setup Lasers
            // 122 bolts: the first wave uses 1 to 40 and the second wave 21 to 100 (index 39 takes
            // bolts 60 and 100).
            Entity[] bolts = new Entity[122];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Setup firstWave
            Entity[] firstWave = new Entity[21];
            Entity[] secondWave = new Entity[40];
            Entity[] noObstacles = new Entity[0];

            for (int i = 0; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }
            for (int i = 0; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
            }
            // Slot 0 is replaced by a fresh rally point at (0,0,-15000), which waypoint 1 also
            // uses as its position.
            firstWave[0] = new Entity();
            firstWave[0].Name = "RallyPoint";
            firstWave[0].Transform.Position = new Vector3(0, 0, -15000);
            scene.AddEntity(firstWave[0]);
            for (int i = 1; i < firstWave.Length; i++)
            {
                // First-wave drones are not hidden, so they are active as soon as the scene
                // starts.
                firstWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref noObstacles);
                // x repeats every ten drones and z alternates by 500 with parity. Example: i=3
                // gives (-1000,0,-5500), i=10 gives (-2500,0,-5000).
                firstWave[i].Transform.Position = new Vector3((i % 10 - 5) * 500, 0, -5000 - ((i % 2) * 500));
            }
            #endregion

            #region Setup secondWave
            List<Entity> squadOne = new List<Entity>();
            List<Entity> squadTwo = new List<Entity>();

            // Both squads' rally points sit at (0,0,-22000), the spot later used by waypoint 3.
            Entity rallyPoint0 = new Entity();
            rallyPoint0.Name = "RallyPoint";
            rallyPoint0.Transform.Position = new Vector3(0, 0, -22000);
            squadOne.Add(rallyPoint0);
            scene.AddEntity(rallyPoint0);

            Entity rallyPoint1 = new Entity();
            rallyPoint1.Name = "RallyPoint";
            rallyPoint1.Transform.Position = new Vector3(0, 0, -22000);
            squadTwo.Add(rallyPoint1);
            scene.AddEntity(rallyPoint1);


            for (int i = 0; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
                // Even indices go to squad one and odd indices to squad two.
                if (i % 2 == 0)
                {
                    squadOne.Add(secondWave[i]);
                }
                else
                {
                    squadTwo.Add(secondWave[i]);
                }
            }

            Vector3 rallyPosition;
            for (int i = 0; i < secondWave.Length; i++)
            {
                if (i % 2 == 0)
                {
                    rallyPosition = rallyPoint0.Transform.Position;
                }
                else
                {
                    rallyPosition = rallyPoint1.Transform.Position;
                }

                secondWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref secondWave, new Entity[] { bolts[i + firstWave.Length], bolts[i + firstWave.Length + secondWave.Length] }, ref noObstacles);
                secondWave[i].Enabled = false;
                secondWave[i].Visible = false;
                // Drones are offset from their rally point by (i%10)*250-2500 in x and (i%4)*250
                // in z. Example: i=5 gives (-1250,0,-21750).
                secondWave[i].Transform.Position = rallyPosition + new Vector3((i % 10) * 250 - 2500, 0, (i % 4) * 250);
            }
            #endregion

            #region Add Carrier
            // A hidden human carrier at z -30000, beyond the last waypoint at -25000;
            // AddCarrierShipCollider attaches a composite collider to this clone.
            Entity humanCarrier = _humanCarrierTemplate.Clone();
            humanCarrier.Enabled = false;
            humanCarrier.Visible = false;
            humanCarrier.Transform.Position = new Vector3(0, 0, -30000);
            AddCarrierShipCollider(humanCarrier);
            scene.AddEntity(humanCarrier);
            #endregion

            #region Setup waypoints
            Entity[] waypoints = new Entity[5];
            Collider[] wpColliders = new Collider[5];

            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[i]);
            }

            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-3"), 3f);
                }
            };

            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(0, 0, -15000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-4"), 3f);
                    // Stretches z to ±50000 so the whole run out to the carrier at z -30000 stays
                    // in bounds.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -50000), new Vector3(5000, 5000, 50000));
                }
            };

            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(0, 0, -20000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    // The carrier appears together with the second wave when the player reaches
                    // waypoint 2.
                    humanCarrier.Enabled = true;
                    humanCarrier.Visible = true;

                    // This death check watches the first wave, not the second wave released in the
                    // same handler, so waypoint 3 depends only on the first wave.
                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < firstWave.Length; i++)
                        {
                            if (own != firstWave[i] && !firstWave[i].Name.Equals("RallyPoint") && firstWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            own.Enabled = false;
                            own.Visible = false;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-5"), 3f);
                        }
                    }));
                    firstWave[0].Add(deathCheck);

                    for (int i = 0; i < secondWave.Length; i++)
                    {
                        secondWave[i].Enabled = true;
                        secondWave[i].Visible = true;
                    }
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-6"), 3f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-7"), 3f);
                }
            };

            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(0, 0, -22000);
            wpColliders[3].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[3].Enabled = false;
                    waypoints[3].Visible = false;
                    waypoints[4].Enabled = true;
                    waypoints[4].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-8"), 3f);
                }
            };

            waypoints[4].Enabled = false;
            waypoints[4].Visible = false;
            waypoints[4].Transform.Position = new Vector3(0, 0, -25000);
            wpColliders[4].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[4].Enabled = false;
                    waypoints[4].Visible = false;
                    // The countdown ends in a jump out toward SCENE_5.
                    AddCountdownJumpBehaviour(playerEntity, SceneObject.SCENE_5);
                }
            };
            #endregion

            #region Remove and re-add Scene
            SceneManager.RemoveScene(SceneObject.SCENE_4);
            CollisionManager.Clear(SceneObject.SCENE_4);
            SceneManager.AddScene(SceneObject.SCENE_4, scene);
            #endregion
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_4()
        {
            GameSettings.GameMode = GameMode.OpenWorld;
            // Wider than the earlier levels' opening box: z runs from -30000 to 30000.
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -30000), new Vector3(5000, 5000, 30000));
            SceneManager.StartScene(SceneObject.SCENE_4);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-1"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\4-2"), 3f);
        }

        /// <summary>
        /// Introducing the player to an enemy territory so that a powerful enemies become more visible. More waves and in bigger numbers 
        /// </summary>
        void Setup_Scene_5()
        {
            Scene scene = new Scene();
            GameplayObjects.AddEffectsToScene(scene);

            // Fixed seed for the asteroid layout; the mines below are placed without randomness.
            Random r = new Random(42); // Random non-random
            scene.EnableSkybox(_nebula5);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #region Add Mines and Asteroids
            // 27 mines on a fixed 3 x 3 x 3 lattice: x -5000/-3000/-1000, y -1000/0/1000 and z
            // -1000/-11000/-21000. The mine list is not passed to the drones as obstacles.
            List<Entity> entities = new List<Entity>();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        Entity mine = GameplayObjects.AddMineToScene(scene);
                        mine.Transform.Position = new Vector3(i * 2000 - 5000, j * 1000 - 1000, k * -10000 - 1000);
                        entities.Add(mine);
                    }
                }
            }

            // A smaller cluster: 64 cells within about ±2000 of the origin on each axis, each with
            // 20% chance.
            List<Entity> asteroids = new List<Entity>();
            for (int i = -2; i < 2; i++)
            {
                for (int j = -2; j < 2; j++)
                {
                    for (int k = -2; k < 2; k++)
                    {
                        if (r.NextDouble() < 0.2)
                        {
                            Entity asteroid = GameplayObjects.AddAsteroidToScene(scene);
                            asteroid.Transform.Position = new Vector3(i * 1000 + (float)r.NextDouble() * 1000, j * 1000 + (float)r.NextDouble() * 1000, k * 1000 + (float)r.NextDouble() * 1000);
                            asteroid.Transform.Rotation = new Vector3((float)r.NextDouble() * 360, (float)r.NextDouble() * 360, (float)r.NextDouble() * 360);
                            asteroid.Transform.Scale *= new Vector3((float)r.NextDouble() * 2 + 0.5f);
                            asteroids.Add(asteroid);
                        }
                    }
                }
            }
            #endregion

            #region Add Lasers
            // 124 bolts: the first wave uses 1 to 20 and the second wave 12 to 92.
            Entity[] bolts = new Entity[124];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Add First and Second Wave
            Entity[] firstWave = new Entity[11];
            Entity[] secondWave = new Entity[41];
            Entity[] obstacles = asteroids.ToArray();

            //Setup firstWave
            firstWave[0] = new Entity();
            // Both waves share the rally point position (0,0,-20000) but use separate rally
            // entities.
            firstWave[0].Name = "RallyPoint";
            firstWave[0].Transform.Position = new Vector3(0f, 0f, -20000);
            scene.AddEntity(firstWave[0]);
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref obstacles);
                firstWave[i].Enabled = false;
                firstWave[i].Visible = false;
                // The first wave waits in a line at z -9000, from x -250 (i=1) to -2500 (i=10).
                firstWave[i].Transform.Position = new Vector3(-(i * 250), 0, -9000);
            }

            //Setup secondWave
            secondWave[0] = new Entity();
            secondWave[0].Name = "RallyPoint";
            secondWave[0].Transform.Position = new Vector3(0f, 0f, -20000);
            scene.AddEntity(secondWave[0]);

            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
            }
            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref secondWave, new Entity[] { bolts[i + firstWave.Length], bolts[i + firstWave.Length + secondWave.Length] }, ref obstacles);
                secondWave[i].Enabled = false;
                secondWave[i].Visible = false;
                // The second wave runs along a diagonal from (-2250,0,-25750) for i=1 to
                // (7500,0,-16000) for i=40.
                secondWave[i].Transform.Position = new Vector3(i * 250 - 2500, 0, i * 250 - 26000);
            }
            #endregion

            #region Add Carrier
            // AddEnemyCruiserCollider is called with allowDestruction false and no AI is attached,
            // so this carrier takes no damage in this level.
            Entity enemyCarrier = _enemyCarrierTemplate.Clone();
            enemyCarrier.Enabled = false;
            enemyCarrier.Visible = false;
            enemyCarrier.Transform.Position = new Vector3(0, 0, -22000);
            AddEnemyCruiserCollider(enemyCarrier, false);
            scene.AddEntity(enemyCarrier);
            #endregion

            #region Add Waypoints
            Entity[] waypoints = new Entity[6];
            Collider[] wpColliders = new Collider[6];

            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[i]);
            }

            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;
                    // The carrier is revealed as soon as the first waypoint is reached.
                    enemyCarrier.Enabled = true;
                    enemyCarrier.Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-5"), 3f);
                }
            };

            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(2000, 0, -5000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                }
            };

            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(2000, 0, -9000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    // Death check for the first wave. Unlike the other checks in this level, it
                    // reveals waypoint 3 without queuing a message.
                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < firstWave.Length; i++)
                        {
                            if (own != firstWave[i] && !firstWave[i].Name.Equals("RallyPoint") && firstWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    firstWave[0].Add(deathCheck);

                    for (int i = 0; i < firstWave.Length; i++)
                    {
                        firstWave[i].Enabled = true;
                        firstWave[i].Visible = true;
                    }
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-6"), 3f);
                }
            };

            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(0, 0, -28000);
            wpColliders[3].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[3].Enabled = false;
                    waypoints[3].Visible = false;
                    // A second, separate death check for the second wave. It is placed on that
                    // wave's own rally point, so the two checks don't share state.
                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < secondWave.Length; i++)
                        {
                            if (own != secondWave[i] && !secondWave[i].Name.Equals("RallyPoint") && secondWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[4].Enabled = true;
                            waypoints[4].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-9"), 3f);
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    secondWave[0].Add(deathCheck);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-7"), 3f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-8"), 3f);

                    for (int i = 0; i < secondWave.Length; i++)
                    {
                        secondWave[i].Enabled = true;
                        secondWave[i].Visible = true;
                    }
                }
            };

            waypoints[4].Enabled = false;
            waypoints[4].Visible = false;
            waypoints[4].Transform.Position = new Vector3(0, 0, -25000);
            wpColliders[4].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[4].Enabled = false;
                    waypoints[4].Visible = false;
                    waypoints[5].Enabled = true;
                    waypoints[5].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-10"), 3f);
                }
            };

            waypoints[5].Enabled = false;
            waypoints[5].Visible = false;
            waypoints[5].Transform.Position = new Vector3(0, 0, -15000);
            wpColliders[5].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[5].Enabled = false;
                    waypoints[5].Visible = false;
                    // The countdown ends in a jump out toward SCENE_6.
                    AddCountdownJumpBehaviour(playerEntity, SceneObject.SCENE_6);
                }
            };
            #endregion

            #region Remove and re-add Scene
            SceneManager.RemoveScene(SceneObject.SCENE_5);
            CollisionManager.Clear(SceneObject.SCENE_5);
            SceneManager.AddScene(SceneObject.SCENE_5, scene);
            #endregion
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_5()
        {
            GameSettings.GameMode = GameMode.OpenWorld;
            // The opening box reaches z -28000, just far enough for waypoint 3 at that depth.
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -28000), new Vector3(5000, 5000, 10000));
            SceneManager.StartScene(SceneObject.SCENE_5);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-1"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-2"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-3"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\5-4"), 3f);
        }

        /// <summary>
        /// Introducing players to an alien enemy. First appearitions in the story. A new and stronger type of the enemy.
        /// </summary>
        void Setup_Scene_6()
        {
            Scene scene = new Scene();
            GameplayObjects.AddEffectsToScene(scene);
            Random r = new Random(73); // Random non-random
            scene.EnableSkybox(_nebula6);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #region Add Lasers
            // 244 bolts: the first wave uses 1 to 100 and the second wave 52 to 152.
            Entity[] bolts = new Entity[244];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Add Asteroids
            List<Entity> asteroids = new List<Entity>();
            for (int i = -2; i < 2; i++)
            {
                for (int j = -3; j < 3; j++)
                {
                    for (int k = -3; k < 3; k++)
                    {
                        if (r.NextDouble() < 0.2)
                        {
                            Entity asteroid = GameplayObjects.AddAsteroidToScene(scene);
                            asteroid.Transform.Position = new Vector3(i * 1000 + (float)r.NextDouble() * 1000, j * 1000 + (float)r.NextDouble() * 1000, k * 1000 + (float)r.NextDouble() * 1000);
                            asteroid.Transform.Rotation = new Vector3((float)r.NextDouble() * 360, (float)r.NextDouble() * 360, (float)r.NextDouble() * 360);
                            asteroid.Transform.Scale *= new Vector3((float)r.NextDouble() * 2 + 0.5f);
                            asteroids.Add(asteroid);
                        }
                    }
                }
            }
            #endregion

            #region Add Waves
            // A hidden human carrier that is also appended to the obstacle list, so drones receive
            // it alongside the asteroids.
            Entity carrier = _humanCarrierTemplate.Clone();
            carrier.Enabled = false;
            carrier.Visible = false;
            carrier.Transform.Position = new Vector3(0f, 0f, -22000);
            scene.AddEntity(carrier);

            List<Entity> obstacles = new List<Entity>(asteroids.ToArray());
            obstacles.Add(carrier);
            Entity[] entities = obstacles.ToArray();

            // Two waves of 50 drones each with identical start positions, released one after the
            // other by waypoints 2 and 3.
            Entity[] firstWave = new Entity[51];
            Entity[] secondWave = new Entity[51];

            //Setup First Wave
            firstWave[0] = new Entity();
            firstWave[0].Name = "RallyPoint";
            firstWave[0].Transform.Position = new Vector3(0f, 0f, -14000f);
            scene.AddEntity(firstWave[0]);

            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref entities);
                firstWave[i].Enabled = false;
                firstWave[i].Visible = false;
                // The diagonal runs from (-2250,0,-25750) for i=1 to (10000,0,-13500) for i=50.
                firstWave[i].Transform.Position = new Vector3(i * 250 - 2500, 0, i * 250 - 26000);
            }

            //Setup secondWave
            secondWave[0] = new Entity();
            secondWave[0].Name = "RallyPoint";
            secondWave[0].Transform.Position = new Vector3(0f, 0f, -14000f);
            scene.AddEntity(secondWave[0]);

            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
            }
            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref secondWave, new Entity[] { bolts[i + firstWave.Length], bolts[i + firstWave.Length + secondWave.Length] }, ref entities);
                secondWave[i].Enabled = false;
                secondWave[i].Visible = false;
                secondWave[i].Transform.Position = new Vector3(i * 250 - 2500, 0, i * 250 - 26000);
                scene.AddEntity(secondWave[i]);
            }
            #endregion

            #region Add Waypoints
            Entity[] waypoints = new Entity[6];
            Collider[] wpColliders = new Collider[6];

            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[i]);
            }

            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;
                }
            };

            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(0f, 0f, -9000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-5"), 3f);
                }
            };

            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(2000, 0, -12000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    // The carrier appears as the first wave is released.
                    carrier.Enabled = true;
                    carrier.Visible = true;

                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < firstWave.Length; i++)
                        {
                            if (own != firstWave[i] && !firstWave[i].Name.Equals("RallyPoint") && firstWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-7"), 3f);
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    firstWave[0].Add(deathCheck);

                    for (int i = 0; i < firstWave.Length; i++)
                    {
                        firstWave[i].Enabled = true;
                        firstWave[i].Visible = true;
                    }
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-6"), 3f);
                }
            };

            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(0f, 0f, -16000);
            wpColliders[3].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[3].Enabled = false;
                    waypoints[3].Visible = false;

                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < secondWave.Length; i++)
                        {
                            if (own != secondWave[i] && !secondWave[i].Name.Equals("RallyPoint") && secondWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[4].Enabled = true;
                            waypoints[4].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-6"), 3f);
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    secondWave[0].Add(deathCheck);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-9"), 3f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-8"), 3f);

                    for (int i = 0; i < secondWave.Length; i++)
                    {
                        secondWave[i].Enabled = true;
                        secondWave[i].Visible = true;
                    }
                }
            };

            waypoints[4].Enabled = false;
            waypoints[4].Visible = false;
            waypoints[4].Transform.Position = new Vector3(0, 0, -15000);
            wpColliders[4].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[4].Enabled = false;
                    waypoints[4].Visible = false;
                    waypoints[5].Enabled = true;
                    waypoints[5].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-11"), 3f);
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-12"), 3f);
                }
            };

            waypoints[5].Enabled = false;
            waypoints[5].Visible = false;
            waypoints[5].Transform.Position = new Vector3(0f, 0f, -2000);
            wpColliders[5].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[5].Enabled = false;
                    waypoints[5].Visible = false;
                    // There is no countdown here: reaching the last waypoint goes straight to the
                    // jump-out cut-scene with SCENE_7 as the destination.
                    GameplayObjects.NextScene = SceneObject.JUMP_SCENE_OUT;
                    GameplayObjects.AfterJumpScene = SceneObject.SCENE_7;
                }
            };
            #endregion

            #region Remove and re-add Scene
            SceneManager.RemoveScene(SceneObject.SCENE_6);
            CollisionManager.Clear(SceneObject.SCENE_6);
            SceneManager.AddScene(SceneObject.SCENE_6, scene);
            #endregion
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_6()
        {
            GameSettings.GameMode = GameMode.OpenWorld;
            // Same opening box as scene 4.
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -30000), new Vector3(5000, 5000, 30000));
            SceneManager.StartScene(SceneObject.SCENE_6);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-1"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\6-2"), 3f);
        }

        /// <summary>
        /// Second time the player encounters an alien type of an enemy.
        /// </summary>
        void Setup_Scene_7()
        {
            Scene scene = new Scene();
            GameplayObjects.AddEffectsToScene(scene);
            Random r = new Random(42); // Random non-random
            scene.EnableSkybox(_nebula7);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #region Setup Lasers
            // 284 bolts: the first wave uses 1 to 80 and the second wave 42 to 142.
            Entity[] bolts = new Entity[284];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Scatter Asteroids
            List<Entity> asteroids = new List<Entity>();
            // An 8 x 6 x 4 grid (192 cells) with 20% chance each.
            for (int i = -4; i < 4; i++)
            {
                for (int j = -3; j < 3; j++)
                {
                    for (int k = -2; k < 2; k++)
                    {
                        if (r.NextDouble() < 0.2)
                        {
                            Entity asteroid = GameplayObjects.AddAsteroidToScene(scene);
                            asteroid.Transform.Position = new Vector3(i * 2000 + (float)r.NextDouble() * 2000, j * 1000 + (float)r.NextDouble() * 1000, k * 2000 - (float)r.NextDouble() * 2000);
                            asteroid.Transform.Rotation = new Vector3((float)r.NextDouble() * 360, (float)r.NextDouble() * 360, (float)r.NextDouble() * 360);
                            asteroid.Transform.Scale *= new Vector3((float)r.NextDouble() * 2 + 0.5f);
                            asteroids.Add(asteroid);
                        }
                    }
                }
            }
            #endregion

            #region Setup Waves
            Entity[] firstWave = new Entity[41];
            Entity[] secondWave = new Entity[51];
            Entity[] obstacles = asteroids.ToArray();

            //Setup firstWave
            firstWave[0] = new Entity();
            // The first wave rallies at (-600,0,-22000); the second wave's rally point at
            // (10000,0,-38000) lies much deeper.
            firstWave[0].Name = "RallyPoint";
            firstWave[0].Transform.Position = new Vector3(-600, 0, -22000);
            scene.AddEntity(firstWave[0]);
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref obstacles);
                firstWave[i].Enabled = false;
                firstWave[i].Visible = false;
                firstWave[i].Transform.Position = new Vector3(i * 250 - 2500, 0, i * 250 - 26000);
            }

            //Setup secondWave
            secondWave[0] = new Entity();
            secondWave[0].Name = "RallyPoint";
            secondWave[0].Transform.Position = new Vector3(10000, 0f, -38000);
            scene.AddEntity(secondWave[0]);

            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
            }
            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref secondWave, new Entity[] { bolts[i + firstWave.Length], bolts[i + firstWave.Length + secondWave.Length] }, ref obstacles);
                secondWave[i].Enabled = false;
                secondWave[i].Visible = false;
                secondWave[i].Transform.Position = new Vector3(i * 250 - 2500, 0, i * 250 - 26000);
            }
            #endregion

            #region Spawn Carrier
            Entity brokenCarrier = _brokenCarrierTemplate.Clone();
            brokenCarrier.Enabled = false;
            brokenCarrier.Visible = false;
            brokenCarrier.Transform.Position = new Vector3(0, 0, -15000);
            scene.AddEntity(brokenCarrier);
            #endregion

            #region Setup Waypoints
            Entity[] waypoints = new Entity[5];
            Collider[] wpColliders = new Collider[5];

            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i] = GameplayObjects.AddWaypointToScene(scene, out wpColliders[i]);
            }

            waypoints[0].Transform.Position = new Vector3(0, 0, -5000);
            wpColliders[0].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[0].Enabled = false;
                    waypoints[0].Visible = false;
                    waypoints[1].Enabled = true;
                    waypoints[1].Visible = true;
                    // The broken carrier appears at the first waypoint, 10000 units ahead of the
                    // player's path.
                    brokenCarrier.Enabled = true;
                    brokenCarrier.Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-3"), 3f);
                }
            };

            waypoints[1].Enabled = false;
            waypoints[1].Visible = false;
            waypoints[1].Transform.Position = new Vector3(4000, 0, -15000);
            wpColliders[1].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[1].Enabled = false;
                    waypoints[1].Visible = false;
                    waypoints[2].Enabled = true;
                    waypoints[2].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-4"), 3f);
                    // Widens the bounds to x ±20000 and z -40000..0 to include the second rally
                    // point and waypoint 4 at z -38000.
                    GameSettings.LevelBounds = new BoundingBox(new Vector3(-20000, -5000, -40000), new Vector3(20000, 5000, 0f));
                }
            };

            waypoints[2].Enabled = false;
            waypoints[2].Visible = false;
            waypoints[2].Transform.Position = new Vector3(0, 0, -20000);
            wpColliders[2].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[2].Enabled = false;
                    waypoints[2].Visible = false;
                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < firstWave.Length; i++)
                        {
                            if (own != firstWave[i] && !firstWave[i].Name.Equals("RallyPoint") && firstWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[3].Enabled = true;
                            waypoints[3].Visible = true;
                            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-5"), 3f);
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    firstWave[0].Add(deathCheck);

                    for (int i = 0; i < firstWave.Length; i++)
                    {
                        firstWave[i].Enabled = true;
                        firstWave[i].Visible = true;
                    }
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-6"), 3f);
                }
            };

            waypoints[3].Enabled = false;
            waypoints[3].Visible = false;
            waypoints[3].Transform.Position = new Vector3(10000, 0, -15000);
            wpColliders[3].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[3].Enabled = false;
                    waypoints[3].Visible = false;
                    // Waypoint 4 is revealed here as well as by the second wave's death check, so
                    // it is reachable without clearing that wave.
                    waypoints[4].Enabled = true;
                    waypoints[4].Visible = true;
                    HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-7"), 3f);

                    AICore deathCheck = new AICore();
                    deathCheck.AddBehaviour("Death Check", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        bool val = true;
                        for (int i = 0; i < secondWave.Length; i++)
                        {
                            if (own != secondWave[i] && !secondWave[i].Name.Equals("RallyPoint") && secondWave[i].Enabled)
                            {
                                val = false;
                                break;
                            }
                        }
                        if (val)
                        {
                            waypoints[4].Enabled = true;
                            waypoints[4].Visible = true;
                            own.Enabled = false;
                            own.Visible = false;
                        }
                    }));
                    secondWave[0].Add(deathCheck);
                    for (int i = 0; i < secondWave.Length; i++)
                    {
                        secondWave[i].Enabled = true;
                        secondWave[i].Visible = true;
                    }
                }
            };

            waypoints[4].Enabled = false;
            waypoints[4].Visible = false;
            waypoints[4].Transform.Position = new Vector3(0, 0, -38000);
            wpColliders[4].OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    waypoints[4].Enabled = false;
                    waypoints[4].Visible = false;
                    // The last waypoint sends the player through the jump-out cut-scene to
                    // SCENE_8.
                    GameplayObjects.NextScene = SceneObject.JUMP_SCENE_OUT;
                    GameplayObjects.AfterJumpScene = SceneObject.SCENE_8;
                }
            };
            #endregion

            #region Remove and re-add Scene
            SceneManager.RemoveScene(SceneObject.SCENE_7);
            CollisionManager.Clear(SceneObject.SCENE_7);
            SceneManager.AddScene(SceneObject.SCENE_7, scene);
            #endregion
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_7()
        {
            GameSettings.GameMode = GameMode.OpenWorld;
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -30000), new Vector3(5000, 5000, 30000));
            SceneManager.StartScene(SceneObject.SCENE_7);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-1"), 3f);
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\7-2"), 2f);
        }

        /// <summary>
        /// Final story level. Destroying the enemy carrier wins the game.
        /// </summary>
        void Setup_Scene_8()
        {
            // Final story level: no obstacles, and the fight centres on a moving carrier that
            // releases the drones.
            Scene scene = new Scene();

            GameplayObjects.AddEffectsToScene(scene);
            scene.EnableSkybox(_nebula8);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            playerEntity.Transform.Position = new Vector3(0f, 0f, 9500);

            #region Setup Lasers
            // 100 bolts, used exactly: drone i takes bolts i and i+50 for i from 0 to 49.
            Entity[] bolts = new Entity[100];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Setup Wave 1
            // There is no rally point in this array; all 50 fast drones stay hidden until
            // AddEnemyCruiserAI releases them in groups of ten next to the carrier.
            Entity[] firstWave = new Entity[50];
            Entity[] noObstacles = new Entity[0];

            for (int i = 0; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }

            for (int i = 0; i < firstWave.Length; i++)
            {
                firstWave[i] = GameplayObjects.AddFastEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref noObstacles);
                firstWave[i].Enabled = false;
                firstWave[i].Visible = false;
                // These start positions don't matter much, because the spawn behaviour moves each
                // drone next to the carrier when it releases it.
                firstWave[i].Transform.Position = new Vector3(21000 - i * 250, 0, -7500);
            }
            #endregion

            #region Setup Carrier
            // The carrier gets a destructible collider and an AI that moves it, keeps the level
            // bounds centred on it and releases the drones.
            Entity enemyCarrier = _enemyCarrierTemplate.Clone();
            enemyCarrier.Enabled = false;
            enemyCarrier.Visible = false;
            enemyCarrier.Transform.Position = new Vector3(0, 0, -10000);
            AddEnemyCruiserCollider(enemyCarrier, true);
            AddEnemyCruiserAI(enemyCarrier, firstWave);
            scene.AddEntity(enemyCarrier);
            #endregion

            #region Setup Waypoint
            Collider wpCollider;
            Entity waypointEntity = GameplayObjects.AddWaypointToScene(scene, out wpCollider);
            waypointEntity.Transform.Position = new Vector3(0f, 0f, -5f * 1000f);
            wpCollider.OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    // Checking Enabled lets the handler's body run only the first time, even if
                    // the enter event fires again.
                    if (waypointEntity.Enabled)
                    {
                        waypointEntity.Enabled = false;
                        waypointEntity.Visible = false;
                        enemyCarrier.Enabled = true;
                        enemyCarrier.Visible = true;
                        HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\8-2"), 3f);
                        HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\8-3"), 3f);
                        HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\8-4"), 3f);
                        HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\8-5"), 3f);
                    }
                }
            };
            scene.AddEntity(waypointEntity);
            #endregion

            SceneManager.RemoveScene(SceneObject.SCENE_8);
            CollisionManager.Clear(SceneObject.SCENE_8);
            SceneManager.AddScene(SceneObject.SCENE_8, scene);
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_8()
        {
            // Same opening box as scenes 4, 6 and 7; the carrier AI replaces it with a box around
            // the carrier on every update.
            GameSettings.GameMode = GameMode.OpenWorld;
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -30000), new Vector3(5000, 5000, 30000));
            SceneManager.StartScene(SceneObject.SCENE_8);
            ResetHUDValues();
            HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\8-1"), 3f);
        }

        /// <summary>
        /// Last level. Enemy waves, players have to survive as long as possible. There is no boss that has to be beaten.
        /// </summary>
        void Setup_Scene_9()
        {
            // Survival arena. It is rebuilt every time the wave countdown jumps back to SCENE_9,
            // so each wave starts from a fresh scene.
            Scene scene = new Scene();

            #region Setup Entities
            GameplayObjects.AddEffectsToScene(scene);
            scene.EnableSkybox(_nebula8);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            Entity playerEntity = GameplayObjects.AddPlayerHumanFighterToScene(scene, ControllingPlayer.Value, cameraEntity);
            // The player starts at z 3000, inside the ±5000 cube set by Start_Scene_9.
            playerEntity.Transform.Position = new Vector3(0f, 0f, 3000);
            #endregion

            #region Setup Lasers
            // 250 bolts: the first wave uses 1 to 40 and the second wave 22 to 222.
            Entity[] bolts = new Entity[250];
            for (int i = 0; i < bolts.Length; i++)
            {
                bolts[i] = GameplayObjects.AddEnemyBoltToScene(scene);
            }
            #endregion

            #region Setup Wave 1
            Entity[] noObstacles = new Entity[0];
            Entity[] firstWave = new Entity[21];
            //Rallypoint
            Entity rallyPoint = new Entity();
            rallyPoint.Name = "RallyPoint";
            rallyPoint.Transform.Position = new Vector3(0f, 0f, -4500f);
            firstWave[0] = rallyPoint;
            scene.AddEntity(rallyPoint);

            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = new Entity();
            }
            for (int i = 1; i < firstWave.Length; i++)
            {
                firstWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref firstWave, new Entity[] { bolts[i], bolts[i + firstWave.Length] }, ref noObstacles);
                firstWave[i].Enabled = false;
                firstWave[i].Visible = false;
                // The first wave lines up at z -4500 from x -1800 (i=1) to 2000 (i=20).
                firstWave[i].Transform.Position = new Vector3(i * 200 - 2000, 0f, -4500f);
            }
            #endregion

            #region Setup Wave 2
            Entity[] secondWave = new Entity[101];

            Entity secondWaveRallyPoint = new Entity();
            secondWaveRallyPoint.Name = "RallyPoint";
            // The second wave's rally point sits at the origin, where the waypoint is, and carries
            // the timed spawn behaviour from the start of the scene.
            secondWaveRallyPoint.Transform.Position = new Vector3(0, 0f, 0f);
            secondWave[0] = secondWaveRallyPoint;
            scene.AddEntity(secondWaveRallyPoint);

            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = new Entity();
            }
            for (int i = 1; i < secondWave.Length; i++)
            {
                secondWave[i] = GameplayObjects.AddEnemyDroneToScene(scene, new Entity[] { playerEntity }, ref secondWave, new Entity[] { bolts[i + firstWave.Length], bolts[i + firstWave.Length + secondWave.Length] }, ref noObstacles);
                secondWave[i].Enabled = false;
                secondWave[i].Visible = false;
                // Five rows of 20 share the same x positions, from -2000 to 1800, at z -4500.
                secondWave[i].Transform.Position = new Vector3((i % 20) * 200 - 2000, 0f, -4500f);
            }
            // Batches of 20 every 20 - 2 * Difficulty seconds, so every 16 seconds at Difficulty
            // 2. The first batch covers indices 0 to 19, where index 0 is the rally point itself,
            // and the last batch holds only drone 100.
            AddDroneSpawnAI(secondWaveRallyPoint, secondWave, 20);
            #endregion

            #region Setup Waypoint
            Collider wpCollider;
            Entity waypointEntity = GameplayObjects.AddWaypointToScene(scene, out wpCollider);
            waypointEntity.Transform.Position = new Vector3(0, 0, 0);
            wpCollider.OnCollisionEnter += delegate (Collider t, Collider o)
            {
                if (o.Parent.Name.Equals("Player") || o.Parent.Name.Equals("Shield"))
                {
                    // Touching the central waypoint releases the first wave and starts a 60-second
                    // timer on its rally point. When the timer runs out, the countdown jump
                    // targets SCENE_9 again, which rebuilds the arena as the next wave.
                    AICore counter = new AICore();
                    waypointEntity.Enabled = false;
                    waypointEntity.Visible = false;
                    float countDown = 0f;
                    bool done = false;
                    counter.AddBehaviour("Countdown", new Behaviour(delegate (GameTime gt, Entity own)
                    {
                        countDown += (float)gt.ElapsedGameTime.TotalSeconds;
                        if (countDown >= 60f && !done)
                        {
                            AddCountdownJumpBehaviour(playerEntity, SceneObject.SCENE_9);
                            done = true;
                        }
                    }));
                    firstWave[0].Add(counter);

                    for (int i = 0; i < firstWave.Length; i++)
                    {
                        firstWave[i].Enabled = true;
                        firstWave[i].Visible = true;
                    }
                }
            };
            scene.AddEntity(waypointEntity);
            #endregion

            // Clearing its colliders with the old scene keeps earlier waves' colliders from
            // hitting the player.
            SceneManager.RemoveScene(SceneObject.SCENE_9);
            CollisionManager.Clear(SceneObject.SCENE_9);
            SceneManager.AddScene(SceneObject.SCENE_9, scene);
        }

        /// <summary>
        /// Starts the scene
        /// </summary>
        void Start_Scene_9()
        {
            // Survival mode in a fixed cube of ±5000 on every axis.
            GameSettings.GameMode = GameMode.Survival;
            GameSettings.LevelBounds = new BoundingBox(new Vector3(-5000, -5000, -5000), new Vector3(5000, 5000, 5000));
            SceneManager.StartScene(SceneObject.SCENE_9);
            // The HUD is reset only while WaveCounter is 0, so later waves keep the hull and
            // shield left over from the previous one.
            if (GameplayObjects.WaveCounter == 0)
            {
                ResetHUDValues();
            }
            // Incremented after the start, so the first wave makes it 1; the survival-death
            // cut-scene shows this value.
            GameplayObjects.WaveCounter++;
        }

        /// <summary>
        /// Play FTL animation from current position (out).
        /// </summary>
        void Start_FTL_Jump_Out_Scene()
        {
            // CutScene mode hides the HUD and blocks the pause and quit shortcuts for the
            // animation.
            GameSettings.GameMode = GameMode.CutScene;
            SceneManager.StartScene(SceneObject.JUMP_SCENE_OUT);
        }

        /// <summary>
        /// Setup FTL animation from current position (out).
        /// </summary>
        void Setup_FTL_Jump_Out_Scene()
        {
            // Cut-scene that shows the fighter leaving: slow at first, then a burst to speed 100
            // with a sound, after which the scene removes itself and picks the next scene.
            Scene scene = new Scene();
            GameplayObjects.AddEffectsToScene(scene);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            // The camera sits at (150,150,150) and is turned toward the ship during the first
            // second.
            cameraEntity.Transform.Position = new Vector3(150);
            // Reuses the skybox of SceneManager's current scene, so the scene being left has to
            // still exist when this setup runs.
            scene.Skybox = SceneManager.GetScene(SceneManager.CurrentScene).Skybox;

            Entity jumpEntity = GameplayObjects.AddHumanFighterToScene(scene);

            AICore counter = new AICore();
            // Starts at magnitude 2; the middle phase raises it to 100.
            MovementBehaviour movement = new MovementBehaviour(2.0f);
            counter.AddBehaviour("Forward", movement);

            ParticleEffectComponent effect = new ParticleEffectComponent(delegate (Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                // The callback receives elapsed time in seconds. During the first second it emits
                // two particles, 10 velocity-lengths behind and ahead of the ship, and keeps the
                // camera facing it.
                if (elapsed < 1)
                {
                    ParticleEffect pe = scene.GetComponent("Jump Effect") as ParticleEffect;
                    pe.AddParticle(position - (velocity * 10), velocity);
                    pe.AddParticle(position + (velocity * 10), velocity);
                    // FaceEntity.Apply takes a GameTime, so one is built with the elapsed seconds
                    // as its elapsed game time.
                    GameTime gt = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(elapsed));
                    new FaceEntity(jumpEntity).Apply(gt, cameraEntity);
                }
                else if (elapsed > 3)
                {
                    // After three seconds the scene removes itself and sets NextScene. Update
                    // performs the actual switch on its next call.
                    SceneManager.RemoveScene(SceneObject.JUMP_SCENE_OUT);
                    // UseInJump routes through the jump-in cut-scene, which then goes on to
                    // AfterJumpScene; otherwise AfterJumpScene is used at once.
                    if (GameplayObjects.UseInJump)
                    {
                        GameplayObjects.NextScene = SceneObject.JUMP_SCENE_IN;
                    }
                    else
                    {
                        if (_levels.ContainsKey(GameplayObjects.NextScene))
                        {
                            GameplayObjects.NextScene = GameplayObjects.AfterJumpScene;
                        }
                        else
                        {
                            throw new Exception("There isn't a registered level with identifier " + GameplayObjects.NextScene + ".");
                        }
                    }
                }
                else
                {
                    // Between one and three seconds: comparing Magnitude with 100 makes the FTL
                    // sound play and the speed change only once, not on every callback.
                    if (movement.Magnitude != 100f)
                    {
                        AudioManager.Play("FTL");
                        movement.Magnitude = 100f;
                    }
                }
            });

            effect.Name = "Jump Effect";
            jumpEntity.Add(effect);
            jumpEntity.Add(counter);
            // Any earlier jump-out scene is dropped before the new one is stored under the same
            // id.
            SceneManager.RemoveScene(SceneObject.JUMP_SCENE_OUT);
            SceneManager.AddScene(SceneObject.JUMP_SCENE_OUT, scene);
        }

        /// <summary>
        /// Play FTL animation to new position (in).
        /// </summary>
        void Start_FTL_Jump_In_Scene()
        {
            // CutScene mode again: no HUD and no pause or quit during the arrival.
            GameSettings.GameMode = GameMode.CutScene;
            SceneManager.StartScene(SceneObject.JUMP_SCENE_IN);
        }

        /// <summary>
        /// Support scene.
        /// An animation of FTL jump.
        /// </summary>
        void Setup_FTL_Jump_In_Scene()
        {
            // Cut-scene of the fighter arriving against _nebula8. After three seconds it hands
            // over to AfterJumpScene.
            Scene jumpScene = new Scene();
            GameplayObjects.AddEffectsToScene(jumpScene);

            Entity playerCamera = GameplayObjects.AddCameraToScene(jumpScene);
            playerCamera.Transform.Position = new Vector3(100);
            jumpScene.EnableSkybox(_nebula8);

            Entity jumpEntity = GameplayObjects.AddHumanFighterToScene(jumpScene);
            // The ship starts 6000 along z, with the camera at (100,100,100).
            jumpEntity.Transform.Position = new Vector3(0f, 0f, 6000);

            AICore counter = new AICore();
            // Starts at 200 and switches to the player's speed after one second.
            MovementBehaviour movement = new MovementBehaviour(200f);
            counter.AddBehaviour("Forward", movement);
            ParticleEffectComponent effect = new ParticleEffectComponent(delegate (Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                // After three seconds it moves on to AfterJumpScene if that id is registered, and
                // throws otherwise.
                if (elapsed > 3)
                {
                    if (_levels.ContainsKey(GameplayObjects.AfterJumpScene))
                    {
                        SceneManager.RemoveScene(SceneObject.JUMP_SCENE_IN);
                        GameplayObjects.NextScene = GameplayObjects.AfterJumpScene;
                    }
                    else
                    {
                        throw new Exception("There isn't a registered level with identifier " + GameplayObjects.NextScene + ".");
                    }
                }
                else if (elapsed > 1)
                {
                    // Between one and three seconds: player speed plus a trail of one particle per
                    // callback.
                    movement.Magnitude = GameplayObjects._PLAYER_SPEED;
                    ParticleEffect pe = jumpScene.GetComponent("Jump Effect") as ParticleEffect;
                    pe.AddParticle(position, velocity);
                }
                // Runs on every callback, so the camera keeps facing the ship through all phases.
                GameTime gt = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(elapsed));
                new FaceEntity(jumpEntity).Apply(gt, playerCamera);
            });

            effect.Name = "Jump Effect";
            jumpEntity.Add(effect);
            jumpEntity.Add(counter);
            jumpScene.AddEntity(jumpEntity);
            SceneManager.RemoveScene(SceneObject.JUMP_SCENE_IN);
            SceneManager.AddScene(SceneObject.JUMP_SCENE_IN, jumpScene);
        }

        /// <summary>
        /// Play animation of player's ship "death".
        /// </summary>
        void Start_Player_Destruction_Scene()
        {
            // HUD values are reset as the cut-scene starts.
            GameSettings.GameMode = GameMode.CutScene;
            ResetHUDValues();
            SceneManager.StartScene(SceneObject.DEATH_SCENE);
        }

        /// <summary>
        /// Support scene.
        /// An animation of player ship destruction with an explosion.
        /// </summary>
        void Setup_Player_Destruction_Scene()
        {
            // The skybox is read before the new scene is built, while the scene being left is
            // still SceneManager's current one.
            ISkybox skybox = SceneManager.GetScene(SceneManager.CurrentScene).Skybox;
            Scene scene = new Scene();
            GameplayObjects.AddEffectsToScene(scene);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            cameraEntity.Transform.Position = new Vector3(100);
            scene.Skybox = skybox;

            Entity playerShip = GameplayObjects.AddHumanFighterToScene(scene);

            ParticleEffectComponent effect = new ParticleEffectComponent(delegate (Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                // For three seconds each callback emits five explosion particles around the ship,
                // at offsets (0,10,0), (50,10,0), (0,10,50), (-50,10,0) and (0,10,-50).
                if (elapsed < 3)
                {
                    ParticleEffect pe = scene.GetComponent("Explosion") as ParticleEffect;
                    pe.AddParticle((position + new Vector3(0, 10, 0)), Vector3.Zero);
                    pe.AddParticle((position + new Vector3(50, 10, 0)), Vector3.Zero);
                    pe.AddParticle((position + new Vector3(0, 10, 50)), Vector3.Zero);
                    pe.AddParticle((position - new Vector3(50, -10, 0)), Vector3.Zero);
                    pe.AddParticle((position - new Vector3(0, -10, 50)), Vector3.Zero);
                }
                GameTime gt = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(elapsed));
                new FaceEntity(playerShip).Apply(gt, cameraEntity);
                // Multiplying by 1.01 on each callback pulls the camera away from the origin.
                // Starting from (100,100,100), 60 callbacks bring it to about (182,182,182).
                cameraEntity.Transform.Position *= 1.01f;

                // After 4.5 seconds the level is retried: NextScene becomes AfterJumpScene, which
                // was last set by whatever jump or victory code ran before.
                if (elapsed > 4.5f)
                {
                    SceneManager.RemoveScene(SceneObject.DEATH_SCENE);
                    GameplayObjects.NextScene = GameplayObjects.AfterJumpScene;
                    _deathCount++;
                    // The fifth completed death unlocks easy mode once; the EnableEasy check stops
                    // the message from reappearing, and the pause lets the message box be read.
                    if (_deathCount >= 5 && !GameSettings.EnableEasy)
                    {
                        GameSettings.EnableEasy = true;
                        MessageBox.ShowMessageBox("Easy difficulty has now been unlocked\nYou can change you difficulty\nat any time in the options menu.", ControllingPlayer);
                        SceneManager.PauseScene();
                    }
                }
                else if (elapsed > 1.5f)
                {
                    // Between 1.5 and 4.5 seconds the ship is hidden, leaving only the explosion.
                    playerShip.Visible = false;
                }
            });

            playerShip.Add(effect);
            scene.AddEntity(playerShip);
            SceneManager.RemoveScene(SceneObject.DEATH_SCENE);
            SceneManager.AddScene(SceneObject.DEATH_SCENE, scene);
        }

        /// <summary>
        /// Start animation of player's main carrier.
        /// </summary>
        void Start_Docking_Scene()
        {
            // The docking scene is started in CutScene mode like the other animations.
            GameSettings.GameMode = GameMode.CutScene;
            SceneManager.StartScene(SceneObject.DOCKING_SCENE);
        }

        /// <summary>
        /// Support scene.
        /// An animation of back docking into the main carrier.
        /// </summary>
        void Setup_Docking_Scene()
        {
            // Cut-scene of the fighter flying toward the human carrier, which takes over the
            // frame. After ten seconds it chains straight into the jump-in scene.
            Scene scene = new Scene();
            // Accumulated across frames by the player's AI closure; this is the cut-scene's only
            // clock.
            float time = 0f;

            GameplayObjects.AddEffectsToScene(scene);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            // The camera sits far out at (3000,3000,3000) so both ships fit in view.
            cameraEntity.Transform.Position = new Vector3(3000);
            scene.Skybox = SceneManager.GetScene(SceneManager.CurrentScene).Skybox;

            Entity playerShip = GameplayObjects.AddHumanFighterToScene(scene);
            Entity carriership = _humanCarrierTemplate.Clone();

            // The fighter starts above and ahead of the carrier at (0,1000,6000); the carrier sits
            // at the origin and starts disabled.
            playerShip.Transform.Position = new Vector3(0f, 1000, 6000);
            carriership.Transform.Position = new Vector3(0f, 0f, 0f);
            carriership.Enabled = false;


            AICore playerAI = new AICore();
            playerAI.AddBehaviour("Forward", new MovementBehaviour(GameplayObjects._PLAYER_SPEED));
            playerAI.AddBehaviour("Time", new Behaviour(delegate (GameTime gameTime, Entity owner)
            {
                new FaceEntity(playerShip).Apply(gameTime, cameraEntity);
                time += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // At ten seconds the docking scene removes itself and runs the jump-in setup and
                // start directly, without writing NextScene, so CurrentScene is left unchanged.
                if (time >= 10)
                {
                    SceneManager.RemoveScene(SceneObject.DOCKING_SCENE);
                    _levels[SceneObject.JUMP_SCENE_IN].SetupAndStart();
                }
                else if (time >= 3)
                {
                    // From three seconds on, the carrier is enabled and the fighter is hidden.
                    carriership.Enabled = true;
                    playerShip.Visible = false;
                }
            }));
            playerShip.Add(playerAI);

            AICore otherAI = new AICore();
            // A negative magnitude, so the carrier's movement behaviour runs backwards.
            otherAI.AddBehaviour("FW", new MovementBehaviour(-100f));
            carriership.Add(otherAI);

            scene.AddEntity(playerShip);
            scene.AddEntity(carriership);
            SceneManager.RemoveScene(SceneObject.DOCKING_SCENE);
            SceneManager.AddScene(SceneObject.DOCKING_SCENE, scene);
        }

        /// <summary>
        /// Start carrier destruction scene animation.
        /// </summary>
        void Start_Carrier_Destruction_Scene()
        {
            // CutScene mode for the victory animation.
            GameSettings.GameMode = GameMode.CutScene;
            SceneManager.StartScene(SceneObject.VICTORY_SCENE);
        }

        /// <summary>
        /// Support scene.
        /// An animation for carrier destruction.
        /// </summary>
        void Setup_Carrier_Destruction_Scene()
        {
            // Victory cut-scene: the enemy carrier explodes, and after 4.5 seconds the game
            // returns to the main menu with a message.
            Scene scene = new Scene();

            GameplayObjects.AddEffectsToScene(scene);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            cameraEntity.Transform.Position = new Vector3(150, 150, 600);
            scene.EnableSkybox(_nebula8);

            Entity carrierShip = _enemyCarrierTemplate.Clone();
            carrierShip.Transform.Position = new Vector3(0f, 0f, 0f);
            // Scaled to 50 instead of the template's 300 so the whole ship fits in front of the
            // camera at (150,150,600).
            carrierShip.Transform.Scale = new Vector3(50);

            ParticleEffectComponent effect = new ParticleEffectComponent(delegate (Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                if (elapsed < 3)
                {
                    ParticleEffect pe = scene.GetComponent("Explosion") as ParticleEffect;
                    pe.AddParticle((position + new Vector3(0, 10, 0)), Vector3.Zero);
                    pe.AddParticle((position + new Vector3(50, 10, 0)), Vector3.Zero);
                    pe.AddParticle((position + new Vector3(0, 10, 50)), Vector3.Zero);
                    pe.AddParticle((position - new Vector3(50, -10, 0)), Vector3.Zero);
                    pe.AddParticle((position - new Vector3(0, -10, 50)), Vector3.Zero);
                }
                // The same 1% per callback pull-back as the death cut-scenes.
                cameraEntity.Transform.Position *= 1.01f;
                if (elapsed > 4.5f)
                {
                    // Returns to the main menu. The first win unlocks the very hard difficulty; if
                    // that is already unlocked, a separate message is shown only when Difficulty
                    // equals 3.
                    ScreenManager.Load(false, null, new MainBackground(), new StartSplash());
                    if (!GameSettings.EnableVeryHard)
                    {
                        MessageBox.ShowMessageBox("CONGRATULATIONS YOU WON\n\nYou can now access the Psychopath difficulty", ControllingPlayer);
                        GameSettings.EnableVeryHard = true;
                    }
                    else if (GameSettings.Difficulty == 3)
                    {
                        MessageBox.ShowMessageBox("CONGRATULATIONS YOU WON ON THE HARDEST DIFFICULTY!!!\n\nThank you for playing", ControllingPlayer);
                    }
                }
                else if (elapsed > 1.5f)
                {
                    // The carrier disappears at 1.5 seconds and leaves only the explosion.
                    carrierShip.Visible = false;
                }
            });

            carrierShip.Add(effect);
            scene.AddEntity(carrierShip);
            SceneManager.RemoveScene(SceneObject.VICTORY_SCENE);
            SceneManager.AddScene(SceneObject.VICTORY_SCENE, scene);
        }

        /// <summary>
        /// Play player's ship destruction animation
        /// </summary>
        void Start_Survival_Death_Scene()
        {
            // CutScene mode for the end of a survival run.
            GameSettings.GameMode = GameMode.CutScene;
            SceneManager.StartScene(SceneObject.DEATH_SCENE_WAVE);
        }

        /// <summary>
        /// Support scene.
        /// An animation of player ship destruction with an explosion.
        /// </summary>
        void Setup_Survival_Death_Scene()
        {
            // Survival end screen: the same explosion as the story death scene, but it always ends
            // the run and reports WaveCounter instead of retrying a level.
            Scene scene = new Scene();
            GameplayObjects.AddEffectsToScene(scene);

            Entity cameraEntity = GameplayObjects.AddCameraToScene(scene);
            cameraEntity.Transform.Position = new Vector3(100);
            scene.EnableSkybox(_nebula8);

            Entity playerShip = GameplayObjects.AddHumanFighterToScene(scene);

            ParticleEffectComponent effect = new ParticleEffectComponent(delegate (Entity owner, float elapsed, Vector3 position, Vector3 velocity)
            {
                if (elapsed < 3)
                {
                    ParticleEffect pe = scene.GetComponent("Explosion") as ParticleEffect;
                    pe.AddParticle((position + new Vector3(0, 10, 0)), Vector3.Zero);
                    pe.AddParticle((position + new Vector3(50, 10, 0)), Vector3.Zero);
                    pe.AddParticle((position + new Vector3(0, 10, 50)), Vector3.Zero);
                    pe.AddParticle((position - new Vector3(50, -10, 0)), Vector3.Zero);
                    pe.AddParticle((position - new Vector3(0, -10, 50)), Vector3.Zero);
                }
                GameTime gt = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(elapsed));
                new FaceEntity(playerShip).Apply(gt, cameraEntity);
                cameraEntity.Transform.Position *= 1.01f;

                if (elapsed > 4.5f)
                {
                    // After 4.5 seconds it goes back to the main menu and shows how many waves
                    // were reached.
                    ScreenManager.Load(false, null, new MainBackground(), new StartSplash());
                    MessageBox.ShowMessageBox("CONGRATULATIONS you survived " + GameplayObjects.WaveCounter + " waves. Can you do better?", ControllingPlayer);
                }
                else if (elapsed > 1.5f)
                {
                    playerShip.Visible = false;
                }
            });

            playerShip.Add(effect);
            scene.AddEntity(playerShip);
            SceneManager.RemoveScene(SceneObject.DEATH_SCENE_WAVE);
            SceneManager.AddScene(SceneObject.DEATH_SCENE_WAVE, scene);
        }
        #endregion

        #region Encouter scene setups for reuse
        /// <summary>
        /// used to setup default carrier ship entity with parts based collider
        /// </summary>
        /// <param name="carrierShip">carrier ship entity</param>
        /// <returns>Attached collider</returns>
        CompositeCollider AddCarrierShipCollider(Entity carrierShip)
        {
            // Five named sub-colliders along the hull axis, from "Engines" at z -10 to "Hanger" at
            // z 12, tagged EnemyCapital. No collision handler is attached here, so hits on this
            // carrier have no effect.
            CompositeCollider cl = new CompositeCollider();
            cl.Tag = IFFTag.EnemyCapital;
            cl.AddSubCollider("Engines", new Vector3(0f, 1f, -10f), 5.5f);
            cl.AddSubCollider("Back", new Vector3(0f, 1f, -5f), 5.5f);
            cl.AddSubCollider("Middle", new Vector3(0f, 0.5f, 0f), 5f);
            cl.AddSubCollider("Front", new Vector3(0f, 0.5f, 5f), 5f);
            cl.AddSubCollider("Hanger", new Vector3(0f, 3f, 12f), 2.5f);
            carrierShip.Add(cl);
            return cl;
        }

        /// <summary>
        /// Used to setup default broken carrier ship entity.
        /// </summary>
        /// <param name="brokenCarrierShip">carrier ship entity</param>
        /// <returns>Attached collider</returns>
        CompositeCollider AddBrokenCarrierShipCollider(Entity brokenCarrierShip)
        {
            // The same five parts as AddCarrierShipCollider; only "Hanger" differs, at y -3
            // instead of 3 and with a third argument of 5 instead of 2.5.
            CompositeCollider cl = new CompositeCollider();
            cl.Tag = IFFTag.EnemyCapital;
            cl.AddSubCollider("Engines", new Vector3(0f, 1f, -10f), 5.5f);
            cl.AddSubCollider("Back", new Vector3(0f, 1f, -5f), 5.5f);
            cl.AddSubCollider("Middle", new Vector3(0f, 0.5f, 0f), 5f);
            cl.AddSubCollider("Front", new Vector3(0f, 0.5f, 5f), 5f);
            cl.AddSubCollider("Hanger", new Vector3(0f, -3f, 12f), 5f);
            brokenCarrierShip.Add(cl);
            return cl;
        }

        /// <summary>
        /// used to setup default carrier ship entity with parts based collider
        /// </summary>
        /// <param name="cruiserEntity">carrier ship entity</param>
        /// <returns>Attached collider</returns>
        CompositeCollider AddEnemyCruiserCollider(Entity cruiserEntity, bool allowDestruction)
        {
            // 38 sub-colliders tagged EnemyCruiser. Their names matter because the damage handler
            // scores hits by the substrings Bridge, Cannon, Engine, Tail and Wing.
            CompositeCollider cl = new CompositeCollider();
            cl.Tag = IFFTag.EnemyCruiser;
            cl.AddSubCollider("Cannon_TipRight", new Vector3(-1.25f, -1.5f, -9.75f), 1.5f);
            cl.AddSubCollider("Cannon_TipLeft", new Vector3(1.25f, -1.5f, -9.75f), 1.5f);
            cl.AddSubCollider("Cannon_FrontRight", new Vector3(-1.0f, -1.25f, -7.5f), 1.5f);
            cl.AddSubCollider("Cannon_FrontLeft", new Vector3(1.0f, -1.25f, -7.5f), 1.5f);
            cl.AddSubCollider("Cannon_MiddleRight", new Vector3(-0.75f, -1.25f, -5.25f), 1.5f);
            cl.AddSubCollider("Cannon_MiddleLeft", new Vector3(0.75f, -1.25f, -5.25f), 1.5f);
            cl.AddSubCollider("Cannon_BackRight", new Vector3(-0.5f, -1.25f, -3f), 1.5f);
            cl.AddSubCollider("Cannon_BackLeft", new Vector3(0.5f, -1.25f, -3.0f), 1.5f);
            cl.AddSubCollider("Cannon_Base", new Vector3(0f, -0.75f, -0.5f), 1.5f);
            cl.AddSubCollider("Bridge", new Vector3(0f, 0f, 1.5f), 1.5f);
            cl.AddSubCollider("Secondary_Engine", new Vector3(0f, 0f, 3.5f), 1.5f);
            cl.AddSubCollider("Primary_Engine", new Vector3(0f, -0.85f, 5.5f), 0.75f);
            cl.AddSubCollider("Lower_Tail_1", new Vector3(0f, -0.2f, 6.5f), 0.4f);
            cl.AddSubCollider("Lower_Tail_2", new Vector3(0f, -0.2f, 7.5f), 0.4f);
            cl.AddSubCollider("Lower_Tail_3", new Vector3(0f, -0.2f, 8.5f), 0.4f);
            cl.AddSubCollider("Lower_Tail_4", new Vector3(0f, -0.2f, 9.5f), 0.4f);
            cl.AddSubCollider("Lower_Tail_5", new Vector3(0f, -0.2f, 10.5f), 0.4f);
            cl.AddSubCollider("Lower_Tail_6", new Vector3(0f, -0.2f, 11.5f), 0.4f);
            cl.AddSubCollider("Upper_Tail_1", new Vector3(0f, 1.3f, 4.5f), 0.25f);
            cl.AddSubCollider("Upper_Tail_2", new Vector3(0f, 1.3f, 5f), 0.25f);
            cl.AddSubCollider("Upper_Tail_3", new Vector3(0f, 1.3f, 5.5f), 0.25f);
            cl.AddSubCollider("Upper_Tail_4", new Vector3(0f, 1.3f, 6f), 0.25f);
            cl.AddSubCollider("Upper_Tail_5", new Vector3(0f, 1.3f, 6.5f), 0.25f);
            cl.AddSubCollider("Upper_Tail_6", new Vector3(0f, 1.3f, 7f), 0.25f);
            cl.AddSubCollider("Upper_Tail_7", new Vector3(0f, 1.3f, 7.5f), 0.25f);
            cl.AddSubCollider("Upper_Tail_8", new Vector3(0f, 1.3f, 8f), 0.25f);
            cl.AddSubCollider("Right_Wing_1", new Vector3(2f, -0.5f, 1.5f), 1.0f);
            cl.AddSubCollider("Right_Wing_2", new Vector3(3f, -0.7f, 0.5f), 0.9f);
            cl.AddSubCollider("Right_Wing_3", new Vector3(4f, -0.9f, -0.5f), 0.8f);
            cl.AddSubCollider("Right_Wing_4", new Vector3(4.75f, -1.1f, -1.5f), 0.7f);
            cl.AddSubCollider("Right_Wing_5", new Vector3(5.25f, -1.5f, -2.5f), 0.6f);
            cl.AddSubCollider("Right_Wing_6", new Vector3(5.75f, -1.9f, -3.5f), 0.5f);
            cl.AddSubCollider("Left_Wing_1", new Vector3(-2f, -0.5f, 1.5f), 1.0f);
            cl.AddSubCollider("Left_Wing_2", new Vector3(-3f, -0.7f, 0.5f), 0.9f);
            cl.AddSubCollider("Left_Wing_3", new Vector3(-4f, -0.9f, -0.5f), 0.8f);
            cl.AddSubCollider("Left_Wing_4", new Vector3(-4.75f, -1.1f, -1.5f), 0.7f);
            cl.AddSubCollider("Left_Wing_5", new Vector3(-5.25f, -1.5f, -2.5f), 0.6f);
            cl.AddSubCollider("Left_Wing_6", new Vector3(-5.75f, -1.9f, -3.5f), 0.5f);
            
            // Scene 5 passes false, so its cruiser has no damage handler; scene 8 passes true.
            if (allowDestruction)
            {
                cl.OnCollisionEnter += delegate (Collider collider, Collider other)
                {
                    // EnemyStatistics is looked up by key on the carrier. If it is missing, or the
                    // collider isn't composite, the first collision hides and disables the carrier
                    // at once.
                    EnemyStatistics stats = collider.Parent["EnemyStatistics"] as EnemyStatistics;
                    CompositeCollider composite = collider as CompositeCollider;
                    if (stats != null && composite != null)
                    {
                        // CurrentlyColliding lists the names of the touching sub-colliders; null
                        // entries are skipped.
                        string[] cols = composite.CurrentlyColliding;
                        int hitValue = 0;
                        for (int i = 0; i < cols.Length; i++)
                        {
                            if (cols[i] != null)
                            {
                                // Points per part are Bridge 20, Engine 15, Cannon 10, and Tail or
                                // Wing 5. The first matching test wins, so "Cannon_Base" scores
                                // 10, and one contact touching "Cannon_Base" and "Bridge" together
                                // adds 30.
                                if (cols[i].Contains("Bridge"))
                                {
                                    hitValue += 20;
                                }
                                else if (cols[i].Contains("Cannon"))
                                {
                                    hitValue += 10;
                                }
                                else if (cols[i].Contains("Engine"))
                                {
                                    hitValue += 15;
                                }
                                else if (cols[i].Contains("Tail"))
                                {
                                    hitValue += 5;
                                }
                                else if (cols[i].Contains("Wing"))
                                {
                                    hitValue += 5;
                                }
                            }
                        }
                        stats.NumHits += hitValue;
                        // The threshold grows with difficulty: 5000 at Difficulty 0, 10000 at 1,
                        // 20000 at 3. At Difficulty 1 with only cannon hits of 10 points, that is
                        // 1000 scoring contacts.
                        int maxHits = 5000 + (GameSettings.Difficulty * 5000);
                        HUD.EnemyDamage = stats.NumHits;
                        HUD.EnemyDamageMax = maxHits;
                        HUD.ShowEnemyDamage = true;

                        // Reaching the threshold queues the victory cut-scene through NextScene,
                        // hides the carrier and turns off the enemy damage bar.
                        if (stats.NumHits >= maxHits)
                        {
                            GameplayObjects.NextScene = SceneObject.VICTORY_SCENE;
                            GameplayObjects.AfterJumpScene = SceneObject.SCENE_8;
                            collider.Parent.Visible = false;
                            collider.Parent.Enabled = false;
                            HUD.ShowEnemyDamage = false;
                        }
                    }
                    else
                    {
                        collider.Parent.Visible = false;
                        collider.Parent.Enabled = false;
                        HUD.ShowEnemyDamage = false;
                    }

                    // Damage is added for any collider that enters, but only bolts and missiles
                    // are switched off afterwards, which consumes them.
                    if (other.Parent.Name.Equals("Bolt") || other.Parent.Name.Equals("Missile"))
                    {
                        other.Parent.Enabled = false;
                        other.Parent.Visible = false;
                    }
                };
            }

            cruiserEntity.Add(cl);
            return cl;
        }

        /// <summary>
        /// Used to setup the AI for enemy carrier ship
        /// </summary>
        /// <param name="cruiserEntity">Enemy cruiser</param>
        /// <param name="drones">List of drones</param>
        /// <returns></returns>
        AICore AddEnemyCruiserAI(Entity cruiserEntity, Entity[] drones)
        {
            AICore cruiserAI = new AICore();
            // et and enemyDroneCount are captured by the closures and persist across updates for
            // this one carrier.
            float et = 0f;
            int enemyDroneCount = 0; //Invisible drones = available

            cruiserAI.AddBehaviour("Movement", new MovementBehaviour(_ENEMY_CARRIER_SPEED));
            // Re-centres the level bounds on the carrier every update, ±10000 in x and z and ±5000
            // in y. Example: a carrier at (0,0,-10000) gives x -10000..10000 and z -20000..0.
            cruiserAI.AddBehaviour("Bounds", new Behaviour(delegate (GameTime gt, Entity own)
            {
                Vector3 pos = own.Transform.Position;
                Vector3 range = new Vector3(10000, 5000, 10000);
                GameSettings.LevelBounds = new BoundingBox(pos - range, pos + range);
            }));
            cruiserAI.AddBehaviour("Spawn", new Behaviour(delegate (GameTime gt, Entity own)
            {
                et += (float)gt.ElapsedGameTime.TotalSeconds;
                // The interval is 10 seconds at Difficulty 0, 8 at 1, 6 at 2 and 4 at 3.
                int spawnInterval = (10 - ((GameSettings.Difficulty) * 2));
                if (et >= spawnInterval)
                {
                    // Subtracting rather than zeroing keeps the overshoot: et 8.3 against an
                    // interval of 8 leaves 0.3 toward the next release.
                    et -= spawnInterval;
                    int droneCount = 0;
                    // Each release continues where the last one stopped and takes at most ten
                    // drones. With scene 8's 50 drones, five releases use them all, and later
                    // intervals release nothing.
                    for (int i = enemyDroneCount; i < drones.Length; i++)
                    {
                        // Drones alternate sides, even ones at (+500,-250,+1000) from the carrier
                        // and odd ones at (-500,-250,+1000). The offset is added in world axes and
                        // does not follow the carrier's rotation.
                        Vector3 offset = droneCount % 2 == 0 ? new Vector3(500, -250, 1000) : new Vector3(-500, -250, 1000);
                        Vector3 target = own.Transform.Position + offset;
                        drones[i].Enabled = true;
                        drones[i].Visible = true;
                        drones[i].Transform.Position = target;
                        droneCount++;
                        enemyDroneCount++;
                        if (droneCount >= 10)
                        {
                            break;
                        }
                    }
                }
            }));

            cruiserEntity.Add(cruiserAI);
            return cruiserAI;
        }

        /// <summary>
        /// Releases drones from an array in batches on a timer that runs on the waypoint's AICore;
        /// survival scene 9 uses it.
        /// </summary>
        AICore AddDroneSpawnAI(Entity waypoint, Entity[] drones, int waveSize)
        {
            // If the waypoint already has an AICore, the spawn behaviour is added to it instead of
            // a second core being attached.
            AICore spawnAI = waypoint["AICore"] as AICore;
            if (spawnAI == null)
            {
                spawnAI = new AICore();
                waypoint.Add(spawnAI);
            }
            float et = 0f;
            int nextDrone = 0;
            spawnAI.AddBehaviour("Spawn", new Behaviour(delegate (GameTime gt, Entity own)
            {
                et += (float)gt.ElapsedGameTime.TotalSeconds;
                // 20 seconds at Difficulty 0, down to 14 at Difficulty 3.
                int spawnInterval = 20 - (GameSettings.Difficulty * 2);
                if (et >= spawnInterval)
                {
                    et -= spawnInterval;
                    int start = nextDrone;
                    // Math.Min cuts the last batch at the end of the array. Once nextDrone reaches
                    // drones.Length the loop no longer runs, so extra intervals do nothing.
                    for (int i = start; i < Math.Min(start + waveSize, drones.Length); i++)
                    {
                        drones[i].Enabled = true;
                        drones[i].Visible = true;
                        nextDrone++;
                    }
                }
            }));

            return spawnAI;
        }

        /// <summary>
        /// Same batching as AddDroneSpawnAI but with a longer period; open-world scene 3 uses it.
        /// </summary>
        AICore AddDroneSpawnAIOpenworld(Entity waypoint, Entity[] drones, int waveSize)
        {
            AICore spawnAI = waypoint["AICore"] as AICore;
            if (spawnAI == null)
            {
                spawnAI = new AICore();
                waypoint.Add(spawnAI);
            }
            float et = 0f;
            int nextDrone = 0;
            spawnAI.AddBehaviour("Spawn", new Behaviour(delegate (GameTime gt, Entity own)
            {
                et += (float)gt.ElapsedGameTime.TotalSeconds;
                // 30 seconds at Difficulty 0, down to 24 at Difficulty 3.
                int spawnInterval = 30 - (GameSettings.Difficulty * 2);
                if (et >= spawnInterval)
                {
                    et -= spawnInterval;
                    int start = nextDrone;
                    for (int i = start; i < Math.Min(start + waveSize, drones.Length); i++)
                    {
                        drones[i].Enabled = true;
                        drones[i].Visible = true;
                        nextDrone++;
                    }
                }
            }));

            return spawnAI;
        }

        void SetupGlobalContent()
        {
            // Loads the shared shaders, skyboxes, carrier templates and HUD that every scene setup
            // relies on; Load calls it before registering any level.
            Effect tempEffect = _contentManager.Load<Effect>("Effects\\InstancedModel");
            // ContentManager returns one shared instance per asset, so each overlay effect is
            // cloned; that lets the drone glow and cruiser glow textures be set without
            // overwriting each other.
            Effect overlayInstance = _contentManager.Load<Effect>("Effects\\OverlayInstancedModel").Clone();
            overlayInstance.Parameters["OverlayTexture"].SetValue(_contentManager.Load<Texture2D>("Textures\\Drone_glow"));
            Effect overlayEnemyCarrier = _contentManager.Load<Effect>("Effects\\OverlayInstancedModel").Clone();
            overlayEnemyCarrier.Parameters["OverlayTexture"].SetValue(_contentManager.Load<Texture2D>("Textures\\Enemy_Cruiser_Glow"));
            Effect effectAmbiantaBase = _contentManager.Load<Effect>("Effects\\InstanceAmbiantLighting").Clone();
            Effect effectBolt = _contentManager.Load<Effect>("Effects\\BoltInstanceAmbiantLighting").Clone();

            // Scenes pick their skybox through these fields. _nebula6 loads the same "Nebula1"
            // asset as _nebula1, and _nebula7 loads "Nebula6".
            _nebula1 = _contentManager.Load<TextureCube>("Textures\\Nebula1");
            _nebula2 = _contentManager.Load<TextureCube>("Textures\\Nebula2");
            _nebula3 = _contentManager.Load<TextureCube>("Textures\\Nebula3");
            _nebula4 = _contentManager.Load<TextureCube>("Textures\\Nebula4");
            _nebula5 = _contentManager.Load<TextureCube>("Textures\\Nebula5");
            _nebula6 = _contentManager.Load<TextureCube>("Textures\\Nebula1");
            _nebula7 = _contentManager.Load<TextureCube>("Textures\\Nebula6");
            _nebula8 = _contentManager.Load<TextureCube>("Textures\\Nebula8");

            // All three templates share scale 300 and the ambient-lighting effect; scenes clone
            // them and then set their position and visibility.
            _humanCarrierTemplate = new Entity();
            _humanCarrierTemplate.Transform.Scale = new Vector3(300);
            _humanCarrierTemplate.Name = "Carrier";
            ModelRenderer rendCarrier = new ModelRenderer();
            CustomModel mdlCarrier = new CustomModel("Models\\capital_finished");
            mdlCarrier.SetModelEffect(_contentManager.Load<Effect>("Effects\\AmbiantLighting"), true);
            rendCarrier.Set(mdlCarrier);
            _humanCarrierTemplate.Add(rendCarrier);
            // The human template carries its composite collider from the start; scene 4 also calls
            // AddCarrierShipCollider on its clone.
            AddCarrierShipCollider(_humanCarrierTemplate);

            _brokenCarrierTemplate = new Entity();
            _brokenCarrierTemplate.Transform.Scale = new Vector3(300);
            _brokenCarrierTemplate.Name = "Broken_Carrier";
            ModelRenderer rendCarrierBroken = new ModelRenderer();
            CustomModel mdlCarrierBroken = new CustomModel("Models\\broken_capital");
            mdlCarrierBroken.SetModelEffect(_contentManager.Load<Effect>("Effects\\AmbiantLighting"), true);
            rendCarrierBroken.Set(mdlCarrierBroken);
            _brokenCarrierTemplate.Add(rendCarrierBroken);
            AddBrokenCarrierShipCollider(_brokenCarrierTemplate);

            _enemyCarrierTemplate = new Entity();
            _enemyCarrierTemplate.Transform.Scale = new Vector3(300);
            _enemyCarrierTemplate.Name = "Enemy_Carrier";
            ModelRenderer rendEnemyCarrier = new ModelRenderer();
            CustomModel mdlEnemyCarrier = new CustomModel("Models\\Enemy_Cruiser");
            mdlEnemyCarrier.SetModelEffect(_contentManager.Load<Effect>("Effects\\AmbiantLighting"), true);
            rendEnemyCarrier.Set(mdlEnemyCarrier);
            _enemyCarrierTemplate.Add(rendEnemyCarrier);
            // EnemyStatistics is what AddEnemyCruiserCollider's damage handler looks up to count
            // hits on enemy carriers.
            _enemyCarrierTemplate.Add(new EnemyStatistics());
            // The HUD is created here, which is why Load may only call _hud.Load after this
            // method.
            _hud = new HUD();
            ResetHUDValues();
        }

        /// <summary>
        /// resets the hud
        /// </summary>
        public void ResetHUDValues()
        {
            // Zeroes the counters, refills hull and shield to their maxima, restarts the
            // out-of-bounds countdown at 10 and empties the message queue, so anything queued
            // before a call is lost.
            HUD.BlastersSpent = 0;
            HUD.BoostersSpent = 0;
            HUD.EnemyDamage = 0;
            HUD.HullStrength = HUD.HullMaximum;
            HUD.MissilesFired = 0;
            HUD.OobCountdown = 10f;
            HUD.PlayerOutOfBounds = false;
            HUD.ShieldStrength = HUD.ShieldMaximum;
            HUD.ShowEnemyDamage = false;
            HUD.ClearMessageQueue();
        }

        /// <summary>
        /// Add Behaviour for Level Change.
        /// </summary>
        /// <param name="playerEntity"></param>
        /// <param name="nextScene"></param>
        public void AddCountdownJumpBehaviour(Entity playerEntity, int nextScene)
        {
            // Only entities whose name contains "Player" get the countdown; for any other entity
            // the call does nothing.
            if (playerEntity.Name.Contains(("Player")))
            {
                AICore playerCore = playerEntity["AICore"] as AICore;
                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-1"), 2);
                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-2"), 1);
                // Without an AICore on the player, only the two opening messages are queued and no
                // jump ever happens.
                if (playerCore != null)
                {
                    // The "JUMP!!!" key guards against a second countdown stacking up if another
                    // handler calls this while one is already running.
                    if (playerCore["JUMP!!!"] == null)
                    {
                        // Timeline: et starts at -1, so message 0-3 appears after 1 second. Each
                        // later step moves et back by 0.5 against a threshold raised by 1, which
                        // makes it fire 1.5 seconds after the previous one: 0-4 at 2.5s, 0-5 at
                        // 4s, 0-6 at 5.5s, 0-7 at 7s, and the jump at 8.5s.
                        float et = -1f;
                        int lastMessage = 5;
                        playerCore.AddBehaviour("JUMP!!!", new Behaviour(delegate (Microsoft.Xna.Framework.GameTime gameTime, Entity owner)
                        {
                            et += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (et > 0 && lastMessage == 5)
                            {
                                lastMessage = 4;
                                et = -0.5f;
                                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-3"), 1);
                            }
                            else if (et > 1 && lastMessage == 4)
                            {
                                lastMessage = 3;
                                et = 0.5f;
                                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-4"), 1);
                            }
                            else if (et > 2 && lastMessage == 3)
                            {
                                lastMessage = 2;
                                et = 1.5f;
                                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-5"), 1);
                            }
                            else if (et > 3 && lastMessage == 2)
                            {
                                lastMessage = 1;
                                et = 2.5f;
                                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-6"), 1);
                            }
                            else if (et > 4 && lastMessage == 1)
                            {
                                lastMessage = 0;
                                et = 3.5f;
                                HUD.QueueMessage(_contentManager.Load<Texture2D>("Messages\\0-7"), 1);
                            }
                            else if (et > 5 && lastMessage == 0)
                            {
                                // The final branch sets the same three values again on every later
                                // frame; Update switches scenes on the first of them.
                                GameplayObjects.PreviousScene = GameplayObjects.CurrentScene;
                                GameplayObjects.NextScene = SceneObject.JUMP_SCENE_OUT;
                                GameplayObjects.AfterJumpScene = nextScene;
                            }
                        }));
                    }
                }
            }
        }
        #endregion
    }
}
