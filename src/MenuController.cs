/*
 * Switches the bottom menu between its normal and farm layouts by toggling two tweens together and
 * telling HideMenu which mode is active. Awake sets the static mIns so other code can reach this
 * instance.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

    public UIEventListener toggleFarm;
    public UIEventListener HideMenutoggleFarm;
    public TweenPosition MenuTweener;
    public TweenPosition HideMenuTweener;
    public static MenuController   mIns;
    public GameObject buttomUI;

    public HandleType handleType=HandleType.Other;

    private void Awake()
    {
        mIns = this;
        toggleFarm.onClick += OnToggleFarm;
        HideMenutoggleFarm.onClick += OnToggleFarm;
    }

    void OnToggleFarm(GameObject go)
    {
        // Both listeners share this handler, so the clicked object's name picks the mode; any
        // other name does nothing.
        if (go.name == "OnFarm")
        {
            handleType = HandleType.Farm;
            Toggle();
            HideMenu.mIns.OnFarm();
        }
        else if (go.name == "HideMuen")
        {
            handleType = HandleType.Other;
            Toggle();
            HideMenu.mIns.NotOnfarm();
        }
    }

    public void Toggle()
    {
        MenuTweener.Toggle();

        HideMenuTweener.Toggle();
    }

    public void PlayReverse()
    {
        // Reversing happens only outside farm mode; while handleType is Farm, the call does
        // nothing.
        if (handleType == HandleType.Other)
        {
            MenuTweener.PlayReverse();

            HideMenuTweener.PlayReverse();
            HideMenu.mIns.NotOnfarm();
            handleType=HandleType.Other;
        }
       
    }

    public void ActiveSate(bool state)
    {
        buttomUI.SetActive(state);
    }
    
    public void HideButtonUI()
    {
        Destroy(buttomUI.gameObject);
    }
}
