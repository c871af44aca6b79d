using Microsoft.Xna.Framework;
using TalmeVo.Framework;

namespace RAD_Infinitum.Behaviours
{
    /// <summary>
    /// States of behaviour for an enemy
    /// </summary>
    public enum EnemyState
    {
        /// <summary>
        /// Attack is first, so a default EnemyState is Attack.
        /// </summary>
        Attack,
        Flee,
        Regroup,
        Rest
    }
}
