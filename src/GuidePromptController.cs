/*
 * Singleton hint panel. Show filters missions by the same game-state key as guides, then docks at
 * the top or bottom anchor, restarts the tween and typewriter, sets localized text and plays the
 * monster's attack then wait clips. Hide reverses the tween and deactivates the body afterwards.
 * While the first local mission has TutorialPurpose1 of 15, the panel is NGUI's generic event
 * handler, so clicks anywhere reach OnClick and fire a ClickAny trigger.
 */
using UnityEngine;

public class GuidePromptController : MonoBehaviour {
    public static GuidePromptController mIns;
    public GameObject body;
    public UITweener tweener;
    public UILabel labelDescript;
    float showTime;
    public UIAnchor anchorTop, anchorBottom;
    public MTypewriteEffect typewriterEffect;
    public Animation monsterAnimation;
    /// <summary>
    /// Captured in Awake and restored whenever the new text lacks "[-]".
    /// </summary>
    Color32 mLabelColor;

    void Awake() {
        mIns = this;
        if (labelDescript) {
            mLabelColor = labelDescript.color;
        }
    }
    public void Show(MissionValue mv) {
        if (mv != null && mv.mission.GameState != "-1") {
            string t = ((int)LocalValue.mIns.gameState) + "," + ((int)LocalValue.mIns.guideState);
            if (t != mv.mission.GameState) { return; }
        }
        if (LocalValue.mIns.missionValue.Count > 0 && LocalValue.mIns.missionValue[0].mission.TutorialPurpose1 == 15) {
            UICamera.genericEventHandler = this.gameObject;
        } else {
            // Releases the handler only if this panel holds it, leaving any other owner in place.
            if (UICamera.genericEventHandler == this.gameObject) {
                UICamera.genericEventHandler = null;
            }
        }

        typewriterEffect.Reset();
        // OnClick ignores a click at this same Time.time, so the click that opened the panel
        // doesn't close it.
        showTime = Time.time;
        body.SetActive(true);
        if (mv != null && mv.mission != null) {
            if (mv.mission.TutorialPosition == 1) {

                transform.parent = anchorTop.transform;
                transform.localPosition = new Vector3(0, -200, 0);
            } else {

                transform.parent = anchorBottom.transform;
                transform.localPosition = new Vector3(0, 85, 0);
            }
        }
        // Rewinds only after a forward play, so reshowing starts from the beginning.
        if (tweener.direction == AnimationOrTween.Direction.Forward) {
            tweener.ResetToBeginning();
        }
        // A Hide whose reverse tween hasn't ended leaves TweenFinish pending; it would hide this show.
        EventDelegate.Remove(tweener.onFinished, TweenFinish);
        tweener.PlayForward();
        if (mv != null) {
            string t = MLocalization.instance.Get(mv.mission.TutorialDes);
            if (t.Contains("[-]")) {
                labelDescript.color = Color.white;
            } else {
                labelDescript.color = mLabelColor;
            }
            labelDescript.text = t;
        }
        MonsterAnimation();
    }

    public void Hide() {
        tweener.PlayReverse();
        // One-shot registration, so repeated Hide calls don't stack handlers.
        EventDelegate.Add(tweener.onFinished, TweenFinish, true);
        UICamera.genericEventHandler = null;
    }
    void TweenFinish() {
        body.SetActive(false);
    }
    void OnDisable() {
        if (tweener.direction == AnimationOrTween.Direction.Forward) {
            tweener.ResetToBeginning();
        }
    }
    void OnClick() {
        if (LocalValue.mIns.missionValue.Count > 0 && LocalValue.mIns.missionValue[0].mission.TutorialPurpose1 == 15) {
            MissionManager.mIns.Trigger(ConditionType.ClickAny, "1");
        }
        // Closes instantly via TweenFinish, without the reverse tween.
        if (UICamera.currentTouch.pressed != this.gameObject && Time.time != showTime) {
            TweenFinish();
        }
    }

    void MonsterAnimation() {
        monsterAnimation.CrossFade("attack", 0.1f);
        // Stops the earlier wait so a quick reshow doesn't switch to "wait" too early.
        StopCoroutine("YieldWait");
        StartCoroutine("YieldWait");
    }
    System.Collections.IEnumerator YieldWait() {
        yield return new WaitForSeconds(monsterAnimation["attack"].length);
        monsterAnimation.CrossFade("wait", 0.1f);
    }
}
