/*
 * Converts a distance into an animation duration for three kinds of motion.
 */
using UnityEngine;

public static class PhysicsUtil {
	
	public const float ACCELERATION = 2000;
	public const float SPEED = 1300;
	public const float SPEED_FOR_MOVE = 2500;
	public const float SPEED_FOR_SWAP = 700;
	
	public static float GetTimeFromDistance(float distance)
	{
		float time = 0;
		
		// The distance is first mapped by MathUtils.EaseOutQuart with the range 0 to 1000 and the
		// fraction distance/1000, then divided by the speed.
		distance = MathUtils.EaseOutQuart(0,1000,distance/1000);
		
		time = distance/SPEED;
		
		return time;
	}
	
	public static float GetTimeFromDistanceForCubeMove(float distance)
	{
		float time = 0;
		
		distance = MathUtils.EaseOutQuart(0,1000,distance/1000);
		
		time = distance/SPEED_FOR_MOVE;
		
		// Durations are floored at 0.1 seconds, so short moves still animate.
		if(time < 0.1f)
			time = 0.1f;
		return time;
	}
	
	public static float GetTimeFromDistanceForSwap(float distance)
	{
		float time = 0;
		
		// The swap time is the plain distance divided by 7, for example 14 gives 2.
		time = distance/7f;
		
		return time;
	}

}
