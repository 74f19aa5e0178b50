/*
 * Spawns pooled visual effects and returns each one to its pool once it has finished. Four
 * SFXGroup lists (particles, texts, webs, sands) each keep their own spawned transforms and are
 * checked every frame with a per-group "still running" test. Every other effect is wrapped in an
 * AbstractGameSFXObject subclass kept in sfxEffectList; Update despawns it once it is triggered
 * and no longer playing, choosing the pool by the wrapper's type name. Spawn pools and prefab
 * pools are created lazily on the first Play call, but the groups and pools themselves are built
 * in Start, so no Play method can run before Start. Booster effects report back through two
 * single-slot callbacks: one at their middle state and one just before despawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

public class SFXManager : MonoBehaviour
{
	/// <summary>
	/// Z depth for each effect family. Particles sit at -30, most effects at 600, score text at 590
	/// and the combination effect at 700.
	/// </summary>
	private const int webFxZPos = 600;
	private const int particleFxZPos = -30;
	private const int sandFxZPos = 600;
	private const int streakFxZPos = 600;
	private const int totalComboFxZPos = 700;
	private const int textFxZPos = 590;
	private const int BLOCKER_BREAK_ZPOS = 600;
	/// <summary>
	/// Totals below this value show no combination effect at all.
	/// </summary>
	private const int MINIMUN_TOTALCOMBO = 4;
	
	/// <summary>
	/// Set in Awake, so it points at the most recently awoken manager.
	/// </summary>
	public static SFXManager inst;
	
	public Transform[] particleFxPrefabs;
	public Transform[] textFxPrefabs;
	public Transform[] webFxPrefabs;
	public Transform[] sandFxPrefabs;
	public Transform[] streakFxPrefabs;
	public Transform[] bombBlastFxPrefab;
	public Transform[] blockerBreakPrefabs;
	public Transform blockBlastPrefab;
	public Transform thunderPrefab;
	public Transform[] boosterFxPrefabs;
	public Transform[] bossFxPrefabs;
	public Transform 	TotalCombinationFXPrefab;
	public Transform 	GhostFxPrefab;

	private SFXGroup particles;
	private SFXGroup texts;
	private SFXGroup webs;
	private SFXGroup sands;
	private SFXPool	streakFxPool;
	private	SFXPool bombBlastFXPool;
	private SFXPool blockerBreakFxPool;
	private SFXPool blockBlastFxPool;
	private SFXPool boosterFxPool;
	private SFXPool bossFxPool;
	private SFXPool totalCombinationFxPool;
	/// <summary>
	/// Wrapped effects still alive; Update removes finished ones through destroySfxEffectList so
	/// the list is never changed while being indexed.
	/// </summary>
	List<AbstractGameSFXObject>		sfxEffectList;
	List<AbstractGameSFXObject>		destroySfxEffectList;
	/// <summary>
	/// Each slot holds one delegate; setting it again replaces the previous callback.
	/// </summary>
	private BoosterFxObjectIsDestroyDelegate boosterFxObjectDestroy;
	private BoosterFxObjectIsDestroyDelegate boosterMiddleStateFxObject;
	
	/// <summary>
	/// Wraps one PoolManager SpawnPool and remembers which prefab indices already have a prefab
	/// pool registered.
	/// </summary>
	private class SFXPool
	{
		public SpawnPool spawnPool;
		/// <summary>
		/// The single-prefab overload records itself as index 0 in this same list.
		/// </summary>
		private List<int>		prefabsLoaded;
		
		public SFXPool ()
		{
			spawnPool = null;
			prefabsLoaded = new List<int>();
		}
		
		/// <summary>
		/// A no-op once the pool exists. Later calls with a different name or parent are ignored.
		/// </summary>
		public void CreateSpawnPool( string poolName, Transform poolXform )
		{
			if( spawnPool != null )
				return;
			
			spawnPool = PathologicalGames.PoolManager.Pools.Create( poolName );
			spawnPool.transform.parent = poolXform;
			spawnPool.transform.localScale = Vector3.one;
		}
		
		/// <summary>
		/// The prefab is read before the duplicate check, so an out-of-range index throws
		/// IndexOutOfRangeException even on repeat calls.
		/// </summary>
		public void CreatePrefabPool( Transform[] prefabs, int prefabIndex )
		{
			Transform prefab = prefabs[prefabIndex];
			if( prefabsLoaded.Contains( prefabIndex ) )
				return;
			prefabsLoaded.Add( prefabIndex );
			createPrefabPool( prefab );
		}
		
		public void CreatePrefabPool( Transform prefab )
		{
			if( prefabsLoaded.Contains( 0 ) )
				return;
			prefabsLoaded.Add( 0 );
			createPrefabPool( prefab );
		}
		
		/// <summary>
		/// Needs CreateSpawnPool first, because spawnPool stays null until then. The spawn uses
		/// identity rotation and is reparented under the pool.
		/// </summary>
		public Transform SpawnSFX( Transform prefab, Vector3 pos )
		{
			Transform sfxXform = spawnPool.Spawn( prefab, pos, Quaternion.identity );
			sfxXform.parent = spawnPool.transform;
			return sfxXform;
		}
		
		public void DespawnSFX( Transform xform )
		{
			spawnPool.Despawn( xform );
		}
		
		/// <summary>
		/// Second guard: the SpawnPool itself is asked whether the prefab is already registered,
		/// regardless of prefabsLoaded.
		/// </summary>
		private void createPrefabPool( Transform prefab )
		{
			if( spawnPool.GetPrefabPool( prefab ) != null )
				return;
			
			PrefabPool prefabPool = new PrefabPool( prefab );
			spawnPool.CreatePrefabPool( prefabPool );
		}	
	}
	
	/// <summary>
	/// Pairs a prefab array with its own pool and the list of transforms it has spawned, so Update
	/// can despawn those that have stopped.
	/// </summary>
	private class SFXGroup
	{
		public delegate bool IsSFXRunning(Transform xform);
		
		public Transform[] prefabs;
		public SFXPool sfxPool;
		public List<Transform> transforms;	
		private List<Transform> destroyList;	
		
		public SFXGroup( Transform[] prefabList )
		{
			prefabs = prefabList;
			sfxPool = new SFXPool();
			transforms = new List<Transform>();
			destroyList = new List<Transform>();
		}
		
		public void CreateSpawnPool( string poolName, Transform poolXform )
		{
			sfxPool.CreateSpawnPool( poolName, poolXform );
		}
		
		public void CreatePrefabPool( int prefabIndex )
		{
			sfxPool.CreatePrefabPool( prefabs, prefabIndex );
		}
		
		public Transform SpawnSFX( int prefabIndex, Vector3 pos )
		{
			Transform prefab = prefabs[prefabIndex];
			Transform sfxXform = sfxPool.SpawnSFX( prefab, pos );
			transforms.Add( sfxXform );
			return sfxXform;
		}
		
		/// <summary>
		/// Despawns during the loop but removes from transforms afterwards, because removing inside
		/// the foreach would throw InvalidOperationException.
		/// </summary>
		public void Update( IsSFXRunning isSFXRunning )
		{
			foreach( Transform xform in transforms )
			{
				if( !isSFXRunning( xform ) )
					addToDestroyList( xform, sfxPool.spawnPool );
			}
			
			clearDestroyList( transforms );
		}
		
		private void addToDestroyList( Transform xform, SpawnPool spawnPool )
		{
			destroyList.Add( xform );
			spawnPool.Despawn( xform );
		}
		
		/// <summary>
		/// Removal is by reference. A transform listed twice is removed only once per call.
		/// </summary>
		private void clearDestroyList( List<Transform> xfromList )
		{
			foreach( Transform xform in destroyList )
				xfromList.Remove( xform );
			
			destroyList.Clear();
		}
	}

	//====================================================================================================
	// MonoBehaviour function
	//====================================================================================================
	void Awake()
	{
		inst = this;
		// Keeps the manager and its particle pool, which is parented to this transform, alive
		// across scene loads.
		DontDestroyOnLoad( this );
	}
	
	void Start()
	{
		// Only x and y are scaled by APP_SCALE; z stays 1 so the z depths are not multiplied.
		transform.localScale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1.0f);
		particles = new SFXGroup( particleFxPrefabs );
		texts = new SFXGroup( textFxPrefabs );
		webs = new SFXGroup( webFxPrefabs );
		sands = new SFXGroup( sandFxPrefabs );
		streakFxPool = new SFXPool();
		bombBlastFXPool = new SFXPool();
		blockerBreakFxPool = new SFXPool();
		blockBlastFxPool = new SFXPool();
		boosterFxPool = new SFXPool();
		bossFxPool = new SFXPool();
		sfxEffectList = new List<AbstractGameSFXObject>();
		destroySfxEffectList = new List<AbstractGameSFXObject>();
		totalCombinationFxPool = new SFXPool();
	}
	void Update()
	{
		// A particle counts as finished once its ParticleSystem reports stopped.
		particles.Update( delegate( Transform particle ) {
			return !particle.GetComponent<ParticleSystem>().isStopped;
		});
		
		// Text is finished when the Animation on its "TextMesh" child stops playing.
		texts.Update( delegate( Transform text ) {
			return text.FindChild("TextMesh").GetComponent<Animation>().isPlaying;
		});
		
		// Webs and sands are finished only after their falling child drops below local y -1000.
		// PlayWebBreak resets that fall.
		webs.Update( delegate( Transform web ) {
			return web.FindChild("web").localPosition.y >= -1000;
		});
		
		sands.Update( delegate( Transform sand ) {
			return sand.FindChild("Top").localPosition.y >= -1000;
		});

		// The middle-state check runs before the finished check. A booster that reaches state 2
		// and stops in the same frame can therefore fire its middle-state callback before its
		// destroy callback.
		for( int i = 0 ; i < sfxEffectList.Count ; i++)
		{
			AbstractGameSFXObject fxObject = sfxEffectList[i];
			if( fxObject != null && fxObject.IsPlayEffectTrigger == true )
			{
				checkMiddleStateOfFXObjectInPool( fxObject );
			}
			if( fxObject != null && fxObject.IsPlayEffectTrigger == true &&
				fxObject.IsSFXPlaying() == false )
			{
				destroySfxEffectList.Add( fxObject );
				deSpawnIGameSFXObjectInPool( fxObject );
			}
		}
		// Removal is deferred to here so indexes in the loop above stay valid.
		foreach(AbstractGameSFXObject fxObject in destroySfxEffectList)
		{
			if( fxObject != null )
				sfxEffectList.Remove( fxObject );
		}
		destroySfxEffectList.Clear();
	}
	
	//====================================================================================================
	// Public function
	//====================================================================================================
	public void PlayParticleFX( PARTICLE_FX_TYPE type, float x, float y, float z, int materialIndex, int targetPS = 0 )
	{
		// Particles are pooled under the manager's own transform, not the current scene, unlike
		// the other effects.
		particles.CreateSpawnPool( "particleFx", transform );
		particles.CreatePrefabPool( (int)type );
		
		Transform particle = particles.SpawnSFX( (int)type, new Vector3( x, y, particleFxZPos ) );
		// For example, a BOARD_SCALE of 2.9 gives a unit scale.
		particle.localScale = Vector3.one * Main.BOARD_SCALE / 2.9f;
		// materialIndex picks both the texture and the color. targetPS is passed only to
		// SwitchColor.
		particle.GetComponent<ParticleResize>().SwitchTexture(materialIndex);
		particle.GetComponent<ParticleResize>().SwitchColor(materialIndex, targetPS);
		particle.GetComponent<ParticleSystem>().Play();
	}
	
	public void PlayTextFX( TEXT_FX_TYPE type, float x, float y, string customText = null )
	{
		texts.CreateSpawnPool( "textFx", SceneManager.inst.currentScene.transform );
		texts.CreatePrefabPool( (int)type );
		
		// The integer Random.Range excludes its maximum, so each axis is shifted by -20 to 19. The
		// cast drops z.
		Vector2 offset = (Vector3)new Vector3(Random.Range(-20,20), Random.Range(-20,20));
		
		// customText must parse as an int or int.Parse throws FormatException. For "1000", score
		// is 0.5, scale is Lerp(1.8, 2.5, 0.5) = 2.15 and zOffset is -0.5. For "4000", score is 2:
		// scale clamps to 2.5, but the unclamped zOffset becomes -2.
		float score = customText != null ? int.Parse(customText)/2000.0f : 0.0f; // nearer to 0.0f is small score  
		float scale = Mathf.Lerp(1.8f, 2.5f, score);
		float zOffset = Mathf.LerpUnclamped(0, -1, score);
		
		Transform text = texts.SpawnSFX( (int)type, new Vector3( x + offset.x, y + offset.y, textFxZPos + zOffset) );
		
		if( customText != null )
		{
			tk2dTextMesh textMesh = text.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
			Color c = textMesh.color;
			// Forces full opacity on the reused pooled mesh before its text is replaced.
			c.a = 1f;
			textMesh.color = c;

			textMesh.text = customText;
		}
		
		text.localScale = Vector3.one * scale * Main.BOARD_SCALE / 0.9f;
	}
	
	public void PlayWebBreak( float x, float y )
	{
		webs.CreateSpawnPool( "webFx", SceneManager.inst.currentScene.transform );
		webs.CreatePrefabPool( 0 );
		
		// Spawned 35 units (times APP_SCALE) below the given point.
		Transform web = webs.SpawnSFX( 0, new Vector3( x, y - 35 * Main.APP_SCALE, webFxZPos ) );
		web.localScale = Vector3.one * 0.65f * Main.BOARD_SCALE / 0.9f;
		// Restarts the fall on a reused instance, so Update's y >= -1000 test does not despawn it
		// at once.
		web.FindChild("web").GetComponent<Falling>().reset();
	}
	
	public void PlayMudFX( float x, float y )
	{
		PlayParticleFX( PARTICLE_FX_TYPE.MUD_PARTICLE, x, y, -10, 0 );
	}
	
	public void PlayTarFX( float x, float y )
	{
		PlayParticleFX( PARTICLE_FX_TYPE.TAR_PARTICLE, x, y, -10, 0 );
	}
	
	public void PlayStreakFX( STREAK_FX_TYPE type, float x, float y , float scale = 1)
	{
		streakFxPool.CreateSpawnPool( "streakFx", SceneManager.inst.currentScene.transform );
		
		int index = (int)type;
		// COLOR always uses prefab index 2; every other type indexes streakFxPrefabs by its enum
		// value.
		if( type == STREAK_FX_TYPE.COLOR )
			index = 2;
		
		streakFxPool.CreatePrefabPool( streakFxPrefabs, index );
		Vector3 pos = new Vector3( x, y, streakFxZPos );
		Transform streakFx = streakFxPool.SpawnSFX( streakFxPrefabs[index], pos);
		
		// Registering the wrapper lets Update return it to streakFxPool once it stops playing.
		StreakFXObject streakFxObject =  new StreakFXObject( streakFx );
 		streakFx.localScale = Vector3.one;
		streakFxObject.SfxType = type;
		streakFxObject.PlaySFX();
		sfxEffectList.Add( streakFxObject );
		
	}
	
	public void PlayBossFX( BOSS_FX_TYPE type, float x, float y , float scale = 1)
	{
		bossFxPool.CreateSpawnPool( "bossFx", SceneManager.inst.currentScene.transform );
		
		int index = (int)type;
		
		bossFxPool.CreatePrefabPool( bossFxPrefabs, index );
		Vector3 pos = new Vector3( x, y, streakFxZPos );
		// Spawned at streakFxZPos depth but despawned through bossFxPool by type name.
		Transform streakFx = bossFxPool.SpawnSFX( bossFxPrefabs[index], pos);
		
		BossFxObject streakFxObject =  new BossFxObject( streakFx );
		streakFx.localScale = Vector3.one;
		streakFxObject.SfxType = type;
		streakFxObject.PlaySFX();
		sfxEffectList.Add( streakFxObject );
		
	}
	
	public void PlayBoosterFX( BOOSTER_FX_TYPE type, float x, float y , Vector2 positionInBoard, float scale = 1, CubeType cubeType = CubeType.None )
	{
		boosterFxPool.CreateSpawnPool( "boosterFx", SceneManager.inst.currentScene.transform );
		
		int index = (int)type;
		boosterFxPool.CreatePrefabPool( boosterFxPrefabs, index );
		Vector3 pos = new Vector3( x, y, 600 );
		Transform streakFx = boosterFxPool.SpawnSFX( boosterFxPrefabs[index], pos);
		
		BoosterFXObject boosterFXObject =  new BoosterFXObject( streakFx );
		// The key is the board position as "x:y", for example (3,5) gives "3:5". The lookups
		// rebuild it from float arguments, so they must pass the same values.
		boosterFXObject.BoosterKey = positionInBoard.x + ":" + positionInBoard.y;
		boosterFXObject.PositionInBoard = positionInBoard;
		boosterFXObject.AttachCubeType = cubeType;
		streakFx.localScale = Vector3.one;
		boosterFXObject.SfxType = type;
		boosterFXObject.PlaySFX();
		sfxEffectList.Add( boosterFXObject );
		
		
	}
	
	public delegate void BoosterFxObjectIsDestroyDelegate( BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType);
	/// <summary>
	/// Matches on type only, ignoring position and play state. Finished boosters still count until
	/// Update removes them.
	/// </summary>
	public bool IsAnyBoosterFXStillExistInPlayList(BOOSTER_FX_TYPE type)
	{
		
		foreach( AbstractGameSFXObject sfxObject in sfxEffectList )
		{
			if( sfxObject is BoosterFXObject )
			{
				BoosterFXObject boosterFxObject = (BoosterFXObject)sfxObject; 
				if( boosterFxObject.SfxType == type )
				{
					return true;
				}
			}
			
		}
		return false;
		
	}
	
	public void SetupBoosterDestroyCallBack( BoosterFxObjectIsDestroyDelegate callback  )
	{
		boosterFxObjectDestroy = callback;
	}
	
	public void SetupMiddleStateBoosterCallBack( BoosterFxObjectIsDestroyDelegate callback  )
	{
		boosterMiddleStateFxObject = callback;
	}
	
	public void UnbindAllCallBack()
	{
		boosterFxObjectDestroy = null;
		boosterMiddleStateFxObject = null;
	}
	
	/// <summary>
	/// True only when the key, type, trigger flag and playing state all match.
	/// </summary>
	public bool IsBoosterEffectIsPlaying(BOOSTER_FX_TYPE type, float x, float y )
	{
		
		foreach( AbstractGameSFXObject sfxObject in sfxEffectList )
		{
			if( sfxObject is BoosterFXObject )
			{
				BoosterFXObject boosterFxObject = (BoosterFXObject)sfxObject; 
				string key = x + ":" + y;
				
				bool 	isBoosterFxObject   = (sfxObject is BoosterFXObject) ;
				bool 	isKeyMatch    		= boosterFxObject.BoosterKey == key;
				bool 	isTypeMatch   		= (((BoosterFXObject)sfxObject).SfxType == type);
				bool	isPlaying			= boosterFxObject.IsSFXPlaying();
	
				if( isPlaying && isBoosterFxObject && isKeyMatch && sfxObject.IsPlayEffectTrigger && isTypeMatch )
				{
					
					return true;
				}
			}
			
		}
		return false;
		
	}
	
	/// <summary>
	/// Returns IsReachState2 of the first booster wrapper in the list, or false when the list has
	/// none.
	/// </summary>
	public bool IsBoosterEffectIsPlayingInMiddleState(BOOSTER_FX_TYPE type, float x, float y )
	{
		
		foreach( AbstractGameSFXObject sfxObject in sfxEffectList )
		{
			if( sfxObject is BoosterFXObject )
			{
				BoosterFXObject boosterFxObject = (BoosterFXObject)sfxObject; 
				string key = x + ":" + y;
				
				bool 	isBoosterFxObject   = (sfxObject is BoosterFXObject) ;
				bool 	isKeyMatch    		= boosterFxObject.BoosterKey == key;
				bool 	isTypeMatch   		= (((BoosterFXObject)sfxObject).SfxType == type);
				bool	isMiddleState		= boosterFxObject.IsReachState2();
				return boosterFxObject.IsReachState2();
				
				

			}
			
		}
		return false;
		
	}
	
	/// <summary>
	/// Unlike IsBoosterEffectIsPlaying, this ignores play and trigger state, so a finished booster
	/// matches until Update removes it.
	/// </summary>
	public bool IsBoosterIsExistInPlayList(BOOSTER_FX_TYPE type, float positionInBoardX, float positionInBoardY )
	{
		string key = positionInBoardX + ":" + positionInBoardY;
		AbstractGameSFXObject boosterFXObject = sfxEffectList.FirstOrDefault(b=>b is BoosterFXObject 
		                                                                  	&& ( (BoosterFXObject)b).BoosterKey == key 
		                                                                  	&& ((BoosterFXObject)b).SfxType == type);
		
		if( boosterFXObject != null )
		{
			return true;
		}
		return false;
		
	}
	
	
	/// <summary>
	/// blockLevel indexes blockerBreakPrefabs directly and doubles as the prefab-pool key.
	/// </summary>
	public void PlayBlockerBreakFX(int blockLevel, float x, float y)
	{
		blockerBreakFxPool.CreateSpawnPool( "blockerBreakFx", SceneManager.inst.currentScene.transform );
		blockerBreakFxPool.CreatePrefabPool( blockerBreakPrefabs, blockLevel);
		Vector3 pos = new Vector3( x, y, BLOCKER_BREAK_ZPOS );
		Transform streakFx = blockerBreakFxPool.SpawnSFX( blockerBreakPrefabs[blockLevel], pos);
		
		streakFx.localScale = Vector3.one;
		BlockerBreakFXObject blockerBreakFXObject  = new BlockerBreakFXObject( streakFx );
		blockerBreakFXObject.PlaySFX();
		sfxEffectList.Add( blockerBreakFXObject );
		
	}
	
	
	
	public void PlayBlockBlastFX(float x, float y)
	{
		
		blockBlastFxPool.CreateSpawnPool( "blockBlastFx", SceneManager.inst.currentScene.transform );
		// Uses the single-prefab overload, recorded as index 0.
		blockBlastFxPool.CreatePrefabPool( blockBlastPrefab);
		Vector3 pos = new Vector3( x, y, 600 );
		Transform streakFx = blockBlastFxPool.SpawnSFX(  blockBlastPrefab, pos);
		
		streakFx.localScale = Vector3.one;
		BlastBlockerFXObject blastBlockerFXObject  = new BlastBlockerFXObject( streakFx );
		blastBlockerFXObject.PlaySFX();
		sfxEffectList.Add( blastBlockerFXObject );
		
	}
	
	
	public void PlayFruitFX( int type, float x, float y, bool slice = true, bool large = false, bool inBoosterUnlock = false, float z = -2f )
	{
		// The fruit type is used as the material index, with targetPS 1.
		PlayParticleFX( PARTICLE_FX_TYPE.SHATTERED_GEM, x, y, -10, type , 1);
	 	
	}
	
	public void PlayCollectFX( int type, float x, float y, bool slice = true, bool large = false, bool inBoosterUnlock = false, float z = -2f )
	{
		// Same particle call as PlayFruitFX but with COLLECTED_GEM and targetPS 2.
		PlayParticleFX( PARTICLE_FX_TYPE.COLLECTED_GEM, x, y, -10, type , 2);
	
	}
	
	public void PlayBombBlastFX( CubeType type, float x, float y , float scale = 1)
	{	
		
		bombBlastFXPool.CreateSpawnPool( "bombBlastFx", SceneManager.inst.currentScene.transform );
		int max = bombBlastFxPrefab.Length;
		// The integer Random.Range excludes max, so any prefab index from 0 to Length-1 can be
		// picked. An empty array yields 0 and the lookup throws.
		int randomPick = Random.Range(0, max);
		bombBlastFXPool.CreatePrefabPool( bombBlastFxPrefab, randomPick);
		Vector3 pos = new Vector3( x, y, streakFxZPos );
		Transform bombFx = bombBlastFXPool.SpawnSFX( bombBlastFxPrefab[randomPick], pos);
		
		bombFx.localScale = Vector3.one * scale * Main.BOARD_SCALE / 0.9f;
	
		BombBlastFXObject bombBlastFxObject =  new BombBlastFXObject( bombFx );
		bombBlastFxObject.PlaySFX();
		sfxEffectList.Add( bombBlastFxObject );
		
	}
	
	public void PlayTotalCombinationFX( int totalCombo, float x = 0, float y = 0, float scale = 1 )
	{	
		

		if( totalCombo >= MINIMUN_TOTALCOMBO)
		{
			totalCombinationFxPool.CreateSpawnPool( "totalCombinationFx", SceneManager.inst.currentScene.transform );

			totalCombinationFxPool.CreatePrefabPool( TotalCombinationFXPrefab);
			
			// Centred on screen by dividing the screen centre by APP_SCALE. For example, width
			// 1080 with APP_SCALE 2 gives x = 540 / 2 = 270.
			Vector3  pos = new Vector3( Screen.width / 2 / Main.APP_SCALE, Screen.height / 2 / Main.APP_SCALE, totalComboFxZPos );
			Transform TotalCombinationFx = totalCombinationFxPool.SpawnSFX( TotalCombinationFXPrefab, pos);
			
			TotalCombinationFx.localScale = Vector3.one * scale * Main.BOARD_SCALE / 0.9f;
			
			TotalCombinationFXObject TotalCombinationFxObject =  new TotalCombinationFXObject( TotalCombinationFx , totalCombo);
			TotalCombinationFxObject.PlaySFX();
			sfxEffectList.Add( TotalCombinationFxObject );
		}
		
	}
	
	public void PlayThunderEffect( CubeType type, float startX, float startY, float targetX, float targetY,Vector2 startPositionInBoard, Vector2 targetPositionInBoard )
	{
		// Thunder shares streakFxPool with streak effects, so it is despawned through the
		// "streakfxobject" case.
		streakFxPool.CreateSpawnPool( "streakFx", SceneManager.inst.currentScene.transform );
		
		int index =  (int)type;
		
		streakFxPool.CreatePrefabPool( thunderPrefab);
		
		// The angle is negated for rightward paths and mirrored as 180 minus the angle when the
		// path includes Left, so the bolt faces its target.
		List<MoveDirection> targetDirection = PathFindingUtil.GetDirectionsFromPosition(startPositionInBoard, targetPositionInBoard);
		float angle = -1 * MathUtils.GetAngleBetweenPosition( startPositionInBoard, targetPositionInBoard);
		if( targetDirection.Contains( MoveDirection.Left ) == true )
		{
			angle = 180 - MathUtils.GetAngleBetweenPosition( startPositionInBoard, targetPositionInBoard);
		}
		Debug.Log(" Start X:Y : " + startPositionInBoard.x + ":" + startPositionInBoard.y + " Target X:Y " + targetPositionInBoard.x +":" 
		          + targetPositionInBoard.y + " Angle = " + angle);
		
		Vector3 startXYZPosition = new Vector3();
		startXYZPosition.x = startPositionInBoard.x;
		startXYZPosition.y = startPositionInBoard.y;
		// The scale equals the board distance between start and target, stretching the bolt by
		// cell count. z is 0 in both points.
		float scale = MathUtils.GetDistanceBetweenPosition( startXYZPosition, 
		                                                   new Vector3(){x=targetPositionInBoard.x,y=targetPositionInBoard.y});
		
		Vector3 animTargetPosition = new Vector3( startX, startY, BLOCKER_BREAK_ZPOS );	
		Transform streakFx = streakFxPool.SpawnSFX( thunderPrefab, animTargetPosition);
		
		StreakFXObject streakFxObject =  new StreakFXObject( streakFx );
		// Rotated about its own z axis. Then x and y are scaled uniformly, and z of localScale
		// becomes 0.
		streakFx.Rotate (0, 0, angle,Space.Self);
		streakFx.localScale = new Vector3( scale, scale );
		streakFxObject.SfxType = STREAK_FX_TYPE.THUNDER;
		streakFxObject.PlaySFX();
		sfxEffectList.Add( streakFxObject );
		
	}
	

	
	//====================================================================================================
	// Private function
	//====================================================================================================
	private void deSpawnIGameSFXObjectInPool( AbstractGameSFXObject fxObject )
	{
		string fxObjectType =fxObject.GetType().ToString().ToLowerInvariant();
		switch( fxObjectType )
		{
		case "streakfxobject":	
			streakFxPool.DespawnSFX(  fxObject.SFXObject );
			break;
		case "bombblastfxobject":	
			bombBlastFXPool.DespawnSFX(  fxObject.SFXObject );
			break;
		case "blockerbreakfxobject":	
			blockerBreakFxPool.DespawnSFX(  fxObject.SFXObject );
			break;
		case "blastblockerfxobject":	
			blockBlastFxPool.DespawnSFX(  fxObject.SFXObject );
			break;
		case "boosterfxobject":	
			// The destroy callback fires before the despawn, while the wrapper's data is still
			// readable.
			if( boosterFxObjectDestroy != null )
			{
				boosterFxObjectDestroy( ((BoosterFXObject) fxObject ).SfxType, ((BoosterFXObject)fxObject).PositionInBoard , ((BoosterFXObject)fxObject).AttachCubeType) ;
			}
			boosterFxPool.DespawnSFX(  fxObject.SFXObject );
			break;
		case "bossfxobject":	
			bossFxPool.DespawnSFX(  fxObject.SFXObject );
			break;
		case "totalcombinationfxobject":
			totalCombinationFxPool.DespawnSFX(  fxObject.SFXObject );
			break;
		default:	
			break;
		};		
	}
	
	/// <summary>
	/// Only booster wrappers have a middle state. While IsReachState2 is true, the callback fires
	/// on every Update pass for that object.
	/// </summary>
	private void checkMiddleStateOfFXObjectInPool(AbstractGameSFXObject fxObject )
	{
		string fxObjectType =fxObject.GetType().ToString().ToLowerInvariant();
		switch( fxObjectType )
		{
		case "boosterfxobject":	
			BoosterFXObject boosterFXObject = (BoosterFXObject)fxObject;
			if( boosterMiddleStateFxObject != null && boosterFXObject.IsReachState2() == true)
			{
				boosterMiddleStateFxObject( ((BoosterFXObject) fxObject ).SfxType, ((BoosterFXObject)fxObject).PositionInBoard , ((BoosterFXObject)fxObject).AttachCubeType) ;
			}
			break;
		default:	
			break;
		};		
	}
	
	/// <summary>
	/// With true, each SpriteRenderer and TextMesh under go gets the switch material, and its
	/// original sharedMaterial is kept in an added CaptureMaterial. With false, that material is
	/// restored and the CaptureMaterial destroyed. A false call on an object that was never
	/// switched finds no CaptureMaterial and throws.
	/// </summary>
	public void SwitchMaterial( GameObject go, bool doSwitch)
	{
		SpriteRenderer[] sprites = go.GetComponentsInChildren<SpriteRenderer>();
		foreach( SpriteRenderer s in sprites )
		{
			if( doSwitch )
			{
				s.gameObject.AddComponent<CaptureMaterial>().TempMaterial = s.sharedMaterial;
				s.material = SpriteSwitchMaterial;
			}
			else
			{
				s.material = s.gameObject.GetComponent<CaptureMaterial>().TempMaterial;	
				// Destroy is deferred to the end of the frame.
				Destroy( s.gameObject.GetComponent<CaptureMaterial>() );
			}
		}
		
		TextMesh[] textMeshes = go.GetComponentsInChildren<TextMesh>();
		foreach( TextMesh t in textMeshes )
		{
			if( doSwitch )
			{	
				t.gameObject.AddComponent<CaptureMaterial>().TempMaterial = t.GetComponent<MeshRenderer>().sharedMaterial;
				t.GetComponent<MeshRenderer>().material = FontSwitchMaterial;
			}
			else
			{
				t.GetComponent<MeshRenderer>().material = t.gameObject.GetComponent<CaptureMaterial>().TempMaterial;	
				Destroy( t.gameObject.GetComponent<CaptureMaterial>() );
			}
		}		
		
	}
	
	/// <summary>
	/// Replacement materials applied by SwitchMaterial when doSwitch is true.
	/// </summary>
	public Material SpriteSwitchMaterial;
	public Material FontSwitchMaterial;
}
