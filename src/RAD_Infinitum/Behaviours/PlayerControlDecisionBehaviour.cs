/*
 * Chooses which manoeuvre drives the player's craft each frame. In the Controlled state,
 * right-stick and A-button presses switch to a roll, a flip or a boost and activate that
 * behaviour. Every frame the behaviour for the current state runs if it is active, together with
 * the follow camera, or with the showroom camera during flips, which also turn the engine particle
 * effects off. When the running behaviour has cleared its own Active flag, the state returns to
 * Controlled and the engines are switched back on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalmeVo.Framework;
using TalmeVo.Framework.AI;
using TalmeVo.Framework.Graphics.GPUParticles;
using TalmeVo.Framework.Input;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// PlayerControlDecisionBehaviour class
    /// </summary>
    public class PlayerControlDecisionBehaviour : IBehaviour
    {
        /// <summary>
        /// Each value is cast to int to index _behaviours, and the constructor fills a slot for all
        /// six.
        /// </summary>
        private enum MovementState { Boost, Controlled, FlipDown, FlipUp, RollLeft, RollRight };

        private bool _active;
        private IBehaviour[] _behaviours;
        private IBehaviour _cameraBehaviour;
        private float _cameraDistance;
        private PlayerIndex _controllingPlayer;
        private ShowroomCameraBehaviour _flipCameraBehaviour;
        private MovementState _movementState;
        private Entity _cameraEntity;
        private float _magnitude;

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public PlayerControlDecisionBehaviour(PlayerIndex controllingPlayer, Entity cameraEntity, float magnitude)
        {
            _active = true;
            _controllingPlayer = controllingPlayer;
            _cameraEntity = cameraEntity;
            _magnitude = magnitude;

            _behaviours = new IBehaviour[8];

            _controllingPlayer = controllingPlayer;
            _movementState = MovementState.Controlled;
            _cameraDistance = 10.0f;

            // Both cameras share the camera entity and the distance of 10. The flip camera's Yaw
            // is reset to 0 each time a flip starts.
            _flipCameraBehaviour = new ShowroomCameraBehaviour(_cameraEntity, _cameraDistance);
            _cameraBehaviour = new OWCameraBehaviour(_cameraEntity, _cameraDistance);

            _behaviours[(int)MovementState.Boost] = new BoostBehaviour(1.0f, magnitude);
            _behaviours[(int)MovementState.Controlled] = new PlayerControlBehaviour(_controllingPlayer);
            _behaviours[(int)MovementState.FlipDown] = new FlipBehaviour(-1, magnitude);
            _behaviours[(int)MovementState.FlipUp] = new FlipBehaviour(1, magnitude);
            // Rolls get half the magnitude as their sideways step.
            _behaviours[(int)MovementState.RollLeft] = new RollBehaviour(-1, magnitude / 2.0f);
            _behaviours[(int)MovementState.RollRight] = new RollBehaviour(1, magnitude / 2.0f);
        }

        public void Apply(GameTime gameTime, Entity owner)
        {
            if (_movementState == MovementState.Controlled)
            {
                PlayerIndex playerIndex = PlayerIndex.One;

                // Because of else-if, at most one manoeuvre starts per frame, in the order left
                // roll, right roll, flip down, flip up, boost.
                if (InputManager.IsPressed(Buttons.RightThumbstickLeft, _controllingPlayer, out playerIndex))
                {
                    _movementState = MovementState.RollLeft;
                }
                else if (InputManager.IsPressed(Buttons.RightThumbstickRight, _controllingPlayer, out playerIndex))
                {
                    _movementState = MovementState.RollRight;
                }
                else if (InputManager.IsPressed(Buttons.RightThumbstickDown, _controllingPlayer, out playerIndex))
                {
                    // A flip down starts only when roll is below 0.5, and a flip up only when roll
                    // is above -0.5. Otherwise the press is ignored and the state stays
                    // Controlled.
                    if (owner.Transform.Rotation.Z < 0.5f)
                    {
                        _flipCameraBehaviour.Yaw = 0.0f;
                        _movementState = MovementState.FlipDown;
                    }
                }
                else if (InputManager.IsPressed(Buttons.RightThumbstickUp, _controllingPlayer, out playerIndex))
                {
                    if (owner.Transform.Rotation.Z > -0.5f)
                    {
                        _flipCameraBehaviour.Yaw = 0.0f;
                        _movementState = MovementState.FlipUp;
                    }
                }
                else if (InputManager.IsPressed(Buttons.A, _controllingPlayer, out playerIndex))
                {
                    // The budget is checked before the 2.0 is added, so spending can pass the
                    // maximum. For example, with a maximum of 5 and 4 spent, the boost still
                    // starts and spent becomes 6.
                    if (HUD.BoostersSpent < HUD.BoostersMaximum)
                    {
                        HUD.BoostersSpent += 2.0f;
                        _movementState = MovementState.Boost;
                    }
                }

                // Roll and flip behaviours are created inactive, and a boost switches itself off
                // when it ends, so the chosen behaviour must be activated here.
                if (_movementState != MovementState.Controlled)
                {
                    _behaviours[(int)_movementState].Active = true;
                }
            }

            // This also runs in the Controlled state. A manoeuvre ends when its behaviour clears
            // Active; the next frame then takes the else branch.
            IBehaviour behaviour = _behaviours[(int)_movementState];
            if (behaviour.Active)
            {
                behaviour.Apply(gameTime, owner);

                if (_movementState == MovementState.FlipDown || _movementState == MovementState.FlipUp)
                {
                    _flipCameraBehaviour.Apply(gameTime, owner);
                    // The owner is looked up by component name. The as-casts give null when a
                    // component is missing or of another type, so the null checks let a craft
                    // without engine effects still flip.
                    ParticleEffectComponent left = owner["LeftEngine"] as ParticleEffectComponent;
                    ParticleEffectComponent right = owner["RightEngine"] as ParticleEffectComponent;

                    if (left != null)
                    {
                        left.Enabled = false;
                    }
                    if (right != null)
                    {
                        right.Enabled = false;
                    }
                }
                else
                {
                    _cameraBehaviour.Apply(gameTime, owner);
                }
            }
            else
            {
                // On this frame neither a behaviour nor a camera runs. Player control resumes on
                // the next frame.
                _movementState = MovementState.Controlled;
                ParticleEffectComponent left = owner["LeftEngine"] as ParticleEffectComponent;
                ParticleEffectComponent right = owner["RightEngine"] as ParticleEffectComponent;

                if (left != null)
                {
                    left.Enabled = true;
                }
                if (right != null)
                {
                    right.Enabled = true;
                }
            }
        }
    }
}
