/*
 * The hero sale panel. Its hero cards are kept by their object's name (the sort functions in
 * MMtool look them up so); the sell button is enabled while at least one card is selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroSaleController : MonoBehaviour
{
    public static HeroSaleController mIns;

    public UIButton buttonSell;

    public Dictionary<string, HeroInfo> dictHeroInfo = new Dictionary<string, HeroInfo>();

    void Awake()
    {
        mIns = this;
    }

    public void UpdateStateOfButtonSell()
    {
        bool anySelected = false;
        foreach (HeroInfo hi in dictHeroInfo.Values)
        {
            if (hi != null && hi.IsSelected())
            {
                anySelected = true;
                break;
            }
        }
        buttonSell.isEnabled = anySelected;
    }
}
