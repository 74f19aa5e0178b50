//Device.cs

using UnityEngine;

public class Device
{
	/// <summary>
	/// Holds the default value until Init assigns it.
	/// </summary>
	public static ASPECT_RATIO aspectRatio;
	
	public Device()
    {
    }
	
	public static int	BASE_PPI 					= 326;
	public static float SCREEN_INCH_WIDE_IPHONE		= 1.96319f;
	public static float SCREEN_INCH_WIDE_IPAD		= 5.818181f;
	
	public static int 	PPI_IPHONE					= 163;
	public static int 	PPI_IPHONE4					= 326;
	public static int 	PPI_IPAD					= 132;
	public static int 	PPI_IPAD3					= 264;
	
	
	
    public static void Init()
	{
		// The aspect is height over width, so a portrait 640x960 screen gives 1.5 and RATIO3_2,
		// while any landscape screen gives less than 1 and falls through to RATIO4_3.
		float aspect = (float)Screen.height/(float)Screen.width;
		Debug.LogWarning("Screen DPI:" + Screen.dpi);
			
		// The tests run in order with a tolerance of 0.01 each, and the first match wins.
		if(Mathf.Abs(aspect-1.5f) <0.01f)
		{
			aspectRatio = ASPECT_RATIO.RATIO3_2;
		}
		else
		if(Mathf.Abs(aspect-1.775f) < 0.01f)
		{
			aspectRatio = ASPECT_RATIO.RATIO16_9;
		}
		else
		if(Mathf.Abs(aspect-1.706f) < 0.01f)
		{
			aspectRatio = ASPECT_RATIO.RATIO10_7;
		}
		else
		if(Mathf.Abs(aspect-1.6f) < 0.01f)
		{
			aspectRatio = ASPECT_RATIO.RATIO16_10;
		}
		else
		if(Mathf.Abs(aspect-1.666f) < 0.01f)
		{
			aspectRatio = ASPECT_RATIO.RATIO5_3;
		}
		else
		{
			aspectRatio = ASPECT_RATIO.RATIO4_3;
		}
		Utils.LogWarning(aspectRatio.ToString());
	}
    
    public static int screenPPI
    {
        get
        {
            // Returns PPI_IPAD on every device.
            return PPI_IPAD;
        }
    }
	
	public static float screenInchWide
	{
		get{
			
			// Widths 320 and 640 give the phone width, and any other width gives the tablet width.
			switch(Screen.width)
			{
				case 320:
				case 640: 
					return SCREEN_INCH_WIDE_IPHONE;
				default:
					return SCREEN_INCH_WIDE_IPAD;
			}
		}
	}
}
