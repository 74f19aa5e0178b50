// Stand-in for ChartboostSDK.CBLocation: a named ad placement, one object per name.
using System.Collections.Generic;

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		static Dictionary<string, CBLocation> locations = new Dictionary<string, CBLocation>();

		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		public static CBLocation locationFromName(string name)
		{
			CBLocation location;
			if (!locations.TryGetValue(name, out location))
			{
				location = new CBLocation(name);
				locations.Add(name, location);
			}
			return location;
		}
	}
}
