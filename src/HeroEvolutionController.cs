/*
 * Runs the hero evolution panel. Show records the hero and looks up its role row, resets the
 * panel, checks whether the hero may evolve and fills in the card sprites. Evolving needs four
 * things: rank below 5, level at the role's maximum, a same-type stored hero as material, and
 * enough of the listed resource. UpdateEvolutionState combines these flags with the hero in the
 * team slot to enable the button and pick rvOtherHero. OnEvolution sends the request; on success
 * it charges costs, removes the material hero, swaps the hero's type and runs the AfterEvolution
 * animation. InitData restores card positions that Start caches, so Start must run before Show.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroEvolutionController : MonoBehaviour
{
    /// <summary>
    /// Storage rows with more than this many items get drag scrolling and arrows; with five or
    /// fewer, both stay off.
    /// </summary>
    const int maxVisibleCountPerLine = 5;

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened panel.
    /// </summary>
    public static HeroEvolutionController mIns;
    public GameObject body;
    public Transform heroDragDropRoot;
    public GameObject newHeroCard;
    public GameObject oldHeroCard;
    public GameObject materialHeroCardBack;
    public GameObject storageGrid;
    public GameObject teamGrid;

    public UIScrollView scrollView;
    public GameObject item;

    public Animation animRotate;

    public UIButton buttonEvolution;
    public UIButton buttonReturn;

    public UISprite spriteButtonEvolution;
    public UISprite spriteOldHeroIcon;
    public UISprite spriteOldHeroBackIcon;
    public UISprite spriteOldHeroFramIcon;
    public UISprite spriteOldHeroRank;
    public UISprite spriteNewHeroIcon;
    public UISprite spriteNewHeroBackIcon;
    public UISprite spriteNewHeroFramIcon;
    public UISprite spriteHeroSelected;
    public UISprite spriteMaterialHeroBackIcon;
    public UISprite spriteMaterialHeroFramIcon;
    public UISprite spriteConsumResource;

    public UISprite spriteLeftArrow;
    public UISprite spriteRightArrow;

    public UILabel labelHeroLevel;
    public UILabel labelHeroName;
    public UILabel labelConsumResource;
    public UILabel labelHintForUnevolution;

    public UIScrollBar uiScrollBar;

    /// <summary>
    /// After a successful evolution, newHeroInfo shows the evolved hero and oldHeroInfo is shown
    /// with a null hero.
    /// </summary>
    public HeroInfo oldHeroInfo;
    public HeroInfo newHeroInfo;

    /// <summary>
    /// Original local positions of the cost label and icon, cached in Start, so each cost layout
    /// shifts from the same base instead of piling up offsets.
    /// </summary>
    private Vector3 labelConsumResourcePosition = Vector3.zero;
    private Vector3 spriteConsumResourcePosition = Vector3.zero;
    /// <summary>
    /// Effect spawned on the new card after evolving; Hide and OnReturn destroy it.
    /// </summary>
    private GameObject successVfx;
    public UIPlayAnimation uiPlayAnimation;


    /// <summary>
    /// The material hero; it is set only while UpdateEvolutionState allows evolving and is cleared
    /// otherwise.
    /// </summary>
    private RoleValue rvHero;
    private RoleValue rvOtherHero;
    private Role rlHero;
    /// <summary>
    /// canEvolution gates the button handler; isEvolution blocks a second request while one is
    /// pending and is reset on failure or in InitData.
    /// </summary>
    private bool canEvolution;
    private bool isEvolution;

    private bool isHeroMaterialToMeet;
    private bool isResourceToMeet;
    /// <summary>
    /// Starts as true, so before the first analysis UpdateEvolutionState keeps evolving disabled.
    /// </summary>
    private bool isMaxRank = true;
    private bool isMaxLevel;
    /// <summary>
    /// Tracks whether the team slot holds a hero; it changes only when a team HeroItem exists.
    /// </summary>
    public bool isSelected;

    private UIGrid uiGridStorage;
    private UIGrid uiGridTeam;

    void Awake()
    {
        mIns = this;
    }

    void Start()
    {
        // Handlers are registered once here, while Show can run many times.
        EventDelegate.Add(buttonEvolution.onClick, OnEvolution);
        EventDelegate.Add(buttonReturn.onClick, OnReturn);
        EventDelegate.Add(uiScrollBar.onChange, OnScrollBarChange);


        labelConsumResourcePosition = labelConsumResource.transform.localPosition;
        spriteConsumResourcePosition = spriteConsumResource.transform.localPosition;

        uiGridStorage = storageGrid.GetComponent<UIGrid>();
        uiGridTeam = teamGrid.GetComponent<UIGrid>();

        // World positions are cached before any tween, because AfterEvolution moves these three
        // objects onto the new card and InitData moves them back.
        tranOldHeroCard = oldHeroCard.transform.position;
        tranMaterialHeroCardBack = materialHeroCardBack.transform.position;
        tranTeamGrid = teamGrid.transform.position;
    }

    public void Show(RoleValue _rvHero)
    {
        // SetHero has to come first because every later step reads rvHero and rlHero, and InitData
        // empties the storage grid before ConditionAnalysis refills it.
        SetHero(_rvHero);
        InitData();
        ConditionAnalysis();
        ShowHeroCardInfo();
    }

    /// <summary>
    /// Unlike OnReturn, this keeps the storage items and does not reopen the hero list.
    /// </summary>
    public void Hide()
    {
        body.SetActive(false);
        if (successVfx != null)
        {
            DestroyObject(successVfx);
        }
        // newHeroCard needs a child named VfxRotate, because the result of FindChild is used
        // without a check.
        newHeroCard.transform.FindChild("VfxRotate").gameObject.SetActive(false);
    }

    private void OnReturn()
    {
        body.SetActive(false);
        ClearChild();
        if (successVfx != null)
        {
            DestroyObject(successVfx);
        }
        newHeroCard.transform.FindChild("VfxRotate").gameObject.SetActive(false);

        // After closing, control returns to the hero storage list.
        HeroStorageListManage.mIns.Show();
    }

    private void SetHero(RoleValue _rvHero)
    {
        rvHero = _rvHero;
        // rvHero.TypeID must match a RoleID in LocalData, because rlHero is used afterwards
        // without a null check.
        rlHero = LocalData.mIns.role.Find(p => p.RoleID == rvHero.TypeID);
    }

    private void InitData()
    {
        // Lets other scripts know the castle is in evolution mode.
        HeroCastleStateController.mIns.castleState = CastleState.Evolution;

        body.SetActive(true);
        ClearChild();

        isEvolution = false;

        // Reactivates every child of body, since AfterEvolution deactivates them all.
        for (int i = 0; i < body.transform.childCount; i++)
        {
            GameObject child = body.transform.GetChild(i).gameObject;
            if (child != null)
            {
                child.SetActive(true);
            }
        }

        // The evolved hero's info stays hidden until a request succeeds.
        newHeroInfo.gameObject.SetActive(false);

        oldHeroCard.transform.position = tranOldHeroCard;
        materialHeroCardBack.transform.position = tranMaterialHeroCardBack;
        teamGrid.transform.position =tranTeamGrid;
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame. Each item is therefore deactivated at
    /// once, and DetachChildren empties the grid so the refill and reposition in the same frame see
    /// no old items.
    /// </summary>
    private void ClearChild()
    {
        for (int i = 0; i < storageGrid.transform.childCount; i++)
        {
            storageGrid.transform.GetChild(i).gameObject.SetActive(false);
            Destroy(storageGrid.transform.GetChild(i).gameObject);
        }

        storageGrid.transform.DetachChildren();
    }

    /// <summary>
    /// The flag methods must run before the hint and UpdateEvolutionState, which read their
    /// results. The hint shows the first failing rule in order: max rank, then level not at max,
    /// then no material. A rank-5 hero at max level therefore gets the max-rank hint. A resource
    /// shortage gets no hint and only turns the cost label red.
    /// </summary>
    private void ConditionAnalysis()
    {
        IsMaxRank();
        IsMaxLevel();
        CanShowStorage();
        CanMeetResource();

        labelHintForUnevolution.text = string.Empty;
        if (isMaxRank)
        {
            labelHintForUnevolution.text = MLocalization.instance.Get("ui_laboratory_10016");
        }
        else if (!isMaxLevel)
        {
            labelHintForUnevolution.text = MLocalization.instance.Get("ui_laboratory_10018");
        }
        else if (!isHeroMaterialToMeet)
        {
            labelHintForUnevolution.text = MLocalization.instance.Get("ui_laboratory_10017");
        }

        // The team slot's item is reinitialised before UpdateEvolutionState reads its rv.
        HeroItem hiTeam = teamGrid.GetComponentInChildren<HeroItem>();
        if (hiTeam != null)
        {
            hiTeam.Init();
        }

        UpdateEvolutionState();
        UpdateDragScrollViewState();
    }

    private bool IsMaxRank()
    {
        // Rank 5 or above counts as maxed whatever the level.
        if (rlHero.RoleRank >= 5)
        {
            isMaxRank = true;
        }
        else
        {
            isMaxRank = false;
        }

        return isMaxRank;
    }

    private bool IsMaxLevel()
    {
        // Evolving requires the hero to have reached its role's RoleLevelMax exactly or beyond.
        if (rvHero.Level >= rlHero.RoleLevelMax)
        {
            isMaxLevel = true;
        }
        else
        {
            isMaxLevel = false;
        }

        return isMaxLevel;
    }

    /// <summary>
    /// Number of material candidates added to storage; OnScrollBarChange compares it with
    /// maxVisibleCountPerLine.
    /// </summary>
    private int heroCount;
    private bool CanShowStorage()
    {
        heroCount = 0;
        isHeroMaterialToMeet = false;
        // Only heroes with Team 0 are offered as material.
        RoleValue[] rvs = LocalValue.mIns.roleValue.FindAll(p => p.Team == 0).ToArray();

        if (rvs == null || rvs.Length == 0)
        {
            spriteLeftArrow.enabled = false;
            spriteRightArrow.enabled = false;
            return isHeroMaterialToMeet;
        }

        for (int i = 0; i < rvs.Length; i++)
        {
            // Skips the hero being evolved and any other type. For example, when evolving ID 7 of
            // type 101 with stored IDs 7, 8 and 9 of types 101, 101 and 102, only ID 8 is added
            // and heroCount ends at 1.
            if (rvHero.ID == rvs[i].ID || rvHero.TypeID != rvs[i].TypeID)
            {
                continue;
            }

            GameObject go = NGUITools.AddChild(storageGrid, item) as GameObject;
            HeroItem hi = go.GetComponent<HeroItem>();
            hi.Init(ref rvs[i]);

            heroCount++;
            isHeroMaterialToMeet = true;
        }

        // Lays out the freshly added items and scrolls the row back to its start.
        storageGrid.GetComponent<MMUIGrid>().Reposition();
        uiScrollBar.value = 0;

        return isHeroMaterialToMeet;
    }

    /// <summary>
    /// Only the first positive cost, checked in the order magic, gold, iron, is shown and tested. A
    /// role with both magic and gold costs is judged on magic alone. Magic is compared with
    /// LocalValue.spring and iron with ore.
    /// </summary>
    private bool CanMeetResource()
    {
        labelConsumResource.text = string.Empty;

        // When every cost is zero, the label stays empty, the icon stays hidden and the
        // requirement counts as met.
        isResourceToMeet = true;
        int delta = 0;
        spriteConsumResource.enabled = false;
        if (rlHero.EvolutionResMagic > 0)
        {
            labelConsumResource.text = rlHero.EvolutionResMagic.ToString();
            spriteConsumResource.enabled = true;
            spriteConsumResource.spriteName = "icon_magic";
            // Each digit past the first shifts the label and icon 4 units left of their cached
            // spots. A cost of 1500 has 4 digits, so delta is 3 and the shift is 12 units; a cost
            // of 9 keeps the original positions.
            delta = rlHero.EvolutionResMagic.ToString().Length - 1;
            if (LocalValue.mIns.spring >= rlHero.EvolutionResMagic)
            {
                labelConsumResource.color = Color.white;
            }
            else
            {
                labelConsumResource.color = Color.red;
                isResourceToMeet = false;
            }
        }
        else if (rlHero.EvolutionResGold > 0)
        {
            labelConsumResource.text = rlHero.EvolutionResGold.ToString();
            spriteConsumResource.enabled = true;
            spriteConsumResource.spriteName = "icon_gold";
            delta = rlHero.EvolutionResGold.ToString().Length - 1;
            if (LocalValue.mIns.gold >= rlHero.EvolutionResGold)
            {
                labelConsumResource.color = Color.white;
            }
            else
            {
                labelConsumResource.color = Color.red;
                isResourceToMeet = false;
            }
        }
        else if (rlHero.EvolutionResIron > 0)
        {
            labelConsumResource.text = rlHero.EvolutionResIron.ToString();
            spriteConsumResource.enabled = true;
            spriteConsumResource.spriteName = "icon_iron";
            delta = rlHero.EvolutionResIron.ToString().Length - 1;
            if (LocalValue.mIns.ore >= rlHero.EvolutionResIron)
            {
                labelConsumResource.color = Color.white;
            }
            else
            {
                labelConsumResource.color = Color.red;
                isResourceToMeet = false;
            }
        }

        if (delta > 0)
        {
            labelConsumResource.transform.localPosition = new Vector3(labelConsumResourcePosition.x - delta * 4, labelConsumResourcePosition.y, labelConsumResourcePosition.z);
            spriteConsumResource.transform.localPosition = new Vector3(spriteConsumResourcePosition.x - delta * 4, spriteConsumResourcePosition.y, spriteConsumResourcePosition.z);
        }
        else
        {
            labelConsumResource.transform.localPosition = labelConsumResourcePosition;
            spriteConsumResource.transform.localPosition = spriteConsumResourcePosition;
        }

        return isResourceToMeet;
    }

    private void ShowHeroCardInfo()
    {
        labelHeroLevel.text = "Lv." + rvHero.Level;
        labelHeroName.text = MLocalization.instance.Get(rlHero.RoleName);

        // Sprite names are the rank appended to a prefix; rank 3 gives icon_herorank3, bg_hero3
        // and bg_hero3b.
        spriteOldHeroRank.spriteName = "icon_herorank" + rlHero.RoleRank;
        spriteOldHeroIcon.spriteName = rlHero.RoleIconRes;
        spriteOldHeroIcon.MakePixelPerfect();
        // MakePixelPerfect resets the sprite to its native size, and the icon is then scaled down
        // to 80%.
        spriteOldHeroIcon.transform.localScale = Vector3.one * 0.8f;

        spriteOldHeroBackIcon.spriteName = spriteMaterialHeroBackIcon.spriteName = "bg_hero" + rlHero.RoleRank;
        spriteOldHeroFramIcon.spriteName = spriteMaterialHeroFramIcon.spriteName = "bg_hero" + rlHero.RoleRank + "b";

        // The preview keeps the current icon but takes its background and frame from the next
        // evolution role. When there is no next role, it falls back to the current rank.
        spriteNewHeroIcon.spriteName = rlHero.RoleIconRes;
        spriteNewHeroIcon.MakePixelPerfect();

        Role nextRole = rlHero.NextEvolutionRole();
        if (nextRole == null)
        {
            spriteNewHeroBackIcon.spriteName = "bg_hero" + rlHero.RoleRank;
            spriteNewHeroFramIcon.spriteName = "bg_hero" + rlHero.RoleRank + "b";
        }
        else
        {
            spriteNewHeroBackIcon.spriteName = "bg_hero" + nextRole.RoleRank;
            spriteNewHeroFramIcon.spriteName = "bg_hero" + nextRole.RoleRank + "b";
        }
    }

    private void OnEvolution()
    {
        if (!canEvolution || isEvolution)
        {
            return;
        }

        isEvolution = true;
        
        // The request names the player, the hero being evolved and the material hero chosen in
        // UpdateEvolutionState.
        Hashtable table = new Hashtable();
        table.Add("userid", LocalValue.mIns.playerID);
        table.Add("heroid", rvHero.ID);
        table.Add("heroid1", rvOtherHero.ID);

        WebServer.mIns.LoadDBCode("hero", "evolution", table, delegate(string val)
        {
            Dictionary<string, object> dicatt = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(val);
            // A msgid of 200 means success. Any other msgid is shown in a dialog and unlocks the
            // button; a reply without msgid just unlocks it.
            if (dicatt.ContainsKey("msgid"))
            {
                string s = dicatt["msgid"].ToString();
                if (s != "200")
                {
                    isEvolution = false;
                    DialogController.mIns.DialogControllerShow(s, null, null, null, 0, ItemType.Gem);
                    return;
                }

                // Costs are charged while rlHero still holds the pre-evolution role, because the
                // next lines replace it with the evolved role.
                LocalValue.mIns.ReapAndPay(-rlHero.EvolutionResGold, -rlHero.EvolutionResIron, -rlHero.EvolutionResMagic, 0);

                LocalValue.mIns.roleValue.Remove(rvOtherHero);
                // The hero keeps its ID and takes the evolved TypeID, and rlHero is looked up
                // again so later reads show the evolved role.
                rvHero.TypeID = rlHero.RoleEvolutionID;
                rlHero = LocalData.mIns.role.Find(p => p.RoleID == rvHero.TypeID);

                // isEvolution stays true after success, so the button cannot fire again until
                // InitData runs on the next Show.
                StartCoroutine(AfterEvolution());

            }
            else
            {
                isEvolution = false;
            }
        });
    }

    public void UpdateEvolutionState()
    {
        HeroItem hiTeam = teamGrid.GetComponentInChildren<HeroItem>();

        // Evolving is enabled only when the team slot holds a hero and all four condition flags
        // pass; the chosen hero becomes the material sent by OnEvolution.
        if (hiTeam != null && hiTeam.rv != null && (!isMaxRank && isMaxLevel && isResourceToMeet && isHeroMaterialToMeet))
        {
            canEvolution = true;
            rvOtherHero = hiTeam.rv;
            spriteHeroSelected.enabled = true;
            buttonEvolution.enabled = true;
            uiPlayAnimation.enabled = true;
            spriteHeroSelected.gameObject.SetActive(true);
            spriteButtonEvolution.spriteName = "button_common2";
        }
        else
        {
            canEvolution = false;
            rvOtherHero = null;
            spriteHeroSelected.enabled = false;
            buttonEvolution.enabled = false;
            uiPlayAnimation.enabled = false;
            spriteHeroSelected.gameObject.SetActive(false);
            spriteButtonEvolution.spriteName = "button_common4";
        }

        if (hiTeam != null && hiTeam.rv == null)
        {
            isSelected = false;
        }

        if (hiTeam != null && hiTeam.rv != null)
        {
            isSelected = true;
        }

    }

    /// <summary>
    /// Every storage item's drag scrolling is switched together. Six items enable it on all six;
    /// five items disable it on all.
    /// </summary>
    public void UpdateDragScrollViewState()
    {
        UIDragScrollView[] uiDSVs = storageGrid.GetComponentsInChildren<UIDragScrollView>();
        if (uiDSVs != null)
        {
            for (int i = 0; i < uiDSVs.Length; i++)
            {
                uiDSVs[i].enabled = uiDSVs.Length > maxVisibleCountPerLine ? true : false;
            }
        }
    }

    private Vector3 tranOldHeroCard;
    private Vector3 tranMaterialHeroCardBack;
    private Vector3 tranTeamGrid;
    private IEnumerator AfterEvolution()
    {
        // The old card, material card and team grid slide onto the new card over 0.5 s, and the
        // 0.55 s wait lets the tweens finish before anything is hidden.
        iTween.MoveTo(oldHeroCard, iTween.Hash("position", newHeroCard.transform.position, "time", 0.5f));
        iTween.MoveTo(materialHeroCardBack, iTween.Hash("position", newHeroCard.transform.position, "time", 0.5f));
        iTween.MoveTo(teamGrid, iTween.Hash("position", newHeroCard.transform.position, "time", 0.5f));
        yield return new WaitForSeconds(0.55f);

        // All body children are hidden, so the new card, the return button and the selection
        // parent are switched back on explicitly afterwards.
        for (int i = 0; i < body.transform.childCount; i++)
        {
            GameObject child = body.transform.GetChild(i).gameObject;
            if (child != null)
            {
                child.SetActive(false);
            }
        }

        newHeroCard.SetActive(true);
        yield return new WaitForSeconds(0.01f);

        // The new info panel is filled only after the new card has been activated and a short wait
        // has passed.
        newHeroInfo.Show(ref rvHero);

        RoleValue roleValueNull = null;
        oldHeroInfo.Show(ref roleValueNull);

        buttonReturn.gameObject.SetActive(true);
        spriteHeroSelected.gameObject.transform.parent.gameObject.SetActive(true);


        // The effect is parented under the new card and stored so that Hide and OnReturn can
        // destroy it.
        successVfx = NGUITools.AddChild(newHeroCard, Resources.Load(PathString.Card_effect) as GameObject);
        newHeroCard.transform.FindChild("VfxRotate").gameObject.SetActive(true);
    }

    /// <summary>
    /// Arrows show which way more items lie; both are hidden when the row holds five or fewer. With
    /// eight heroes, a value of 0 shows only the right arrow, 0.5 shows both and 1 shows only the
    /// left arrow.
    /// </summary>
    private void OnScrollBarChange()
    {
        if (heroCount <= maxVisibleCountPerLine)
        {
            spriteLeftArrow.enabled = false;
            spriteRightArrow.enabled = false;
        }
        else if (uiScrollBar.value < 0.01)
        {
            spriteLeftArrow.enabled = false;
            spriteRightArrow.enabled = true;
        }
        else if (uiScrollBar.value > 0.99)
        {
            spriteLeftArrow.enabled = true;
            spriteRightArrow.enabled = false;
        }
        else
        {
            spriteLeftArrow.enabled = true;
            spriteRightArrow.enabled = true;
        }

    }

    /// <summary>
    /// Asks both grids to lay out their children again.
    /// </summary>
    public void ResetGrid()
    {
        uiGridStorage.repositionNow = true;
        uiGridTeam.repositionNow = true;
    }
}
