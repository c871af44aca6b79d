using TalmeVo.Framework;
using TalmeVo.Framework.AI;

using Microsoft.Xna.Framework;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// Behaviour that keeps a shield on the player's position and rotation
    /// </summary>
    public class ShieldBehaviour : IBehaviour
    {

        #region Properties

        /// <summary>
        /// Property for whether the behaviour is active
        /// </summary>
        public bool Active
        {
            get
            {
                return this._active;
            }

            set
            {
                this._active = value;
            }
        }

        #endregion

        #region Fields

        bool _active;

        /// <summary>
        /// This is the entity the owner follows. Set once in the constructor and never changed
        /// here.
        /// </summary>
        Entity _playerEntity;

        #endregion

        #region Constructors

        public ShieldBehaviour(Entity playerEntity)
        {
            // Starts active, so the shield tracks the player from the first update.
            this._active = true;
            this._playerEntity = playerEntity;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the owner onto the player's position and rotation
        /// </summary>
        /// <param name="gameTime">Game timer</param>
        /// <param name="owner">Entity to be moved</param>
        public void Apply(GameTime gameTime, Entity owner)
        {
            
            // Copies the position and rotation every call with no offset, so the shield stays
            // centred on the player. Nothing here reads Active, so Apply itself never checks it.
            owner.Transform.Position = _playerEntity.Transform.Position;
            owner.Transform.Rotation = _playerEntity.Transform.Rotation;


        }

        #endregion
    }
}
