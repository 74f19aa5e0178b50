/*
 * Tints a cloud loader between colours picked from level-select scene names and chooses which way
 * the clouds leave. SetupCloudColor must run first: it collects the cloud sprites, parses both
 * indices, sets the start tint and records the direction. ChangeState later passes that direction
 * to the animator as MoveUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JungleMiniLoader_Cloud : JungleMiniLoader
{
    private enum TransitionDirection
    {
        UP,
        DOWN
    }

    private List<SpriteRenderer> cloudSprs;
    [SerializeField] private Color[] cloudTint;
    [SerializeField] private float tintDuration;

    [HideInInspector]
    public int startColorIndex = 0;
    [HideInInspector]
    public int endColorIndex = 0;

    TransitionDirection direction;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// A name like "LevelSelect3" gives index 3, and any other or empty name gives 0, so cloudTint
    /// needs an entry for every index used.
    /// </summary>
    public void SetupCloudColor(string from, string to)
    {
        ReferenceAllClouds();

        //if the name is not {levelselectX}, then the transition is not from levelselect
        if (string.IsNullOrEmpty(from) || !from.Contains("LevelSelect"))
            startColorIndex = 0;
        else
            startColorIndex = int.Parse(from.Replace("LevelSelect", string.Empty));
        if (string.IsNullOrEmpty(to) || !to.Contains("LevelSelect"))
            endColorIndex = 0;
        else
            endColorIndex = int.Parse(to.Replace("LevelSelect", string.Empty));

        // Equal indices count as UP.
        direction = startColorIndex > endColorIndex ? TransitionDirection.DOWN : TransitionDirection.UP;

        SetCloudColor(cloudTint[startColorIndex]);
    }

    public void PlayCloudColorLerp()
    {
        StartCoroutine(PlayCloudColorLerpCoroutine());
    }

    /// <summary>
    /// Gathers every SpriteRenderer on or under this transform whose name contains "Cloud".
    /// </summary>
    private void ReferenceAllClouds()
    {
        cloudSprs = new List<SpriteRenderer>();

        var sprs = this.transform.GetComponentsInChildren<SpriteRenderer>();
        foreach(var s in sprs)
        {
            if(s.name.Contains("Cloud"))
                cloudSprs.Add(s);
        }
    }

    private void SetCloudColor(Color col)
    {
        foreach (var spr in cloudSprs)
        {
            spr.color = col;
        }
    }

    /// <summary>
    /// t advances by frame time divided by tintDuration, so a 0.5 s duration blends in about 0.5 s.
    /// The final set pins the exact end tint, since t can overshoot 1.
    /// </summary>
    IEnumerator PlayCloudColorLerpCoroutine()
    {
        float t = 0f;

        while(t < 1f)
        {
            SetCloudColor(Color.Lerp(cloudTint[startColorIndex], cloudTint[endColorIndex], t));
            t += Time.deltaTime / tintDuration;
            yield return null;
        }

        SetCloudColor(cloudTint[endColorIndex]);
        yield return null;
    }

    /**
     * This function will be triggered from Level Select end jungle transition. 
     * We need to override this to remove clouds going upwards when we are transitioning to the up level.
     */
    public override void ChangeState(MiniloaderState nextState)
    {
        Debug.Log("Mini Loader Stage " + state + " new " + nextState);
        state = nextState;
        if (state == MiniloaderState.Removing)
        {
            Debug.Log("[MiniLoader] Removing");
            // The direction recorded by SetupCloudColor sets MoveUp before IsFinishLoading starts
            // the exit.
            if(direction == TransitionDirection.UP)
                anim.SetBool("MoveUp", true);
            else
                anim.SetBool("MoveUp", false);
            anim.SetBool("IsFinishLoading", true);
        }
    }
}
