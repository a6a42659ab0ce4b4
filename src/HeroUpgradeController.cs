/*
 * Shows a hero's current stats, the gain and cost of one more level, and sends the level-up
 * request to the server. Show stores the hero and its role definition, puts the castle into the
 * Upgrade state, hides the list controls and calls UpdateView. UpdateView fills the labels and
 * decides canUpgrade from the role's level cap, the player's resource balance and the dungeon
 * core's hero limit. OnUpgrade posts the request, and on a "200" reply it deducts the costs cached
 * in consumResources, raises the level, plays effects and calls UpdateView again. isUpgrade blocks
 * repeat taps until the reply arrives or a 3-second coroutine clears it.
 */
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using BehaviorDesigner.Runtime;

public class HeroUpgradeController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static HeroUpgradeController mIns;
    public UIButton buttonUpgrade;
    public UIButton buttonReturn;
    public GameObject body;
    public GameObject popupList;
    public GameObject sortSwitch;
    public UILabel  labelLevel;
    public UILabel  labelCurrentHP;
    public UILabel  labelUpgradedHP;
    public UILabel  labelCurrentAttack;
    public UILabel  labelUpgradedAttack;
    public UILabel  labelCurrentDefence;
    public UILabel  labelUpgradedDefence;
    public UILabel  labelConsumResource;
    public UILabel  labelMaxLevelHint;
    public UISprite spriteConsumResource;
    public UISprite spriteHero;
    public UISprite spriteHeroBackIcon;
    public UISprite spriteButtonUpgrade;
    public Animation upgradeAnimation;
    public UIPlayAnimation uiPlayAnimation;

    private GameObject vfx = null;
    private GameObject vfx1 = null;
    private RoleValue rvMainHero;
    private Role rlMainHero;
    private bool canUpgrade = true;
    /// <summary>
    /// Cost slots for gold, iron, magic and gem in that order. UpdateView fills at most one slot,
    /// and OnUpgrade passes all four negated to ReapAndPay, so the zero slots cost nothing.
    /// </summary>
    private int[] consumResources = new int[4];
    private Vector3 labelConsumResourcePosition = Vector3.zero;
    private Vector3 spriteConsumResourcePosition = Vector3.zero;
    /// <summary>
    /// True while an upgrade request is in flight. OnUpgrade ignores taps while it is set.
    /// </summary>
    private bool isUpgrade = false;

    private void Awake()
    {
        mIns = this;
    }

    private void Start()
    {
        EventDelegate.Add(buttonUpgrade.onClick, OnUpgrade);
        EventDelegate.Add(buttonReturn.onClick, OnReturn);

        labelConsumResourcePosition = labelConsumResource.transform.localPosition;
        spriteConsumResourcePosition = spriteConsumResource.transform.localPosition;
    }

    public void Show(RoleValue _rvMainHero)
    {
        HeroCastleStateController.mIns.castleState = CastleState.Upgrade;
        SetHero(_rvMainHero);
        body.SetActive(true);
        popupList.SetActive(false);
        sortSwitch.SetActive(false);
        UpdateView();
    }

    public void Hide()
    {
        body.SetActive(false);
    }

    private void OnReturn()
    {
        body.SetActive(false);
        popupList.SetActive(true);
        sortSwitch.SetActive(true);

        HeroStorageListManage.mIns.Show();
    }

    private void SetHero(RoleValue _rvMainHero)
    {
        rvMainHero = _rvMainHero;
        // Matches the role definition by the hero's TypeID. If no role matches, rlMainHero is null
        // and UpdateView returns without touching the UI.
        rlMainHero = LocalData.mIns.role.Find(p => p.RoleID == rvMainHero.TypeID);
    }

    private void UpdateView()
    {
        if (rvMainHero == null || rlMainHero == null) { return; }
        labelMaxLevelHint.text = string.Empty;
        labelConsumResource.text = string.Empty;

        labelLevel.text = "Lv. " + rvMainHero.Level.ToString();
        labelCurrentHP.text = rlMainHero.Hp(rvMainHero.Level).ToString();
        labelCurrentAttack.text = rlMainHero.Atk(rvMainHero.Level).ToString();
        labelCurrentDefence.text = rlMainHero.Def(rvMainHero.Level).ToString();

        spriteHero.spriteName = rlMainHero.RoleIconRes;
        spriteHero.MakePixelPerfect();
        spriteHeroBackIcon.spriteName = "bg_hero" + rlMainHero.RoleRank.ToString();

        // Resets the flag and every cost slot on each refresh, so a cost left over from the
        // previous level is never deducted again.
        canUpgrade = true;
        for (int i = 0; i < consumResources.Length; i++)
        {
            consumResources[i] = 0;
        }

        // rg holds the growth row for the hero's experience type at its current level. dc holds
        // the core row for the current heart building level.
        RoleGrowing rg = LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == rlMainHero.RoleExpType && p.RoleLevel == rvMainHero.Level);
        DungeonCore dc = LocalData.mIns.dungeonCore.Find(p => p.DungeonLevel == LocalValue.mIns.heartBuilding.BuildingLevel);
        // At or above the role's maximum level, the stat gains and the cost icon are hidden and
        // upgrading is blocked.
        if (rvMainHero.Level >= rlMainHero.RoleLevelMax)
        {
            labelMaxLevelHint.text = MLocalization.instance.Get("ui_laboratory_10016");
            canUpgrade = false;

            labelUpgradedHP.gameObject.SetActive(false);
            labelUpgradedAttack.gameObject.SetActive(false);
            labelUpgradedDefence.gameObject.SetActive(false);
            spriteConsumResource.gameObject.SetActive(false);
        }
        else
        {
            // Each gain is the stat formula at the next level minus the current one. For example,
            // Hp(5)=120 and Hp(6)=135 show "+15".
            labelUpgradedHP.text = "+" + (rlMainHero.Hp(rvMainHero.Level + 1) - rlMainHero.Hp(rvMainHero.Level)).ToString();
            labelUpgradedAttack.text = "+" + (rlMainHero.Atk(rvMainHero.Level + 1) - rlMainHero.Atk(rvMainHero.Level)).ToString();
            labelUpgradedDefence.text = "+" + (rlMainHero.Def(rvMainHero.Level + 1) - rlMainHero.Def(rvMainHero.Level)).ToString();

            labelUpgradedHP.gameObject.SetActive(true);
            labelUpgradedAttack.gameObject.SetActive(true);
            labelUpgradedDefence.gameObject.SetActive(true);
            spriteConsumResource.gameObject.SetActive(true);

            int index = 0;
            // Only the first positive resource is charged, in the order gold, iron, magic, gem.
            // The cost is scaled by RoleExpRate and truncated by the int cast, so RoleGold 1000 at
            // rate 1.5 costs 1500. A short balance turns the label red and blocks the upgrade.
            if (rg.RoleGold > 0)
            {
                consumResources[0] = (int)(rg.RoleGold * rlMainHero.RoleExpRate);
                labelConsumResource.text = consumResources[0].ToString();
                spriteConsumResource.spriteName = "icon_gold";
                index = consumResources[0].ToString().Length - 1;
                if (LocalValue.mIns.gold >= consumResources[0])
                {
                    labelConsumResource.color = Color.white;
                }
                else
                {
                    labelConsumResource.color = Color.red;
                    canUpgrade = false;
                }
            }
            else if (rg.RoleIron > 0)
            {
                consumResources[1] = (int)(rg.RoleIron * rlMainHero.RoleExpRate);
                labelConsumResource.text = consumResources[1].ToString();
                spriteConsumResource.spriteName = "icon_iron";
                index = consumResources[1].ToString().Length - 1;
                if (LocalValue.mIns.ore >= consumResources[1])
                {
                    labelConsumResource.color = Color.white;
                }
                else
                {
                    labelConsumResource.color = Color.red;
                    canUpgrade = false;
                }
            }
            else if (rg.RoleMagic > 0)
            {
                consumResources[2] = (int)(rg.RoleMagic * rlMainHero.RoleExpRate);
                labelConsumResource.text = consumResources[2].ToString();
                spriteConsumResource.spriteName = "icon_magic";
                index = consumResources[2].ToString().Length - 1;
                if (LocalValue.mIns.spring >= consumResources[2])
                {
                    labelConsumResource.color = Color.white;
                }
                else
                {
                    labelConsumResource.color = Color.red;
                    canUpgrade = false;
                }
            }
            else if (rg.RoleGem > 0)
            {
                consumResources[3] = (int)(rg.RoleGem * rlMainHero.RoleExpRate);
                labelConsumResource.text = consumResources[3].ToString();
                spriteConsumResource.spriteName = "icon_gem";
                index = consumResources[3].ToString().Length - 1;
                if (LocalValue.mIns.gem >= consumResources[3])
                {
                    labelConsumResource.color = Color.white;
                }
                else
                {
                    labelConsumResource.color = Color.red;
                    canUpgrade = false;
                }
            }

            // This is a second cap tied to the heart building. If there is no core row for its
            // level, or the hero has reached LevelHerolimit, the hint replaces any earlier text
            // and the upgrade is blocked.
            if (dc == null || rvMainHero.Level >= dc.LevelHerolimit)
            {
                labelMaxLevelHint.text = MLocalization.instance.Get("ui_cityinfo_10009");
                canUpgrade = false;
            }
        }
        
        // When blocked, the button and its click animation are disabled and the grey button sprite
        // is shown.
        if (canUpgrade == false)
        {
            buttonUpgrade.enabled = false;
            uiPlayAnimation.enabled = false;
            spriteButtonUpgrade.spriteName = "button_common4";
        }
        else
        {
            buttonUpgrade.enabled = true;
            uiPlayAnimation.enabled = true;
            spriteButtonUpgrade.spriteName = "button_common2";
        }

        // A refresh after a successful reply also ends the in-flight state.
        isUpgrade = false;
    }

    private void OnUpgrade()
    {
        // Both the affordability check and the in-flight guard must pass.
        if (!canUpgrade || isUpgrade) { return; }

        // The coroutine is started by name so that StopCoroutine by the same name can cancel an
        // earlier timer. This means only one 3-second release runs at a time.
        StopCoroutine("DelaySetIsUpgrade");
        isUpgrade = true;
        StartCoroutine("DelaySetIsUpgrade");
        Hashtable hashtable = new Hashtable();
        hashtable.Add("userid", LocalValue.mIns.playerID);
        hashtable.Add("heroid", rvMainHero.ID);
        WebServer.mIns.LoadDBCode("hero", "updateHero", hashtable, delegate(string val)
        {
            isUpgrade = false;
            var dicParam = JsonReader.Deserialize<System.Collections.Generic.Dictionary<string, object>>(val);
            // A reply without msgid changes nothing, apart from clearing isUpgrade.
            if (dicParam.ContainsKey("msgid"))
            {
                if (dicParam["msgid"].ToString() != "200")
                {
                    DialogController.mIns.DialogControllerShow(dicParam["msgid"].ToString(), null, null);
                }
                else
                {
                    AudioManager.mIns.PlaySound(ESoundName.sound_hero001);

                    // The costs cached by the last UpdateView are the ones deducted, so the view
                    // must have been refreshed for the current level.
                    LocalValue.mIns.ReapAndPay(-consumResources[0], -consumResources[1], -consumResources[2], -consumResources[3]);
                    // The level is raised locally before UpdateView, so the refreshed labels and
                    // costs describe the next level.
                    rvMainHero.Level++;

                    upgradeAnimation.Play("Levelup_scale");
                    PlayVFX();
                    UpdateView();

                    // The mission check receives the new level as a string.
                    MissionManager.mIns.Trigger(ConditionType.HeroMaxLevel, rvMainHero.Level.ToString());
                }
            }
        });
    }

    /// <summary>
    /// This is a fallback that re-enables upgrading 3 seconds after a request in case no reply
    /// clears the flag.
    /// </summary>
    private IEnumerator DelaySetIsUpgrade()
    {
        yield return new WaitForSeconds(3.0f);
        isUpgrade = false;
    }

    private void PlayVFX()
    {
        // Destroys any effect still alive from an earlier upgrade, so rapid upgrades don't stack
        // copies. Each copy is also scheduled for destruction after 4 seconds.
        if (vfx != null)
        {
            Destroy(vfx);
        }
        GameObject prefab = Resources.Load(PathString.Component_Levelup_UIS) as GameObject;
        vfx = Instantiate(prefab) as GameObject;
        Transform transVFX = vfx.transform;
        // The two effects are placed slightly above this object, at heights of 0.75 and 0.7.
        transVFX.position = this.transform.position + new Vector3(0, 0.75f, 0);
        transVFX.localRotation = Quaternion.identity;
        DestroyObject(vfx, 4.0f);

        if (vfx1 != null)
        {
            Destroy(vfx1);
        }
        GameObject prefab1 = Resources.Load(PathString.Component_Card_levelup) as GameObject;
        vfx1 = Instantiate(prefab1) as GameObject;
        Transform trans1 = vfx1.transform;
        trans1.position = this.transform.position + new Vector3(0, 0.7f, 0);
        trans1.localRotation = Quaternion.identity;
        DestroyObject(vfx1, 4.0f);
    }
}
