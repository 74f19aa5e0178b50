/*
 * Runs a loading screen: Init starts the loader bar and scene bundle loading, and bundle progress
 * drives the bar. When loading completes, a three-second delay plays the loading text out and
 * scales the continue button in. A press on that button loads the LevelSelect scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameLoaderScreen:BaseScene 
{
	private Button buttonContinue;
	private Transform loadingText;
	
	public override void Start() {
		buttonContinue = transform.FindChild("ButtonContinue").GetComponent<Button>();
		loadingText = transform.FindChild("LoadingText");
	}
	
	public override void Update() {
		if (ProcessInput() == true) {
		
		}
	}
	
	public override void Init() {
		LoaderBarBhv loaderBar = FindObjectOfType<LoaderBarBhv>();
		loaderBar.StartLoaderProgress();
		// Progress is multiplied by 100 before it reaches the bar, so 0.5 is passed on as 50.
		SceneBundleManager.inst.LoadSceneBundles((float progress) => {
			loaderBar.SetLoaderProgress(progress * 100f);
		}, (NorneRel.AssetBundle.ILoadResult result) => {
			StartCoroutine(loadingDelay());
		});
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId) {
		Ray ray = GetRay(inputPosition);
		
		if(buttonContinue.ProcessInput(pressed, hold, released, ray) == true) {
			SceneManager.inst.LoadScene("LevelSelect", false, true);
		}
		// Returning false lets BaseScene.ProcessInput go on to the next touch instead of stopping
		// at the first one.
		return false;
	}	
	
	private IEnumerator loadingDelay() {
		yield return new WaitForSeconds(3);
		loadingText.FindChild("Anim").GetComponent<Animation>().Play("BARbottom-Out");
		buttonContinue.transform.FindChild("Anim").GetComponent<Animation>().Play("ScaleIN");
	}
	
}
