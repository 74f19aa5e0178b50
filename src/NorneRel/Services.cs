using System;
using System.Collections.Generic;

namespace NorneRel
{
	/// <summary>
	/// The framework's service locator: one object per interface, set by whoever starts the services.
	/// </summary>
	public static class Services
	{
		private static Dictionary<Type, object> services = new Dictionary<Type, object>();

		/// <summary>
		/// Sets the object that GetService&lt;T&gt; answers; null takes it away.
		/// </summary>
		public static void SetService<T>(T service) where T : class
		{
			if (service == null)
			{
				services.Remove(typeof(T));
			}
			else
			{
				services[typeof(T)] = service;
			}
		}

		/// <summary>
		/// The object set for T, or null when none is.
		/// </summary>
		public static T GetService<T>() where T : class
		{
			object service;
			services.TryGetValue(typeof(T), out service);
			return service as T;
		}
	}
}
