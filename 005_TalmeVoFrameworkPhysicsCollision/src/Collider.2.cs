using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.Physics.Collision
{
	/// <summary>
	/// Raised with the collider and the other collider it involves.
	/// </summary>
	public delegate void ColliderEventHandler(Collider collider, Collider other);

	/// <summary>
	/// Coarse role tag for colliders.
	/// </summary>
	public enum IFFTag
	{
		Friend, Foe, Obstacle, General
	}
}
