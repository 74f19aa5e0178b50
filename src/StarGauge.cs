using UnityEngine;

/// <summary>
/// The score bar with its three stars: a star is lit for each score target reached, and the bar
/// ("Bar" child, by its x scale) fills towards the last target.
/// </summary>
public class StarGauge : MonoBehaviour
{
	private int[] targets = new int[0];
	private int lit;
	// on the win popup: the popup and the stars it has heard of
	private SummaryWinPopup winPopup;
	private int announced;

	public float Percent { get; private set; }

	public void Init(int[] scoreTargets)
	{
		targets = scoreTargets;
		ResetVariables();
	}

	public void ResetVariables()
	{
		Percent = 0f;
		ShowStars(0);
		ShowBar();
	}

	public int StarsFor(int score)
	{
		int stars = 0;
		foreach (int target in targets)
		{
			if (score >= target)
			{
				stars++;
			}
		}
		return stars;
	}

	public void SetPercent(int score)
	{
		int full = targets.Length > 0 ? targets[targets.Length - 1] : 0;
		Percent = full > 0 ? Mathf.Clamp(score / (float)full, 0f, 1f) : 0f;
		ShowBar();
		int stars = StarsFor(score);
		if (stars != lit)
		{
			ShowStars(stars);
		}
	}

	// The brief shows the player's best so far.
	public void BriefPopupSetStar(int highScore)
	{
		SetPercent(highScore);
	}

	public int WinPopupSetStar(int score)
	{
		SetPercent(score);
		winPopup = PopupInSceneManager.inst.GetPopupByType(PopupType.WinPopup) as SummaryWinPopup;
		announced = 0;
		return lit;
	}

	// On the win popup the lit stars fill one a frame, each telling the popup as its animation
	// does; the third first asks for the three-star reward.
	private void Update()
	{
		if (winPopup == null || announced >= lit)
		{
			return;
		}
		announced++;
		if (announced == 3)
		{
			winPopup.CheckCanGetGoldReward();
		}
		winPopup.checkReadyToShowButtonOnFirstAndSecondStar(announced);
	}

	public bool IsGet3Star(int score)
	{
		return StarsFor(score) >= 3;
	}

	private void ShowStars(int stars)
	{
		lit = stars;
		for (int i = 0; i < targets.Length; i++)
		{
			Transform star = transform.FindChild("Star" + (i + 1));
			if (star != null)
			{
				star.gameObject.SetActive(i < stars);
			}
		}
	}

	private void ShowBar()
	{
		Transform bar = transform.FindChild("Bar");
		if (bar != null)
		{
			Vector3 s = bar.localScale;
			bar.localScale = new Vector3(Percent, s.y, s.z);
		}
	}
}
