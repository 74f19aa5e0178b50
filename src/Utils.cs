using UnityEngine;

public class Utils
{
	public static void Log(object message)
	{
		#if !PRODUCTION_MODE
		
		Debug.Log(message + "\n");
		
		#endif
	}
	
	public static void LogWarning(object message)
	{
		#if !PRODUCTION_MODE
		
		Debug.LogWarning(message + "\n");
		
		#endif
	}
	
	public static void LogError (object message)
	{
		Debug.LogError(message + "\n");
	}
	
	private static float colorRatio = 1f / 255f;
	public static Color Color32(int r, int g, int b)
	{
		return new Color( r * colorRatio, g * colorRatio, b * colorRatio);
	}
	
	public static Color Color32(int r, int g, int b, int a)
	{
		return new Color( r * colorRatio, g * colorRatio, b * colorRatio, a * colorRatio);
	}
	
	public static void GCCollect()
	{
		for(int i = 0; i < System.GC.MaxGeneration; i++)
		{
			System.GC.Collect(i, System.GCCollectionMode.Forced);
		}
	}
	
	public static void LogToServer(string logType, string logDetail)
	{
	}
}
