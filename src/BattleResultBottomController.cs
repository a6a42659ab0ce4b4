/*
 * Drives the battle-result panels and the in-battle resource panel. BattleResultController.Show
 * fills the result labels from a BattleResult, counts the gained resources up with iTween and
 * slides in both its body and the bottom bar. It also fills one BattleResultHero per slot. The
 * back button on the bottom bar forwards to the result controller, which destroys the WebServer
 * object and reloads. BattleSourceController shows the possible loot at battle start and animates
 * the gained counts whenever BattleController raises onResourceChange.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class BattleResultBottomController : MonoBehaviour
{
    public static BattleResultBottomController mIns;
    public GameObject body;
    public UILabel labelTime;
    public UIButton buttonBack;

    void Awake()
    {
        mIns = this;
    }

    void Start()
    {
        EventDelegate.Add(buttonBack.onClick, ButtonBackClick);
    }

    /// <summary>
    /// Forwards to the result controller, which holds the one-time guard and the return logic.
    /// </summary>
    void ButtonBackClick()
    {

        BattleResultController.mIns.ButtonBackClick();
    }

    public void Show(string time)
    {

        body.SetActive(true);
        // Starts the bar 200 units below its resting place and slides it up over 0.68 seconds.
        body.transform.localPosition = new Vector3(0, -200, 0);
        iTween.MoveTo(body, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.68f, "islocal", true));
        labelTime.text = time;
    }

    public void Hide()
    {
    }
} 

public class BattleResultController : MonoBehaviour
{
    public static BattleResultController mIns;
    public GameObject body;
    public UILabel labelCanGetGold;
    public UILabel labelGetGold;
    public UILabel labelCanGetMine;
    public UILabel labelGetMine;
    public UILabel labelCanGetSpring;
    public UILabel labelGetSpring;
    public UILabel labelAttackerName;
    public UILabel labelDefencerName;
    public UILabel labelAttackerCompetitive;
    public UILabel labelDefencerCompetitive;
    public UILabel labelAttackerGetCompetitive;
    public UILabel labelDefencerGetCompetitive;

    public List<BattleResultHero> battleResultHero = new List<BattleResultHero>();

    /// <summary>
    /// Prefab that YieldBack instantiates after the old WebServer object is destroyed.
    /// </summary>
    public GameObject dontDestroy;

    /// <summary>
    /// Carries WebServer's isTestModel flag across the teardown in BackHome.
    /// </summary>
    private bool isTestMode;

    void Awake()
    {
        mIns = this;
    }

    void Start()
    {

    }

    /// <summary>
    /// Makes ButtonBackClick act only once per instance, so repeated clicks cannot start the
    /// teardown twice.
    /// </summary>
    private bool isOver;
    public void Show(BattleResult br, bool isWin, string time)
    {
        if (LocalValue.mIns.guideState == GuideState.Guide)
        {
            MissionManager.mIns.Trigger(ConditionType.BattleOver, "10003");
        }
        BattleResultBottomController.mIns.Show(time);
        // isWin is given from the attacker's side; in both defending states it is flipped, so the
        // victory or defeat music fits the local player.
        if (LocalValue.mIns.gameState == GameState.BeAttackedByMonster || LocalValue.mIns.gameState == GameState.BeAttacked)
        {
            isWin = !isWin;
        }
        body.SetActive(true);
        body.transform.localPosition = new Vector3(0, 1600, 0);
        iTween.MoveTo(body, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.68f, "islocal", true));
        labelCanGetGold.text = br.CanGetGold.ToString();
        labelCanGetMine.text = br.CanGetMine.ToString();
        labelCanGetSpring.text = br.CanGetSpring.ToString();
        labelAttackerCompetitive.text = br.AttackerCompetitive.ToString();
        // Only the attacker's gain gets a "+" prefix; the defender's value is shown as given.
        labelAttackerGetCompetitive.text = "+" + br.AttackerGetCompetitive.ToString();
        labelDefencerCompetitive.text = br.DefencerCompetitive.ToString();
        labelDefencerGetCompetitive.text = br.DefencerGetCompetitive.ToString();

        // Each ValueTo animates from 0 to the gained amount over 1.5 seconds and calls the
        // matching update handler at each step.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0,
           "to", br.GetGold,
           "time", 1.5f,
           "onupdate", "OnGoldUpdate"
           ));

        iTween.ValueTo(gameObject, iTween.Hash("from", 0,
        "to", br.GetMine,
        "time", 1.5f,
        "onupdate", "OnMineUpdate"
        ));

        iTween.ValueTo(gameObject, iTween.Hash("from", 0,
        "to", br.GetSpring,
        "time", 1.5f,
        "onupdate", "OnSpringUpdate"
        ));

        labelAttackerName.text = br.AttackerName;
        labelDefencerName.text = br.DefencerName;

        AudioManager.mIns.PlayMusic(isWin ? ESoundName.sound_victory : ESoundName.sound_fail, true);
        ShowHeros();
    }

    void OnGoldUpdate(int va)
    {
        labelGetGold.text = "+" + va;
    }

    void OnMineUpdate(int va)
    {
        labelGetMine.text = "+" + va;
    }

    void OnSpringUpdate(int va)
    {
        labelGetSpring.text = "+" + va;
    }

    public void Hide()
    {
        body.SetActive(false);
    }

    public void ButtonBackClick()
    {
        if (!isOver)
        {
            isOver = true;
            BackHome();
            LocalValue.mIns.cacheOtherPlayerInfo = null;
            LocalValue.mIns.isReplay = false;
        }

    }

    /// <summary>
    /// Saves isTestModel before destroying the WebServer object, because the object is gone once
    /// Destroy takes effect at the end of the frame.
    /// </summary>
    public void BackHome()
    {
        LoginController.canLoadingMapScene = false;
        isTestMode = WebServer.mIns.isTestModel;
        Destroy(WebServer.mIns.gameObject);
        StartCoroutine(YieldBack());
    }

    IEnumerator YieldBack()
    {
        // Waiting one frame lets the old WebServer finish being destroyed before the new prefab is
        // created; the saved flag is then written to WebServer.mIns.
        yield return 0;
        Instantiate(dontDestroy);
        WebServer.mIns.isTestModel = isTestMode;
        LoginController.DirectLoading();
    }

    public void ShowHeros()
    {
        // Slot i shows the attack-team role with Position i + 1; when no role has that position,
        // the slot gets null and is drawn empty.
        for (int i = 0; i < battleResultHero.Count; i++)
        {
            var rv = LocalValue.mIns.attackTeam.Find(p => p.Position == i + 1);
            bool isDead = true;



            // A hero counts as alive only if one of the controller's heroes holds that exact
            // RoleValue object.
            for (int j = 0; j < BattleController.mIns.heros.Count; j++)
            {
                if (BattleController.mIns.heros[j].battleInfo.roleValue == rv)
                {
                    isDead = false;
                    break;
                }
            }


            battleResultHero[i].Show(rv, isDead);

        }
    }

}

public class BattleResultHero : MonoBehaviour
{
    public UISprite spriteIcon;
    public UISprite spriteBack;
    public UISprite spriteQuality;
    public UISprite spriteDead;
    public UISprite spriteDeadBack;
    public UILabel labelLevel;
    public UILabel labelFriendName;
    public void Show(RoleValue rv, bool isDead)
    {
        if (rv != null)
        {
            // Needs rv.role to be set. The icon is sized to its sprite and then shrunk to 80%, so
            // 100x120 becomes 80x96.
            spriteIcon.spriteName = rv.role.RoleIconRes + "_head";
            spriteIcon.MakePixelPerfect();
            spriteIcon.SetDimensions((int)(spriteIcon.width * 0.8f), (int)(spriteIcon.height * 0.8f));
            spriteQuality.spriteName = "icon_herorank" + rv.role.RoleRank;
            spriteBack.spriteName = "bg_hero" + rv.role.RoleRank;
            labelLevel.text = "Lv." + rv.Level;
            if (!string.IsNullOrEmpty(rv.OwnerName))
            {
                labelFriendName.enabled = true;
                labelFriendName.text = rv.OwnerName;
            }
            else { labelFriendName.enabled = false; }
            // The dead markers are only hidden here, never shown, so a dead hero depends on them
            // already being enabled.
            if (!isDead)
            {
                spriteDead.enabled = false;
                spriteDeadBack.enabled = false;
            }
        }
        else
        {
            // An empty slot gets a dark background and every other element hidden.
            spriteBack.color = new Color32(88, 77, 66, 255);
            spriteIcon.enabled = false;
            spriteQuality.enabled = false;
            spriteDead.enabled = false;
            spriteDeadBack.enabled = false;
            labelLevel.enabled = false;
            labelFriendName.enabled = false;
        }
    }
}

public class BattleSourceController : MonoBehaviour
{
    public static BattleSourceController mIns;
    public GameObject body;
    public UILabel labelAttackerName;
    public UILabel labelDefencerName;
    public UILabel labelCanGetGold;
    public UILabel labelCanGetMine;
    public UILabel labelCanGetSpring;
    public UILabel labelGetGold;
    public UILabel labelGetMine;
    public UILabel labelGetSpring;

    void Awake()
    {
        mIns = this;
    }

    void Start()
    {
        // Subscribes in Start, so BattleController.mIns must exist by then.
        BattleController.mIns.onResourceChange += OnResourceChange;
    }

    /// <summary>
    /// Each count tweens from the number on its label to the new total over 0.3 seconds, so the
    /// labels must hold plain integers. Show resets them to "0", and the update handlers write
    /// numbers without a prefix.
    /// </summary>
    void OnResourceChange(int gold, int mine, int spring)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", int.Parse(labelGetGold.text),
           "to", gold,
           "time", 0.3f,
           "onupdate", "OnGoldUpdate"
           ));

        iTween.ValueTo(gameObject, iTween.Hash("from", int.Parse(labelGetMine.text),
        "to", mine,
        "time", 0.3f,
        "onupdate", "OnMineUpdate"
        ));

        iTween.ValueTo(gameObject, iTween.Hash("from", int.Parse(labelGetSpring.text),
        "to", spring,
        "time", 0.3f,
        "onupdate", "OnSpringUpdate"
        ));
    }

    void OnGoldUpdate(int v)
    {
        labelGetGold.text = v + "";
    }

    void OnMineUpdate(int v)
    {
        labelGetMine.text = v + "";
    }

    void OnSpringUpdate(int v)
    {
        labelGetSpring.text = v + "";
    }

    public void Show(BattleResult br)
    {
        body.SetActive(true);
        labelAttackerName.text = br.AttackerName;
        labelDefencerName.text = br.DefencerName;
        labelCanGetGold.text = br.CanGetGold.ToString();
        labelCanGetMine.text = br.CanGetMine.ToString();
        labelCanGetSpring.text = br.CanGetSpring.ToString();
        labelGetGold.text = "0";
        labelGetMine.text = "0";
        labelGetSpring.text = "0";
    }

    public void Hide()
    {
        body.SetActive(false);
    }
}
