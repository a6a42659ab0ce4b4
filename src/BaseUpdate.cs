/*
 * Drives a countdown widget for building or upgrading a base. Each Begin method stores the
 * building info, end-action name and callback, activates the object, runs the RailSet hook, then
 * schedules a tick every second. A tick asks the building info for the seconds left, labels only
 * the largest units, fills the bar by the elapsed share of CDtime and calls the EndSet hook once
 * the count reaches zero. RailSet and EndSet are empty virtual methods for subclasses to fill.
 */
using UnityEngine;
using System;

//基地建造/升级
public class BaseUpdate : MonoBehaviour
{
    [HideInInspector]
    public string mEndAction;

    public UISprite TimerFillBar;
    public UILabel TimerLabel;
    public BuildComponent buildComponent;

    private BuildingInfo _mBuildingInfo;

    public BuildingInfo mBuildingInfo
    {
        set { _mBuildingInfo = value; }
        get { return _mBuildingInfo; }
    }


    [HideInInspector]
    public float Countdown;

    public UIEventListener.VoidDelegate mCachedCallback;

    private DateTime bornTime;

    // Use this for initialization
    void Start()
    {
    }

    #region 基地建造倒计时
    public void BuildBeginTimer(BuildingInfo bi, string endAcition, UIEventListener.VoidDelegate cachedCallback)
    {
        mCachedCallback = cachedCallback;
        mEndAction = endAcition;
        mBuildingInfo = bi;
        this.gameObject.SetActive(true);
        RailSet();
        // A zero delay runs the first tick at once, so the label is filled immediately. The tick
        // is found by its name string, so renaming BuildEndTimer needs this string changed too.
        InvokeRepeating("BuildEndTimer", 0, 1);
    }

    public void GameBuildBeginTimer(BuildingInfo bi, string endAcition, UIEventListener.VoidDelegate cachedCallback)
    {
        mCachedCallback = cachedCallback;
        mEndAction = endAcition;
        mBuildingInfo = bi;

        this.gameObject.SetActive(true);
        RailSet();
        InvokeRepeating("BuildEndTimer", 0, 1);
    }

    public void BuildEndTimer()
    {
        Countdown = mBuildingInfo.BuiltCountDown();

        // FromSeconds splits the float count into whole days, hours, minutes and seconds fields.
        TimeSpan remainTime = TimeSpan.FromSeconds(Countdown);

        int days = remainTime.Days;
        int hours = remainTime.Hours;
        int minutes = remainTime.Minutes;
        int seconds = remainTime.Seconds;

        // At most two units are shown. For 90061 seconds, days is 1 and hours is 1, so the label
        // reads 1 plus the days text, then 1 plus the hours text, and the minutes and seconds are
        // dropped.
        if (days > 0)
        {
            if (hours > 0)
            {
                TimerLabel.text = days + MLocalization.instance.Get("ui_cd_10004") + hours + MLocalization.instance.Get("ui_cd_10003");
            }
            else
            {
                TimerLabel.text = days + MLocalization.instance.Get("ui_cd_10004");
            }
        }
        else if (hours > 0)
        {
            TimerLabel.text = hours + MLocalization.instance.Get("ui_cd_10003");
        }
        else if (minutes > 0)
        {
            TimerLabel.text = minutes + MLocalization.instance.Get("ui_cd_10002");
        }
        else if (seconds > 0)
        {
            TimerLabel.text = seconds + MLocalization.instance.Get("ui_cd_10001");
        }

        // Fill is the elapsed share: with CDtime 100 and 25 seconds left, 1 - 25/100 gives 0.75.
        TimerFillBar.fillAmount = 1 - Countdown / mBuildingInfo.CDtime;
        if (Countdown <= 0)
        {
            EndSet();
        }

    }
    #endregion

    #region 基地升级倒计时
    /// <summary>
    /// Same flow as the build timer, but it ticks UpgradeEndTimer, which reads UpgradeCountDown
    /// instead of BuiltCountDown.
    /// </summary>
    public void UpgradeBeginTimer(BuildingInfo bi, string endAcition, UIEventListener.VoidDelegate cachedCallback)
    {
        mCachedCallback = cachedCallback;
        mEndAction = endAcition;
        mBuildingInfo = bi;
        this.gameObject.SetActive(true);
        RailSet();
        InvokeRepeating("UpgradeEndTimer", 0, 1);
    }

    public void GameUpgradeBeginTimer(BuildingInfo bi, string endAcition, UIEventListener.VoidDelegate cachedCallback)
    {
        mCachedCallback = cachedCallback;
        mEndAction = endAcition;
        mBuildingInfo = bi;
        this.gameObject.SetActive(true);
        RailSet();
        InvokeRepeating("UpgradeEndTimer", 0, 1);
    }

    public void UpgradeEndTimer()
    {
        Countdown = mBuildingInfo.UpgradeCountDown();

        TimeSpan remainTime = TimeSpan.FromSeconds(Countdown);

        int days = remainTime.Days;
        int hours = remainTime.Hours;
        int minutes = remainTime.Minutes;
        int seconds = remainTime.Seconds;

        if (days > 0)
        {
            if (hours > 0)
            {
                TimerLabel.text = days + MLocalization.instance.Get("ui_cd_10004") + hours + MLocalization.instance.Get("ui_cd_10003");
            }
            else
            {
                TimerLabel.text = days + MLocalization.instance.Get("ui_cd_10004");
            }
        }
        else if (hours > 0)
        {
            TimerLabel.text = hours + MLocalization.instance.Get("ui_cd_10003");
        }
        else if (minutes > 0)
        {
            TimerLabel.text = minutes + MLocalization.instance.Get("ui_cd_10002");
        }
        else if (seconds > 0)
        {
            TimerLabel.text = seconds + MLocalization.instance.Get("ui_cd_10001");
        }
        TimerFillBar.fillAmount = 1 - Countdown / mBuildingInfo.CDtime;
        // Zero and negative counts both end the timer through EndSet.
        if (Countdown <= 0)
        {
            EndSet();
        }
    }
    #endregion

    public virtual void EndSet()
    {

    }

    public virtual void RailSet()
    {

    }
}
