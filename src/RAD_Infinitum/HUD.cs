/*
 * Runs the in-game heads-up display: hull, shield, blaster and boost bars, missile counters, a
 * top-down radar, an aiming crosshair, timed message images and an out-of-bounds warning.
 * Constructing a HUD stores it in a static field, and other code reads and writes its values
 * through the static properties and message methods. Load must run once to build the textures,
 * fonts and screen rectangles before Draw is used. While the scene manager is active, Update
 * advances the recharge, drain, countdown and message timers, and at each refresh interval it
 * copies scene entity positions into four lists. Draw then renders everything from that state in
 * one immediate-mode sprite batch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalmeVo.Framework;
using TalmeVo.Framework.Graphics.Primitives;

namespace RAD_Infinitum
{
    public class HUD
    {
        /// <summary>
        /// During a map refresh, each name in these arrays is passed to GetNamedEntity. The
        /// positions of the enabled, visible results go into the matching radar list, and that list
        /// sets the marker colour. "Player" in FriendlyNames is read as the player and is not added
        /// as a friendly.
        /// </summary>
        public static readonly string[] EnemyNames = { "Enemy", "Drone", "Fighter", "MotherShip" };
        public static readonly string[] FriendlyNames = { "Player", "Friendly" };
        public static readonly string[] ObjectiveNames = { "Objective", "Waypoint" };
        public static readonly string[] OtherNames = { "Missile", "Asteroid", "Entity", "Mine", "Broken" };
        private static HUD _instance; // singleton
        /// <summary>
        /// Set on every Update. While it is null, Draw returns before drawing anything, which
        /// includes frames before the first Update.
        /// </summary>
        private Entity _cameraEntity;
        private Texture2D _underlay;
        private Texture2D _targetLock;
        private Texture2D _innerCross;
        private Texture2D _outerCross;
        private Texture2D _outOfBounds;
        private Texture2D _missileCounter;
        /// <summary>
        /// Gives the crosshair its forward direction; when it is null the crosshair is skipped.
        /// </summary>
        private Entity _playerEntity;

        #region Draw
        private GraphicsDevice _graphicsDevice;
        private SpriteFont _spriteFont14;
        private SpriteFont _spriteFont20;
        private SpriteBatch _spriteBatch;
        /// <summary>
        /// Full screen bounds taken in Load; the out-of-bounds overlay and the underlay are
        /// stretched over it.
        /// </summary>
        private Rectangle _viewport;
        /// <summary>
        /// The inner 80% of the viewport, with a 10% margin on each side; most HUD elements are
        /// laid out against it.
        /// </summary>
        private Rectangle _viewportSafeArea;
        private Texture2D _circle;
        private Texture2D _square;
        private Texture2D _triangle;
        private Texture2D _line;
        private Texture2D _mapBackground;
        /// <summary>
        /// Screen point that stands for the player on the radar; every marker and boundary corner
        /// is placed relative to it.
        /// </summary>
        private Vector2 _centreCoordinates;
        /// <summary>
        /// Seconds counted toward the next radar refresh, with leftover time carried over between
        /// refreshes.
        /// </summary>
        private float _mapElapsedTime;
        /// <summary>
        /// World positions captured at the last refresh. Draw reads these and not the scene, so
        /// markers move in steps of the refresh interval.
        /// </summary>
        private List<Vector3> _enemyList;
        private List<Vector3> _friendlyList;
        private List<Vector3> _objectiveList;
        private List<Vector3> _otherList;
        /// <summary>
        /// World distance that maps to the edge of the radar; a contact exactly this far away in X
        /// and Z lands on the rim.
        /// </summary>
        private float _range;
        private float _refreshRate;
        private Rectangle _mapArea;
        private Vector3 _playerPosition;
        /// <summary>
        /// Player yaw in radians, taken from Transform.Rotation.Y. The radar is rotated by it, and
        /// the inner crosshair spins at twice it in the opposite direction.
        /// </summary>
        private float _playerRotation;
        private Texture2D _hullBar;
        private Texture2D _shieldBar;
        private Texture2D _blasterBar;
        private Texture2D _boostBar;
        /// <summary>
        /// Set through BlastersSpent. Update lets it fall back toward zero, and Draw clamps it to
        /// the maximum when sizing the bar.
        /// </summary>
        private float _blastersSpent;
        private float _blastersMaximum;
        private float _boostSpent;
        private float _boostMaximum;
        private float _hullMaximum;
        private float _hullStrength;
        private bool _oob;
        /// <summary>
        /// Seconds shown under the out-of-bounds warning. It counts down only while _oob is set and
        /// snaps back to 10 otherwise.
        /// </summary>
        private float _oobCountdown;
        private float _shieldMaximum;
        /// <summary>
        /// Reboot progress, which only builds up while the shield is at zero; once it passes the
        /// maximum plus five the shield is restored.
        /// </summary>
        private float _shieldReboot;
        private float _shieldStrength;
        private float _missilesMaximum;
        private float _missilesFired;
        /// <summary>
        /// Seconds since all missiles were spent; once it passes seven the missiles refill.
        /// </summary>
        private float _missileRecharge;
        #endregion

        #region Enemy Damage
        /// <summary>
        /// Compared with _enemyDamageMax to size the red part of the enemy bar.
        /// </summary>
        private float _enemyDamage;
        private float _enemyDamageMax;
        private bool _showEnemyDamage;

        private Texture2D _enemyBar;
        #endregion
        
        #region In Game messages
        private Texture2D _missionOne, _missionTwo;
        /// <summary>
        /// Message image on screen now. Null means nothing is showing, and the next queued message
        /// is taken on the next Update.
        /// </summary>
        private InGameMessage? _currentMessage;
        private Queue<InGameMessage> _messageQueue;
        /// <summary>
        /// Seconds the current message has been on screen.
        /// </summary>
        private float _messageTime;

        /// <summary>
        /// Immutable pair of a message image and the number of seconds it stays on screen.
        /// </summary>
        private struct InGameMessage
        {
            private Texture2D _message;
            private float _time;

            public Texture2D Message
            {
                get { return _message; }
            }

            public float Time
            {
                get { return _time; }
            }

            public InGameMessage(Texture2D message, float time)
            {
                this._message = message;
                this._time = time;
            }
        }
        #endregion

        /// <summary>
        /// Like the other static properties below, this reads and writes the registered instance,
        /// so it throws a NullReferenceException if no HUD has been constructed.
        /// </summary>
        public static float Range
        {
            get { return _instance._range; }
            set { _instance._range = value; }
        }

        public static float RefreshRate
        {
            get { return _instance._refreshRate; }
            set { _instance._refreshRate = value; }
        }

        public static float BlastersSpent
        {
            get { return _instance._blastersSpent; }
            set { _instance._blastersSpent = value; }
        }

        public static float BlastersMaximum
        {
            get { return _instance._blastersMaximum; }
            set { _instance._blastersMaximum = value; }
        }

        public static float BoostersSpent
        {
            get { return _instance._boostSpent; }
            set { _instance._boostSpent = value; }
        }

        public static float BoostersMaximum
        {
            get { return _instance._boostMaximum; }
            set { _instance._boostMaximum = value; }
        }

        public static float HullMaximum
        {
            get { return _instance._hullMaximum; }
            set { _instance._hullMaximum = value; }
        }

        public static float HullStrength
        {
            get { return _instance._hullStrength; }
            set
            {
                // The value is clamped to between 0 and the current maximum, so set HullMaximum
                // first; raising the maximum later does not change a value already clamped.
                // Example: with a maximum of 100, setting 130 stores 100 and setting -5 stores 0.
                _instance._hullStrength = MathHelper.Clamp(value, 0, _instance._hullMaximum);
            }
        }

        public static bool PlayerOutOfBounds
        {
            get { return _instance._oob; }
            set { _instance._oob = value; }
        }

        public static float ShieldMaximum
        {
            get { return _instance._shieldMaximum; }
            set { _instance._shieldMaximum = value; }
        }

        /// <summary>
        /// Unlike hull strength, this is stored as given. Update caps it at the maximum only while
        /// it is positive and treats zero or below as a collapsed shield.
        /// </summary>
        public static float ShieldStrength
        {
            get { return _instance._shieldStrength; }
            set { _instance._shieldStrength = value; }
        }

        public static float MissilesMaximum
        {
            get { return _instance._missilesMaximum; }
            set { _instance._missilesMaximum = value; }
        }

        /// <summary>
        /// Set through MissilesFired. Once it reaches MissilesMaximum, Update starts the recharge
        /// timer and later resets this to zero.
        /// </summary>
        public static float MissilesFired
        {
            get { return _instance._missilesFired; }
            set { _instance._missilesFired = value; }
        }

        /// <summary>
        /// Update lets this go below zero if the player stays out of bounds, since nothing clamps
        /// it.
        /// </summary>
        public static float OobCountdown
        {
            get { return _instance._oobCountdown; }
            set { _instance._oobCountdown = value; }
        }

        public static float EnemyDamage
        {
            get { return _instance._enemyDamage; }
            set { _instance._enemyDamage = value; }
        }

        public static float EnemyDamageMax
        {
            get { return _instance._enemyDamageMax; }
            set { _instance._enemyDamageMax = value; }
        }

        public static bool ShowEnemyDamage
        {
            get { return _instance._showEnemyDamage; }
            set { _instance._showEnemyDamage = value; }
        }

        /// <summary>
        /// Registers this instance for the static accessors and sets the starting values: full hull
        /// and shield, empty blaster and boost bars, no missiles fired and a 5000-unit radar.
        /// </summary>
        public HUD()
        {
            _instance = this;

            _enemyDamage = 0;
            _enemyDamageMax = 100;
            _showEnemyDamage = false;

            _messageQueue = new Queue<InGameMessage>();

            // Starts equal to the refresh interval, so the first Update fills the radar lists
            // straight away.
            _mapElapsedTime = 0.05f;
            _enemyList = new List<Vector3>();
            _friendlyList = new List<Vector3>();
            _objectiveList = new List<Vector3>();
            _otherList = new List<Vector3>();
            _range = 5000; //Radius in which other objects will show up
            _refreshRate = 0.05f;

            _playerPosition = Vector3.Zero;
            _playerRotation = 0;

            _blastersSpent = 0;
            _blastersMaximum = 200;

            _boostSpent = 0;
            _boostMaximum = 1; // full

            _hullMaximum = 100;
            _hullStrength = 100;

            _oob = false;
            _oobCountdown = 10;

            _shieldMaximum = 100;
            _shieldReboot = 0;
            _shieldStrength = 100;

            _missilesMaximum = 2;
            _missilesFired = 0;
            _missileRecharge = 0;
        }

        /// <summary>
        /// Needs Load to have run and Update to have found a camera. Elements are drawn in call
        /// order, so later ones sit on top: warning overlay, underlay, bars, missile counters,
        /// radar, coordinates, crosshair, enemy bar, message and wave counter.
        /// </summary>
        public void Draw()
        {
            if (_cameraEntity == null)
            {
                return;
            }

            // Immediate sort mode draws each sprite in call order, which gives the layering
            // described above.
            _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            // The camera's viewport and matrices are used further down to project the crosshair
            // points onto the screen.
            CameraComponent camComp = _cameraEntity["CameraComponent"] as CameraComponent;

            #region Out Of Bounds
            if (_oob)
            {
                string oobText = "! RETURN TO BATTLE !";
                // Two digits before and after the point; for example, 7.5 seconds shows as
                // "07.50".
                string oobCountdown = _oobCountdown.ToString("00.00");
                // Half of each measured size is passed as the draw origin, so each string is
                // centred on its position: the warning a third of the way down the safe area, the
                // countdown two fifths of the way down.
                Vector2 oobCenter = _spriteFont14.MeasureString(oobText);
                Vector2 oobCountdownCenter = _spriteFont14.MeasureString(oobCountdown);

                _spriteBatch.Draw(_outOfBounds, _viewport, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                _spriteBatch.DrawString(_spriteFont14, oobText, new Vector2(_viewportSafeArea.X + _viewportSafeArea.Width / 2f, _viewportSafeArea.Y + _viewportSafeArea.Height / 3f), Color.Red, 0, oobCenter / 2, 1, SpriteEffects.None, 0f);
                _spriteBatch.DrawString(_spriteFont20, oobCountdown, new Vector2(_viewportSafeArea.X + _viewportSafeArea.Width / 2f, _viewportSafeArea.Y + (_viewportSafeArea.Height / 5f) * 2f), Color.Red, 0, oobCountdownCenter / 2, 1, SpriteEffects.None, 0f);
            }
            #endregion


            #region UI
            // Tinted by HudColour, so the whole underlay shifts from blue toward red as the weaker
            // of shield and hull falls.
            _spriteBatch.Draw(_underlay, _viewport, null, HudColour(), 0f, Vector2.Zero, SpriteEffects.None, 0f);

            // Each bar spans half the safe-area width and one 22nd of its height. Example: a
            // 1280x720 screen gives a 1024x576 safe area, so middleX is 512 and barY is 26.
            int middleX = _viewportSafeArea.Width / 2;
            int barY = _viewportSafeArea.Height / 22;
            float hullFraction = _hullStrength / _hullMaximum;

            // The hull bar grows from the left edge of the safe area, and the texture is cropped
            // by the same fraction so the image is cut rather than squashed. Example: hull at 50
            // of 100 gives a 256-pixel bar, coloured halfway between OrangeRed and Green.
            _spriteBatch.Draw(_hullBar, new Rectangle(_viewportSafeArea.X, _viewportSafeArea.Y, (int)(middleX * hullFraction), barY), new Rectangle(0, 0, (int)(_hullBar.Width * hullFraction), _hullBar.Height), Color.Lerp(Color.OrangeRed, Color.Green, 1 * hullFraction));
            {
                // Formatted with three whole-number digits, so 50% reads "050.00%".
                string hullStrengthText = ((hullFraction * 100)).ToString("000.00") + "%";
                Vector2 hullStrengthCenter = _spriteFont14.MeasureString(hullStrengthText);
                _spriteBatch.DrawString(_spriteFont14, hullStrengthText, new Vector2(_viewportSafeArea.X + _viewportSafeArea.Width / 17f, _viewportSafeArea.Y + _viewportSafeArea.Height / 18f), TextColour(_hullStrength, _hullMaximum), 0.15f, hullStrengthCenter / 2, 1, SpriteEffects.None, 0f);
            }

            {
                string shieldStrength = "";

                // A positive shield shows its percentage. At zero or below, the reboot display
                // takes over and reuses the same bar to show reboot progress.
                if (_shieldStrength > 0)
                {
                    float shieldFraction = _shieldStrength / _shieldMaximum;
                    shieldStrength = ((shieldFraction * 100)).ToString("000.00") + "%";
                    // The right-hand bar drains toward the right edge: its left edge moves right
                    // by (1 - fraction) of the half width. Example: with middleX at 512 and the
                    // shield at 75%, the bar starts 128 pixels right of centre.
                    _spriteBatch.Draw(_shieldBar, new Rectangle((int)(_viewportSafeArea.X + middleX + (1 - shieldFraction) * middleX), _viewportSafeArea.Y, middleX, barY), new Rectangle((int)((1 - shieldFraction) * _shieldBar.Width), 0, _shieldBar.Width, _shieldBar.Height), Color.CornflowerBlue);
                }
                else
                {
                    shieldStrength = "Rebooting!";
                    // The bar's size is clamped, so it stops growing once the reboot counter
                    // passes the maximum, while its colour keeps fading in from transparent as the
                    // counter rises.
                    float shieldRebootFraction = MathHelper.Clamp(_shieldReboot, 0, _shieldMaximum) / _shieldMaximum;
                    _spriteBatch.Draw(_shieldBar, new Rectangle((int)(_viewportSafeArea.X + middleX + (1 - shieldRebootFraction) * middleX), _viewportSafeArea.Y, middleX, barY), new Rectangle((int)((1 - shieldRebootFraction) * _shieldBar.Width), 0, _shieldBar.Width, _shieldBar.Height), Color.Lerp(Color.Transparent, Color.CornflowerBlue, 1 * (_shieldReboot / _shieldMaximum)));
                }

                Vector2 shieldStrengthCenter = _spriteFont14.MeasureString(shieldStrength);
                // Placed so the text's right side lines up with the safe area's right edge, and
                // tilted the opposite way from the hull text.
                _spriteBatch.DrawString(_spriteFont14, shieldStrength, new Vector2(_viewportSafeArea.X + _viewportSafeArea.Width - shieldStrengthCenter.X, _viewportSafeArea.Y + _viewport.Height / 20f), TextColour(_shieldStrength, _shieldMaximum), -0.15f, shieldStrengthCenter / 2, 1, SpriteEffects.None, 0f);
            }

            #region Blasters
            {
                // Fills from the bottom-left corner as blasters are spent, cropping the texture
                // like the hull bar. Example: 100 spent of 200 draws a bar half of middleX wide.
                float barFraction = MathHelper.Clamp(_blastersSpent, 0, _blastersMaximum) / _blastersMaximum;

                _spriteBatch.Draw(_blasterBar,
                    new Rectangle(_viewportSafeArea.X,
                        _viewportSafeArea.Y + (_viewportSafeArea.Height - barY),
                        (int)(middleX * barFraction),
                        barY),
                    new Rectangle(0, 0, (int)(_blasterBar.Width * barFraction), _blasterBar.Height),
                    Color.Purple);
            }
            #endregion
            #region Boosters
            {
                // Mirrors the blaster bar in the bottom-right corner, growing leftward from the
                // right edge as the boost value rises.
                float barFraction = MathHelper.Clamp(_boostSpent, 0, _boostMaximum) / _boostMaximum;

                _spriteBatch.Draw(_boostBar,
                    new Rectangle(
                        (int)(_viewportSafeArea.X + middleX + (1 - barFraction) * middleX),
                        _viewportSafeArea.Y + (_viewportSafeArea.Height - barY),
                        middleX,
                        barY),
                    new Rectangle(
                        (int)((1 - barFraction) * _boostBar.Width),
                        0,
                        _boostBar.Width,
                        _boostBar.Height),
                    Color.Orange);
            }
            #endregion

            #region Missile Counter
            // Two counters sized from the safe area, each raised off the bottom by a multiple of
            // one eleventh of its height. Example: a 1024x576 safe area gives counters about 29 by
            // 164 pixels; the second sits one width plus a gap further right and one step higher
            // than the first.
            float missileCounterHeight = _viewportSafeArea.Height / 3.5f;
            float missileCounterWidth = _viewportSafeArea.Width / 35f;
            _spriteBatch.Draw(_missileCounter,
                new Rectangle(
                    (int)(_viewportSafeArea.X + (_viewportSafeArea.Width / 55f)),
                    (int)(_viewportSafeArea.Y + _viewportSafeArea.Height - missileCounterHeight - (missileCounterHeight / 11)),
                    (int)missileCounterWidth, 
                    (int)missileCounterHeight),
                    null,
                    MissileCounterColour(1));
            _spriteBatch.Draw(_missileCounter,
                new Rectangle(
                    (int)(_viewportSafeArea.X + (_viewportSafeArea.Width / 55f * 2) + missileCounterWidth),
                    (int)(_viewportSafeArea.Y + _viewportSafeArea.Height - missileCounterHeight - (missileCounterHeight / 11 * 2)),
                    (int)missileCounterWidth,
                    (int)missileCounterHeight),
                    null,
                    MissileCounterColour(2));
            #endregion

            #region Map
            // The elliptical background fills the map rectangle, tinted dark blue and lerped 60%
            // of the way to transparent.
            _spriteBatch.Draw(_mapBackground, _mapArea, Color.Lerp(Color.DarkBlue, Color.Transparent, 0.6f));

            // The level bounds are reduced to their four corners in the X/Z plane. Height is
            // ignored, which matches the top-down radar.
            BoundingBox levelBounds = GameSettings.LevelBounds;
            Vector2[] boundVertices = new Vector2[]
                    {
                        new Vector2(levelBounds.Min.X, levelBounds.Min.Z),
                        new Vector2(levelBounds.Min.X, levelBounds.Max.Z),
                        new Vector2(levelBounds.Max.X, levelBounds.Max.Z),
                        new Vector2(levelBounds.Max.X, levelBounds.Min.Z)
                    };

            for (int point = 0; point < boundVertices.Length; point++)
            {
                // Each corner goes through the same mapping as the markers but without the rim
                // clamp, so corners beyond range can lie outside the radar; DrawLine trims the
                // edges to fit it.
                Vector2 position = new Vector2(boundVertices[point].X - _playerPosition.X, boundVertices[point].Y - _playerPosition.Z);
                position /= _range;
                position *= new Vector2(_mapArea.Width / 2.0f, _mapArea.Height / 2.0f);

                Vector2 pos;

                pos = Vector2.Transform(position, Matrix.CreateRotationZ(_playerRotation));
                pos += _centreCoordinates;

                boundVertices[point] = pos;
            }

            Color boundColour = _oob ? Color.Red : Color.White;
            // The four calls trace the rectangle's sides 0-1, 1-2, 0-3 and 3-2. The outline turns
            // red while the player is out of bounds.
            DrawLine(_spriteBatch, _line, boundVertices[0], boundVertices[1], _centreCoordinates, _mapArea, boundColour);
            DrawLine(_spriteBatch, _line, boundVertices[1], boundVertices[2], _centreCoordinates, _mapArea, boundColour);
            DrawLine(_spriteBatch, _line, boundVertices[0], boundVertices[3], _centreCoordinates, _mapArea, boundColour);
            DrawLine(_spriteBatch, _line, boundVertices[3], boundVertices[2], _centreCoordinates, _mapArea, boundColour);

            // The player's dot uses a zero origin, so its top-left corner sits at the radar
            // centre; it is scaled from the 100-pixel circle to 10 by 10 pixels.
            _spriteBatch.Draw(_circle, _centreCoordinates, null, Color.White, 0f, Vector2.Zero, 0.1f, SpriteEffects.None, 0f);

            #region Enemies
            for (int i = 0; i < _enemyList.Count; i++)
            {
                // Distance is measured in 3D with height included, but the marker is placed using
                // only X and Z. A contact that is close on the map but far above or below is
                // therefore still pushed to the rim.
                float distance = Vector3.Distance(_playerPosition, _enemyList[i]);
                float objectScale = 1f;

                // The offset from the player in the X/Z plane is divided by the range, so contacts
                // in range fall inside a unit circle. Example: with a range of 5000, a contact
                // 2500 units along +X gives (0.5, 0).
                Vector2 position = new Vector2(_enemyList[i].X - _playerPosition.X, _enemyList[i].Z - _playerPosition.Z);
                position /= _range;

                // Out-of-range contacts are normalised onto the unit circle and drawn at half
                // size, so they sit on the radar's edge in their direction. Example: a contact
                // 10000 units along +X becomes (1, 0).
                if (distance > _range)
                {
                    position.Normalize();
                    objectScale = 0.5f;
                }

                // Scaled by half the map's width and height; with a 200x170 map, (0.5, 0) becomes
                // (50, 0) pixels from the centre.
                position *= new Vector2(_mapArea.Width / 2.0f, _mapArea.Height / 2.0f);

                // Rotating by the player's yaw turns the map to follow the player's heading before
                // it is moved onto the screen centre.
                position = Vector2.Transform(position, Matrix.CreateRotationZ(_playerRotation));
                position += _centreCoordinates;

                Texture2D drawnPrimitive = _square;
                float rotation = 0;

                // A square marks a contact at exactly the player's height, a triangle marks one
                // above, and a triangle turned by pi marks one below.
                if (_enemyList[i].Y < _playerPosition.Y)
                {
                    drawnPrimitive = _triangle;
                    rotation += MathHelper.Pi;
                }
                else if (_enemyList[i].Y > _playerPosition.Y)
                {
                    drawnPrimitive = _triangle;
                }

                Vector2 drawnCenter = new Vector2(drawnPrimitive.Width / 2.0f, drawnPrimitive.Height / 2.0f);

                // Lerping 40% toward transparent leaves the red marker partly see-through. Markers
                // are drawn around their texture centre at a tenth of the 100-pixel primitive
                // size.
                _spriteBatch.Draw(drawnPrimitive, position, null, Color.Lerp(Color.Red, Color.Transparent, 0.4f), rotation, drawnCenter, 0.1f * objectScale, SpriteEffects.None, 0f);
            }
            #endregion

            #region Allies
            // Uses the same mapping and shape choice as the enemies, drawn in green.
            for (int i = 0; i < _friendlyList.Count; i++)
            {
                float distance = Vector3.Distance(_playerPosition, _friendlyList[i]);
                float objectScale = 1f;

                Vector2 position = new Vector2(_friendlyList[i].X - _playerPosition.X, _friendlyList[i].Z - _playerPosition.Z);
                position /= _range;

                if (distance > _range)
                {
                    position.Normalize();
                    objectScale = 0.5f;
                }

                position *= new Vector2(_mapArea.Width / 2.0f, _mapArea.Height / 2.0f);

                position = Vector2.Transform(position, Matrix.CreateRotationZ(_playerRotation));
                position += _centreCoordinates;

                Texture2D drawnPrimitive = _square;
                float rotation = 0;

                if (_friendlyList[i].Y < _playerPosition.Y)
                {
                    drawnPrimitive = _triangle;
                    rotation += MathHelper.Pi;
                }
                else if (_friendlyList[i].Y > _playerPosition.Y)
                {
                    drawnPrimitive = _triangle;
                }

                Vector2 drawnCenter = new Vector2(drawnPrimitive.Width / 2.0f, drawnPrimitive.Height / 2.0f);

                _spriteBatch.Draw(drawnPrimitive, position, null, Color.Lerp(Color.Green, Color.Transparent, 0.4f), rotation, drawnCenter, 0.1f * objectScale, SpriteEffects.None, 0f);
            }
            #endregion

            #region Objectives
            for (int i = 0; i < _objectiveList.Count; i++)
            {
                float distance = Vector3.Distance(_playerPosition, _objectiveList[i]);
                // Objective markers are larger than the others. Out of range they grow to twice
                // size rather than shrinking, so a distant goal stays noticeable on the rim.
                float objectScale = 1.1f;

                Vector2 position = new Vector2(_objectiveList[i].X - _playerPosition.X, _objectiveList[i].Z - _playerPosition.Z);
                position /= _range;

                if (distance > _range)
                {
                    position.Normalize();
                    objectScale = 2f;
                }

                position *= new Vector2(_mapArea.Width / 2.0f, _mapArea.Height / 2.0f);

                position = Vector2.Transform(position, Matrix.CreateRotationZ(_playerRotation));
                position += _centreCoordinates;

                Texture2D drawnPrimitive = _square;
                float rotation = 0;

                if (_objectiveList[i].Y < _playerPosition.Y)
                {
                    drawnPrimitive = _triangle;
                    rotation += MathHelper.Pi;
                }
                else if (_objectiveList[i].Y > _playerPosition.Y)
                {
                    drawnPrimitive = _triangle;
                }

                Vector2 drawnCenter = new Vector2(drawnPrimitive.Width / 2.0f, drawnPrimitive.Height / 2.0f);

                _spriteBatch.Draw(drawnPrimitive, position, null, Color.Lerp(Color.Purple, Color.Transparent, 0.4f), rotation, drawnCenter, 0.1f * objectScale, SpriteEffects.None, 0f);
            }
            #endregion

            #region Other
            // Other objects are drawn only while strictly inside the range, with no rim clamp, in
            // yellow at a fixed scale.
            for (int i = 0; i < _otherList.Count; i++)
            {
                float distance = Vector3.Distance(_playerPosition, _otherList[i]);

                if (distance < _range)
                {
                    Vector2 position = new Vector2(_otherList[i].X - _playerPosition.X, _otherList[i].Z - _playerPosition.Z);
                    position /= _range;

                    position *= new Vector2(_mapArea.Width / 2.0f, _mapArea.Height / 2.0f);

                    position = Vector2.Transform(position, Matrix.CreateRotationZ(_playerRotation));
                    position += _centreCoordinates;

                    Texture2D drawnPrimitive = _square;
                    float rotation = 0;

                    if (_otherList[i].Y < _playerPosition.Y)
                    {
                        drawnPrimitive = _triangle;
                        rotation += MathHelper.Pi;
                    }
                    else if (_otherList[i].Y > _playerPosition.Y)
                    {
                        drawnPrimitive = _triangle;
                    }

                    Vector2 drawnCenter = new Vector2(drawnPrimitive.Width / 2.0f, drawnPrimitive.Height / 2.0f);

                    _spriteBatch.Draw(drawnPrimitive, position, null, Color.Lerp(Color.Yellow, Color.Transparent, 0.4f), rotation, drawnCenter, 0.1f, SpriteEffects.None, 0f);
                }

            }
            #endregion
            #endregion
            #endregion

            #region Coordinates
            // Each coordinate is cut to a whole number and padded to five digits; for example, X
            // at 42.9 shows "X00042", and Y at -42 shows "Y-00042".
            string prefix = "\\";
            string x = "X" + ((int)_playerPosition.X).ToString("00000");
            string y = "Y" + ((int)_playerPosition.Y).ToString("00000");
            string z = "Z" + ((int)_playerPosition.Z).ToString("00000");

            Vector2 prefixCenter = _spriteFont14.MeasureString(prefix);
            Vector2 xCenter = _spriteFont14.MeasureString(x);
            Vector2 yCenter = _spriteFont14.MeasureString(y);
            Vector2 zCenter = _spriteFont14.MeasureString(z);


            // A rotation of 6.32 radians is just over a full turn, so the X text is tilted
            // slightly. Z uses 6.23, just under a full turn, which tilts it the other way.
            _spriteBatch.DrawString(_spriteFont14, x, new Vector2(_viewportSafeArea.X + (_viewportSafeArea.Width / 3f), _viewportSafeArea.Y + (_viewportSafeArea.Height / 10.5f)), Color.DarkSlateGray, 6.32f, xCenter / 2, 1, SpriteEffects.None, 0f);
            // The two backslash separators sit between the readouts. The first is flipped
            // horizontally, so the pair face opposite ways.
            _spriteBatch.DrawString(_spriteFont14, prefix, new Vector2(_viewportSafeArea.X + (_viewportSafeArea.Width / 5f) * 2f + 20f, _viewportSafeArea.Y + _viewportSafeArea.Height / 10f), Color.DarkGray, 0, prefixCenter / 2, 1, SpriteEffects.FlipHorizontally, 0f);
            _spriteBatch.DrawString(_spriteFont14, y, new Vector2(_viewportSafeArea.X + _viewportSafeArea.Width - (_viewportSafeArea.Width / 2f), _viewportSafeArea.Y + _viewportSafeArea.Height / 10f), Color.DarkSlateGray, 0, yCenter / 2, 1, SpriteEffects.None, 0f);
            _spriteBatch.DrawString(_spriteFont14, prefix, new Vector2(_viewportSafeArea.X + (_viewportSafeArea.Width / 5f) * 3f - 20f, _viewportSafeArea.Y + _viewportSafeArea.Height / 10.1f), Color.DarkGray, 0, prefixCenter / 2, 1, SpriteEffects.None, 0f);
            _spriteBatch.DrawString(_spriteFont14, z, new Vector2(_viewportSafeArea.X + _viewportSafeArea.Width - (_viewportSafeArea.Width / 3f), _viewportSafeArea.Y + _viewportSafeArea.Height / 11f), Color.DarkSlateGray, 6.23f, zCenter / 2, 1, SpriteEffects.None, 0f);
            #endregion

            #region Missile Target
            // The crosshair marks where the ship's nose points: two points straight ahead of it
            // are projected from world space to the screen through the camera.
            if (_playerEntity != null)
            {
                Vector3 playerRot = _playerEntity.Transform.Rotation;
                // Transform.Rotation is read as pitch in X, yaw in Y and roll in Z, and the
                // Forward vector of the resulting matrix gives the facing direction.
                Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(playerRot.Y, playerRot.X, playerRot.Z);
                Vector3 currentForward = rotationMatrix.Forward;

                // The inner cross goes at the point 2000 units ahead and the outer cross at the
                // point 1000 units ahead, so the two separate on screen as the ship turns relative
                // to the camera.
                Vector3 targetPosition = camComp.Viewport.Project(_playerEntity.Transform.Position + (currentForward * 2000), camComp.Projection, camComp.View, Matrix.Identity);
                Vector3 curPos = camComp.Viewport.Project(_playerEntity.Transform.Position + (currentForward * 1000), camComp.Projection, camComp.View, Matrix.Identity);
                
                // Drawn around its centre, 20 pixels below the projected point, and spun by minus
                // twice the radar yaw.
                _spriteBatch.Draw(_innerCross, new Vector2(targetPosition.X, targetPosition.Y + 20), null, Color.CornflowerBlue, (float)(_playerRotation * -2), new Vector2(_innerCross.Width / 2, _innerCross.Height / 2), 1, SpriteEffects.None, 0);
                // Placed by subtracting half its size rather than by setting an origin, which
                // centres it 5 pixels below the projected point.
                _spriteBatch.Draw(_outerCross, new Vector2(curPos.X - _outerCross.Width / 2, curPos.Y + 5 - _outerCross.Height / 2), Color.CornflowerBlue);
            }
            #endregion

            #region Enemy Damage
            // A black backing bar at full width is drawn first, vertically centred at the safe
            // area's left edge; the red part is drawn over it.
            if (_showEnemyDamage)
            {
                Vector2 damagePosition = new Vector2(_viewportSafeArea.X, _viewportSafeArea.Y + _viewportSafeArea.Height / 2f - _enemyBar.Height / 2f);
                float damageLeft = (float)_enemyDamage / (float)_enemyDamageMax;

                _spriteBatch.Draw(_enemyBar, damagePosition, Color.Black);
                // The red width is the bar width times (1 - damage / max). Example: damage of 25
                // against a max of 100 on the 320-pixel bar gives 240 pixels of red.
                _spriteBatch.Draw(_enemyBar, new Rectangle((int)damagePosition.X, (int)damagePosition.Y, (int)(_enemyBar.Width - (_enemyBar.Width * damageLeft)), _enemyBar.Height), Color.Red);
            }
            #endregion

            #region In-Game Messages
            // A queued message with a null image still uses up its display time but draws nothing.
            if (_currentMessage != null)
            {
                if (_currentMessage.Value.Message != null)
                {
                    Vector2 messagePosition = new Vector2(_viewportSafeArea.X, _viewportSafeArea.Y + _viewportSafeArea.Height / 2f - _currentMessage.Value.Message.Height / 2f);
                    _spriteBatch.Draw(_currentMessage.Value.Message, messagePosition, Color.White);
                }
            }
            #endregion

            #region Wave Counter
            // Drawn at the same left-centre point as the enemy bar, centred on its own text and
            // tilted slightly.
            if (GameSettings.GameMode == GameMode.Survival)
            {
                Vector2 counterPosition = new Vector2(_viewportSafeArea.X, _viewportSafeArea.Y + _viewportSafeArea.Height / 2f - _enemyBar.Height / 2f);
                string counterID = "Wave " + GameplayObjects.WaveCounter.ToString();

                _spriteBatch.DrawString(_spriteFont14, counterID, counterPosition, Color.Black, 6.32f, _spriteFont14.MeasureString(counterID) / 2f, 1f,SpriteEffects.None, 0f);
            }
            #endregion

            _spriteBatch.End();
        }

        /// <summary>
        /// Must run before the first Draw. The screen rectangles are computed once here from the
        /// device's viewport size at that moment.
        /// </summary>
        public void Load(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            _underlay = contentManager.Load<Texture2D>(@"Textures\Underlay");
            _targetLock = contentManager.Load<Texture2D>(@"Textures\MissileTarget");
            _innerCross = contentManager.Load<Texture2D>(@"Textures\InnerCrosshair");
            _outerCross = contentManager.Load<Texture2D>(@"Textures\OuterCrosshair");
            _outOfBounds = contentManager.Load<Texture2D>(@"Textures\OutOfBounds");
            _missileCounter = contentManager.Load<Texture2D>(@"Textures\MissileCounter");
            // A plain 320x80 rectangle texture, used for the enemy damage bar and to position the
            // wave counter.
            _enemyBar = new RectanglePrimitive(graphicsDevice, 320, 80);

            _graphicsDevice = graphicsDevice;
            _spriteFont14 = contentManager.Load<SpriteFont>(@"Fonts\Moire14");
            _spriteFont20 = contentManager.Load<SpriteFont>(@"Fonts\Moire20");
            _spriteBatch = new SpriteBatch(graphicsDevice);
            _viewport = graphicsDevice.Viewport.Bounds;
            // Example: a 1280x720 viewport gives a safe area at (128, 72) sized 1024x576.
            _viewportSafeArea = new Rectangle((int)(_viewport.X + _viewport.Width / 10f),
                                             (int)(_viewport.Y + _viewport.Height / 10f),
                                             (int)(_viewport.Width * 0.8f),
                                             (int)(_viewport.Height * 0.8f));

            // The radar shapes are generated at 100x100 pixels, and markers draw them at a tenth
            // of that size. The line texture is 100 by 1 pixels, and DrawLine stretches it to
            // length.
            _circle = new EllipsePrimitive(graphicsDevice, 100, 100, 10, Color.Black, Color.White);
            _square = new RectanglePrimitive(graphicsDevice, 100, 100, 10, Color.Black, Color.White);
            _triangle = new TrianglePrimitive(graphicsDevice, 100, 100, 10, Color.Black, Color.White);
            _line = new RectanglePrimitive(graphicsDevice, 100, 1);
            _mapBackground = new EllipsePrimitive(graphicsDevice, 500, 500);

            // The radar is one sixth of the safe-area width tall and 30 pixels wider than it is
            // tall, placed in the safe area's bottom-right corner. Example: a 1024-pixel-wide safe
            // area gives mapWidth 170, so the map is 200x170 at (952, 478).
            int mapWidth = _viewportSafeArea.Width / 6;

            _mapArea = new Rectangle(_viewportSafeArea.X + _viewportSafeArea.Width - (mapWidth + 30),
                                            _viewportSafeArea.Y + _viewportSafeArea.Height - (mapWidth),
                                            mapWidth + 30,
                                            mapWidth);
            // The radar centre, which is (1052, 563) in the example above.
            _centreCoordinates = new Vector2((_mapArea.X + _mapArea.Width / 2.0f), (_mapArea.Y + _mapArea.Height / 2.0f));

            _hullBar = contentManager.Load<Texture2D>(@"Textures\HealthBar");
            _shieldBar = contentManager.Load<Texture2D>(@"Textures\ShieldBar");
            _blasterBar = contentManager.Load<Texture2D>(@"Textures\BlasterBar");
            _boostBar = contentManager.Load<Texture2D>(@"Textures\BoostBar");
        }

        /// <summary>
        /// Skips everything while the scene manager is inactive or the current scene is missing, so
        /// no timer advances in either case.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!SceneManager.IsActive)
                return;

            int sceneID = SceneManager.CurrentScene;
            Scene sceneMain = SceneManager.GetScene(sceneID);

            if (sceneMain == null)
                return;

            // Every timer and rate below scales with this frame time in seconds.
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            int difficulty = GameSettings.Difficulty;

            Entity[] entity = sceneMain.GetLikeNamedEntity("Camera");

            // The first entity whose name matches "Camera" is taken as the camera. Draw does
            // nothing while there is none.
            _cameraEntity = entity.Length > 0 ? entity[0] : null;

            #region Messages
            // Time that runs past a message's duration is discarded when the timer resets to zero.
            // Example: queue A for 3 s and B for 2 s. A appears on the next Update, B replaces it
            // once 3 s have passed, and B clears 2 s later if the queue is then empty.
            if (_currentMessage != null)
            {
                _messageTime += delta;

                if (_currentMessage.Value.Time <= _messageTime)
                {
                    if (_messageQueue.Count > 0)
                    {
                        _currentMessage = _messageQueue.Dequeue();
                    }
                    else
                    {
                        _currentMessage = null;
                    }

                    _messageTime = 0;
                }
            }
            else
            {
                // With nothing showing, a queued message is picked up on this frame and timed from
                // zero.
                _messageTime = 0;

                if (_messageQueue.Count > 0)
                {
                    _currentMessage = _messageQueue.Dequeue();
                }
            }
            #endregion
            #region Shield
            if (_shieldStrength > 0)
            {
                //Recharge shield
                if (!ShieldModel.VISIBLE)
                {
                    // Recharges at 10 / difficulty points per second, but only while
                    // ShieldModel.VISIBLE is false. Example: at difficulty 2 this adds 5 points
                    // per second.
                    _shieldStrength += delta * (10f / difficulty);
                }

                if (_shieldStrength > _shieldMaximum)
                {
                    //Prevent overfill
                    _shieldStrength = _shieldMaximum;
                }
            }
            else
            {
                // Negative values are pinned to zero, so the reboot display and HudColour see an
                // empty shield.
                _shieldStrength = 0f;

                // The reboot counter rises at the same rate as the recharge.
                _shieldReboot += delta * (10f / difficulty);

                // Because the counter must pass the maximum plus 5, restoring takes longer than a
                // plain refill. Example: with a maximum of 100 at difficulty 1, the counter rises
                // 10 per second, so restoring takes just over 10.5 seconds.
                if (_shieldReboot > _shieldMaximum + 5)
                {
                    _shieldStrength = _shieldMaximum;
                    _shieldReboot = 0;

                    // The shield entities are re-enabled and made visible again along with the
                    // restored strength.
                    foreach (Entity shield in sceneMain.GetNamedEntity("Shield"))
                    {
                        shield.Enabled = true;
                        shield.Visible = true;
                    }
                }
            }
            #endregion
            #region Boosters
            // Boost falls by a tenth per second, so at the default maximum of 1 it drains from
            // full in 10 seconds; it stops at zero.
            _boostSpent -= delta / 10;

            if (_boostSpent < 0)
            {
                _boostSpent = 0f;
            }
            #endregion

            // Subtracting the interval rather than zeroing keeps the leftover time, so the refresh
            // rate holds on average across uneven frames.
            _mapElapsedTime += delta;

            if (_mapElapsedTime >= _refreshRate)
            {
                _mapElapsedTime -= _refreshRate;

                // The lists are rebuilt from scratch on each refresh, so removed entities drop off
                // the radar at the next refresh.
                _enemyList.Clear();
                _friendlyList.Clear();
                _objectiveList.Clear();
                _otherList.Clear();

                for (int i = 0; i < EnemyNames.Length; i++)
                {
                    Entity[] enemies = sceneMain.GetNamedEntity(EnemyNames[i]);

                    for (int enemy = 0; enemy < enemies.Length; enemy++)
                    {
                        // Disabled or hidden entities are left off the radar.
                        if (enemies[enemy].Enabled && enemies[enemy].Visible)
                        {
                            _enemyList.Add(enemies[enemy].Transform.Position);
                        }
                    }
                }

                for (int i = 0; i < FriendlyNames.Length; i++)
                {
                    Entity[] friends = sceneMain.GetNamedEntity(FriendlyNames[i]);

                    // The player is read from the first "Player" entity and is never added to the
                    // friendly list. Its position and yaw only change on a refresh tick, so the
                    // radar and crosshair rotation can lag by up to one refresh interval. With no
                    // player the crosshair is not drawn and the radar keeps the last position.
                    if (FriendlyNames[i].Equals("Player"))
                    {
                        _playerEntity = friends.Length > 0 ? friends[0] : null;
                        if (_playerEntity != null)
                        {
                            _playerPosition = friends[0].Transform.Position;
                            _playerRotation = friends[0].Transform.Rotation.Y;
                        }
                    }
                    else
                        for (int friend = 0; friend < friends.Length; friend++)
                        {
                            if (friends[friend].Enabled && friends[friend].Visible)
                            {
                                _friendlyList.Add(friends[friend].Transform.Position);
                            }
                        }
                }

                for (int i = 0; i < ObjectiveNames.Length; i++)
                {
                    Entity[] objective = sceneMain.GetNamedEntity(ObjectiveNames[i]);

                    for (int j = 0; j < objective.Length; j++)
                    {
                        if (objective[j].Enabled && objective[j].Visible)
                        {
                            _objectiveList.Add(objective[j].Transform.Position);
                        }
                    }
                }

                for (int i = 0; i < OtherNames.Length; i++)
                {
                    Entity[] other = sceneMain.GetNamedEntity(OtherNames[i]);

                    for (int j = 0; j < other.Length; j++)
                    {
                        if (other[j].Enabled && other[j].Visible)
                        {
                            _otherList.Add(other[j].Transform.Position);
                        }
                    }
                }
            }

            #region Missiles
            // Only when the fired count reaches the maximum does the timer run; after more than 7
            // seconds all missiles return at once, and a partly spent set does not recharge.
            if (_missilesFired >= _missilesMaximum)
            {
                _missileRecharge += delta;

                if (_missileRecharge > 7)
                {
                    _missilesFired = 0;
                    _missileRecharge = 0;
                }
            }
            #endregion
            #region Blasters
            // Falls at 25 / difficulty per second and stops at zero. Example: at difficulty 2, a
            // value of 200 empties in 16 seconds.
            _blastersSpent -= delta * 25 / difficulty;

            if (_blastersSpent < 0f)
            {
                _blastersSpent = 0f;
            }
            #endregion
            #region Out Of Bounds
            // The countdown runs only while the player is out of bounds and returns to 10 as soon
            // as the flag clears.
            if (_oob)
            {
                _oobCountdown -= delta;
            }
            else
            {
                _oobCountdown = 10;
            }
            #endregion
        }


        /// <summary>
        /// Adds a message to the queue of in-game messages waiting to be displayed.
        /// </summary>
        /// <param name="message">The message to be displayed</param>
        /// <param name="time">The duration the message will be displayed for</param>
        public static void QueueMessage(Texture2D message, float time)
        {
            // Messages are shown in the order they were queued; Update takes the next one when the
            // current one's time runs out.
            _instance._messageQueue.Enqueue(new InGameMessage(message, time));
        }

        /// <summary>
        /// Clears the queue of messages to be displayed.
        /// </summary>
        public static void ClearMessageQueue()
        {
            // Also removes the message currently on screen, not only the waiting ones.
            _instance._messageQueue.Clear();
            _instance._currentMessage = null;
            _instance._messageTime = 0;
        }

        /// <summary>
        /// Draws a line with the given texture and coordinates, with bounds checking.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch to use in drawing</param>
        /// <param name="lineTexture">The texture to draw with - This will be scaled according to length</param>
        /// <param name="pointOne">The first point to use</param>
        /// <param name="pointTwo">The second point to use</param>
        /// <param name="centrePoint">The centre of whatever area the line is bound to</param>
        /// <param name="visibleArea">The bounding area for the line to be drawn in</param>
        /// <param name="colour">The colour to draw the line with</param>
        static void DrawLine(SpriteBatch spriteBatch, Texture2D lineTexture, Vector2 pointOne, Vector2 pointTwo, Vector2 centrePoint, Rectangle visibleArea, Color colour)
        {
            // Clips the segment first to the visible rectangle, then to a circle with a radius of
            // half the rectangle's width around centrePoint. It walks whole pixels along the line,
            // keeps the first and last that pass, and draws one stretched texture between them.
            // With a 200x170 map the circle's radius is 100, so the rectangle cuts off the
            // circle's top and bottom.
            float slope = GetSlope(pointOne, pointTwo);
            float yIntercept = GetYIntercept(pointOne, slope);

            // Casting to int truncates, so the walk runs over whole-pixel coordinates.
            int minX = (int)MathHelper.Min(pointOne.X, pointTwo.X);
            int maxX = (int)MathHelper.Max(pointOne.X, pointTwo.X);
            int minY = (int)MathHelper.Min(pointOne.Y, pointTwo.Y);
            int maxY = (int)MathHelper.Max(pointOne.Y, pointTwo.Y);

            // The bounds are intersected with visibleArea. When the segment lies wholly outside on
            // an axis, the minimum exceeds the maximum and the loop runs zero times.
            int boundedMinX = (int)MathHelper.Max(minX, visibleArea.X);
            int boundedMaxX = (int)MathHelper.Min(maxX, visibleArea.X + visibleArea.Width);

            int boundedMinY = (int)MathHelper.Max(minY, visibleArea.Y);
            int boundedMaxY = (int)MathHelper.Min(maxY, visibleArea.Y + visibleArea.Height);


            Vector2 newPointOne = new Vector2(-10, -10);   //Placeholder points outside of the region so it gets stored as something != the parameters
            Vector2 newPointTwo = new Vector2(-10, -10);

            // A vertical segment has an infinite slope, so the walk steps through Y at its fixed X
            // rather than through X.
            if (float.IsInfinity(slope))
            {
                for (int i = boundedMinY; i <= boundedMaxY; i++)
                {
                    // X stays at boundedMinX. If the line's X lies left of the area, boundedMinX
                    // exceeds boundedMaxX and no pixel passes.
                    int j = boundedMinX;
                    if (j >= boundedMinX && j <= boundedMaxX)
                    {
                        Vector2 pixel = new Vector2(j, i);

                        if (Vector2.Distance(pixel, centrePoint) <= visibleArea.Width / 2f)
                        {
                            if (newPointOne == new Vector2(-10, -10))
                                newPointOne = pixel;

                            newPointTwo = pixel;
                        }
                    }
                }
            }
            else
            {
                for (int i = boundedMinX; i <= boundedMaxX; i++)
                {
                    // Each step moves one pixel in X and computes Y from y = slope * x +
                    // intercept, truncated. Example: from (0, 0) to (10, 5) the slope is 0.5, so x
                    // = 3 gives y = 1.
                    int j = (int)(slope * i + yIntercept);
                    if (j >= boundedMinY && j <= boundedMaxY)
                    {
                        Vector2 pixel = new Vector2(i, j);

                        // Only pixels inside the circular radar are kept. The first one kept
                        // becomes the new start, and each later one replaces the end.
                        if (Vector2.Distance(pixel, centrePoint) <= visibleArea.Width / 2f)
                        {
                            if (newPointOne == new Vector2(-10, -10))
                                newPointOne = pixel;

                            newPointTwo = pixel;
                        }
                    }
                }
            }

            // NaN arises when both points coincide, since the slope is then 0/0. If the two kept
            // points are equal, nothing or only one pixel survived clipping, so nothing is drawn.
            if (!float.IsNaN(slope) && newPointOne != newPointTwo)
            {
                float angle = (float)System.Math.Atan2(newPointTwo.Y - newPointOne.Y, newPointTwo.X - newPointOne.X);
                // The texture is rotated by the angle between the kept points, around the start,
                // with scale = length / texture width. Example: a 100-pixel line texture and a
                // 50-pixel span give a scale of 0.5.
                spriteBatch.Draw(lineTexture, newPointOne, null, colour, angle, Vector2.Zero, Vector2.Distance(newPointOne, newPointTwo) / lineTexture.Width, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Returns the gradient according to two points
        /// </summary>
        /// <param name="startPosition"></param>
        /// <param name="endPosition"></param>
        /// <returns>Slope</returns>
        private static float GetSlope(Vector2 startPosition, Vector2 endPosition)
        {
            // Returns infinity for a vertical pair and NaN for identical points; DrawLine checks
            // for both.
            return ((endPosition.Y - startPosition.Y) / (endPosition.X - startPosition.X));
        }

        private static float GetYIntercept(Vector2 point, float slope)
        {
            // Solves y = slope * x + b at the given point, so b = y - slope * x. Example: a slope
            // of 0.5 through (4, 3) gives 1.
            float yIntercept = (-slope * point.X) + point.Y;
            return yIntercept;
        }

        /// <summary>
        /// Colours by the weaker defence: the shield when the hull is at least as strong, otherwise
        /// the hull. An empty shield with the hull at least as strong gives plain red.
        /// </summary>
        private Color HudColour()
        {
            if (_hullStrength >= _shieldStrength)
            {
                if (_shieldStrength > 0)
                {
                    // Lerping between two lerps with the same fraction gives a smooth curve from
                    // red through yellow to cornflower blue. Example: at 0.5 the result is a
                    // quarter red, half yellow and a quarter cornflower blue.
                    Color toBlue = Color.Lerp(Color.Red, Color.Yellow, 1 * (_shieldStrength / _shieldMaximum));
                    Color toCornflowerBlue = Color.Lerp(Color.Yellow, Color.CornflowerBlue, 1 * (_shieldStrength / _shieldMaximum));

                    return Color.Lerp(toBlue, toCornflowerBlue, 1 * (_shieldStrength / _shieldMaximum));
                }
                else
                {
                    return Color.Red;
                }
            }
            else
            {
                Color toBlue = Color.Lerp(Color.Red, Color.Yellow, 1 * (_hullStrength / _hullMaximum));
                Color toCornflowerBlue = Color.Lerp(Color.Yellow, Color.CornflowerBlue, 1 * (_hullStrength / _hullMaximum));

                return Color.Lerp(toBlue, toCornflowerBlue, 1 * (_hullStrength / _hullMaximum));
            }
        }

        /// <summary>
        /// Below 25 in absolute units, not percent, the text fades from yellow at zero toward
        /// AliceBlue by the fraction of the maximum; from 25 upward it is AliceBlue. Example: 10 of
        /// 100 is 10% of the way from yellow.
        /// </summary>
        private Color TextColour(float currentStrength, float maximumStrength)
        {
            if (currentStrength < 25)
            {
                return Color.Lerp(Color.Yellow, Color.AliceBlue, 1 * (currentStrength / maximumStrength));
            }
            else
            {
                return Color.AliceBlue;
            }
        }

        /// <summary>
        /// Counter 1 stays ready while zero or one missile has been fired; counter 2 is ready only
        /// while none has. A counter that isn't ready fades from transparent toward the dark red
        /// recharging colour and reaches it when the recharge timer hits 5 seconds.
        /// </summary>
        private Color MissileCounterColour(int missileNo)
        {
            // Both colours are their dark base colour lerped 80% of the way from transparent, so
            // they stay partly see-through.
            Color ready = Color.Lerp(Color.Transparent, Color.DarkBlue, 0.8f);
            Color recharging = Color.Lerp(Color.Transparent, Color.DarkRed, 0.8f);

            if (missileNo == 1)
            {
                if (_missilesFired == 0)
                {
                    return ready;
                }
                else if (_missilesFired == 1)
                {
                    return ready;
                }
                else
                {
                    return Color.Lerp(Color.Transparent, recharging, 1 * (_missileRecharge / 5f));
                }
            }
            else
            {
                if (_missilesFired == 0)
                {
                    return ready;
                }
                else
                    return Color.Lerp(Color.Transparent, recharging, 1 * (_missileRecharge / 5f));
            }
        }
    }
}
