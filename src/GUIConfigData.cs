/// <summary>
/// Holds nothing; its constructor takes no arguments and does nothing.
/// </summary>
public class GUIConfigData
{
	public GUIConfigData()
	{
		
	}
}
