using UnityEngine;
using Xunit;

public class EngineMathTests
{
	// Transforms rest on this: Euler order z, x, y, and eulerAngles reported in [0, 360).
	[Fact]
	public void QuaternionRotatesAndReportsEulerAngles()
	{
		Vector3 up = Quaternion.Euler(new Vector3(0f, 0f, 90f)) * new Vector3(1f, 0f, 0f);
		Assert.True(up == new Vector3(0f, 1f, 0f));

		Assert.Equal(345f, Quaternion.Euler(new Vector3(0f, 0f, -15f)).eulerAngles.z, 3);

		Vector3 e = Quaternion.Euler(new Vector3(30f, 45f, 60f)).eulerAngles;
		Assert.Equal(30f, e.x, 3);
		Assert.Equal(45f, e.y, 3);
		Assert.Equal(60f, e.z, 3);

		Quaternion q = Quaternion.Euler(new Vector3(10f, 20f, 30f));
		Vector3 back = Quaternion.Inverse(q) * (q * new Vector3(1f, 2f, 3f));
		Assert.True(back == new Vector3(1f, 2f, 3f));
	}

	// The game counts on int Range leaving out its max, also when min > max (z from -24 to -18).
	[Fact]
	public void RandomIntRangeExcludesMax()
	{
		Random.seed = 7;
		bool sawMin = false;
		for (int i = 0; i < 2000; i++)
		{
			int up = Random.Range(0, 4);
			Assert.InRange(up, 0, 3);
			int down = Random.Range(-18, -25);
			Assert.InRange(down, -24, -18);
			sawMin |= down == -18;
		}
		Assert.True(sawMin);
	}
}
