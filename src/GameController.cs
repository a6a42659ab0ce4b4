/*
 * Drives the map scene's resource display. On start it either copies the loading values into
 * LocalValue's resource fields and labels, or, when under offline attack, switches the sky to
 * night. After a delay it subscribes to LocalValue's change events, and it unsubscribes in
 * OnDestroy. Each gold, spring, ore or gem event restarts a coroutine that counts its label (and,
 * except for gem, a slider) from the last value toward the current one, step by step each frame.
 * ToLogin returns to the login scene, through the Android member center or directly through
 * ReLogin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance, so other code can reach the controller
    /// without a lookup.
    /// </summary>
    public static GameController mIns;

    public UILabel labelGold;
    public UILabel labelSpring;
    public UILabel labelOre;
    public UILabel labelGem;
    public UILabel labelFarmer;
    public UILabel population;
    public UILabel labelGoldMax;
    public UILabel labelOreMax;
    public UILabel labelSpringMax;

    /// <summary>
    /// Index 0 is gold, 1 is ore and 2 is spring, as used by InitBar and the flip coroutines, so
    /// the array needs at least three entries.
    /// </summary>
    public UISlider[] uiSlider;

    public Transform particalParent;

    public int SpringMax;
    public UISprite spriteDay;
    public UISprite spriteNight;
    public UITexture spriteCloud;

    [HideInInspector]
    public readonly int forefront = -8100;

    void Awake()
    {
        mIns = this;
    }

    // Use this for initialization
    void Start()
    {
        Resources.UnloadUnusedAssets();

        // States other than None and AttackOffline leave the labels as they are here.
        if (LocalValue.mIns.gameState == GameState.None)
            InitialSource();
        else if (LocalValue.mIns.gameState == GameState.AttackOffline)
        {//处于被攻击离线状态
            spriteDay.enabled = false;
            spriteNight.enabled = true;
            spriteCloud.alpha = 0.5f;
        }

        AudioManager.mIns.PlayMusic(ESoundName.music_map, true);

        // Events are subscribed only two seconds into this coroutine, so changes made before then
        // are not animated.
        StartCoroutine(Begain());
    }

    public IEnumerator Begain()
    {
        yield return new WaitForSeconds(2);

        LocalValue.mIns.OnGoldChange += OnGoldChange;
        LocalValue.mIns.OnSulfurChange += OnSulfurChange;
        LocalValue.mIns.OnSpringChange += OnSpringChange;
        LocalValue.mIns.OnOreChange += OnOreChange;
        LocalValue.mIns.OnGemChange += OnGemChange;
        LocalValue.mIns.OnFarmerChange += OnFarmerChange;

        yield return new WaitForSeconds(1);

        var fb = LocalValue.mIns.compFinshBonus;
        // The length check skips an empty array; each entry is passed to MMtool.Bonus with 0 and
        // false, one second after subscribing.
        if (fb != null && fb.Length >= 1)
            foreach (var comp in fb)
                MMtool.Bonus(comp, 0, false);
    }

    void OnDestroy()
    {
        // Removes the handlers added in Begain, so LocalValue's events stop calling into this
        // destroyed controller.
        LocalValue.mIns.OnGoldChange -= OnGoldChange;
        LocalValue.mIns.OnSulfurChange -= OnSulfurChange;
        LocalValue.mIns.OnSpringChange -= OnSpringChange;
        LocalValue.mIns.OnOreChange -= OnOreChange;
        LocalValue.mIns.OnGemChange -= OnGemChange;
        LocalValue.mIns.OnFarmerChange -= OnFarmerChange;
    }

    private void InitialSource()
    {
        LocalValue.mIns.gold = LocalValue.mIns.loadingGold;
        LocalValue.mIns.gem = LocalValue.mIns.loadingGem;
        LocalValue.mIns.ore = LocalValue.mIns.loadingOre;
        LocalValue.mIns.spring = LocalValue.mIns.loadingSpring;

        labelGold.text = LocalValue.mIns.gold.ToString();
        labelSpring.text = LocalValue.mIns.spring.ToString();
        labelOre.text = LocalValue.mIns.ore.ToString();
        labelGem.text = LocalValue.mIns.gem.ToString();
        labelFarmer.text = LocalValue.mIns.currentFarmer + "/" + LocalValue.mIns.maxFarmer;
    }

    public void InitBar()
    {
        // The float cast avoids integer division; for example, gold 250 with GoldMax 1000 gives
        // 0.25.
        uiSlider[0].value = (float)LocalValue.mIns.gold / LocalValue.mIns.GoldMax;
        uiSlider[1].value = (float)LocalValue.mIns.ore / LocalValue.mIns.OreMax;
        uiSlider[2].value = (float)LocalValue.mIns.spring / LocalValue.mIns.SpringMax;
    }

    private void OnGoldChange(int data)
    {
        // Stopping by name before restarting means a new change replaces a running count instead
        // of two counts racing on one label. Stopping by string only affects coroutines started by
        // string.
        StopCoroutine("GoldTextFlip");
        StartCoroutine("GoldTextFlip");
    }
    private IEnumerator GoldTextFlip()
    {
        int data = LocalValue.mIns.lastGold;
        // Example: lastGold 1000 and gold 500 give a gap of 20.675 and a step of 20, so the count
        // falls in 25 frames. A zero gap takes the else branch, where the loop does not run.
        float gap = (data - LocalValue.mIns.gold) * 0.04135f;
        if (gap > 0)
        {
            int minuend = Mathf.Max((int)gap, 1);
            while (data > LocalValue.mIns.gold)
            {
                data -= minuend;
                labelGold.text = data.ToString();
                uiSlider[0].value = (float)data / LocalValue.mIns.GoldMax;
                yield return null;
            }
        }
        else
        {
            // Here the gap is negative or zero, and the step is at most -1, so subtracting it
            // raises data. Example: last 100 and gold 300 give a gap of -8.27 and a step of -8.
            int minuend = Mathf.Min((int)gap, -1);
            while (data < LocalValue.mIns.gold)
            {
                data -= minuend;
                labelGold.text = data.ToString();
                uiSlider[0].value = (float)data / LocalValue.mIns.GoldMax;
                yield return null;
            }
        }

        // The last step can pass the target when the step does not divide the difference, so the
        // exact value is written at the end.
        labelGold.text = LocalValue.mIns.gold.ToString();
    }

    /// <summary>
    /// Sulfur changes update nothing in this display.
    /// </summary>
    private void OnSulfurChange(int data)
    {
    }

    private void OnSpringChange(int data)
    {
        StopCoroutine("SpringTextFlip");
        StartCoroutine("SpringTextFlip");
    }
    /// <summary>
    /// Same counting as GoldTextFlip, using lastSpring, spring and slider 2.
    /// </summary>
    private IEnumerator SpringTextFlip()
    {
        int data = LocalValue.mIns.lastSpring;
        float gap = (data - LocalValue.mIns.spring) * 0.04135f;
        if (gap > 0)
        {
            int minuend = Mathf.Max((int)gap, 1);
            while (data > LocalValue.mIns.spring)
            {
                data -= minuend;
                labelSpring.text = data.ToString();
                uiSlider[2].value = (float)data / LocalValue.mIns.SpringMax;
                yield return null;
            }
        }
        else
        {
            int minuend = Mathf.Min((int)gap, -1);
            while (data < LocalValue.mIns.spring)
            {
                data -= minuend;
                labelSpring.text = data.ToString();
                uiSlider[2].value = (float)data / LocalValue.mIns.SpringMax;
                yield return null;
            }
        }

        labelSpring.text = LocalValue.mIns.spring.ToString();
    }

    private void OnOreChange(int data)
    {
        StopCoroutine("OreTextFlip");
        StartCoroutine("OreTextFlip");
    }
    /// <summary>
    /// Same counting as GoldTextFlip, using lastOre, ore and slider 1.
    /// </summary>
    private IEnumerator OreTextFlip()
    {
        int data = LocalValue.mIns.lastOre;
        float gap = (data - LocalValue.mIns.ore) * 0.04135f;
        if (gap > 0)
        {
            int minuend = Mathf.Max((int)gap, 1);
            while (data > LocalValue.mIns.ore)
            {
                data -= minuend;
                labelOre.text = data.ToString();
                uiSlider[1].value = (float)data / LocalValue.mIns.OreMax;
                yield return null;
            }
        }
        else
        {
            int minuend = Mathf.Min((int)gap, -1);
            while (data < LocalValue.mIns.ore)
            {
                data -= minuend;
                labelOre.text = data.ToString();
                uiSlider[1].value = (float)data / LocalValue.mIns.OreMax;
                yield return null;
            }
        }

        labelOre.text = LocalValue.mIns.ore.ToString();
    }

    private void OnGemChange(int data)
    {
        StopCoroutine("GemTextFlip");
        StartCoroutine("GemTextFlip");
    }
    /// <summary>
    /// Same counting as GoldTextFlip, using LastGem, but it only updates the label, since gem has
    /// no slider.
    /// </summary>
    private IEnumerator GemTextFlip()
    {
        int data = LocalValue.mIns.LastGem;
        float gap = (data - LocalValue.mIns.gem) * 0.04135f;
        if (gap > 0)
        {
            int minuend = Mathf.Max((int)gap, 1);
            while (data > LocalValue.mIns.gem)
            {
                data -= minuend;
                labelGem.text = data.ToString();

                yield return null;
            }
        }
        else
        {
            int minuend = Mathf.Min((int)gap, -1);
            while (data < LocalValue.mIns.gem)
            {
                data -= minuend;
                labelGem.text = data.ToString();

                yield return null;
            }
        }

        labelGem.text = LocalValue.mIns.gem.ToString();
    }

    private void OnFarmerChange(int cur, int max)
    {
        // Farmer counts are written directly, without a counting animation.
        labelFarmer.text = cur + "/" + max;
    }

    public void ToLogin()
    {
        // Returns early while a level is loading or when already on the login scene, so repeated
        // calls do not queue another load.
        if (Application.isLoadingLevel || Application.loadedLevelName == "LoginScene")
            return;

        if (Application.platform == RuntimePlatform.Android)
        {
            // The two strings are the names of the logging handlers below; this branch does not
            // call ReLogin.
            DlBillingAndroid.Instance.enterMemberCenter("OnEnterMemberCenterSuccess", "OnEnterMemberCenterFail");
        }
        else
        {
            ReLogin(null);
        }
    }

    void OnEnterMemberCenterSuccess(string arg)
    {
        Debug.Log("OnEnterMemberCenterSuccess, msg = " + arg);
    }

    void OnEnterMemberCenterFail(string arg)
    {
        Debug.Log("OnEnterMemberCenterFail, msg = " + arg);
    }

    /// <summary>
    /// The hashtable argument is ignored. The map-loading flag is cleared and WebServer's
    /// GameObject is destroyed before LoginScene is loaded.
    /// </summary>
    public void ReLogin(Hashtable hashtable)
    {
        print("===========================退出游戏");
        LoginController.canLoadingMapScene = false;
        Destroy(WebServer.mIns.gameObject);
        Application.LoadLevel("LoginScene");
    }
}
