/*
 * Opens and closes the shield shop. Show activates the panel, hands entry i of
 * LocalData.listShiled to each Shiled and plays the tween forward. Hide plays it backward and
 * deactivates the panel once that finishes.
 */
using UnityEngine;
public class ShiledController : MonoBehaviour
{
    public static ShiledController mIns;
    public GameObject body;
    public GameObject back;
    public UIButton buttonClose;
    public UITweener tweener;
    public Shiled[] shileds = new Shiled[3];
    void Awake()
    {
        mIns = this;
    }
    void Start()
    {
        EventDelegate.Add(buttonClose.onClick, ButtonCloseClick);
    }
    void ButtonCloseClick()
    {
        Hide();
    }
    public void Show()
    {
        back.SetActive(true);
        body.SetActive(true);
        for (int i = 0; i < shileds.Length; i++)
		{
		    shileds[i].Show(LocalData.mIns.listShiled[i]);
		}
        tweener.PlayForward();
    }
    public void Hide()
    {
        tweener.PlayReverse();
        // The handler is added as one-shot, so it is removed after it fires.
        EventDelegate.Add(tweener.onFinished, OnTweenFinish, true);
    }
    private void OnTweenFinish()
    {
        body.SetActive(false);
        back.SetActive(false);
    }
}
