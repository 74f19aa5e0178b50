/*
 * Flies a ghost sprite along a randomly bent cubic Bezier path from one cube to another, then
 * passes a possessed state to the target. Play stores the two cubes, shapes the curve inside a box
 * that spans both positions plus randomRadius, and starts the Move coroutine with a random
 * duration. Move idles the start cube's animator and waits spawnDelay. It then eases the ghost
 * along the curve facing its direction, possesses the end cube, fires OnReachTargetCallback and
 * destroys this game object, so each instance plays once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class GhostEffect : MonoBehaviour
{
    private Transform _startCube;
    private Transform _endCube;

    public OnGhostReachedTargetEvent OnReachTargetCallback;

    [SerializeField]
    private Vector3 EffectOffset;
    [SerializeField]
    private BezierSpline curve;
    [SerializeField]
    private Transform ghostObj;
    [SerializeField]
    private float randomRadius;
    [SerializeField]
    private Vector2 moveDuration;
    [SerializeField]
    private float spawnDelay;

    /// <summary>
    /// Listeners add up on OnReachTargetCallback. The duration is drawn between moveDuration.x and
    /// moveDuration.y, so (1, 2) gives a flight of 1 to 2 seconds.
    /// </summary>
    public void Play(Transform startCube, Transform endCube, UnityAction<Transform, Transform> callback = null )
    {
       //Init event when this function is called instead of Awake
        if (OnReachTargetCallback == null)
        {
            OnReachTargetCallback = new OnGhostReachedTargetEvent();
        }
        _startCube = startCube;
        _endCube = endCube;

        if (callback != null)
        {
            OnReachTargetCallback.AddListener(callback);
        }
        SetupCurve(_startCube.position + EffectOffset, _endCube.position + EffectOffset);
        StartCoroutine(Move(UnityEngine.Random.Range(moveDuration.x, moveDuration.y)));
    }

    void  SetupCurve(Vector3 start, Vector3 end)
    {
        // Both inner control points are picked inside the same box, each keeping its own
        // endpoint's z so the curve stays at the cubes' depth.
        Vector2[] minMaxPos = GetPossibleMinMaxPos(start, end, randomRadius);

        Vector3 controlPoint1 = new Vector3(UnityEngine.Random.Range(minMaxPos[0].x, minMaxPos[0].y), UnityEngine.Random.Range(minMaxPos[1].x, minMaxPos[1].y), start.z);
        Vector3 controlPoint2 = new Vector3(UnityEngine.Random.Range(minMaxPos[0].x, minMaxPos[0].y), UnityEngine.Random.Range(minMaxPos[1].x, minMaxPos[1].y), end.z);

        curve.SetControlPoint(0, start);
        curve.SetControlPoint(1, controlPoint1);
        curve.SetControlPoint(3, end);
        curve.SetControlPoint(2, controlPoint2);

        // Built after all four points are set, so the percentage lookups in Move use the new
        // shape.
        curve.GenerateLUT(50);
    }

    IEnumerator Move( float duration )
    {       
        SetPossessState(_startCube, false); //Idle
        ghostObj.gameObject.SetActive(false);
       
        yield return new WaitForSeconds(spawnDelay);
        ghostObj.gameObject.SetActive(true);
        float t = 0;
        float p = 0;
        // t advances by deltaTime / duration, so with duration 2 at 60 frames per second it grows
        // about 0.0083 per frame and the loop runs roughly 120 frames. p is the eased value used
        // for both position and heading.
        while (t < 1)
        {
            p = MathUtils.EaseOutSine(0, 1, t);
            ghostObj.position = curve.GetPointFromPercentage(p, true);
            ghostObj.localEulerAngles = new Vector3(0, 0, GetZRotFromDirection(curve.GetDirection(curve.GetProgressFromLengthPercentage(p))));
            t += (Time.deltaTime / duration);
            yield return null;
        }
        // The loop exits once t reaches 1 without drawing that frame, so the ghost is snapped to
        // the curve's end before the handoff.
        p = 1;
        ghostObj.position = curve.GetPointFromPercentage(p, true);
        ghostObj.localEulerAngles = new Vector3(0, 0, GetZRotFromDirection(curve.GetDirection(curve.GetProgressFromLengthPercentage(p))));
       
        SetPossessState(_endCube, true); //Possessed
        OnReachTargetCallback.Invoke(_startCube, _endCube);
        Destroy(this.gameObject);
    }

    void SetPossessState( Transform cube , bool state)
    {        
        Animator animator = cube.FindChild("Anim").GetComponent<Animator>();
        animator.SetBool("possessed", state);
    }

    public float GetZRotFromDirection(Vector2 direction)
    {
        // Atan2 returns radians in -pi..pi, which are converted to degrees; a direction of (0, 1)
        // gives 90.
        float val = Mathf.Atan2(direction.y, direction.x);
        return (val / Mathf.PI) * 180;
    }

    Vector2[] GetPossibleMinMaxPos(Vector3 start, Vector3 end,  float radius )
    {
        Vector2 minMaxX, minMaxY;
        // Each axis is sorted so its first component is the lower bound; start (0, 5), end (4, 1)
        // and radius 2 give x (-2, 6) and y (-1, 7).
        if (start.x < end.x)
        {
            minMaxX = new Vector2(start.x - radius, end.x + radius);
        }
        else
        {
            minMaxX = new Vector2(end.x - radius, start.x + radius);
        }
        if (start.y < end.y)
        {
            minMaxY = new Vector2(start.y - radius, end.y + radius);
        }
        else
        {
            minMaxY = new Vector2(end.y - radius, start.y + radius);
        }

        return new Vector2[2] { minMaxX, minMaxY };
    }
}
