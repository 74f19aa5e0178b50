/*
 * Tests the UI layer: popups, scene fades, message routing, the back key, button taps, easing
 * curves and a running number. Fresh resets the engine into a temp folder, starts the scene-state
 * tracking and adds a popup manager, and the tests that use it rely on PopupInSceneManager.inst
 * being set. Input reaches the code either as a direct ProcessInput call with a ray or as mouse
 * state set and then stepped through frames by Tap. The easing test needs no popup manager, so it
 * resets the engine itself once the plain math checks are done.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class UiFrameworkTests
{
	/// <summary>
	/// Keeps every message it receives, in order, and returns true for each.
	/// </summary>
	class Recorder : MessageHandler
	{
		public List<MessageData> got = new List<MessageData>();

		public override bool MessageReciever(MessageData data)
		{
			got.Add(data);
			return true;
		}
	}

	/// <summary>
	/// Counts OnClicked calls, so a test can see how many taps the button accepted.
	/// </summary>
	class CountingButton : Button2D
	{
		public int clicks;

		protected override void OnClicked()
		{
			clicks++;
		}
	}

	// Routes the mouse as a scene does: to the popups first, else to its button.
	class Screen2D : MonoBehaviour
	{
		public Camera cam;
		public Button2D button;

		void Update()
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			bool down = Input.GetMouseButtonDown(0), held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
			// A true result from the popup manager means a popup took the input, and only then is
			// the button skipped; this is what lets an open popup block a tap on the button
			// beneath it.
			if (!PopupInSceneManager.inst.ProcessInput(down, held, up, ray))
			{
				button.ProcessInput(down, held, up, ray);
			}
		}
	}

	static void Fresh()
	{
		Engine.Reset(Path.Combine(Path.GetTempPath(), "ui-framework-tests"), false);
		SceneStateManager.Init();
		new GameObject("Popups").AddComponent<PopupInSceneManager>();
	}

	/// <summary>
	/// Starts at z -1000 and points along +z through the component's x and y, so it hits what sits
	/// at that point without needing a camera.
	/// </summary>
	static Ray RayAt(Component c)
	{
		Vector3 p = c.transform.position;
		return new Ray(new Vector3(p.x, p.y, -1000f), new Vector3(0f, 0f, 1f));
	}

	/// <summary>
	/// Two frames are needed: the first, with the button held, gives the press and the second,
	/// released, gives the release.
	/// </summary>
	static void Tap(Vector3 screen)
	{
		Input.SetMouse(screen, true);
		Engine.Step();
		Input.SetMouse(screen, false);
		Engine.Step();
	}

	[Fact]
	public void SpawnedPopupAnswersItsCallbackAndIsGoneAfterClose()
	{
		Fresh();
		string answer = null;
		ShopConfirmPopup popup = (ShopConfirmPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.ShopConfirmPopup, "FastHeartCooldown", delegate(string r) { answer = r; });
		Engine.Step();
		Assert.Equal(PopupType.ShopConfirmPopup, PopupInSceneManager.inst.GetLatestPopupName());
		// Moving the two buttons 1000 units apart keeps the ray aimed at Ok from also hitting
		// Close.
		popup.buttonClose.transform.localPosition = new Vector3(500f, 0f, 0f);
		popup.buttonOk.transform.localPosition = new Vector3(-500f, 0f, 0f);

		Ray ok = RayAt(popup.buttonOk);
		// The press alone is taken by the popup but does not answer; the callback runs only on
		// release.
		Assert.True(PopupInSceneManager.inst.ProcessInput(true, true, false, ok));
		Assert.Null(answer);
		PopupInSceneManager.inst.ProcessInput(false, false, true, ok);

		Assert.Equal("FastHeartCooldown", answer);
		Assert.True(PopupInSceneManager.inst.IsNoPopupOpen());
		// The popup is destroyed a few frames later, not at once; after that, Unity's equality for
		// destroyed objects makes popup == null true.
		Assert.True(Engine.StepUntil(delegate { return popup == null; }, 5));
		Assert.True(PopupInSceneManager.inst.IsClean());
	}

	[Fact]
	public void MessagesReachTheSceneAndTheBackKeyTheCurrentState()
	{
		Fresh();
		Engine.RegisterScene("UiBoot", delegate { new GameObject("Flow").AddComponent<SceneManager>(); });
		Engine.RegisterScene("UiMap", delegate
		{
			GameObject root = new GameObject("Map");
			root.AddComponent<Camera>();
			root.AddComponent<Recorder>();
		});
		Engine.LoadFirstScene("UiBoot");
		Engine.Step();
		SceneManager.inst.LoadScene("UiMap", false, true);
		Assert.True(SceneManager.inst.IsFading());
		Assert.True(Engine.StepUntil(delegate { return !SceneManager.inst.IsFading(); }, 120));
		Assert.Equal("UiMap", SceneManager.inst.currentSceneName);
		Assert.Equal("UiBoot", SceneManager.inst.previousSceneName);

		MessageData msg = new MessageData();
		msg.EventType = SceneEvent.ShowGUI;
		SceneManager.inst.PushMessageData(msg);
		// The message reaches the Recorder on the new scene's root during this call, before any
		// frame is stepped.
		Assert.Same(msg, Assert.Single(SceneManager.inst.currentScene.GetComponent<Recorder>().got));

		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.HeartRefillPopup);
		// Escape on the popup state posts one Close to that state; after switching back to the
		// earlier state, the same key posts Back, addressed here to Dispatcher.MapScreen.
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		MessageData back = Assert.Single(SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.HeartRefillPopup));
		Assert.Equal((int)SnapScenesConfig.SceneEvent.Close, back.EventType);
		SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.HeartRefillPopup);
		SceneStateManager.SwitchToPreviousScene();
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(SceneEvent.Back, Assert.Single(SceneStateManager.GetMessageDataListFromDestination((int)Dispatcher.MapScreen)).EventType);
	}

	[Fact]
	public void TapOnAButtonClicksItOnceAndNotWhileAPopupIsOpen()
	{
		Fresh();
		GameObject camObj = new GameObject("Camera");
		Camera cam = camObj.AddComponent<Camera>();
		GameObject buttonObj = Engine.Placeholder("Button");
		buttonObj.transform.position = new Vector3(300f, 400f, 0f);
		buttonObj.transform.localScale = new Vector3(80f, 40f, 1f);
		CountingButton button = buttonObj.AddComponent<CountingButton>();
		Screen2D screen = new GameObject("Screen").AddComponent<Screen2D>();
		screen.cam = cam;
		screen.button = button;
		Engine.Step();
		Vector3 onButton = cam.WorldToScreenPoint(buttonObj.transform.position);

		Tap(onButton);
		Engine.Step();
		Assert.Equal(1, button.clicks);
		// 200 screen units to the right is expected to land outside the 80 by 40 button, so the
		// count stays at 1.
		Tap(onButton + new Vector3(200f, 0f, 0f));
		Assert.Equal(1, button.clicks);

		// While it is spawned, the popup takes the tap; once despawned, the same tap reaches the
		// button again.
		BasePopup popup = PopupInSceneManager.inst.SpawnPopup(PopupType.RateUsPopup);
		Tap(onButton);
		Assert.Equal(1, button.clicks);
		PopupInSceneManager.inst.DespawnPopup(popup);
		Tap(onButton);
		Assert.Equal(2, button.clicks);

		button.EnableButton(false);
		Tap(onButton);
		Assert.Equal(2, button.clicks);
	}

	[Fact]
	public void EasingsRunFromStartToEndAndNumbersRunToTheirTarget()
	{
		MathUtils.EaseEquation[] eases = { MathUtils.Linear, MathUtils.EaseInSine, MathUtils.EaseOutSine, MathUtils.EaseInOutQuad, MathUtils.EaseOutQuart, MathUtils.EaseInExpo };
		foreach (MathUtils.EaseEquation ease in eases)
		{
			Assert.Equal(10f, ease(10f, 20f, 0f), 4);
			Assert.Equal(20f, ease(10f, 20f, 1f), 4);
		}
		Assert.Equal(15f, MathUtils.Linear(10f, 20f, 0.5f), 4);
		Assert.Equal(15f, MathUtils.EaseInOutQuad(10f, 20f, 0.5f), 4);
		// At t = 0.5, EaseOutQuart gives 10 + 10 × (1 − 0.5⁴) = 19.375 and EaseInExpo gives 10 +
		// 10 × 2⁻⁵ = 10.3125; the sine ranges bracket 10 + 10 × (1 − cos 45°) ≈ 12.93 and 10 + 10
		// × sin 45° ≈ 17.07.
		Assert.Equal(19.375f, MathUtils.EaseOutQuart(10f, 20f, 0.5f), 4);
		Assert.Equal(10.3125f, MathUtils.EaseInExpo(10f, 20f, 0.5f), 4);
		Assert.InRange(MathUtils.EaseInSine(10f, 20f, 0.5f), 12.9f, 13f);
		Assert.InRange(MathUtils.EaseOutSine(10f, 20f, 0.5f), 17f, 17.1f);

		Engine.Reset(Path.Combine(Path.GetTempPath(), "ui-framework-tests"), false);
		GameObject counter = new GameObject("Counter");
		TextCtrl text = counter.AddComponent<TextCtrl>();
		counter.AddComponent<Transition>();
		Engine.Step();
		// Counts from 0 to 600 over one second; the 250 to 350 range after 30 steps allows for
		// easing and frame timing near the midpoint.
		AnimationDriver.SetupRunningTextForTextCtrl(counter, 0, 600, 1f);
		Engine.Step(30);
		int half = int.Parse(text.Text);
		Assert.InRange(half, 250, 350);
		Engine.Step(40);
		Assert.Equal("600", text.Text);
	}
}
