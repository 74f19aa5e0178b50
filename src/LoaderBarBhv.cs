/*
 * Shows loading progress as text and as a two-stage bar: below percentAtMinValue the bar grows by
 * its x scale, and above it the 9-slice width grows toward maxBarValue.
 */
using UnityEngine;

public class LoaderBarBhv : MonoBehaviour {
	
	[SerializeField]
	Sprite9Slice progressBar;
	
	[SerializeField]
	TextCtrl progressText;
	
	[SerializeField]
	string textFormat;

	[SerializeField]
	float maxBarValue = 100f;
	
	[SerializeField]
	float percentAtMinValue = 8.5f;
	
	[SerializeField]
	float minPercentToDisplay = 2f;
	
	public void StartLoaderProgress () {

		progressBar.Width = 0;
		progressBar.Commit();
	}
	
	public void SetLoaderProgress (float perc)
	{
		progressText.Text = textFormat.Replace("<percent>", Mathf.FloorToInt(perc).ToString());
		
		if(perc < minPercentToDisplay)
		{
			progressBar.transform.localScale = new Vector3(0, 1, 1);
			progressBar.Width = 0;
			progressBar.Commit();
			return;
		}
		
		// Lerp clamps its result to 1. With the default 8.5, perc 4 gives scale 0.47, and perc
		// 54.25 gives width 100 * 45.75 / 91.5 = 50.
		float scaleValue = Mathf.Lerp(0, 1, perc / percentAtMinValue);
		progressBar.transform.localScale = new Vector3(scaleValue, 1, 1);
		
		if(perc > percentAtMinValue)
			progressBar.Width = maxBarValue * ( (perc - percentAtMinValue) / (100 - percentAtMinValue));
		else
			progressBar.Width = 0;
		
		progressBar.Commit();
	}
}
