using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalmeVo.Framework
{
    /// <summary>
    /// Single instance created by Initialise; the static members return false, null or 0 until
    /// then.
    /// </summary>
    public sealed class SceneManager : DrawableGameComponent
    {
        #region Field Region

        private static SceneManager _instance;

        private bool _active;
        private int _currentScene;

        private Dictionary<int, Scene> _sceneList;

        private bool _visible;

        #endregion

        #region Property Region

        /// <summary>
        /// Throws a NullReferenceException if Initialise has not been called, because ParentGame is
        /// null.
        /// </summary>
        public static ContentManager ContentManager { get { return SceneManager.ParentGame.Content; } }

        /// <summary>
        /// Gets the id of the current Scene being updated and drawn.
        /// </summary>
        public static int CurrentScene { get { return _instance != null ? _instance._currentScene : 0;} }
        /// <summary>
        /// Gets the reference to the graphics device created by game instance.
        /// </summary>
        public static GraphicsDevice GraphicsDevice { get { return SceneManager.ParentGame.GraphicsDevice; } }

        public static bool IsActive
        {
            get
            {
                if (_instance == null) { return false; }

                // A value of -1 means no scene has been started, or the current one was removed or
                // cleared.
                if (_instance._currentScene < 0) { return false; }

                // Both flags also report false while the game window is inactive, whatever the
                // pause and hide state.
                if (!ParentGame.IsActive) { return false; }

                return _instance._active;
            }
        }

        public static bool IsVisible
        {
            get
            {
                if (_instance == null) { return false; } 

                if (_instance._currentScene < 0) { return false; }

                if (!ParentGame.IsActive) { return false; }

                return _instance._visible;
            }
        }

        /// <summary>
        /// Gets the Game this DrawableGameComponent is attached to.
        /// </summary>
        public static Game ParentGame { get { return _instance != null ? _instance.Game : null; } }

        #endregion

        #region Constructor Region

        private SceneManager(Game game)
            : base(game)
        {
            // Drawn first among the game's components that share the default order.
            DrawOrder = 0;

            _active = true;
            // Scene ids start at 1, so -1 never matches a registered scene.
            _currentScene = -1;

            _sceneList = new Dictionary<int, Scene>();

            _visible = true;
        }

        #endregion

        #region Method Region

        #region Public Method Region

        /// <summary>
        /// Draws the scenes
        /// </summary>
        /// <param name="gameTime">Snapshot of the timing values</param>
        public override void Draw(GameTime gameTime)
        {
            if (_visible)
            {
                if (_sceneList.ContainsKey(_currentScene))
                {
                    _sceneList[_currentScene].Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Updates the scenes
        /// </summary>
        /// <param name="gameTime">Snapshot of the timing values</param>
        public override void Update(GameTime gameTime)
        {
            if (_active)
            {
                if (_sceneList.ContainsKey(_currentScene))
                {
                    _sceneList[_currentScene].Update(gameTime);
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Adds a <see cref="Scene"/> to the Scene Manager
        /// </summary>
        /// <param name="identifier">int - id of the Scene</param>
        /// <param name="scene">Scene - instance of the scene to add</param>
        /// <returns>bool - True if Scene is added, otherwise false</returns>
        public static bool AddScene(int identifier, Scene scene)
        {
            if (_instance == null) { return false; }

            // Ids must be positive and unique. Zero is refused because CurrentScene returns 0 when
            // there is no instance.
            if (identifier <= 0 || _instance._sceneList.ContainsKey(identifier)) { return false; }

            _instance._sceneList.Add(identifier, scene);
            scene.Identifier = identifier;
            // Content is loaded at registration time, not when the scene is started.
            scene.LoadContent(ContentManager, GraphicsDevice);
            return true;
        }

        /// <summary>
        /// Removes all Scenes from the SceneManager
        /// </summary>
        /// <returns>bool - True if all Scenes are removed, otherwise false</returns>
        public static bool Clear()
        {
            if (_instance == null) { return false; }

            foreach (var scene in _instance._sceneList.Values)
            {
                // Each scene is cleared before the dictionary is emptied, so scenes release their
                // contents.
                scene.Clear();
            }
            _instance._currentScene = -1;
            _instance._sceneList.Clear();
            return true;
        }

        /// <summary>
        /// Returns a <see cref="Scene"/> based upon its id
        /// </summary>
        /// <param name="identifier">int - id of the Scene to retrieve</param>
        /// <returns>Scene - reference to the retrieved Scene, null</returns>
        public static Scene GetScene(int identifier)
        {
            return _instance != null && _instance._sceneList.ContainsKey(identifier) ? _instance._sceneList[identifier] : null;
        }

        /// <summary>
        /// Hides the current Scene from being drawn
        /// </summary>
        /// <returns>bool - True if Scene is hidden, otherwise false</returns>
        public static bool HideScreen()
        {
            if (_instance == null) { return false; }

            _instance._visible = false;
            return true;
        }

        /// <summary>
        /// Creates a new instance of the Scene Manager and initialise it
        /// </summary>
        /// <param name="game">Game - the Game instance</param>
        public static void Initialise(Game game)
        {
            // A second call is ignored, and the original Game is kept.
            if (_instance != null) { return; }

            _instance = new SceneManager(game);

            // Adding to Game.Components makes XNA call Update and Draw every frame.
            game.Components.Add(_instance);
        }

        /// <summary>
        /// Pauses the current Scene from updating
        /// </summary>
        /// <returns>bool - True if Scene is paused, otherwise false</returns>
        public static bool PauseScene()
        {
            if (_instance == null) { return false; }

            _instance._active = false;
            return true;
        }

        /// <summary>
        /// Removes a <see cref="Scene"/> based upon its id
        /// </summary>
        /// <param name="identifier">int - id of the Scene to remove</param>
        /// <returns>bool - True if Scene is removed, otherwise false</returns>
        public static bool RemoveScene(int identifier)
        {
            if (_instance == null) { return false; }

            if (_instance._sceneList.ContainsKey(identifier))
            {
                var scene = _instance._sceneList[identifier];
                scene.Clear();

                // Removing the running scene leaves nothing to update or draw until another
                // StartScene call.
                if (identifier == _instance._currentScene) { _instance._currentScene = -1; }

                return _instance._sceneList.Remove(identifier);
            }

            return false;
        }

        /// <summary>
        /// Resumes the current Scene being updated
        /// </summary>
        /// <returns>bool - True is Scene is resumed, otherwise false</returns>
        public static bool ResumeScene()
        {
            if (_instance == null) { return false; }

            _instance._active = true;
            return true;
        }

        /// <summary>
        /// Shows the current Scene
        /// </summary>
        /// <returns>bool - True if Scene is visible, otherwise false</returns>
        public static bool ShowScreen()
        {
            if (_instance == null) { return false; }

            _instance._visible = true;
            return true;
        }

        /// <summary>
        /// Sets the current Scene based upon its id
        /// </summary>
        /// <param name="identifier">int - id of the Scene to set as current</param>
        /// <returns>bool - True if the new Scene is set to current, otherwise false</returns>
        public static bool StartScene(int identifier)
        {
            if (_instance == null) { return false; }

            if (_instance._sceneList.ContainsKey(identifier))
            {
                // Does not reset the pause or hide flags; they carry over to the new scene.
                _instance._currentScene = identifier;
                return true;
            }

            return false;
        }

        #endregion

        #endregion
    }
}
