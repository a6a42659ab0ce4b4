/*
 * Shows an award panel 2 seconds after Show by playing "pubPanel" forward, then turns on the dark
 * background and the rotating effect. OnClose plays the same clip backward from its end and hides
 * all three objects once that playback finishes.
 */
using UnityEngine;
using System.Collections;

public class LoginAwardController : MonoBehaviour
{
    public GameObject body;
    public GameObject blackBackground;
    public GameObject rotateVfx;

    public UIButton  buttonOK;
    public UISprite spriteAward;
    public UILabel labelAward;

    public Animation animation;
    void Start()
    {
        EventDelegate.Add(buttonOK.onClick, OnClose);
    }

    public void Show()
    {
        StartCoroutine(DelayShow());
    }

    private void SetUI()
    {
        blackBackground.SetActive(true);
        rotateVfx.SetActive(true);
    }

    private IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(2.0f);
        body.SetActive(true);
        // Waits one frame after activating the body before touching its animation.
        yield return null;
        animation["pubPanel"].speed = 1;
        animation.Play("pubPanel");
        yield return new WaitForSeconds(animation["pubPanel"].length);
        SetUI();
    }

    public void OnClose()
    {
        // Jumping to the clip's end and setting the speed to -1 plays it backward. The Invoke
        // delay reads the time just set, so it equals the clip length.
        animation["pubPanel"].time = animation["pubPanel"].clip.length;
        animation["pubPanel"].speed = -1;
        animation.Play("pubPanel");
        Invoke("AnimationEndHide", animation["pubPanel"].time);
    }

    private void AnimationEndHide()
    {
        body.SetActive(false);
        blackBackground.SetActive(false);
        rotateVfx.SetActive(false);
    }
}
