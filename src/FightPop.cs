/*
 * Shows, hides and labels a countdown popup; CountDown keeps the minutes and seconds, so 00:04:07
 * displays as 04:07.
 */
using UnityEngine;
using System;

public class FightPop : MonoBehaviour
{
    public UILabel timeLable;

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void CountDown(TimeSpan timeSpan)
    {
        timeLable.text = timeSpan.ToString().Substring(3, 5);
    }
}
