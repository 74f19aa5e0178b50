/*
 * Runs a tap-the-falling-cube minigame with pooled cubes. Each frame, unless StopGame is set,
 * Update despawns cubes queued for removal, routes mouse or touch input, adds elapsed time, and
 * spawns a cube at a random x once that time reaches currentSpawnTime. A tap that hits a cube
 * queues it for despawn, plays an explosion and a sound, and counts toward a shorter spawn
 * interval. SceneObjectConlider reports cubes leaving its trigger through DestroyCubeByName and
 * CheckForDecreaseDifficulty, which counts toward a longer interval. Start sets the static
 * instance that GetInstance returns.
 */
using UnityEngine;

using System.Collections.Generic;
using PathologicalGames;
using System.Linq;
using System;

public class LoaderGameManager : MonoBehaviour
{
    /// <summary>
    /// These counts trigger a SPAWN_TIME_MODIFY_STEP change to the spawn interval, which is only
    /// changed while it lies inside MINIMUM_SPAWNTIME and MAXIMUM_SPAWNTIME.
    /// </summary>
    private const int DECREASE_TIME_AFTER_COLLECT_CUBE = 1;
    private const int INCREASE_TIME_AFTER_COLLECT_CUBE = 1;
    private const float SPAWN_TIME_MODIFY_STEP = 0.1f;
    private const float FALLING_TIME = 1.5f;
    private const float MINIMUM_SPAWNTIME = 0.1f;
    private const float MAXIMUM_SPAWNTIME = 2f;

    public Transform[] CubePrefab;
    public Transform ExplodeEffect;
    public Transform StartPoint;
    public Transform FinishPoint;
    public Animator barAnim;

    public bool DisableInput { get; set; }
    public bool StopGame { get; set; }

    private SpawnPool cubePool;
    private List<MiniGameCube> cubeList;
    private List<Transform> destroyCubeList;
    /// <summary>
    /// Entries are removed as soon as a cube is queued for despawn, ahead of its removal from
    /// cubeList in the next Update.
    /// </summary>
    private Dictionary<Transform, BoxCollider2D> colliderDict;
    private Camera currentCamera;
    private int currentMissCube;
    private int currentCollectCube;
    private float currentSpawnTime;
    private float totalTimeLapse;
    private static LoaderGameManager inst;

    void Start()
    {
        // Seeds Unity's random generator from the clock ticks, truncated to int.
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        currentCollectCube = 0;
        currentSpawnTime = MAXIMUM_SPAWNTIME;
        totalTimeLapse = 0f;
        cubePool = PoolManager.Pools["CubePool"];
        cubeList = new List<MiniGameCube>();
        destroyCubeList = new List<Transform>();
        colliderDict = new Dictionary<Transform, BoxCollider2D>();
        currentCamera = GetComponent<Camera>();
        inst = this;
        DisableInput = false;
        StopGame = false;
    }

    public static LoaderGameManager GetInstance()
    {
        return inst;
    }

    void Update()
    {
        if (StopGame)
        {
            return;
        }

        //check for destroy
        despawnCubeFromList();

        ProcessInput();

        float deltaTime = Time.deltaTime;
        totalTimeLapse += deltaTime;

        //spawn
        Vector3 position = getRandomSpawnPoint();
        spawnCube(position);
    }

    public void CheckForDecreaseDifficulty()
    {
        // currentMissCube is not reset here. From the second miss on, every miss while below the
        // maximum adds 0.1 seconds to the interval and restarts the collect streak.
        currentMissCube++;
        if (currentSpawnTime >= MAXIMUM_SPAWNTIME)
        {
            return;
        }
        if (currentMissCube > DECREASE_TIME_AFTER_COLLECT_CUBE)
        {
            currentSpawnTime += SPAWN_TIME_MODIFY_STEP;
            currentCollectCube = 0;
        }
    }

    public void CheckForIncreaseDifficulty()
    {
        // The count resets after it exceeds 1, so every second collect shortens the interval by
        // 0.1 s; starting from 2.0, two taps bring it to 1.9.
        currentCollectCube++;
        if (currentSpawnTime <= MINIMUM_SPAWNTIME)
        {
            return;
        }
        if (currentCollectCube > INCREASE_TIME_AFTER_COLLECT_CUBE)
        {
            currentSpawnTime -= SPAWN_TIME_MODIFY_STEP;
            currentCollectCube = 0;
        }
    }

    public bool ProcessInput()
    {
        // Editor and web builds read the mouse and other platforms read each touch. In both, the
        // popup manager gets first chance with a ray from the current scene's camera, and
        // DisableInput only blocks input the popup did not consume.
        if ( Application.isEditor || Application.isWebPlayer)
        {
            var mousePos = Input.mousePosition;
            if ( PopupInSceneManager.inst.ProcessInput( Input.GetMouseButtonDown(0) , Input.GetMouseButton(0) , Input.GetMouseButtonUp(0) , GetRay((Vector2)mousePos) ) )
            {
                return true;
            }

            if (DisableInput)
            {
                return false;
            }

            if ( ProcessInput( Input.GetMouseButtonDown(0) , Input.GetMouseButton(0) , Input.GetMouseButtonUp(0) , (Vector2)mousePos , 0) )
            {
                return true;
            }

            return false;
        }
        else
        {
            foreach (var touch in Input.touches)
            {
                if (PopupInSceneManager.inst.ProcessInput( touch.phase == TouchPhase.Began , touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary , touch.phase == TouchPhase.Ended , GetRay(touch.position) ) )
                {
                    return true;
                }
                
                // Returns on the first touch the popup did not consume, so later touches this
                // frame are not checked.
                if ( DisableInput )
                {
                    return false;
                }
                
                if ( ProcessInput( touch.phase == TouchPhase.Began , touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary , touch.phase == TouchPhase.Ended , touch.position , touch.fingerId ) )
                {
                    return true;
                }
            }
            return false;  
        }
    }

