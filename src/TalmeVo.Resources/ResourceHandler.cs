using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace TalmeVo.Resources
{
	/// <summary>
	/// Loads the framework's own resources (button and key sprite sheets, the default font),
	/// which are built into Content/Resources beside the program.
	/// </summary>
	public static class ResourceHandler
	{
		private static ContentManager _contentManager;
		private static IServiceProvider _services;

		/// <summary>
		/// Loads a resource by name, or returns null when it cannot be had.
		/// </summary>
		/// <param name="services">The game's services, which give the graphics device.</param>
		/// <param name="name">Name of the resource.</param>
		public static T Load<T>(IServiceProvider services, string name) where T : class
		{
			// One content manager serves each game's services.
			if (_services != services)
			{
				_contentManager = new ContentManager(services, Path.Combine("Content", "Resources"));
				_services = services;
			}

			try
			{
				return _contentManager.Load<T>(name);
			}
			catch (ContentLoadException)
			{
				return null;
			}
		}
	}
}
