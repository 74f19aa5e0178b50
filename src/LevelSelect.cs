/*
 * Runs the scrolling world-map screen where the player picks levels: it reflects saved progress
 * onto the map's level nodes, scrolls the map with drag and inertia, and plays the sequences that
 * follow a passed level, an opened gate or a jump between world maps. A uint stage field gates the
 * per-frame work, so Update only scrolls, reads input, polls the lotto and shows popups in the
 * normal stage, while the coroutines set a transition stage and set it back to normal when they
 * finish. initial reads the last unlocked node and, when that id has changed, re-enables nodes,
 * places chests, clouds, avatar and camera, and picks an entry sequence from the static
 * approachMapType that the previous map set before loading this one. ProcessInput lets popups and
 * the GUI claim a touch first, then handles dragging, the two world portals, level nodes and
 * friend-indicator stacks. Popup callbacks, scene messages and login events lead back into initial
 * or into the unlock and fly coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LevelSelect : BaseScene
{
	/// <summary>
	/// Only STAGE_NORMAL lets Update run inertia, input, lotto polling and popup checks; the three
	/// transition stages only hide the bundle icon each frame, and STAGE_NOT_READY skips everything
	/// except layout.
	/// </summary>
	private const uint STAGE_NOT_READY = 0; // initial scene
	private const uint STAGE_NORMAL = 1; // normal scene
	private const uint STAGE_UNLOCKING_LEVEL = 2; // exchanging passport
	private const uint STAGE_UNLOCKING_CHAPTER = 3; // showing new chapter
	private const uint STAGE_WORLD_TRANSITION = 4; // enter next map/back to previous map
	/// <summary>
	/// Reward id that decides, when gate node 10001 is clicked, whether the free-gold popup opens
	/// instead of the chapter gate popup.
	/// </summary>
	private const string GATENOTE_REWARD_ID = "firstGate";
	/// <summary>
	/// Node id at which MoveAvatarToNextLevel reports tutorial completion once the avatar reaches
	/// it.
	/// </summary>
	private const int TUTORIAL_END_LEVEL = 5;
	/// <summary>
	/// Node id at which MoveAvatarToNextLevel starts the Google Play service once the avatar
	/// reaches it.
	/// </summary>
	private const int FIRST_LOGIN_GOOGLE_SERVICE = 6;

	/// <summary>
	/// Static so it survives the scene load between maps: FlyToNextMap, FirstFlyToNextMap and
	/// FlyBackToPreviuosMap set it before loading the next LevelSelect scene, initial reads it to
	/// choose the entry sequence, and the fly-in coroutines set it back to None.
	/// </summary>
	public static ApproachMapType approachMapType = ApproachMapType.None;

	public enum ApproachMapType
	{
		/// <summary>
		/// None is an ordinary entry; Forth and Back mean the player arrived through the go-forth
		/// or go-back portal; FirstForth means the forward arrival came right after a gate unlocked
		/// the new world, so the avatar then walks to the first level.
		/// </summary>
		None, FirstForth, Forth, Back
	};

	private BasePopup popup;
	/// <summary>
	/// Every ButtonWithStar found under the map in Start; findNodeButton and setupGiftChests search
	/// it by NodeId, and ProcessInput offers each touch to every entry.
	/// </summary>
	private ButtonWithStar[] levelButtons;
	/// <summary>
	/// Node of the highest unlocked level; the avatar stands here, and it is disabled until
	/// MoveAvatarToNextLevel reveals it.
	/// </summary>
	private ButtonWithStar currentLevel;
	/// <summary>
	/// Node the avatar starts from in a pass or gate sequence; ShowingChapter and MoveCamera pan
	/// back to it.
	/// </summary>
	private ButtonWithStar prevLevel;
	private Transform userIndicator;
	private Transform sunray;
	private Transform map;
	private Transform focusTarget;
	private uint stageScene;
	/// <summary>
	/// Cached id that initial compares with the saved progress; a Refresh with no change in
	/// progress does nothing. It starts at 0, so the first initial call rebuilds for any nonzero
	/// saved id.
	/// </summary>
	private int lastUnlockedLevel;
	private ChapterData currentChapter;
	/// <summary>
	/// Chapter of the level just passed while IsJustPassLevel is set, otherwise the same as
	/// currentChapter; chapters of this world with a higher id keep their cloud.
	/// </summary>
	private ChapterData lastLevelChapter;
	private Transform unlockingChapter;
	/// <summary>
	/// Half the screen size divided by Main.APP_SCALE; the camera code multiplies it back, so it
	/// yields half the screen in pixels.
	/// </summary>
	private Vector3 halfScreen;
	/// <summary>
	/// True between a press and a release of finger 0; inertia only runs while it is false.
	/// </summary>
	private bool pressed;
	/// <summary>
	/// Set on press and cleared once the drag speed gets high, so a fast drag does not also click
	/// the button under the finger.
	/// </summary>
	private bool validClick;
	/// <summary>
	/// How many slow frames in the current touch reused the last velocity; reset on release and
	/// capped at five.
	/// </summary>
	private int dragStopCount;
	private UserProgressController userDataController;
	/// <summary>
	/// Chests made by setupGiftChests, kept so the next rebuild can destroy them before placing new
	/// ones.
	/// </summary>
	private List<Transform> BoosterChests;
	private SceneBundleLoader bundleLoader;
	public Transform UserIndPrefab;
	public Transform FriendIndPrefab;
	public Transform Sunray;
	public float IndicatorMovingTime;
	public float MoveFriction;
	public MapFrame MapFrame;
	public LevelSelectGUI MapGUI;
	public ButtonMapPortal ButtonGoForth;
	public ButtonMapPortal ButtonGoBack;
	public Transform ButtonRevealParticle;
	public Transform BoosterChestPrefab;
	public BGM BGMMusic;
	public TALRORAChartBoostController ChartBoost;
	public Transform FingerPrefab;
	/// <summary>
	/// Static so the FirstAction analytics event is sent only on the first consumed input after the
	/// process starts, not once per scene load.
	/// </summary>
	private static bool isActivedSinceGameStated;
	private BriefPopup brieftPopupRef;
	/// <summary>
	/// Lets checkBundlePromotionAndShowPopup show a bundle popup at most once per scene instance;
	/// the next field does the same for promotions.
	/// </summary>
	private bool isAlreadyShowBundlePopup;
	private bool isAlreadyShowPromoPopup;
	private Transform fingerPrefabtransform;
	private Transform fingerPrefabForIcontransform;
	/// <summary>
	/// Set in Start, so GetInstance returns the most recently started map screen.
	/// </summary>
	private static LevelSelect instance;
	/// <summary>
	/// Last touch position of the drag; Vector2.zero means no drag is running, so hold events move
	/// nothing until a press stores a position.
	/// </summary>
	private Vector2 oldInputPosition;
	/// <summary>
	/// Velocity measured on the last drag frame; the inertia step in Update uses it with
	/// moveVelocity to size each step.
	/// </summary>
	private Vector2 startMoveVelocity = Vector2.zero;
	private Vector2 moveVelocity = Vector2.zero;
	private List<FriendIndGroup> friendIndGroupList = new List<FriendIndGroup>();
	/// <summary>
	/// World map number read from the scene name in Start; it decides which chapters, friends and
	/// portals belong to this screen.
	/// </summary>
	private int currentMapNo = 1;
	/// <summary>
	/// Next time Update polls the lotto result; it starts at construction time, so the first normal
	/// frame checks at once.
	/// </summary>
	private DateTime lottoCheckerTime = DateTime.Now;
	/// <summary>
	/// Digits typed in debug builds; Enter jumps straight to the game scene for that level id.
	/// </summary>
	private string debugLevelJump = string.Empty;

	public bool IsChartBoostMoreAppShow { get; set; }

	/// <summary>
	/// A stack of friend avatars on one level node; releasing a touch on any of them collapses or
	/// spreads out the whole stack.
	/// </summary>
	internal class FriendIndGroup
	{
		public List<Transition> FriendIndList = new List<Transition>();
		/// <summary>
		/// Starts true so that the single Switch call in renderFriendsProgress leaves a new stack
		/// collapsed.
		/// </summary>
		private bool isExpanded = true;
		
		private float gap = 50;
		
		public FriendIndGroup()
		{
		}
		
		/// <summary>
		/// Only release events count: the ray origin's x and y are tested against each indicator's
		/// Collider2D, and the first hit toggles the stack. Each indicator needs a Collider2D,
		/// which is why the player placeholder gets a BoxCollider2D.
		/// </summary>
		public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
		{
			for  (int i = 0; i < this.FriendIndList.Count; i ++) {
				Transition ind = this.FriendIndList[i];
				
				if (released) {
					Collider2D col = ind.transform.GetComponent<Collider2D>();				
					if (col.OverlapPoint(new Vector2(ray.origin.x, ray.origin.y)))
					{
						Switch();
						return true;
					}	
				}
			} 	
			return false;
		}
		
		/// <summary>
		/// Expanded, indicator i moves to y = 90 + 50·i, so the third one sits at 190; collapsed,
		/// to y = 90 + 5·i, so at 100. z = i sets the draw order, and each move is animated over
		/// 0.3 seconds.
		/// </summary>
		public void Switch()
		{
			this.isExpanded = !this.isExpanded;
			
			if (this.isExpanded) {
				int i = 0;
				
				int indY = 90;
				Vector3 newPos = Vector3.zero;
				
				foreach (Transition ind in this.FriendIndList) {
					newPos = new Vector3(0, indY + gap * i, i);
					
					AnimationDriver.SetupMovingSprite(ind, newPos, 0.3f);
					
					i = i + 1;	
				}
			} else {
				Vector3 newPos = new Vector3(0, 0, 0);
				int i = 0;
				foreach (Transition ind in this.FriendIndList) {
					newPos.y = 90 + i * 5;
					newPos.z = i;
					
					AnimationDriver.SetupMovingSprite(ind, newPos, 0.3f);
					
					i = i + 1;	
				}
			}
		}
	}
	
	#region Unity Methods
	public LevelSelect() {}
	
	/// <summary>
	/// The map, its level buttons and the avatar indicator are found or made before
	/// updateUserAvatar and renderFriendsProgress, which attach pictures to them.
	/// </summary>
	public override void Start()
	{
        LoginHelper.OnLoginSucessEvent += this.onLoginSuccess;
        BoosterChests = new List<Transform>();
        
        instance = this;
		
		// The map number is the scene name with "LevelSelect" taken out, so scene "LevelSelect3"
		// gives map 3.
		string currentMapName = SceneManager.inst.currentSceneName.Replace("LevelSelect", string.Empty);
		currentMapNo = int.Parse(currentMapName);
		
		this.userDataController = UserProgressHandler.GetInstance().Controller;
		this.levelButtons = new ButtonWithStar[0];
		
		// Make sure user pressed key will be reset			
		Input.ResetInputAxes();
		Input.multiTouchEnabled = true;
		Input.ResetInputAxes();

		this.map = GameObject.Find("Map").transform;
		// A new empty object parented under the map, so it scales and scrolls with the map.
		this.focusTarget = new GameObject().transform;
		this.focusTarget.name = "MapFocusTarget";
		this.focusTarget.parent = this.map;
		this.MapFrame = this.map.FindChild("MapFrame").GetComponent<MapFrame>();
		this.levelButtons = this.map.GetComponentsInChildren<ButtonWithStar>();
		// The player's avatar marker, parented to the map so it moves and scales with it; z is set
		// to 350 wherever it is placed.
		this.userIndicator = Instantiate(UserIndPrefab, Vector3.zero, Quaternion.identity) as Transform;
		this.userIndicator.parent = this.map;
		this.bundleLoader = this.gameObject.GetComponent<SceneBundleLoader>();
		this.updateUserAvatar();
		this.renderFriendsProgress(string.Empty);

		// Keeps UpdateLayout from moving the camera and Update from doing anything but layout
		// until initial picks a stage.
		this.stageScene = STAGE_NOT_READY;
		this.UpdateLayout();
		
		base.Start();
		
		SceneStateManager.IsLoading = false;
		
		SceneStateManager.ResetSceneState();
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
		
		// Make sure user pressed key will be reset			
		Input.ResetInputAxes();
		Input.multiTouchEnabled = true;

        this.CheckAndSetupPermanantBooster();

        // Restore Heart from Admob
        if ( GameSetting.inst.ReturnHeart )
        {
            GameSetting.inst.ReturnHeart = false;
            GameSetting.Save();

            UserItemHandler.GetInstance().Controller.AddHeart( 1 );
        }
        this.initHolidayEventSystem();
		
		StandardEventWrapper.GetInstance().SceneID = Analytics.ScreenType.MapScreen.ToString();
	}
	
	/// <summary>
	/// Bundle assets are unloaded only when the next scene differs from this one, not when the same
	/// map scene is reloaded. The login handler added in Start is removed so the static event stops
	/// calling a destroyed screen.
	/// </summary>
	public void OnDestroy()
	{
		if ( bundleLoader != null && SceneManager.inst.currentSceneName != SceneManager.inst.previousSceneName )
		{
			bundleLoader.UnloadAllAssets();
		}
        LoginHelper.OnLoginSucessEvent -= this.onLoginSuccess;
	}
	
	public static LevelSelect GetInstance()
	{
		return instance;
	}
	
	/// <summary>
	/// Scales the map so its frame fills the screen width, using the wider MaxWidth on tablets: a
	/// 1080-pixel screen over a 720-wide frame gives scale 1.5. Once a stage is chosen it also puts
	/// the camera's x at the frame's x minus half the screen, which centres the frame horizontally.
	/// </summary>
	private void UpdateLayout()
	{
		if (map == null)
		{
			return;
		}
		
		// Scale boards
		float scale = 1;
		if (Main.IS_TABLET) {
			scale = (Screen.width) / MapFrame.MaxWidth;
		}
		else{
			scale = (Screen.width) / MapFrame.Width;
		}
		map.localScale = new Vector3(scale, scale, 1);
		halfScreen = new Vector3((Screen.width / 2) / Main.APP_SCALE, (Screen.height / 2) / Main.APP_SCALE, 0);
		
		// Before initial runs only the scale is set; the camera is placed later by FocusToObject.
		if (this.stageScene == STAGE_NOT_READY)
		{
			return;
		}
		
		float x = MapFrame.transform.position.x - halfScreen.x * Main.APP_SCALE;
		Vector3 pos = new Vector3(x, transform.position.y, transform.position.z);
		SceneManager.inst.SetCameraPosition(pos);
	}
	
	/// <summary>
	/// Layout is redone whenever Main asks for it, even before the screen is ready.
	/// </summary>
	public override void Update()
	{
		if (Main.doUpdateLayout)
		{
			UpdateLayout();
		}
		
		if (this.stageScene == STAGE_NOT_READY)
		{
			return;
		}
		
		// inertia
		if (this.stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal)
		{
			if (!pressed && !moveVelocity.Equals(Vector2.zero))
			{
				// Time since last frame
				Vector2 v = (2 * moveVelocity - startMoveVelocity) * Time.deltaTime;
				moveVelocity -= v * MoveFriction;
				
				// The camera is moved by −v, so negative velocity scrolls up. If the step would
				// pass Top − Screen.height, the velocity flips to 10% in the other direction and
				// this frame's step is dropped, which gives a small bounce at the top.
				if (moveVelocity.y < 0) // Move Up
				{
					if (transform.position.y - v.y > MapFrame.Top - Screen.height) 
					{
						startMoveVelocity = moveVelocity = -moveVelocity * 0.1f; // apply wh
						v = Vector2.zero;
					}
				}
				else if (moveVelocity.y > 0) // Move Down
				{
					// Same bounce at MapFrame.Bottom for downward scrolling.
					if (transform.position.y - v.y < MapFrame.Bottom) 
					{
						startMoveVelocity = moveVelocity = -moveVelocity * 0.1f;
						v = Vector2.zero;
					}
				}
				
				SceneManager.inst.TranslateCamera(-v);
				
				// Stops when the squared speed falls below 250, that is below about 15.8 units per
				// second, so the map does not creep for ever.
				if (moveVelocity.sqrMagnitude < 250)
				{
					moveVelocity = Vector2.zero;
				}
			}
			// The parameterless ProcessInput reports whether any input was consumed this frame;
			// the first consumed input after process start sends the FirstAction event.
			bool somethingIsHappenedThisFrame = ProcessInput();
			if( somethingIsHappenedThisFrame && LevelSelect.isActivedSinceGameStated == false )
			{
				AnalyticsHelper.getInstance().FirstAction();
				LevelSelect.isActivedSinceGameStated = true;
			}
			
			// Check Lotto
			if( this.lottoCheckerTime < DateTime.Now && PopupInSceneManager.inst.IsClean() )
			{
				LottoResult lottoResult = this.userDataController.GetLottoResult();
				if ( lottoResult.Status == LottoResult.LottoStatus.Finished ) // immediate
				{
					int currentNodeId = this.userDataController.GetLastUnlockedNodeId();
					if( UserProgress.IsGateLevel( currentNodeId ) )
					{
						ButtonWithStar node = this.findNodeButton( currentNodeId );
						if ( node != null )
						{
							this.OnClickLevelNode( node );
						}
					}
					else
					{
						this.userDataController.ClearLotto();	
					}
				}
				
				this.lottoCheckerTime = DateTime.Now.AddSeconds( 30 );
			}
			
			// Each of these checks guards itself, with a one-shot flag or an empty message list,
			// so calling them every normal frame does not repeat popups.
			this.openBriefPopupFromComeback();
			this.checkBundlePromotionAndShowPopup();
			
			this.CheckSceneStateMessage();
			
            // Show AdmoBanner if needed.
			if ( Main.ShouldShowAds && UserItemHandler.GetInstance().Controller.Hearts == 0 )
            {
                AdsPromoManager.GetInstance().TriggerOutofHeart();
            }
            
            this.showChartBoostAds();

			if (MapGUI!=null)
				MapGUI.UpdateTimeForIcon();
		}
        else if ( this.stageScene == STAGE_UNLOCKING_CHAPTER )
        {
			if (this.MapGUI != null )
	        	this.MapGUI.HideBundleIconDuringAdventureSceneSequence();
        }
		else if ( this.stageScene == STAGE_WORLD_TRANSITION )
        {
			if (this.MapGUI != null )
	        	this.MapGUI.HideBundleIconDuringAdventureSceneSequence();
        }
        else if ( this.stageScene == STAGE_UNLOCKING_LEVEL)
        {
			if (this.MapGUI != null )
        		this.MapGUI.HideBundleIconDuringAdventureSceneSequence();
        }
		
		// Debug builds only: keypad or top-row digits build up debugLevelJump, so pressing 1, 2
		// and Enter loads level 12 directly; keypad minus clears it.
		if (!Debug.isDebugBuild)
		{
			return;
		}
		
		for (int i = 0; i < 10; i++)
		{
			if (Input.GetKeyDown("[" + i + "]") || Input.GetKeyDown("" + i))
			{
				debugLevelJump += i;
			}
		}
		
		if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
		{
			Debug.Log("Current debugLevelJump :: " + debugLevelJump);
			int levelId = int.Parse(debugLevelJump);
			debugLevelJump = string.Empty;
			LevelDataManager.SelectLevelById(levelId);
			SceneManager.inst.LoadScene(0f, "GameScreen", false, true);
		}
		
		if (Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			debugLevelJump = string.Empty;
		}
	}

	#endregion
	
	#region BaseScene Methods
	
	/// <summary>
	/// Rebuilds the map from saved progress and moves the camera, then clears any input still held.
	/// </summary>
	public override void Init()
	{
		initial();

		// Make sure user pressed key will be reset			
		Input.ResetInputAxes();
		Input.multiTouchEnabled = true;
	}
	
	#endregion
	#region Chart Boost Methods
	/// <summary>
	/// While the ad is requested the stage is set to STAGE_UNLOCKING_CHAPTER, which freezes normal
	/// input and checks. It goes back to normal at once if no impression is showing, otherwise
	/// adCloseCallBack does it. Main.ShouldShowAds is cleared, so each time the flag is set the ad
	/// is requested once.
	/// </summary>
	private void showChartBoostAds()
	{
		if (TALRORAChartBoostController.GetInstance () == null)
			return;

		if (Main.ShouldShowAds) {
			this.stageScene = STAGE_UNLOCKING_CHAPTER;
			TALRORAChartBoostController.GetInstance ().SetupCloseAdCallBack (this.adCloseCallBack);
			Main.ShouldShowAds = false;
			TALRORAChartBoostController.GetInstance ().ShowAds (JNCCBLocation.QuiteGame);
			if (!TALRORAChartBoostController.GetInstance ().IsShowingImpression)
				this.stageScene = STAGE_NORMAL;
		}
	}

	/// <summary>
	/// Registered in showChartBoostAds; it lets the map run again, removes the ad callbacks and
	/// reports that the ad was presented.
	/// </summary>
	private void adCloseCallBack (ChartboostSDK.CBLocation location)
	{
		Debug.LogWarning ("LevelSelect:adCloseCallBack");
		this.stageScene = STAGE_NORMAL;
		TALRORAChartBoostController.GetInstance ().UnbindAllCallBack ();
		StandardEventWrapper.GetInstance ().MarketingAdsPresentComplete ("chartboost");
	}
	#endregion
	
	#region Private Methods
	/// <summary>
	/// Rebuilds the map only when the saved last unlocked node differs from the cached
	/// lastUnlockedLevel; otherwise the call does nothing. isToMoveCamera only affects the ordinary
	/// entry, where the camera can be left in place.
	/// </summary>
	private void initial (bool isToMoveCamera = true)
	{
		int startLevelId = 0;
		bool isInit = false;

		// Fetch users progression
		{
			bool isUnlocked = false;
			int newLastUnlockedLevel = userDataController.GetLastUnlockedNodeId();
			
			Debug.Log("LevelSelect: last " + lastUnlockedLevel + " : new last " + newLastUnlockedLevel);
			
			isInit = (lastUnlockedLevel != newLastUnlockedLevel);
			
			if ( isInit )
			{
				Debug.Log("LevelSelect Really init");

                // Chapters 1 to ChapterCount are tried by name, and those not on this map are
                // skipped. Nodes are sorted by NodeId, so after the loop lastUnlockedLevel is the
                // highest unlocked node and startLevelId the one before it: with 12, 13 and 14
                // unlocked, start is 13 and last is 14.
                for ( int i = 1; i <= LevelDataManager.ChapterCount; i++ )
                {
                    string chapterName = "Chapter" + i;
                    Debug.Log( "Chapter Name " + chapterName );

                    Transform chapterTransform = this.map.FindChild(chapterName);
                    if (( chapterTransform == null ) == false)
                    {
                        ButtonWithStar[] nodeLevels = map.FindChild("Chapter" + i).GetComponentsInChildren<ButtonWithStar>();
                        // Subtracting the ids orders nodes from low to high NodeId.
                        Array.Sort( nodeLevels, ( ButtonWithStar b1, ButtonWithStar b2 ) => { return ( b1.NodeId - b2.NodeId ); } );
                        foreach ( ButtonWithStar node in nodeLevels )
                        {
                            isUnlocked = userDataController.IsNodeUnlocked(node.NodeId);

                            node.Initialize();
                            node.SetStar(true);

                            if (isUnlocked == false)
                            {
                                node.disabled = true;
                            }
                            else
                            {
                                node.disabled = false;
                                startLevelId = lastUnlockedLevel;
                                lastUnlockedLevel = node.NodeId;
                            }
                        }
                    }
                }
				
				// Chests and more-move ribbons are redrawn before the chapter and avatar state
				// below are set.
				this.setupGiftChests();
				this.drawMoreMoveIndicator();
				
				currentChapter = LevelDataManager.GetChapterData(lastUnlockedLevel);
				lastLevelChapter = UserItemHandler.GetInstance().Controller.IsJustPassLevel ? LevelDataManager.GetChapterData(startLevelId) : currentChapter;
				
				// Chapters of this world up to lastLevelChapter lose their cloud with no
				// animation; after a pass into a new chapter, that chapter keeps its cloud so
				// ShowingChapter can animate it away.
				foreach ( int chapterId in LevelDataManager.GetChapterIdsByWorldId(currentMapNo))
				{
					this.SetChapterForbidden(chapterId, chapterId > lastLevelChapter.ChapterId);
				}
				
				currentLevel = findNodeButton(lastUnlockedLevel);
				prevLevel = findNodeButton(startLevelId);
				
				// Just-passed entry: the camera and avatar start on prevLevel and the new node
				// stays disabled until it is revealed. After a boss chapter's last level nothing
				// more runs here; entering a new chapter plays ShowingChapter, which ends in
				// MoveAvatarToNextLevel; otherwise the avatar moves at once.
				if ( UserItemHandler.GetInstance().Controller.IsJustPassLevel )
				{
					this.MapGUI.SetShowGUI(true);
					
					FocusToObject(prevLevel.transform);
					
					currentLevel.disabled = true;
					
					this.userIndicator.localPosition = new Vector3(prevLevel.transform.localPosition.x, prevLevel.transform.localPosition.y, 350);
					
					// True only when the level just passed is the last level of a chapter that has
					// a boss.
					bool isBossChapter = ( lastLevelChapter.HasBoss ) && (startLevelId == lastLevelChapter.LastLevelId);
					
					bool differentChapter = ( lastLevelChapter != currentChapter );
					
					if (this.ButtonGoForth != null)
						this.ButtonGoForth._disabled = true;
					
					if ( isBossChapter )
					{
						// do nothing
					}
					else if ( differentChapter )
					{
						// Cloud animator of the new chapter; a missing cloud only logs an error
						// and leaves the stage unchanged.
						Transform temp = map.FindChild("Map Obj/Chapter" + currentChapter.ChapterId + " Cloud/Anim");
						if ( temp != null )
						{
							unlockingChapter = temp;
							this.stageScene = STAGE_UNLOCKING_CHAPTER;
							StartCoroutine(ShowingChapter(this.unlockingChapter));
						}	
						else		
						{
							Debug.LogError("No Chapter Object");
						}
					}
					else
					{
						AudioManager.inst.PlaySound( AudioDef.Sfx.page_movement, 0 );
						StartCoroutine(MoveAvatarToNextLevel());
						
						if (this.MapGUI != null)
							this.MapGUI.UpdateTimeForIcon();
					}
				}
				else
				{
					// Ordinary entry: the camera focuses on the selected level if one is stored,
					// else on the current node, and the stage becomes normal. The portal entries
					// start a fly-in coroutine, which sets the stage back to normal when it ends.
					if ( approachMapType == ApproachMapType.None )
					{
						this.MapGUI.SetShowGUI(true);
						
						ButtonWithStar buttonToFocus = 
							( LevelDataManager.GetSelectedLevelData() != null ) ? 
								this.findNodeButton(LevelDataManager.GetSelectedLevelData().id) : 
								this.currentLevel;
						
						if (isToMoveCamera && buttonToFocus != null)
						{
							FocusToObject(buttonToFocus.transform);
						}
						
						this.checkAndSpawnSocialReengagementPopup();
			
						this.stageScene = STAGE_NORMAL;
					}
					else if ( approachMapType == ApproachMapType.Forth || approachMapType == ApproachMapType.FirstForth )
					{
						this.stageScene = STAGE_WORLD_TRANSITION;
						
						if ( approachMapType == ApproachMapType.Forth )
						{
							StartCoroutine(FlyInFromPreviousMap());
						}
						else if ( approachMapType == ApproachMapType.FirstForth )
						{
							StartCoroutine(FirstFlyInFromPreviousMap());
						}
						
					}
					else if ( approachMapType == ApproachMapType.Back )
					{
						this.stageScene = STAGE_WORLD_TRANSITION;
						StartCoroutine(FlyInFromNextMap());
					}
						
					
					// If the furthest progress lies on this map, and this is not the first arrival
					// after a gate, the avatar stands on the current node and the go-forth portal
					// is disabled. Otherwise the portal is enabled and the avatar sprite hidden;
					// the first-arrival sequence shows it again later.
					if ( ( LevelDataManager.GetWorldIdByLevelId(userDataController.GetLastUnlockedNodeId()) == currentMapNo)
						&& ( approachMapType != ApproachMapType.FirstForth ) )
					{
						userIndicator.localPosition = new Vector3(currentLevel.transform.localPosition.x, currentLevel.transform.localPosition.y, 350);
						
						// A sunray is attached only when the node name's number has fewer than
						// five digits, so "Level123" gets one and "Level10001" does not.
						if (currentLevel.name.Replace("Level", string.Empty).Length < 5)
						{
							if (this.sunray == null) {
								this.sunray = Instantiate(Sunray, Vector3.zero, Quaternion.identity) as Transform;
							}
							this.sunray.parent = currentLevel.transform;
							this.sunray.localPosition = Vector3.zero;
							this.sunray.localScale = Vector3.one;
						}
						else if (this.sunray != null) {
							DestroyObject(this.sunray.gameObject);
						}
						
						if (this.ButtonGoForth != null)
							this.ButtonGoForth._disabled = true;
					} else {
						if (this.ButtonGoForth != null)
							this.ButtonGoForth._disabled = false;
						
						this.userIndicator.FindChild("Anim").FindChild("Sprite").gameObject.SetActive(false);
						
						if (this.sunray != null) {
							DestroyObject(this.sunray.gameObject);
						}
					}
				}
				// Called once after the rebuild, whichever entry branch ran.
				SceneManager.inst.OnChangeCameraPosition();
				
				SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.AdventureScene);
			}
		}
	}
	
	/// <summary>
	/// Only finger 0 is handled, and nothing is handled while logging in, in the tutorial, or while
	/// an ad or the more-apps screen is showing. The order of claims is heart bar under a brief
	/// popup, popups, GUI, dragging, portals, level nodes, friend stacks. The result is true when
	/// something consumed the input.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
	{			
		if (fingerId != 0)
		{
			return false;
		}
		
		if (!(pressed || hold || released))
		{
			return false;
		}
		
		if (LoginHelper.GetInstance().IsLoggingIn()) {
			return false;
		}
		
		if (this.MapGUI.IsOnTutorial) {
			return false;
		}

		if ( TALRORAChartBoostController.GetInstance().IsShowingImpression )
		{
			return false;
		}

        if ( this.IsChartBoostMoreAppShow )
        {
            return false;
        }
		
		Ray ray = GetRay(inputPosition);
		
		if ( this.MapGUI != null && PopupInSceneManager.inst.GetLatestPopupName() == PopupType.BriefPopup
		    && this.MapGUI.ProcessInputForHeartBar(pressed, hold, released, ray) )
		{
			return true;
		}

		if (PopupInSceneManager.inst.ProcessInput(pressed, hold, released, ray))
		{
			return true;
		} 
		else if (this.MapGUI != null && this.MapGUI.ProcessInput(pressed, hold, released, ray) == true)
		{
			return true;
		}
		
		// A press starts a drag and stops any inertia; a release ends the drag and resets the
		// slow-frame count.
		if (pressed)
		{
			this.validClick = true;
			this.oldInputPosition = inputPosition;
			this.pressed = true;
			this.moveVelocity = this.startMoveVelocity = Vector2.zero;
		}
		else if ( released && fingerId == 0 )
		{
			this.pressed = false;
			this.oldInputPosition = Vector2.zero;
			this.dragStopCount = 0;
		}
		
		// Dragging past the top or bottom only pins the camera to that limit and keeps the old
		// velocity. Otherwise the vertical velocity is delta/dt with x zeroed; when its squared
		// value is below 10, the previous velocity is kept, up to five times per touch, so a short
		// pause before lifting does not stop the fling.
		if (hold && !oldInputPosition.Equals(Vector2.zero))
		{
			Vector2 delta = inputPosition - oldInputPosition;
			
			if (transform.position.y - delta.y > MapFrame.Top - Screen.height) 
			{
				SceneManager.inst.SetCameraPosition(new Vector3(transform.position.x, MapFrame.Top - Screen.height, transform.position.z));
			}
			else if (transform.position.y - delta.y < MapFrame.Bottom) 
			{
				SceneManager.inst.SetCameraPosition(new Vector3(transform.position.x, MapFrame.Bottom, transform.position.z));
			}
			else
			{		
				Vector2 newVelocity = delta / Time.deltaTime;
				newVelocity.x = 0;
				
				// ignore small velocity
				if (newVelocity.sqrMagnitude < 10 && this.dragStopCount < 5)
				{
					newVelocity = moveVelocity;
					this.dragStopCount = this.dragStopCount + 1;
				}
				
				moveVelocity = startMoveVelocity = newVelocity;
				
				float mag = moveVelocity.SqrMagnitude();
				
				// A squared speed above 50000 (about 224 units per second) marks the touch as a
				// drag, so its release is not passed on as a click.
				if ( mag > 50000f )
				{
					validClick = false;
				}
				
				SceneManager.inst.TranslateCamera(new Vector3(0, -delta.y, 0));	
			}
			
			oldInputPosition = inputPosition;
		}
		
		// After a drag, press and release are hidden from the portals and nodes below, which see
		// only the hold.
		if (!this.validClick)
		{
			pressed = false;
			released = false;
		}
		
		if (this.ButtonGoForth != null)
		{
			if (this.ButtonGoForth.ProcessInput(pressed, hold, released, ray))
			{
                // On map 1 the forward portal needs the asset bundles loaded; if they are not, a
                // warning popup is shown whose callback loads the bundle loader scene.
                if ( this.currentMapNo == 1 && SceneBundleManager.inst.CheckAssetsBundleLoaded() == false )
                {
                    PopupInSceneManager.inst.SpawnPopup(PopupType.AssetBundleWarningPopup, string.Empty, (string result) =>
                    {
                        SceneManager.inst.LoadScene("AssetBundleLoaderScene", false, true);
                    });

                    return true;

                }
                else
                {
                	// The popup gets "<map>|f" and calls back with the target map number as a
                	// string, which is parsed and flown to.
                	PopupInSceneManager.inst.SpawnPopup(PopupType.WorldTransitionPopup, currentMapNo + "|f", (string targetMap) =>
                   	{
                        int targetMapNo = int.Parse(targetMap);
                        StartCoroutine(FlyToNextMap(targetMapNo));
                        AudioManager.inst.PlaySound(AudioDef.Sfx.winscreen_star_1,0.0f);
                    });
                }
            }
		}
		
		if (this.ButtonGoBack != null)
		{
			if (this.ButtonGoBack.ProcessInput(pressed, hold, released, ray))
			{
				// Same as the forward portal, with "|b" and the fly-back sequence.
				PopupInSceneManager.inst.SpawnPopup(PopupType.WorldTransitionPopup, currentMapNo + "|b", (string targetMap) =>
                { 
                     int targetMapNo = int.Parse(targetMap);
                     StartCoroutine(FlyBackToPreviuosMap(targetMapNo));
                     AudioManager.inst.PlaySound(AudioDef.Sfx.winscreen_star_1,0.0f);
                
                } );
			}
		} 
		
		// Only buttons whose name contains "Level" open a node, but any button that consumes the
		// input ends the search.
		foreach (Button2D item in this.levelButtons) {
			if (item.ProcessInput(pressed, hold, released, ray))
			{
				if (item.name.Contains("Level"))
				{
					this.OnClickLevelNode(item);
				}
				
				return true;
			}	
		}
		
		foreach (FriendIndGroup group in this.friendIndGroupList) {
			if (group.ProcessInput(pressed, hold, released, ray)) {
				
				return true;
			}
		}
		
		return false;
	}
	
	#endregion
	
	public void HideUserIndicator()
	{
		userIndicator.FindChild("Anim").GetComponent<Animator>().SetTrigger("jumpin");
	}
	
	public void ShowUserIndicator()
	{
		userIndicator.FindChild("Anim").FindChild("Sprite").gameObject.SetActive(true);
		userIndicator.FindChild("Anim").GetComponent<Animator>().SetTrigger("jumpout");
	}
	
	/// <summary>
	/// The fast-cooldown permanent booster halves the heart cooldown, from 1800 to 900.
	/// </summary>
	public void CheckAndSetupPermanantBooster() {
        
		List<string> boosterInUseName =    UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList<string>();
		
		string boosterName = BoosterData.PermanentBoosterDict[BoosterTypeDef.FastHeartCooldown];
		
		if( boosterInUseName.Exists( p => p == boosterName ) )
		{
            PPLSDKConfig.inst.HeartCooldown = 900;
		}
		else
		{
            PPLSDKConfig.inst.HeartCooldown = 1800;
		}
    }
	
	/// <summary>
	/// The flag is cleared after the popup opens, so the popup comes back once per set flag. The
	/// play button appears after 2 seconds when the heart bar animates first, else after 0.1
	/// seconds.
	/// </summary>
	private void openBriefPopupFromComeback()
	{
		if ( Main.IsGoToBriefPopupExist )
		{
			this.brieftPopupRef = (BriefPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "LevelSelect", null);
			Main.IsGoToBriefPopupExist = false;
			
			if ( this.MapGUI.ShowHeartBarWithDelay() )
			{
				this.brieftPopupRef.ShowPlayButtonWithDelay( 2f );
			}
			else
			{
				this.brieftPopupRef.ShowPlayButtonWithDelay( 0.1f );
			}
		}
	}
	//check any event bundle package finish -> if yes , show it , no then check promo package
	private void checkBundlePromotionAndShowPopup()
	{
		if ( PopupInSceneManager.inst.IsNoPopupOpen() 
		    && this.isAlreadyShowBundlePopup== false 
		    && BundlePackagemanager.GetAllFinishEvenBundleWithoutLastVisit().Count != 0 )
		{
			BundleEventData BundelData = BundlePackagemanager.GetExistBundleFromType( BundlePackagemanager.GetAllFinishEvenBundleWithoutLastVisit()[0] );
			if(BundelData==null)
				return;
			PopupInSceneManager.inst.SpawnPopup( BundelData.PopupName, BundelData.BundlePackageType.ToString(), null );
			this.isAlreadyShowBundlePopup = true;
		}
		else if ( PopupInSceneManager.inst.IsNoPopupOpen()
		         && false== this.isAlreadyShowPromoPopup
		         && AdsPromoManager.GetInstance().GetAllFinishPromotionWithoutLastVisit().Count != 0 )
		{
			PromopackageData data = AdsPromoManager.GetInstance().GetExistPromotionDataFromType(AdsPromoManager.GetInstance().GetAllFinishPromotionWithoutLastVisit()[0]);
			if(data ==null)
				return;
			AdsPromotionPopup Popup = PopupInSceneManager.inst.SpawnPopup(data.PopupType, string.Empty, null).transform.GetComponent<AdsPromotionPopup>();
			Popup.SetupPromoData(data);
			this.isAlreadyShowPromoPopup = true;
		}
	}

	/// <summary>
	/// Node names must be "Level" followed by the id, so "Level37" selects level 37. Also called
	/// from the lotto poll and at the end of MoveAvatarToNextLevel to open the next level on its
	/// own.
	/// </summary>
	private void OnClickLevelNode(Button2D level)
	{	
		int levelId = System.Convert.ToInt32(level.name.Replace("Level", string.Empty));
		
		LevelDataManager.SelectLevelById(levelId);
		
		// Make sure user pressed key will be reset			
		Input.ResetInputAxes();
		Input.multiTouchEnabled = true;
		Input.ResetInputAxes();
		
		if (levelId == LevelDataManager.ComingSoonNodeId)
		{
			// The coming-soon node shows the coming-soon popup, except node 206, which shows the
			// last-level popup.
			if (levelId != 206)
			{
				ComingSoonPopup popup = (ComingSoonPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.ComingSoonPopup, "completed", null);
			}
			else {
				CrossPromotePopup popup = (CrossPromotePopup)PopupInSceneManager.inst.SpawnPopup(PopupType.LastLevelPopUp, string.Empty , null);
			}
			
			this.MapGUI.SetShowGUI(true);
		}
		else if (UserProgress.IsGateLevel(levelId))
		{
            // Gate 10001 shows the free-gold popup while that reward is available, and gate 10006
            // needs the asset bundles loaded. Every other gate opens the gate popup with its id.
            if (levelId == 10001)
            {
                bool isRewardAvaliable = PPLSDK.GoldStore.RewardManager.IsRewardAvailable(GATENOTE_REWARD_ID, 0);
                if (isRewardAvaliable)
                {
                    Debug.LogWarning("LevelSelect:OnClickLevelNode:10001 isRewardAvaliable");
                    PopupInSceneManager.inst.SpawnPopup(PopupType.FreeGoldPrizePopup, string.Empty, null);
                }
                else
                {
                    PopupInSceneManager.inst.SpawnPopup(PopupType.ChapterGatePopup, levelId.ToString(), null);
                }
            }
            else if ( levelId == 10006 && SceneBundleManager.inst.CheckAssetsBundleLoaded() == false )
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.AssetBundleWarningPopup, string.Empty, (string result) =>
                {
                    SceneManager.inst.LoadScene("AssetBundleLoaderScene", false, true);
                });
            }
            else
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.ChapterGatePopup, levelId.ToString(), null);
            }
			
			this.MapGUI.SetShowGUI(false);
		}
		else
		{
			// Normal levels remove any tutorial finger and open the brief popup, with the same
			// play-button delays as openBriefPopupFromComeback.
			this.hideFinger();
			this.brieftPopupRef = (BriefPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "LevelSelect", null);
			this.MapGUI.SetShowGUI(false);
			
			if ( this.MapGUI.ShowHeartBarWithDelay() )
			{
				this.brieftPopupRef.ShowPlayButtonWithDelay( 2f );
			}
			else
			{
				this.brieftPopupRef.ShowPlayButtonWithDelay(0.1f);
			}
		}	
	}
	
	/// <summary>
	/// Looks up a camera pan for the current last unlocked node. If its "ChapterN/LevelM" target
	/// exists, it starts MoveCamera under the chapter-unlock stage. The returned wait time is used
	/// by MoveAvatarToNextLevel as its pause, even when the target is not found; with no sequence
	/// it returns 0.
	/// </summary>
	private float playPanCameraSequence()
	{
		PanCameraSequenceData cameraSequence = SequenceManager.GetCameraSequence(UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		
		if ( cameraSequence == null )
		{
			return 0f;
		}
		
		string temp = string.Concat( "Chapter", cameraSequence.TargetChapterNode, "/Level", cameraSequence.TargetLevelNode );
		
		Transform target = this.map.FindChild( temp );
		if ( target != null )
		{
			this.unlockingChapter = target;
			this.stageScene = STAGE_UNLOCKING_CHAPTER;
			StartCoroutine( MoveCamera(this.unlockingChapter) );
		}
		
		return cameraSequence.WaitTime;
	}
	
	/// <summary>
	/// Walks the avatar from prevLevel to currentLevel and reveals that node, then shows, in order,
	/// any booster chest, tutorial and achievement reports, and one follow-up: social prompt,
	/// rating popup, bundle, holiday intro, or opening the new level. Every path ends by setting
	/// STAGE_NORMAL.
	/// </summary>
	private IEnumerator MoveAvatarToNextLevel()
	{
		// Only a normal level that was just passed plays its star animation, with a 1.5-second
		// wait; a null prevLevel skips it.
		if ( prevLevel != null && !UserProgress.IsGateLevel(prevLevel.NodeId) )  // normal level (not gate)
		{
			prevLevel.ShowingStar();
			yield return new WaitForSeconds(1.5f);
		}
		
		yield return new WaitForSeconds( this.playPanCameraSequence() );
		
		this.stageScene = STAGE_UNLOCKING_LEVEL;
		
		// The camera snaps to the avatar and then glides to the new node over IndicatorMovingTime
		// while the avatar slides there.
		FocusToObject(this.userIndicator.transform);
		FocusToObject(this.currentLevel.transform, true , IndicatorMovingTime);
		Vector3 pos = new Vector3(this.currentLevel.transform.localPosition.x, this.currentLevel.transform.localPosition.y, 350);
		AnimationDriver.SetupMovingSprite(this.userIndicator.GetComponent<Transition>(), pos, this.IndicatorMovingTime);
		AudioManager.inst.PlaySound( AudioDef.Sfx.level_select_teeter,0.0f);
		yield return new WaitForSeconds(this.IndicatorMovingTime);
		if (this.currentLevel.name.Replace("Level", string.Empty).Length < 5)
		{
			if (this.sunray == null) {
				this.sunray = Instantiate(Sunray, Vector3.zero, Quaternion.identity) as Transform;
			}
			
			this.sunray.parent = this.currentLevel.transform;
			this.sunray.localPosition = Vector3.zero;
			this.sunray.localScale = Vector3.one;
		}
		
		this.currentLevel.disabled = false;

		// Reveal Particle
		if (this.ButtonRevealParticle != null)
		{
			this.currentLevel.PlayNodeRevealAnimation(this.ButtonRevealParticle);
		}
		Transform levelNumText = this.currentLevel.transform.FindChild("Anim/Sprite/Text");
		if( levelNumText ) levelNumText.GetComponent<Renderer>().enabled = true;
		
		AudioManager.inst.PlaySound( AudioDef.Sfx.level_select_reveal,0.0f);
		
		// Cleared here so a later initial does not replay the pass sequence.
		UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
		
		BoosterTypeDef giftType = BoosterChestUtil.GetGiftFromLevelID(userDataController.GetLastUnlockedNodeId());
			
		yield return new WaitForSeconds(1f);
		
		// wait for zoom done
		while (Input.touches.Length > 1)
		{
			yield return new WaitForSeconds(1f);
		}
		
		// this is a hack to have less empty time
		if ( this.currentLevel.IsBossLevelNode() )
		{
			yield return new WaitForSeconds(1.5f);
		}
		
		// The stage is normal while the chest popup is open so the popup can take input. After it
		// closes, the chest animator stored by setupGiftChests finishes, and the loop waits until
		// Unity reports the despawned popup destroyed.
		if (giftType != BoosterTypeDef.None)
		{
			BoosterChestPopup popup = (BoosterChestPopup) PopupInSceneManager.inst.SpawnPopup(PopupType.BoosterChestPopup, string.Empty, null);
            popup.SetupSprite(giftType);
			
			this.stageScene = STAGE_NORMAL;
            
            while (!popup.ClosingPopup)
			{
				yield return null;
			}
			
			this.stageScene = STAGE_UNLOCKING_LEVEL;
			
			currentLevel.BoosterChestAnim.SetTrigger("ToFinish");
			popup.Despawn();
			
			while (popup != null)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(0.25f);
		}
		
		// Check levels which can unlock first booster in game. To check following MAP data.
		int levelId = System.Convert.ToInt32(currentLevel.gameObject.name.Replace("Level", string.Empty));
		BoosterManager.inst.GetInGameBoosterUnlockAtCurrentLevelId(levelId);
		
		if( levelId == TUTORIAL_END_LEVEL )//level 5 is the last level in tutorial
		{
			AppsFlyerAdsEventTracker appFlyer = AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>();
			if( appFlyer != null )
			{
				appFlyer.CompletedTutorial();
			}
			else
			{
				Debug.LogError("AppsFlyerAdsEventTracker is null!!! It must be something wrong with it");
			}
		}
		
		// Report achievement
		AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.UnlockLevel, levelId.ToString());
		AchievementManager.SaveAchievementStatus();
		
		if ( levelId == FIRST_LOGIN_GOOGLE_SERVICE ) {
			this.initGooglePlayService();
		}
		
		// Level 7 without a login shows the social prompt, and the popup gets the level and GUI.
		// Otherwise a rating popup shows once at level 21 or 96 outside the web player, ending the
		// sequence early with the stage already set to normal.
		if ( PPLSDK.IsLoggedIn == false && levelId == 7)
		{
			BasePopup tmpPopup = PopupInSceneManager.inst.SpawnPopup(PopupType.FirstFacebookPromptPopup, string.Empty , null);
			if( tmpPopup is FirstFacebookPromptPopup )
			{
				FirstFacebookPromptPopup facebookPrompt = (FirstFacebookPromptPopup)tmpPopup;
				facebookPrompt.LevelId = levelId;
				facebookPrompt.LevelGuiRegerence = MapGUI;
			}
		}
		else
		{
			if( PersistentStorage.Exists( "RatingShown" ) == false )
			{
				if( levelId == 21 || levelId == 96 )
				{
					if( Application.isWebPlayer == false )
					{
						PopupInSceneManager.inst.SpawnPopup(PopupType.RateUsPopup, string.Empty, null);
						StandardEventWrapper.GetInstance().RateAppPresnet (levelId.ToString());

						this.stageScene = STAGE_NORMAL;
						
						yield break;
					}
				}
			}

			// Check existing bundlepackage
			BundleEventData bundleData = BundlePackagemanager.GetExistBundleFromCurrentLevel(UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
            int lastUnlockLVId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();


			// With no bundle, the holiday intro shows when the campaign is active, not yet visited
			// and the level is high enough; otherwise the current node is clicked on its own.
			if( bundleData == null )
			{
                if (lastUnlockLVId >= Main.START_CAMPAIGN_LV
                    && HolidayVisitRecordManager.IsEventAlreadyVisit("Holloween") == false
                    && Main.inst.HolidayEventtRewardManager.IsCampaignActive("Holloween"))
                {
                    PopupInSceneManager.inst.SpawnPopup(PopupType.AdventIntroInAdventurePopup, string.Empty, null);
                    this.spawnFingerToAdventIcon();
                }
                else
                {
                    this.OnClickLevelNode(currentLevel); // To check if there is any gift. Lotto from backend server.
                }
			}
			else 
			{
				// NP spawn proper bundle data.
				PopupInSceneManager.inst.SpawnPopup(bundleData.PopupName, bundleData.BundlePackageType.ToString() ,null);
				
				BundlePackagemanager.StartBundle( bundleData.BundlePackageType );

				// Only a starter pack points the finger at its start level; every bundle gets its
				// icon shown and marked new.
				if (bundleData.BundlePackageType == BundleEventData.BundleType.StarterPack)
					setupFingerAndPlayAnimation(bundleData.Chapter ,bundleData.StartLevel);
				
				this.MapGUI.ShowBundleIcon( bundleData.BundlePackageType );
				this.MapGUI.ActivateNewBundleIcon( bundleData.BundlePackageType );
			}
		}
		
		this.stageScene = STAGE_NORMAL;
	}
		
	private void spawnFingerToAdventIcon()
	{
	}
	
	/// <summary>
	/// The finger is parented and placed only when the "ChapterN/LevelM" node exists; otherwise it
	/// stays at the world origin with no parent. hideFinger removes it.
	/// </summary>
	private void setupFingerAndPlayAnimation(int chapterId , int levelId)
	{
		fingerPrefabtransform = Instantiate(this.FingerPrefab, Vector3.zero, Quaternion.identity) as Transform;
		string levelPath = "Chapter" + chapterId+ "/" + "Level" + levelId;
		Transform targetLevelTransform = map.FindChild(levelPath);
		if(targetLevelTransform !=null)	
		{
			fingerPrefabtransform.position =  targetLevelTransform.position;
			fingerPrefabtransform.parent = this.map.transform;
			fingerPrefabtransform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Either finger reference may be null; each one destroyed is set to null so a second call does
	/// nothing.
	/// </summary>
	private void hideFinger()
	{
		if(this.fingerPrefabtransform!=null)
		{
			DestroyObject(fingerPrefabtransform.gameObject);
			fingerPrefabtransform = null;
		}
		
		if(this.fingerPrefabForIcontransform!=null)
		{
			DestroyObject(this.fingerPrefabForIcontransform.gameObject);
			this.fingerPrefabForIcontransform = null;
		}
		
		
	}
	
	/// <summary>
	/// DestroyedNoTransition is set to the inverse of forbid, so allowed chapters lose their cloud
	/// without animation. A chapter with no cloud object is ignored, and disableAllNode is not
	/// read.
	/// </summary>
	private void SetChapterForbidden(int chapterId, bool forbid, bool disableAllNode = false)
	{
		Transform chapter = map.FindChild("Map Obj/Chapter" + chapterId + " Cloud/Anim");
		if ( chapter == null )
		{
			return;
		}
		
		chapter.GetComponent<Animator>().SetBool("DestroyedNoTransition", !forbid);
	} 
	
	/// <summary>
	/// Plays the cloud's Destroyed animation, pans to its Focus child, waits 3 seconds, pans back
	/// to prevLevel and waits 2 more before moving the avatar; prevLevel must be set.
	/// </summary>
	private IEnumerator ShowingChapter(Transform chapter)
	{
		// unlock chapter
		chapter.GetComponent<Animator>().SetBool("Destroyed", true);
		
		Transform attraction = chapter.FindChild("Focus");
		FocusToObject(attraction, true);
		
		// wait for panning
		yield return new WaitForSeconds(2.0f);

		// delay
		yield return new WaitForSeconds(1.0f);
		
		FocusToObject(prevLevel.transform, true);
		
		// wait for panning
		yield return new WaitForSeconds(2.0f); 
				
		StartCoroutine(MoveAvatarToNextLevel());
	}
	
	/// <summary>
	/// Same pans as ShowingChapter without the cloud or the avatar move; MoveAvatarToNextLevel
	/// waits the sequence's WaitTime while it runs.
	/// </summary>
	private IEnumerator MoveCamera(Transform chapter)
	{
		Transform attraction = chapter;
		FocusToObject(attraction, true);
		
		// wait for panning
		yield return new WaitForSeconds(2.0f);
		
		// delay
		yield return new WaitForSeconds(1.0f);
		
		FocusToObject(prevLevel.transform, true);
		
		// wait for panning
		yield return new WaitForSeconds(2.0f);
	}
	
	/// <summary>
	/// After a gate unlocks the next world, posts the unlock to the feed helper, walks the avatar
	/// to the go-forth portal, hides it and marks the arrival as FirstForth before flying on.
	/// </summary>
	private IEnumerator FirstFlyToNextMap()
	{
	    int nextMapNo = currentMapNo + 1;
	    FacebookFeedHelper.PostUnlockWorld( nextMapNo );
	    
		this.stageScene = STAGE_WORLD_TRANSITION;
		
		FocusToObject(this.ButtonGoForth.transform, true, this.IndicatorMovingTime);		
		Vector3 pos = new Vector3(this.ButtonGoForth.transform.localPosition.x, this.ButtonGoForth.transform.localPosition.y, 350);
		AnimationDriver.SetupMovingSprite(this.userIndicator.GetComponent<Transition>(), pos, this.IndicatorMovingTime);
		
		yield return new WaitForSeconds(IndicatorMovingTime);
		
		this.HideUserIndicator();
		
		LevelSelect.approachMapType = ApproachMapType.FirstForth;
		
		StartCoroutine(FlyToNextMap(nextMapNo));
		
	}
	
	/// <summary>
	/// An existing FirstForth is kept so the next map runs its first-arrival sequence; otherwise
	/// Forth is set. The target scene is "LevelSelect" plus the map number.
	/// </summary>
	private IEnumerator FlyToNextMap(int targetMapNo)
	{
		this.stageScene = STAGE_WORLD_TRANSITION;
		this.MapGUI.SetShowGUI(false);

		yield return StartCoroutine(this.ButtonGoForth.PlayFlyOutAnimation());
		
		if( approachMapType != ApproachMapType.FirstForth )
		{
			approachMapType = ApproachMapType.Forth;
		}
		
		SceneManager.inst.LoadScene("LevelSelect" + targetMapNo.ToString(), false, false);
	}
	
	private IEnumerator FlyBackToPreviuosMap(int targetMapNo)
	{
		this.stageScene = STAGE_WORLD_TRANSITION;
		
		this.MapGUI.SetShowGUI(false);
		
		yield return StartCoroutine(this.ButtonGoBack.PlayFlyOutAnimation());
        
        approachMapType = ApproachMapType.Back;
		
		SceneManager.inst.LoadScene("LevelSelect" + targetMapNo.ToString(), false, false);
	}
	
	/// <summary>
	/// The fly-in leaves the stage alone; the avatar then appears at the go-back portal, and after
	/// one second MoveAvatarToNextLevel walks it to the current node. prevLevel may be null here,
	/// which that coroutine allows for.
	/// </summary>
	private IEnumerator FirstFlyInFromPreviousMap()
	{
		yield return StartCoroutine(FlyInFromPreviousMap(false));
		
		this.userIndicator.position = this.ButtonGoBack.transform.position;
        this.ShowUserIndicator();
		
        // sequence delay
        yield return new WaitForSeconds(1f);

		this.stageScene = STAGE_UNLOCKING_CHAPTER;
		
		StartCoroutine(MoveAvatarToNextLevel());
	}
	
	/// <summary>
	/// Ends the arrival by showing the GUI and resetting approachMapType, so a later initial on
	/// this screen takes the ordinary path.
	/// </summary>
	private IEnumerator FlyInFromPreviousMap(bool isPlayableAfterFinish = true)
	{
		FocusToObject(this.ButtonGoBack.transform);
		
		yield return StartCoroutine(this.ButtonGoBack.PlayFlyInAnimation());
		
		this.MapGUI.SetShowGUI(true);
		
  		LevelSelect.approachMapType = ApproachMapType.None;
		
		if ( isPlayableAfterFinish )
		{
			this.stageScene = STAGE_NORMAL;
		}
	}
	
	/// <summary>
	/// Flies in through the go-forth portal, or through the go-back portal when this map has no
	/// forward portal.
	/// </summary>
	private IEnumerator FlyInFromNextMap()
	{
		if (this.ButtonGoForth != null)
		{
			FocusToObject(this.ButtonGoForth.transform);
			
			yield return StartCoroutine(this.ButtonGoForth.PlayFlyInAnimation());
		}
		else
		{
			FocusToObject(this.ButtonGoBack.transform);
			
			yield return StartCoroutine(this.ButtonGoBack.PlayFlyInAnimation());
		}
		
		this.MapGUI.SetShowGUI(true);
		
		LevelSelect.approachMapType = ApproachMapType.None;
		
		this.stageScene = STAGE_NORMAL;
	}
	
	// Overloading
	private void FocusToObject(Transform target, bool doAnimation = false, float movingTime = 2.0f)
	{
		FocusToPosition(target.position, doAnimation, movingTime );
	}
	
	/// <summary>
	/// The camera position is its lower edge: y puts the target at mid-screen and is kept between
	/// MapFrame.Bottom and Top − Screen.height. For target y 2000 on a 1280-pixel screen with
	/// APP_SCALE 1, y is 1360, limited to 1720 if Top is 3000.
	/// </summary>
	private void FocusToPosition(Vector3 position, bool doAnimation = false, float movingTime = 2.0f)
	{
		halfScreen = new Vector3((Screen.width / 2) / Main.APP_SCALE, (Screen.height / 2) / Main.APP_SCALE, 0);
		float x = MapFrame.transform.position.x - halfScreen.x * Main.APP_SCALE;
		float y = position.y - halfScreen.y * Main.APP_SCALE;
		if (y < MapFrame.Bottom)
		{
			y = MapFrame.Bottom;
		}
		else if (y > MapFrame.Top - Screen.height)
		{
			y = MapFrame.Top - Screen.height;
		}
		Vector3 pos = new Vector3(x, y, transform.position.z);
		
		if (doAnimation)
		{
			StartCoroutine(AnimateFocus(pos, movingTime));
		}
		else
		{
			SceneManager.inst.SetCameraPosition(pos);
		}
	}
	
	/// <summary>
	/// t = timer/duration is worked out before timer advances, so the first frame uses t = 0 and
	/// the last uses a t of at least 1. A duration of 0 gives t = 1 on the first frame.
	/// </summary>
	private IEnumerator AnimateFocus(Vector3 target, float duration)
	{
		float timer = 0f;
		Vector3 _start = transform.position;
		float t = 0;
		while (t < 1)
		{
			t = (duration > 0) ?  timer / duration : 1;
			
			SceneManager.inst.SetCameraPosition(new Vector3(
				MathUtils.EaseInOutQuad(_start.x, target.x, t),
				MathUtils.EaseInOutQuad(_start.y, target.y, t),
				target.z)); 
			timer += Time.deltaTime;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns false without change when the gate cannot be passed. Otherwise it clears the lotto
	/// and unlocks the next level. If that level is on this map, the gate becomes prevLevel and the
	/// new chapter's cloud is animated away; if not, the avatar flies to the next world.
	/// </summary>
	private bool UnlockNewChapterByPassport(int levelId)
	{
		ChapterData currentChapterData = LevelDataManager.GetChapterData(levelId);
		
		if ( false == this.userDataController.CanPassGate(levelId) )
		{
			return false;
		}
		
		this.userDataController.ClearLotto();
		
		int newUnlockedLvL = this.userDataController.UnlockNextLevel(levelId);
        StandardEventWrapper.GetInstance().SetFurthestLevel();
		AudioManager.inst.PlaySound( AudioDef.Sfx.level_select_chapter_unlock,0.0f);
		
		if ( LevelDataManager.GetWorldIdByLevelId(newUnlockedLvL) == currentMapNo )
		{
			
			int chapterNo = LevelDataManager.GetChapterNo(newUnlockedLvL);
			Transform currentChapterTransform = map.FindChild("Map Obj/Chapter" + chapterNo + " Cloud/Anim");
			
			prevLevel = this.findNodeButton(levelId);
			currentLevel = this.findNodeButton(newUnlockedLvL);
			this.unlockingChapter = currentChapterTransform;
			this.stageScene = STAGE_UNLOCKING_CHAPTER;
			
			StartCoroutine(ShowingChapter(this.unlockingChapter));
			
			AchievementManager.SaveAchievementStatus();
		}
		else
		{
			// Move to next world
			StartCoroutine(this.FirstFlyToNextMap());
		}
		
		return true;
	}
	
	#region Friends

	/// <summary>
	/// The picture goes to the indicator's Anim/Sprite/holder child only while logged in.
	/// </summary>
	private void updateUserAvatar()
	{
        if(PPLSDK.IsLoggedIn)
        {
            // Email login did not support profile image.
            PPLSDK.SocialHelper.LoadProfilePicture(PPLSDK.SocialUserId, this.userIndicator.FindChild("Anim").FindChild("Sprite").FindChild("holder"));
        }
	}
	
	/// <summary>
	/// Returns null when no node on this map has that id.
	/// </summary>
	private ButtonWithStar findNodeButton(int levelId)
	{
		return Array.Find(this.levelButtons, element => element.NodeId == levelId);
	}
	
	/// <summary>
	/// Destroys all existing friend indicators, then builds one stack per level of this world that
	/// friends have reached. On the player's own level an invisible 50×50 "FakeInd" fills the first
	/// slot. Each stack holds at most three entries, extra friends are skipped, and one Switch
	/// collapses the new stack.
	/// </summary>
	private void renderFriendsProgress(string message = "")
	{
		if ( this.friendIndGroupList != null && this.friendIndGroupList.Count > 0 )
		{
			foreach (FriendIndGroup indGroup in this.friendIndGroupList)
			{
				if ( indGroup.FriendIndList != null && indGroup.FriendIndList.Count > 0 )
				{
					foreach (Transition indicator in indGroup.FriendIndList)
					{
						Destroy(indicator.gameObject);
					}
					
					indGroup.FriendIndList.Clear();
				}
			}
			
			this.friendIndGroupList.Clear();
		}
		
        if (PPLSDK.IsLoggedIn)
        {
            int minLvlId = LevelDataManager.GetMinLevelIdByWorldId(this.currentMapNo);
            int maxLvlId = LevelDataManager.GetMaxLevelIdByWorldId(this.currentMapNo);
            int[] gateIds = LevelDataManager.GetGateIdsByWorldId(this.currentMapNo);

            List<FriendProgress> friendsProgressList = FriendProgressHandler.GetInstance().Controller.GetFriendProgress(minLvlId, maxLvlId, gateIds);

            if (friendsProgressList == null)
            {
                return;
            }

            foreach (FriendProgress item in friendsProgressList)
            {
                if (item.FriendSocialIds.Length <= 0)
                {
                    continue;
                }

                int chapterNo = LevelDataManager.GetChapterNo(item.LevelId);
                Transform chapter = this.map.FindChild("Chapter" + chapterNo);

                if (chapter == null)
                {
                    continue;
                }

                Transform levelNode = chapter.FindChild("Level" + item.LevelId);

                FriendIndGroup indGroup = new FriendIndGroup();

                int indCount = 0;

                if (item.LevelId == userDataController.GetLastUnlockedNodeId())
                {
                    GameObject fakeInd = new GameObject("FakeInd");
                    fakeInd.transform.parent = levelNode;
                    fakeInd.transform.localPosition = Vector3.zero;
                    fakeInd.transform.localScale = Vector3.one;

                    BoxCollider2D col = fakeInd.AddComponent<BoxCollider2D>();
                    col.size = new Vector2(50, 50);

                    Transition fakeIndTran = fakeInd.AddComponent<Transition>();
                    indGroup.FriendIndList.Add(fakeIndTran);
                    indCount = indCount + 1;
                }

                foreach (string friendSocialId in item.FriendSocialIds)
                {
                    if (indCount >= 3)
                    {
                        continue;
                    }

                    Transform friendInd = Instantiate(this.FriendIndPrefab, Vector3.zero, Quaternion.identity) as Transform;

                    friendInd.parent = levelNode;

                    friendInd.localPosition = Vector3.zero;
                    friendInd.localScale = this.FriendIndPrefab.localScale;

                    PPLSDK.SocialHelper.LoadProfilePicture(friendSocialId, friendInd.FindChild("holder"));
                    indGroup.FriendIndList.Add(friendInd.GetComponent<Transition>());

                    indCount = indCount + 1;
                }

                indGroup.Switch();

                friendIndGroupList.Add(indGroup);
            }
        }
	}
	
	/// <summary>
	/// Runs at most once a day, or at no interval in debug builds, and only when some idle or
	/// invitable friend exists. The time is saved before the 3-second delayed popup, so a second
	/// call in that delay does not spawn it again.
	/// </summary>
	private void checkAndSpawnSocialReengagementPopup()
	{
        if (PPLSDK.IsLoggedIn)
		{
            string lastCheckTime = PersistentStorage.GetString("LastReengagementTime");
			
			if ( false == string.IsNullOrEmpty(lastCheckTime) )
			{
				DateTime lastCheckDateTime = DateTime.Parse(lastCheckTime);
				
				double shouldCheckTime = ( Debug.isDebugBuild )? TimeSpan.FromMinutes(0).TotalDays : 1d;
				
				if ( ( DateTime.Now - lastCheckDateTime).TotalDays < shouldCheckTime )
				{
					return;
				}
			}
			
			List<IdleFriend> idleInvitableList = FriendProgressHandler.GetInstance().Controller.GetIdleFriendList();
			int invitableFriendCount = PPLSDK.FriendStore.GetInvitableFriendList().Count;
			
			if ( idleInvitableList == null || (idleInvitableList.Count == 0 && invitableFriendCount == 0))
			{
				return;
			}
			
            PersistentStorage.SetString( "LastReengagementTime", DateTime.Now.ToString() );
			
			StartCoroutine(this.delaySpawnSocialReengagementPopup());
		}
	}
	
	private IEnumerator delaySpawnSocialReengagementPopup()
	{
		yield return new WaitForSeconds(3f);
		
		PopupInSceneManager.inst.SpawnPopup(PopupType.SocialReengagementPopup, string.Empty, null);
	}
	#endregion
	//draw ribbon above level node
	private void drawMoreMoveIndicator()
	{
        if (PPLSDK.IsLoggedIn == false)
        {
            return;
        }
		
		foreach (ButtonWithStar btn in this.levelButtons)
		{
			// Check if player receive more five move gift.
			int count = PPLSDK.GiftManager.GetGiftCount("five_more_move", btn.NodeId);
			btn.SetRibbonShown( count > 0 );// Jira MS-16584 - MS-16703 
		}
	}
	
	/// <summary>
	/// LoadLevel acts only when the last unlocked node is a gate: it returns false otherwise, and
	/// else removes the gate's star and passes it if allowed. Every other event returns true.
	/// </summary>
	public override bool MessageReciever(MessageData data)
	{
		if (data.EventType == SceneEvent.ShowGUI)
		{
			this.MapGUI.SetShowGUI(true);
		}
		else if (data.EventType == SceneEvent.HidenGUI)
		{
			this.MapGUI.SetShowGUI(false);
		}
		else if (data.EventType == SceneEvent.Refresh)
		{
			this.initial();
		}
		else if (data.EventType == SceneEvent.LoadLevel)
		{
			int prevLevelId = this.userDataController.GetLastUnlockedNodeId();
			
			if ( UserProgress.IsGateLevel(prevLevelId) == false )
			{
				return false;
			}
			
			this.prevLevel = this.findNodeButton(prevLevelId);
			if (this.prevLevel != null)
			{
				this.prevLevel.SetStar(false);
			}
			if ( this.userDataController.CanPassGate(prevLevelId) )
			{
				this.UnlockNewChapterByPassport(prevLevelId);
			}
		}
        else if (data.EventType == SceneEvent.ChangeLoginUser)
        {
            // Nothing
        }
        else if (data.EventType == SceneEvent.UpdateSocialData)
        {
            this.renderFriendsProgress();
            this.checkAndSpawnSocialReengagementPopup();
        }
        else if (data.EventType == SceneEvent.UpdateGiftData)
        {
			this.drawMoreMoveIndicator();
        }
		
		return true;
	}
	
    /// <summary>
    /// If progress lies in another world and no popup is open, the map scene is reloaded. Otherwise
    /// the screen rebuilds in place, and the camera moves only when no popup is open.
    /// </summary>
    private void onLoginSuccess()
    {
        int lastWorldID = UserProgressHandler.GetInstance().Controller.GetLastUnlocedkWorldId();
        bool noPopup = PopupInSceneManager.inst.IsClean();
        Debug.LogWarning("LevelSelect: onLoginSuccess");
        if (noPopup && lastWorldID != currentMapNo)
        {
            LevelDataManager.ClearSelectedLevleData();//change world don't need to keep selectedLevelData

            SceneManager.inst.LoadScene("LevelSelect", false, true);
        }
        else
        {
			if (noPopup)
			{
            LevelDataManager.ClearSelectedLevleData();//change world don't need to keep selectedLevelData
			}
            userDataController = UserProgressHandler.GetInstance().Controller;
            initial(noPopup);
            MapGUI.Initialize();
            updateUserAvatar();
            renderFriendsProgress();
        }
        
    }
	
	/// <summary>
	/// Replaces all chests: for each chest record whose level is a node on this map, a chest is put
	/// under it at the record's offset and z 490, mirrored when it faces left. Its animator is
	/// stored on the node for MoveAvatarToNextLevel.
	/// </summary>
	private void setupGiftChests()
	{
		if (BoosterChests.Count > 0) {
			foreach(Transform boosterChest in BoosterChests) {
				GameObject.Destroy(boosterChest.gameObject);
			}
			BoosterChests.Clear();
		}

		List<BoosterChestUtil.BoosterChestData> candidateData = BoosterChestUtil.GetDataList();

		foreach(BoosterChestUtil.BoosterChestData data in candidateData){
			ButtonWithStar btn = Array.Find(this.levelButtons, (ButtonWithStar node) => {return node.NodeId == data.LevelID;});
			if (btn != null) {
				Transform chest = UnityEngine.Object.Instantiate<Transform>(BoosterChestPrefab);
				BoosterChests.Add(chest);
				chest.parent = btn.transform;
				chest.localPosition = new Vector3(data.Offset.x, data.Offset.y, 490);
				chest.localScale = Vector3.one;
				chest.localRotation = Quaternion.identity;
                
                Transform chestGroup = chest.FindChild( "Anim/Chest" );
                int dir = ( data.ChestDirection == BoosterChestUtil.BoosterChestDirection.Right ) ? 1 : -1;
				chestGroup.localScale = new Vector3( chestGroup.localScale.x * dir, chestGroup.localScale.y, 1f );

				btn.BoosterChestAnim = chest.FindChild("Anim").GetComponent<Animator>();
				
				// The chest starts finished when progress is past its level, or on its level
				// without a pending pass sequence, or when GetLastUnlockedNodeId(true) matches it
				// but GetLastUnlockedNodeId(false) does not.
				if (userDataController.GetLastUnlockedNodeId(true) > data.LevelID)
				{
					chest.FindChild("Anim").GetComponent<Animator>().SetTrigger("ToFinish");
				}
				else if ((userDataController.GetLastUnlockedNodeId(true) == data.LevelID && !UserItemHandler.GetInstance().Controller.IsJustPassLevel)
				|| (userDataController.GetLastUnlockedNodeId(true) == data.LevelID && userDataController.GetLastUnlockedNodeId(false) != data.LevelID)
				) {
					chest.FindChild("Anim").GetComponent<Animator>().SetTrigger("ToFinish");
				}
			}
		}

	}
	
	private void initHolidayEventSystem()
	{
		if ( this.MapGUI == null )
		{
			return;
		}
		int lastNode = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
	}
	
	/// <summary>
	/// Map-screen messages are acted on only in the normal stage, but the list is cleared either
	/// way. Back loads the welcome screen unless a fade is running, ShowOptionScene opens the
	/// options popup, and CloseApp asks to quit through an Android alert.
	/// </summary>
	private void CheckSceneStateMessage()
	{
		List<MessageData> msgData = SceneStateManager.GetMessageDataListFromDestination( (int)Dispatcher.MapScreen );
		
		if ( msgData != null && msgData.Count > 0)
		{
			if (stageScene == STAGE_NORMAL && SceneManager.inst.state == SceneManager.ScenceState.Normal)
			{
				foreach(MessageData item in msgData) 
				{
					if ( item.EventType == SceneEvent.Back )
					{
						if (SceneManager.inst != null && SceneManager.inst.IsFading() == false)
						{
							SceneManager.inst.LoadScene ("WelcomeScreen", false, true);
							SceneStateManager.ResetSceneState();
						}					
					}
					else if ( item.EventType == SceneEvent.ShowOptionScene )
					{
						this.MapGUI.SetShowGUI(false);
						PopupInSceneManager.inst.SpawnSpecialPopup("OptionPopup", string.Empty, null);
					}
					else if ( item.EventType == SceneEvent.CloseApp)
					{
						Utils.LogWarning("LevelSelect.CheckSceneStateMessage() msg.EventType: SceneEvent.CloseApp");
						
						EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraExitOkCancelPressed;
						
						EtceteraAndroid.showAlert	("Warning", "Do you want to exit the game?", "OK", "Cancel");
					}
				}
			}
			
			SceneStateManager.ClearMessageDataFromDestination( (int)Dispatcher.MapScreen );
		}
	}
	
	/// <summary>
	/// A case-insensitive "ok" stops the coroutines, schedules local notifications and ends the
	/// process; any other button removes this handler.
	/// </summary>
	private void onEtceteraExitOkCancelPressed(string msg)
	{
		if (msg.ToLowerInvariant() == "ok")
		{
			this.StopAllCoroutines(); // to prevent flying out icon is failed,
			TALRORALocalNotificationManager.GetInstance().StartNotification();
			Application.Quit();
			System.Diagnostics.Process.GetCurrentProcess().Kill();
            EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
		}else{
			EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraExitOkCancelPressed;
		}
	}
	
	/// <summary>
	/// Reports every node on this map with three stars and every unlocked node to the achievement
	/// manager, with count 1 each, then saves.
	/// </summary>
	private void SyncDataWithAchievementManager()
	{
		Utils.LogWarning("LevelSelect.SyncDataWithAchievementManager()");
		
		if ( Main.inst != null )
		{
			Debug.Log("LevelSelect Really init");
			
			List<ButtonWithStar> starNodeList = new List<ButtonWithStar>();
			List<ButtonWithStar> unlockedNodeList = new List<ButtonWithStar>();
			
            for ( int i = 1; i <= LevelDataManager.ChapterCount; i++ )
            {
                string chapterName = "Chapter" + i;
                Debug.Log( "Chapter Name " + chapterName );

                Transform chapterTransform = this.map.FindChild(chapterName);
                if (( chapterTransform == null ) == false)
                {
                    ButtonWithStar[] nodeLevels = map.FindChild("Chapter" + i).GetComponentsInChildren<ButtonWithStar>();
                    Array.Sort( nodeLevels, ( ButtonWithStar b1, ButtonWithStar b2 ) => { return ( b1.NodeId - b2.NodeId ); } );
                    foreach ( ButtonWithStar node in nodeLevels )
                    {
						int isStarCount = UserProgressHandler.GetInstance().Controller.GetLevelStar(node.NodeId);
						
						if ( isStarCount == 3 )
						{
							starNodeList.Add(node);
						}
						
                        bool isUnlocked = UserProgressHandler.GetInstance().Controller.IsNodeUnlocked(node.NodeId);
						
						if ( isUnlocked )
						{
							unlockedNodeList.Add(node);
						}
					}
				}
			}
			
			foreach (ButtonWithStar item in starNodeList)
			{
				AchievementManager.SyncAchievementStatusWithCurrentSaveData(AchievementEventDefinition.EventDataType.Attain3Stars, 1, item.NodeId.ToString() );
			}
			
			foreach (ButtonWithStar item in unlockedNodeList)
			{
				AchievementManager.SyncAchievementStatusWithCurrentSaveData(AchievementEventDefinition.EventDataType.UnlockLevel, 1, item.NodeId.ToString() );
			}

			AchievementManager.SaveAchievementStatus();
		}
	}
	
	private void initGooglePlayService()
	{
	    GooglePlayServiceManager.Init();
	}
}
