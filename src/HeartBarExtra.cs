/*
 * Swaps in the extra-heart bar's row animations: the comparison starts from 8 instead of 5, and
 * spent hearts play heart_spent_ex clips on every index with no slot check. Count-ups still use
 * the base CountingUpHearts, which reads the base class's own extra flag.
 */
using UnityEngine;

public class HeartBarExtra : HeartBar {

    private UserItemController userItemController;

    private Animator timerAnimator;
    private AnimationHelper helper;
    private bool isTimerShowing;

    private int currentHeart = -1;
    private int previousHeart = 8;
    private bool isUseExtraMaxHeart = false;

    protected override void HighlightHearts(int count, bool isFirstSetup = false) {

        if (previousHeart == count) {
            return;
        }

        // This class's isUseExtraMaxHeart is never assigned here, so this test always lets the
        // update through.
        if (!isUseExtraMaxHeart || (isUseExtraMaxHeart && count <= GameConfig.inst.ExtraTicketSlot)) {
            if (previousHeart > count) {

                if (isFirstSetup) {
                    for (int i = count; i < previousHeart; i++) {
                        HeartGroup.GetChild(i).GetComponent<Animation>().Play("heart_hide");

                    }
                }
                else {
                    for (int i = count; i < previousHeart; i++) {
                        HeartGroup.GetChild(i).GetComponent<Animation>().Play("heart_spent_ex"+ (i+1));

                    }
                }
            }
            else if (previousHeart < count) {
                StartCoroutine(CountingUpHearts(previousHeart, count));
            }
        }

        previousHeart = count;
    }
}
