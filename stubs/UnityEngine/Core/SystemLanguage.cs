// Stand-in for UnityEngine.SystemLanguage: the device language (the stand-in's device speaks English).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10
	}
}
