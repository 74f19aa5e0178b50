/*
 * Drives a loading overlay's animator through Loading, Removing and Destroyed. ChangeState to
 * Removing sets IsFinishLoading. IsReadyToBeDestroyed turns true once animator layer 2 reaches its
 * Destroy state.
 */
using UnityEngine;

public class JungleMiniLoader : MonoBehaviour
{
    public enum MiniloaderState
    {
        Loading,
        Removing,
        Destroyed
    }

    private Transform hourGlass;

    /// <summary>
    /// Starts as Loading, the enum's first member.
    /// </summary>
    protected MiniloaderState state;
    protected Animator anim;

    public float DelayTime;
    
    protected virtual void Start()
    {
        // The whole loader scales with screen width relative to Main.BASE_WIDTH.
        this.transform.localScale = new Vector3(Screen.width / Main.BASE_WIDTH, Screen.width / Main.BASE_WIDTH, 1);
        hourGlass = gameObject.transform.FindChild("Hourglass");
        hourGlass.localScale = new Vector3(Main.UI_COMPENSATE_RATIO, Main.UI_COMPENSATE_RATIO, 1);
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (state == MiniloaderState.Removing)
        {
            if (anim.GetCurrentAnimatorStateInfo(2).IsName("Destroy"))
            {
                state = MiniloaderState.Destroyed;
            }
        }
        // DelayTime counts down by frame time. Once it is below zero, IsReady is set every frame,
        // so IsLoading is true only after the delay and while still Loading.
        if (DelayTime < 0f)
        {
            anim.SetBool("IsReady", true);
        }
        else
        {
            DelayTime -= Time.deltaTime;
        }
    }

    public bool IsReadyToBeDestroyed()
    {
        return state == MiniloaderState.Destroyed;
    }

    public bool IsLoading()
    {
        return state == MiniloaderState.Loading && anim.GetBool("IsReady");
    }

    public virtual void ChangeState(MiniloaderState nextState)
    {
        Debug.Log("Mini Loader Stage " + state + " new " + nextState);
        state = nextState;
        if (state == MiniloaderState.Removing)
        {
            Debug.Log("[MiniLoader] Removing");
            anim.SetBool("IsFinishLoading", true);
        }
    }
}
