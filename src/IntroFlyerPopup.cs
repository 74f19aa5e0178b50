/*
 * Intro card that shows the selected level's objective. Start reads the level data, hides the text
 * and icon templates, and lays out the paper with either one slot or one icon per target for cube,
 * boss and drop objectives. Any press despawns it. When the folding finish event runs, it plays
 * the close sound, shows the game GUI and asks level select to reorder its GUI elements.
 */
using UnityEngine;
using GameScenes;

public class IntroFlyerPopup : FoldingPopup
{
	public Transform titleText;
	public Transform objText;
	public Transform objSpriteTemplate;
	public Transform paperBG;

	private TALRORALevelData levelData;

	public override void Init( string param )
	{
		base.Init( param );
	}

	public override void Start()
	{
		base.Start();
		levelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();

		objText.gameObject.SetActive( false );
		objSpriteTemplate.gameObject.SetActive( false );

		// Only the cube, boss and drop objectives list several targets; every other objective uses
		// a single slot.
		if( levelData.objective != TALRORALevelData.OBJECTIVE.DestroyCube && levelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss && levelData.objective != TALRORALevelData.OBJECTIVE.DropToBottom ) SetupPaperElements( 1 );
		else SetupPaperElements( levelData.targetNumber.Count );

		toShow = true;

		AudioManager.inst.PlaySound( SEType.OPEN_INFO );
	}

	public override bool ProcessInput( bool pressed, bool hold, bool released, Ray ray )
	{
		// Input is ignored once despawning has begun.
		if( toDestroy ) return false;

		if( pressed )
		{
			PopupInSceneManager.inst.DespawnPopup( this, false, false );
		}

		// Returns false even after a press, so the press is not consumed here.
		return false;
	}

	public override void AfterFinishEvent()
	{
		AudioManager.inst.PlaySound( SEType.CLOSE_INFO );
		GameSceneManager.inst.SetShowGUI( true );
		MessageData msg = new MessageData() { To = (int)SceneManager.SceneName.LevelSelect, From = (int)SceneManager.SceneName.HowToPlayPopup, EventType = (int)SnapScenesConfig.SceneEvent.ORDERING_GUI_ELEMENTS };
		SceneManager.inst.PushMessageData( msg );
	}

	private void SetupPaperElements( int objCount )
	{
		// The paper widens by 10% for each extra objective; 3 targets give an x scale of 1.2.
		paperBG.localScale = new Vector3( 1f + ( ( objCount - 1 ) * 0.1f ), paperBG.localScale.y, 1f );

		switch( levelData.objective )
		{
			case TALRORALevelData.OBJECTIVE.ReachScore:
				objText.gameObject.SetActive( true );
				// N0 formats with group separators and no decimals, so 12500 appears as "12,500"
				// in a culture that groups with commas.
				string scoreT = levelData.scoreTarget[0].ToString("N0");
				objText.GetComponentInChildren<TextCtrl>().Text = scoreT;
				titleText.GetComponentInChildren<TextCtrl>().Text = Localization.T("IntroScore");
				break;

			case TALRORALevelData.OBJECTIVE.DestroyGel:
				titleText.GetComponentInChildren<TextCtrl>().Text = Localization.T("IntroMud");
				CloneObjectiveSprite(0f, "Obj_mud");
				break;

			case TALRORALevelData.OBJECTIVE.DropToBottom:
			case TALRORALevelData.OBJECTIVE.DestroyCube:
			case TALRORALevelData.OBJECTIVE.DefeatBoss:

				if (levelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube) {
					titleText.GetComponentInChildren<TextCtrl>().Text = Localization.T("IntroOrder");
				}
				else if (levelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss) {
					titleText.GetComponentInChildren<TextCtrl>().Text = Localization.T("IntroBoss");
				}
				else if (levelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom) {
					titleText.GetComponentInChildren<TextCtrl>().Text = Localization.T("IntroDrop");
				}

				float dist = 100f;
				// Icons are centred on zero, 100 units apart; 3 icons sit at -100, 0 and 100.
				float firstX = (-dist) * (objCount - 1) * 0.5f;
				for (int i = 0; i < objCount; i++)
				{
					// targetType needs at least objCount entries, since it is indexed up to
					// objCount - 1.
					CloneObjectiveSprite(firstX + (dist * i), "Obj_" + levelData.targetType[i], true);
				}
				break;
		}

		if( levelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack )
		{
			int seconds = levelData.objConfig;
			var timeSpan = System.TimeSpan.FromSeconds(seconds);
			// objConfig holds seconds; 90 gives "01.30". TimeSpan.Minutes drops whole hours.
			var time = string.Format("{0:D2}.{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
			TextCtrl textB = titleText.GetComponentInChildren<TextCtrl>();
			textB.Text += " in " + time;
		}
	}

	/// <summary>
	/// Clones the template under the same parent at posX, keeping its y, z and scale, then switches
	/// the sprite by name. The Anim/Glittering child is moved to a random offset or hidden.
	/// </summary>
	private void CloneObjectiveSprite( float posX, string spriteName, bool doGlittering = false )
	{
		Transform go = (Transform)Object.Instantiate( objSpriteTemplate );
		go.parent = objSpriteTemplate.parent;
		go.localScale = objSpriteTemplate.localScale;
		go.localPosition = new Vector3( posX, objSpriteTemplate.localPosition.y, objSpriteTemplate.localPosition.z );
		go.gameObject.SetActive( true );

		SwitchSprite switchSprite = go.GetComponentInChildren<SwitchSprite>();
		switchSprite.ChangeSprite( spriteName );

		Transform glittering = go.FindChild("Anim").FindChild("Glittering");

		if( doGlittering )
		{
			// The integer Random.Range excludes its maximum, so x falls in -35..34 and y in
			// 25..89.
			glittering.localPosition = new Vector3( Random.Range(-35,35), Random.Range(25,90), glittering.localPosition.z );
		}
		else{
			glittering.gameObject.SetActive( false );
		}
	}
}