    public bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        // Only the frame of a press can collect a cube. The ray comes from the camera on this
        // object, not from the scene camera used by GetRay.
        if (pressed == false)
            return false;

        Ray ray = getRay( inputPosition );
        foreach (var cube in cubeList )
        {
            var bound = colliderDict[cube.GameObject].bounds;
            // The first cube in spawn order whose collider bounds the ray hits is collected, and
            // only one per press.
            if (bound.IntersectRay(ray))
            {
                addDespawnCube(cube.GameObject);
                playParticleFX(cube.GameObject.position, cube.Type);
                // Integer Random.Range excludes its upper bound, so one of 3042 through 3046 is
                // played.
                var r = UnityEngine.Random.Range(3042, 3047);
                AudioManager.inst.PlaySound(r, 0f);
                CheckForIncreaseDifficulty();
                barAnim.SetTrigger("flash");
                return true;
            }
        }

        return false;
    }

    private Ray GetRay( Vector2 inputPosition )
    {
        // Returns a default Ray when no scene is current.
        return SceneManager.inst.currentScene == null ? new Ray() : SceneManager.inst.currentScene.GetComponent<Camera>().ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y, 0));
    }

    public void DestroyCubeByName(string name)
    {
        // Names that are not found are ignored, and a cube already queued is not queued twice.
        var cube = cubeList.FirstOrDefault(c => c.GameObject.name == name);
        if (cube == null)
        {
            return;
        }

        if (!destroyCubeList.Contains(cube.GameObject))
        {
            destroyCubeList.Add(cube.GameObject);
            colliderDict.Remove(cube.GameObject);
        }
    }

    private void playParticleFX(Vector3 position, int materialIndex)
    {
        //play fx
        Transform trans = cubePool.Spawn(ExplodeEffect, position, Quaternion.identity);
        // The effect comes from the same pool as the cubes and uses the cube's prefab index as its
        // texture and color index.
        trans.localScale = Vector3.one * 0.75f;
        trans.GetComponent<ParticleResize>().SwitchTexture(materialIndex);
        trans.GetComponent<ParticleResize>().SwitchColor(materialIndex,1);
        trans.GetComponent<ParticleSystem>().Play();
    }

    private Ray getRay(Vector2 inputPosition)
    {
        return currentCamera.ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y, 0));
    }

    private void spawnCube(Vector3 position)
    {
        if (totalTimeLapse >= currentSpawnTime)
        {
            int randomIndex = getRandomCubeType();
            Transform trans = cubePool.Spawn(CubePrefab[randomIndex], position, Quaternion.identity);
            trans.localScale = Vector3.one;
            MiniGameCube cube = new MiniGameCube();
            cube.GameObject = trans;
            cube.Type = randomIndex;
            setupMovement(trans);
            cubeList.Add(cube);
            colliderDict.Add(trans, trans.GetComponent<BoxCollider2D>());

            // Resetting to zero starts the next interval; with currentSpawnTime 2, a cube appears
            // about every two seconds.
            totalTimeLapse = 0f;
        }
    }

    private void setupMovement(Transform obj)
    {
        Transition transiton = obj.GetComponent<Transition>();
        // The cube drifts sideways by a random -100..99 times its world x scale while it falls to
        // FinishPoint's height over FALLING_TIME. At scale 0.01, an offset of 50 moves it 0.5
        // units.
        Vector3 toPos = new Vector3(obj.position.x + UnityEngine.Random.Range(-100, 100) * obj.lossyScale.x, FinishPoint.position.y, -20f);
        AnimationDriver.SetupMovingSpriteInGlobalPosition(transiton, toPos, FALLING_TIME, Mathf.Lerp);
    }

    private int getRandomCubeType()
    {
        int type = UnityEngine.Random.Range(0, CubePrefab.Count());
        return type;
    }

    private Vector3 getRandomSpawnPoint()
    {
        // x is picked in screen pixels from 0 to Screen.width minus one, while y comes from
        // StartPoint's position.
        float x = UnityEngine.Random.Range(0, Screen.width);
        return new Vector3(x, StartPoint.position.y, 0f);
    }

    private void despawnCubeFromList()
    {
        Transform des;
        foreach (var obj in destroyCubeList)
        {
            des = obj;
            // Skips entries whose transform has been destroyed; the list is cleared afterwards
            // either way.
            if (des != null)
            {
                cubeList.RemoveAll(x => x.GameObject == des);
                cubePool.Despawn(des);
            }
        }
        destroyCubeList.Clear();
    }

    private void addDespawnCube( Transform obj )
    {
        destroyCubeList.Add(obj);
        colliderDict.Remove(obj);        
    }
}

/// <summary>
/// Pairs a spawned cube with its prefab index, which also picks the explosion's texture and color.
/// </summary>
public class MiniGameCube
{
    public Transform GameObject { get; set; }

    public int Type { get; set; }
}
