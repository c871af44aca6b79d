using System;
using Microsoft.Xna.Framework;

namespace TalmeVo.Framework.ScreenManagement
{
	/// <summary>
	/// Event data that says which player raised the event.
	/// </summary>
	public class PlayerIndexEventArgs : EventArgs
	{
		private PlayerIndex _playerIndex;

		public PlayerIndexEventArgs(PlayerIndex playerIndex)
		{
			_playerIndex = playerIndex;
		}

		/// <summary>
		/// The player who raised the event.
		/// </summary>
		public PlayerIndex PlayerIndex
		{
			get { return _playerIndex; }
		}
	}
}
