// Stand-in for UnityEngine.LayerMask: layer names of the project's settings (Unity's built-in ones and the game's own).
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "4th_pass" };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			return System.Array.IndexOf(layerNames, layerName);
		}
	}
}
