/*
 * One shop entry for a protection shield. Show fills in the price and title, finds the matching
 * cooldown Timer in LocalValue.buyTimer, and starts a once-per-second refresh. While time is left,
 * the refresh shows a fill overlay and a countdown. Once the timer runs out, or none exists, the
 * entry shows the full cooldown length and stops refreshing. In the no-timer case, a Timer is
 * first created and registered.
 */
using System;
using System.Collections;
using UnityEngine;

public class Shiled : MonoBehaviour
{
    public UILabel labelPrice;
    public UILabel labelTitle;
    public UIButton buttonBuy;
    private ProtectShiled protectShiled;
    public UILabel labelCoolTitle;
    public UILabel labelCoolTime;
    public UISprite spriteBlack;
    private Timer timer;
    private TimeSpan coolTimeSpan = new TimeSpan(0, 0, 0);
    void Start()
    {
        EventDelegate.Add(buttonBuy.onClick, ButtonBuyClick);
    }
    private void ButtonBuyClick()
    {
        // Buying is refused while the cooldown is still running.
        if (timer != null && timer.LeftProtectTime() > 0) return;
        if (LocalValue.mIns.GemCanBuyWithDialog(protectShiled.protectNum))
        {
            var ch = new Hashtable();
            ch.Add("id", protectShiled.protectID);
            ch.Add("userid", LocalValue.mIns.playerID);
            // Gems, shield time and the cooldown are updated locally as soon as the request is
            // sent, not in its callback.
            WebServer.mIns.LoadDBCode("res", "buyProtect", ch, val => 
            {
                return;
            });
            TopInfoController.mIns.AddShiledTime(protectShiled.protectTime);
            LocalValue.mIns.gem -= protectShiled.protectNum;
            timer.leftTime = protectShiled.protectLtime;
            InvokeRepeating("CaculateCoolTime", 0, 1);
        }
    }
    public void Show(ProtectShiled ps)
    {
        protectShiled = ps;
        labelPrice.text = ps.protectNum.ToString();
        // Integer division by 3600 turns protectTime into whole hours; for example, 7200 gives 2.
        int temp = ps.protectTime / 60 / 60;
        labelTitle.text = temp + MLocalization.instance.Get("protectBuy_10002");
        timer = LocalValue.mIns.buyTimer.Find(p => p.ID == ps.protectID);
        InvokeRepeating("CaculateCoolTime", 0, 1);
    }
    private void CaculateCoolTime()
    {
        if (timer != null && timer.LeftProtectTime() > 0)
        {

            var left = timer.LeftProtectTime();
            coolTimeSpan = TimeSpan.FromSeconds(left);
            // The overlay's fill follows how much of protectLtime is still left.
            float temp = left / protectShiled.protectLtime;
                spriteBlack.enabled =true;
                spriteBlack.fillAmount = temp;
            labelCoolTime.text = TopInfoController.GetTimeString(coolTimeSpan);
            labelCoolTitle.text = MLocalization.instance.Get("protectBuy_10009");
        }
        else
        {
            if (timer == null)
            {
                timer = new Timer();
                timer.ID = protectShiled.protectID;
                timer.leftTime = 0;
                timer.recordTime = Time.realtimeSinceStartup;
                LocalValue.mIns.buyTimer.Add(timer);
            }
            spriteBlack.enabled = false;
            labelCoolTitle.text = MLocalization.instance.Get("protectBuy_10003");
            coolTimeSpan = TimeSpan.FromSeconds(protectShiled.protectLtime);
            labelCoolTime.text = TopInfoController.GetTimeString(coolTimeSpan);
            CancelInvoke("CaculateCoolTime");
        }
    }
}
