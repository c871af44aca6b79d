/*
 * Turns controller input into weapon fire for the owning entity each time Apply runs. Held
 * triggers enable pooled bolt entities at a fixed interval, and a press of X launches a salvo of
 * three pooled missiles. Firing is capped by the shot counters on HUD, which Apply increments
 * itself. Missiles are aimed by gathering the named enemies inside a forward view volume, ordering
 * them nearest first, and handing up to three of them to the missiles' MissileFiredBehaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.Input;
using TalmeVo.Framework.Audio;
using RAD_Infinitum.Screens;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// Behaviour that fires the player's bolts and missiles on input
    /// </summary>
    public struct WeaponsControlBehaviour : IBehaviour
    {
        private bool _active;
        private PlayerIndex _controllingPlayer;
        /// <summary>
        /// Bolts are enabled in place rather than created; the first half of the array belongs to
        /// the left trigger and the second half to the right.
        /// </summary>
        private Entity[] _boltPool;
        /// <summary>
        /// Read in consecutive groups of three, one group per missile salvo, so it needs at least
        /// three entries for each salvo that HUD.MissilesMaximum allows.
        /// </summary>
        private Entity[] _missilePool;
        /// <summary>
        /// Seconds accumulated toward the next left-trigger bolt; _rightElapsed does the same for
        /// the right trigger, so each side keeps its own cadence.
        /// </summary>
        private float _leftElapsed;
        private float _rightElapsed;
        /// <summary>
        /// Minimum seconds between bolts from one trigger; 0.1 allows at most ten bolts per second
        /// per side.
        /// </summary>
        private float _boltFireRate;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Constructor for the weapons behaviour
        /// </summary>
        public WeaponsControlBehaviour(PlayerIndex controllingPlayer, Entity[] boltPool, Entity[] missilePool)
        {
            _active = true;
            _boltPool = boltPool;
            _controllingPlayer = controllingPlayer;
            _missilePool = missilePool;
            _leftElapsed = 0.0f;
            _rightElapsed = 0.0f;
            _boltFireRate = 0.1f;
        }

        /// <summary>
        /// Fires bolts and missiles according to input
        /// </summary>
        /// <param name="gameTime">Framework gametime</param>
        /// <param name="owner">Caller</param>
        public void Apply(GameTime gameTime, Entity owner)
        {
            // Missile targets are looked up in the current scene, so with no scene nothing fires
            // at all, not even bolts.
            Scene scene = SceneManager.GetScene(SceneManager.CurrentScene);

            if (scene == null)
                return;

            PlayerIndex controllingPlayer = PlayerIndex.One;
            Vector3 signals = owner.Transform.Position;
            Vector3 rotation3 = owner.Transform.Rotation;
            // Rotation holds pitch in X, yaw in Y and roll in Z; this matrix supplies the left,
            // right, forward and down axes used for bolt offsets and the aim volume.
            Matrix orientation = Matrix.CreateFromYawPitchRoll(rotation3.Y, rotation3.X, rotation3.Z);

            #region Fire bolts
            // BlastersSpent counts bolts fired, and firing is still allowed when it equals the
            // maximum, so it can reach the maximum plus one.
            if (InputManager.IsDown(Buttons.LeftTrigger, _controllingPlayer, out controllingPlayer) && HUD.BlastersSpent <= HUD.BlastersMaximum)
            {
                // Time accumulates only while the trigger is held and ammunition remains;
                // releasing the trigger keeps the partial total rather than clearing it.
                _leftElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (_leftElapsed > _boltFireRate)
                {
                    // Subtracting instead of zeroing keeps the overshoot: at 0.016 s per frame the
                    // total reaches 0.112 on the seventh frame, fires, and leaves 0.012 toward the
                    // next bolt. At most one bolt leaves per frame.
                    _leftElapsed -= _boltFireRate;

                    // Takes the first idle bolt in the left half; if every one is in flight, the
                    // period is used up and neither a bolt nor the counter changes.
                    for (int i = 0; i < _boltPool.Length / 2; i++)
                    {
                        if (!_boltPool[i].Enabled)
                        {
                            AudioManager.Play("Laser", 0.1f);
                            HUD.BlastersSpent++;
                            _boltPool[i].Enabled = true;
                            _boltPool[i].Visible = true;
                            // Spawns the bolt 10 units to the ship's left, 50 ahead and 5 below
                            // its position.
                            _boltPool[i].Transform.Position = signals + (orientation.Left * 10.0f) + (orientation.Forward * 50.0f) + (orientation.Down * 5.0f);
                            _boltPool[i].Transform.Rotation = rotation3;
                            break;
                        }
                    }
                }
            }

            if (InputManager.IsDown(Buttons.RightTrigger, _controllingPlayer, out controllingPlayer) && HUD.BlastersSpent <= HUD.BlastersMaximum)
            {
                _rightElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (_rightElapsed > _boltFireRate)
                {
                    _rightElapsed -= _boltFireRate;

                    // Same as the left trigger, but on the second half of the pool with the spawn
                    // offset mirrored to the right.
                    for (int i = _boltPool.Length / 2; i < _boltPool.Length; i++)
                    {
                        if (!_boltPool[i].Enabled)
                        {
                            AudioManager.Play("Laser", 0.1f);
                            HUD.BlastersSpent++;
                            _boltPool[i].Enabled = true;
                            _boltPool[i].Visible = true;
                            _boltPool[i].Transform.Position = signals + (orientation.Right * 10.0f) + (orientation.Forward * 50.0f) + (orientation.Down * 5.0f);
                            _boltPool[i].Transform.Rotation = rotation3;
                            break;
                        }
                    }
                }
            }
            #endregion

            #region Fire missiles
            // IsPressed rather than IsDown, so holding X launches a single salvo; MissilesFired is
            // incremented before the loop below, which uses it to pick this salvo's slots.
            if (InputManager.IsPressed(Buttons.X, _controllingPlayer, out controllingPlayer) && HUD.MissilesFired < HUD.MissilesMaximum)
            {
                AudioManager.Play("Rocket", 0.5f);
                HUD.MissilesFired++;

                // Send all missiles out, locked on can be zoomed to

                int count = 0;

                List<Entity> enemies = new List<Entity>();
                for (int i = 0; i < HUD.EnemyNames.Length; i++)
                    enemies.AddRange(scene.GetNamedEntity(HUD.EnemyNames[i]));

                List<float> distances = new List<float>();
                List<Entity> options = new List<Entity>();
                // Aim volume: a 90 degree square view from the ship along its forward axis,
                // reaching from 1 to 5000 units, so only enemies roughly ahead within that range
                // can be locked.
                BoundingFrustum forwardFrustum = new BoundingFrustum(Matrix.CreateLookAt(signals, signals + (orientation.Forward * 100.0f), Vector3.Up)
                    * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1.0f, 1.0f, 5000.0f));
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (enemies[i].Enabled)
                    {
                        Vector3 pos = enemies[i].Transform.Position;
                        float distToEnemy = Vector3.Distance(signals, pos);
                        // A position counts only when it lies inside the volume; anything that is
                        // merely intersecting or outside is skipped.
                        bool isContained = forwardFrustum.Contains(pos) == ContainmentType.Contains;

                        if (isContained)
                        {
                            // The first candidate is added here and is not reached by the branches
                            // below, so the list holds each enemy once.
                            if (options.Count == 0)
                            {
                                options.Add(enemies[i]);
                                distances.Add(distToEnemy);
                            }
                            else if (options.Count < 3)
                            {
                                // Iterate to fill say the first two and arrange them
                                for (int j = 0; j <= options.Count; j++)
                                {
                                    // Reaching the end without finding a farther entry appends, so
                                    // with distances [40] a new enemy at 70 gives [40, 70] while
                                    // one at 20 is inserted earlier to give [20, 40].
                                    if (j == options.Count)
                                    {
                                        options.Add(enemies[i]);
                                        distances.Add(distToEnemy);
                                        break;
                                    }
                                    if (distances[j] > distToEnemy)
                                    {
                                        distances.Insert(j, distToEnemy);
                                        options.Insert(j, enemies[i]);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Insert and displace
                                for (int j = 0; j < 3; j++)
                                {
                                    // Once three are held, a new enemy goes ahead of the first
                                    // farther one among the first three, or is dropped if farther
                                    // than all three; entries pushed past the third stay in the
                                    // list but are never read.
                                    if (distances[j] > distToEnemy)
                                    {
                                        distances.Insert(j, distToEnemy);
                                        options.Insert(j, enemies[i]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Salvo n uses pool slots 3(n-1) through 3(n-1)+2: the first salvo takes 0 to 2,
                // the second 3 to 5.
                for (int i = (int)(HUD.MissilesFired - 1) * 3; i < 3 + (int)(HUD.MissilesFired - 1) * 3; i++)
                {
                    _missilePool[i].Enabled = true;
                    _missilePool[i].Visible = true;
                    // The first salvo launches from 5 units to one side of the ship and every
                    // later salvo from 5 units to the other, both offset 2 along Z in the ship's
                    // local space.
                    Vector3 thruster = (int)(HUD.MissilesFired - 1) == 0 ? new Vector3(5.0f, 0.0f, 2.0f) : new Vector3(-5.0f, 0.0f, 2.0f);
                    Matrix matrix = owner.Transform.GetMatrix();
                    _missilePool[i].Transform.Position = Vector3.Transform(thruster, matrix);
                    _missilePool[i].Transform.Rotation = owner.Transform.Rotation;

                    // With fewer than three targets, the remaining missiles still launch but
                    // receive no target here.
                    if (options.Count > count)
                    {
                        AICore aiCore = _missilePool[i]["AICore"] as AICore;
                        if (aiCore != null)
                        {
                            MissileFiredBehaviour missileBehaviour = aiCore["Main Behaviour"] as MissileFiredBehaviour;
                            if (missileBehaviour != null)
                            {
                                missileBehaviour.Active = true;
                                missileBehaviour.Target = options[count];
                                // Replaces any existing ProjectedSpriteRenderer on the target with
                                // one showing the lock-on marker texture.
                                options[count].Remove("ProjectedSpriteRenderer");
                                options[count].Add(new Components.ProjectedSpriteRenderer("Textures\\MissileTarget"));
                            }
                        }
                    }

                    count++;
                }
            }
            #endregion
        }

    }
}
