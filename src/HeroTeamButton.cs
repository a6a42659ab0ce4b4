/*
 * Runs one team button's battle indicator. Toggle changes and OnEnable both go through Toggle.
 * When selected, ShowFightPopTime shows the popup and starts a one-second UpdateFightPopTime
 * countdown. When not selected, QuietShowFightPopTime keeps only the battle icon and checks each
 * second for the battle to end. Each start cancels both repeating methods first, so at most one
 * timer runs per button. IsInBattle's positive result is treated as remaining battle seconds.
 */
using UnityEngine;
using System;

public class HeroTeamButton : MonoBehaviour
{
    public UISprite showFight;
    public FightPop fightPop;
    public UIToggle toggle;
    /// <summary>
    /// Cached by the Show methods and read by the repeating updates, so one of the Show methods
    /// must run before either update.
    /// </summary>
    private TeamValue teamValue;
    /// <summary>
    /// Team ID looked up in LocalValue.mIns.teamValue.
    /// </summary>
    public int mTeam;

    private void Awake()
    {
        toggle = GetComponent<UIToggle>();
        // Registered in Awake so that every toggle change, including the first, switches between
        // the full and quiet timers.
        EventDelegate.Add(toggle.onChange, Toggle);
    }
    public void ShowFightTeamIcon()
    {
        TeamValue tv = LocalValue.mIns.teamValue.Find(p => p.ID == mTeam);
        TimeSpan timeSpan = TimeSpan.Zero;
        if (tv != null)
            timeSpan = TimeSpan.FromSeconds(tv.IsInBattle());
        // The icon shows only while the team exists and has time left. When the button is
        // inactive, the icon is left as it was.
        if (tv != null && timeSpan.TotalSeconds > 0)
        {
            showFight.gameObject.SetActive(true);
        } else if (gameObject.activeSelf)
        {
            showFight.gameObject.SetActive(false);
        }
    }

    public void ShowFightPopTime()
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        teamValue = LocalValue.mIns.teamValue.Find(p => p.ID == mTeam);
        if (teamValue != null)
            timeSpan = TimeSpan.FromSeconds(teamValue.IsInBattle());

        if (teamValue != null && timeSpan.TotalSeconds > 0)
        {
            showFight.gameObject.SetActive(true);
            fightPop.Show();
            CancelInvoke("UpdateFightPopTime");
            CancelInvoke("QuietUpdateFightPopTime");
            // Fires at once and then every second, so the popup is filled without waiting.
            InvokeRepeating("UpdateFightPopTime", 0, 1f);
        } else if (gameObject.activeSelf)
        {
            showFight.gameObject.SetActive(false);
            fightPop.Hide();
        }
    }
    public void UpdateFightPopTime()
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        if (teamValue != null)
            timeSpan = TimeSpan.FromSeconds(teamValue.IsInBattle());
        if (teamValue != null && timeSpan.TotalSeconds > 0)
        {
            fightPop.CountDown(timeSpan);
        } else
        {
            // When time runs out, the repeat stops and both the popup and the icon are hidden.
            CancelInvoke("UpdateFightPopTime");
            fightPop.Hide();
            showFight.gameObject.SetActive(false);
        }
    }
    public void QuietShowFightPopTime()
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        teamValue = LocalValue.mIns.teamValue.Find(p => p.ID == mTeam);
        if (teamValue != null)
            timeSpan = TimeSpan.FromSeconds(teamValue.IsInBattle());

        if (teamValue != null && timeSpan.TotalSeconds > 0)
        {
            showFight.gameObject.SetActive(true);
            // The popup whose countdown this button ran is hidden with it.
            if (IsInvoking("UpdateFightPopTime"))
                fightPop.Hide();
            CancelInvoke("UpdateFightPopTime");
            CancelInvoke("QuietUpdateFightPopTime");
            InvokeRepeating("QuietUpdateFightPopTime", 0, 1f);
        } else if (gameObject.activeSelf)
        {
            showFight.gameObject.SetActive(false);
            showFight.gameObject.SetActive(false);
        }
    }
    public void QuietUpdateFightPopTime()
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        if (teamValue != null)
            timeSpan = TimeSpan.FromSeconds(teamValue.IsInBattle());
        // While the battle continues nothing is updated; only its end matters here.
        if (teamValue != null && timeSpan.TotalSeconds > 0)
        {
        } else
        {
            CancelInvoke("QuietUpdateFightPopTime");
            showFight.gameObject.SetActive(false);
        }
    }
    public void Toggle()
    {
        if (toggle.value)
            ShowFightPopTime();
        else
            QuietShowFightPopTime();
    }
    public void OnEnable()
    {
        // Re-checks battle state whenever the button becomes active again.
        Toggle();
    }

}
