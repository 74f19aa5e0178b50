/*
 * Extends the boss so that it loses its mask when progress first rises above 0.99. The mask-loss
 * clip plays at once and damage is ignored while it runs. Update clears that state once the
 * animator has left the clip with no transition pending and more than 0.5 seconds have passed, and
 * Reset puts the mask back on.
 */
using UnityEngine;

public class MonkeyKingBhv : BossBhv
{
    float currentProgress;
    float timeSinceLostMask;
    bool isLoosingMask;
    
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        
        animator.SetBool("IsWearMask", true);
    }
    
    public override void Damage()
    {
        if (isLoosingMask)
        {
            return;
        }
        
        base.Damage();
    }
    
    public override void SetProgress(float percent)
    {
        // Fires only on the crossing: going from 0.98 to 1.0 triggers it, while a repeated 1.0
        // does not.
        if (currentProgress <= 0.99f && percent > 0.99f)
        {
            LoseMask();
        }
        
        currentProgress = percent;
        base.SetProgress(percent);
    }
    
    void LoseMask()
    {
        timeSinceLostMask = 0f;
        isLoosingMask = true;
        // Clears any pending Damaged trigger before jumping straight to the mask clip with a
        // zero-length CrossFade.
        animator.ResetTrigger("Damaged");
        animator.CrossFade("LosingTheMask", 0f);
    }
    
    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        
        if (!isLoosingMask)
        {
            return;
        }
        
        timeSinceLostMask += Time.deltaTime;
        
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("LosingTheMask")
            && !animator.IsInTransition(0) && timeSinceLostMask > 0.5f)
        {
            isLoosingMask = false;
            animator.SetBool("IsWearMask", false);
        }
        
        // After one second the mask flag is cleared regardless, but damage stays blocked until the
        // state check above passes.
        if (timeSinceLostMask > 1f)
        {
            animator.SetBool("IsWearMask", false);
        }
    }
    
    public override void Reset()
    {
        base.Reset();
        
        animator.SetBool("IsWearMask", true);
    }
}
