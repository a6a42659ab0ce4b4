/*
 * Mirrors the stored music and sound mute flags into two toggles and pushes each toggle change
 * back to AudioManager, showing or hiding one indicator object per channel. A third toggle opens
 * or closes the panel by playing one animation forward or backward. Awake publishes the static
 * instance, and Start wires the handlers and, on Android, relabels the first child label.
 */
using UnityEngine;

public class SetManage : MonoBehaviour
{
    public static SetManage mIns;

    public UIToggle mToggle;
    public UIToggle sToggle;

    public GameObject mGuan;
    public GameObject sGuan;
    public Animation animation;

    public UIToggle uiMutex;

    public GameObject button;
    public GameObject change;

    UILabel labelChange;
    void Awake()
    {
        mIns = this;
    }

	// Use this for initialization
	void Start () {
        // Allowing none lets each toggle be switched off on its own, even if it sits in a toggle
        // group.
        mToggle.optionCanBeNone = true;
        sToggle.optionCanBeNone = true;

        EventDelegate.Add(mToggle.onChange, MusicToggle);
        EventDelegate.Add(sToggle.onChange, SoundToggle);

        if (AudioManager.mIns.bMuteMusic)
        {
            mToggle.value = false;
        }
        else
        {
            mToggle.value = true;
        }
        if (AudioManager.mIns.bMuteSound)
        {
            sToggle.value = false;
        }
        else
        {
            sToggle.value = true;
        }

        // The handlers are called directly so the indicator objects and AudioManager match the
        // stored state even if setting value raised no change event.
        MusicToggle();
        SoundToggle();

        uiMutex.optionCanBeNone = true;
        EventDelegate.Add(uiMutex.onChange, UIMutex);

        if (Application.platform == RuntimePlatform.Android)
        {
            labelChange = this.GetComponentInChildren<UILabel>();
            if (labelChange != null)
            {
                labelChange.text = MLocalization.instance.Get("gerenzhongxin");
            }
        }
    }

    public void MusicToggle()
    {
        if (mToggle.value)
        {
            mGuan.SetActive(true);
            AudioManager.mIns.SetMusicMute(false);


        }
        else
        {
            mGuan.SetActive(false);
            AudioManager.mIns.SetMusicMute(true);
        }
    }

    public void SoundToggle()
    {
        if (sToggle.value)
        {
            sGuan.SetActive(true);
            AudioManager.mIns.SetSoundMute(false);
        }
        else
        {
            sGuan.SetActive(false);
            AudioManager.mIns.SetSoundMute(true);
        }
    }

    public void UIMutex()
    {
        if (!uiMutex.value)
        {
            // Closing starts at the clip's end with negative speed, so the opening animation plays
            // backward.
            animation["Setting"].time = animation["Setting"].clip.length;
            animation["Setting"].speed = -1;
            animation.Play("Setting");
        }
        else
        {
            CoverSceneMange.mIns.ExecuteOppositeDelegate(gameObject);
            animation["Setting"].speed = 1;
            animation.Play("Setting");

        }
    }

    /// <summary>
    /// Keeps the panel's clickable objects together on one layer.
    /// </summary>
    public void ChangeLayer(int _layer)
    {
        button.layer = _layer;
        mToggle.gameObject.layer = _layer;
        sToggle.gameObject.layer = _layer;
        change.layer = _layer;
    }
}
