/*
 * Fills a pop-up panel that describes one placed building, and shows or hides that panel. Show
 * takes a BuildComponent and hides every InfoItem row. It then turns on and fills only the rows
 * that fit the building's type: hit points from the role table, resource caps from the dungeon
 * core level, the production rate or stored amount, or trap damage. After those rows it sets the
 * shared header (icon, title with level, and description) from the same BuildingInfo. The close
 * listener wired in Start hides the panel again through the BaseAnimation base class.
 */
using UnityEngine;

public class InfoPanel : BaseAnimation
{
    public UILabel Title;
    public UILabel Des;
    public UISprite Icon;
    public GameObject back;
    /// <summary>
    /// Rows are addressed by index, and the Heart branch writes indices 0, 2, 3 and 4, so the array
    /// needs at least five entries; index 1 holds the resource row of production and storage
    /// buildings.
    /// </summary>
    public InfoItem[] infoItem;
    public UIEventListener close;
    private MLocalization localization;
    private BuildComponent _mBuildComponent;

    void Start()
    {
        // A click on the close control calls Hide with the clicked object, which Hide ignores.
        close.onClick += Hide;

    }
    public void Show(Map map,BuildComponent bi)
    {
        // A null component leaves the panel exactly as it was.
        if (bi != null)
        {
            ShowActive();
            _mBuildComponent = bi;
            // Every row is switched off first, so rows left over from a building of another type
            // do not stay visible; each branch below turns on only its own rows.
            foreach (InfoItem item in infoItem)
            {
                item.gameObject.SetActive(false);
            }


            if (bi.mBuildingInfo.BuildingType == (int)BuildType.Heart)
            {
                // Core data is indexed by the heart's level minus one, so level 1 reads entry 0;
                // the level comes from LocalValue, not from the selected building.
                DungeonCore dungoenCore = LocalData.mIns.dungeonCore[LocalValue.mIns.heartBuilding.BuildingLevel - 1];
                infoItem[0].gameObject.SetActive(true);
                infoItem[0].Icon.spriteName = "icon_hp";
                infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
                // Hit points come from the role whose RoleID matches the building's MonsterID.
                infoItem[0].vlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bi.mBuildingInfo.MonsterID).RoleHp.ToString();

                infoItem[2].gameObject.SetActive(true);
                infoItem[2].Icon.spriteName = "icon_gold";
                infoItem[2].Propert.text = MLocalization.instance.Get("ui_info_10005");
                infoItem[2].vlaue.text = dungoenCore.Goldlimit.ToString();

                infoItem[3].gameObject.SetActive(true);
                infoItem[3].Icon.spriteName = "icon_iron";
                infoItem[3].Propert.text = MLocalization.instance.Get("ui_info_10006");
                infoItem[3].vlaue.text = dungoenCore.Ironlimit.ToString();

                infoItem[4].gameObject.SetActive(true);
                infoItem[4].Icon.spriteName = "icon_magic";
                infoItem[4].Propert.text = MLocalization.instance.Get("ui_info_10007");
                infoItem[4].vlaue.text = dungoenCore.Powerlimit.ToString();
            }
            else if (bi.mBuildingInfo.BuildingType == (int)BuildType.Produce||bi.mBuildingInfo.BuildingType==(int)BuildType.Storage)
            {
                infoItem[0].gameObject.SetActive(true);
                infoItem[0].Icon.spriteName = "icon_hp";
                infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
                infoItem[0].vlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bi.mBuildingInfo.MonsterID).RoleHp.ToString();
                infoItem[1].gameObject.SetActive(true);

                infoItem[1].Icon.spriteName = "icon_gold";

                if (bi.mBuildingInfo.BuildingType == (int)BuildType.Produce)
                {
                    infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10008");
                    // The recipe is found by matching its ProductID against the building's
                    // BuildinglistID.
                    OperateRecipe recipe = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == bi.mBuildingInfo.BuildinglistID);
                    if (bi.mBuildingInfo.ResType == (int)ResType.Gold)
                    {
                        // The gain is multiplied by 60 before display, so a GoldGain of 2 shows as
                        // 120; iron and magic use the same factor.
                        infoItem[1].vlaue.text = (recipe.GoldGain * 60).ToString();
                    }
                    else if (bi.mBuildingInfo.ResType == (int)ResType.Iron)
                    {
                        infoItem[1].vlaue.text = (recipe.IronGain * 60).ToString();
                    }
                    else if (bi.mBuildingInfo.ResType == (int)ResType.Spring)
                    {
                        infoItem[1].vlaue.text = (recipe.MagicGain * 60).ToString();
                    }
                }
                else if (bi.mBuildingInfo.BuildingType == (int)BuildType.Storage)
                {
                    // The label names which cap is shown, reusing the Heart's gold, iron and magic
                    // limit keys, while the value is the building's ResStorage.
                    if (bi.mBuildingInfo.ResType == (int)ResType.Gold)
                    {
                        infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10005");
                    }
                    else if (bi.mBuildingInfo.ResType == (int)ResType.Iron)
                    {
                        infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10006");
                    }
                    else if (bi.mBuildingInfo.ResType == (int)ResType.Spring)
                    {
                        infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10007");
                    }
                    infoItem[1].vlaue.text = bi.mBuildingInfo.ResStorage.ToString();
                }



                // The gold icon set above is replaced by the resource's own icon; a ResType
                // matching none of the three keeps gold.
                if (bi.mBuildingInfo.ResType == (int)ResType.Gold)
                {
                    infoItem[1].Icon.spriteName = "icon_gold";
                }
                else if (bi.mBuildingInfo.ResType==(int)ResType.Iron)
                {
                    infoItem[1].Icon.spriteName = "icon_iron";

                }
                else if (bi.mBuildingInfo.ResType == (int)ResType.Spring)
                {
                    infoItem[1].Icon.spriteName = "icon_magic";

                }
                infoItem[1].Icon.MakePixelPerfect();

                infoItem[2].gameObject.SetActive(true);
                infoItem[2].Icon.spriteName = "icon_time";
                infoItem[2].Propert.text = MLocalization.instance.Get("ui_info_10015");
                // The config value is cast to int and joined with a localized unit suffix, so a
                // value of 8 shows as 8 followed by that suffix.
                infoItem[2].vlaue.text = (int)LocalData.mIns.configTransform["reslimit"] + MLocalization.instance.Get("ui_cd_10003");
            }
            else if (bi.mBuildingInfo.BuildingType == (int)BuildType.Monster)
            {
                infoItem[0].gameObject.SetActive(true);
                infoItem[0].Icon.spriteName = "icon_hp";
                infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
                infoItem[0].vlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bi.mBuildingInfo.MonsterID).RoleHp.ToString();
            }
            else if (bi.mBuildingInfo.BuildingType == (int)BuildType.Trap)
            {
                infoItem[0].gameObject.SetActive(true);
                infoItem[0].Icon.spriteName = "icon_trapdmg";
                infoItem[0].Propert.text = MLocalization.instance.Get("ui_atkinfo_10001");
                // Traps show the linked role's RoleSpecialDamage instead of hit points.
                infoItem[0].vlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bi.mBuildingInfo.MonsterID).RoleSpecialDamage.ToString();
                Icon.spriteName = bi.mBuildingInfo.Icon;
                Icon.MakePixelPerfect();
                Title.text = MLocalization.instance.Get(bi.mBuildingInfo.BuildingName);
                Des.text = MLocalization.instance.Get(bi.mBuildingInfo.Description);


            }
            else
            {
                infoItem[0].gameObject.SetActive(true);
                infoItem[0].Icon.spriteName = "icon_hp";
                infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
                infoItem[0].vlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bi.mBuildingInfo.MonsterID).RoleHp.ToString();
            }

            // These header fields are set for every building type.
            Icon.spriteName = bi.mBuildingInfo.Icon;
            Icon.MakePixelPerfect();
            if (bi.mBuildingInfo.BuildingType == (int)BuildType.Monster)
            {
                // Monster icons shrink to three quarters of their pixel-perfect size, for example
                // 200 by 160 becomes 150 by 120; the int cast drops fractions.
                Icon.width = (int)(0.75f * Icon.width);
                Icon.height = (int)(0.75f * Icon.height);
            }
            // The level is put into the localized format string from ui_select_10001, and the
            // result is appended to the localized building name.
            Title.text = MLocalization.instance.Get(bi.mBuildingInfo.BuildingName) + string.Format(MLocalization.instance.Get("ui_select_10001"), bi.mBuildingInfo.BuildingLevel);
            Des.text = MLocalization.instance.Get(bi.mBuildingInfo.Description);
        }
    }
    public void Hide(GameObject go)
    {
        // Hiding goes through the base class's ShowInactive, the counterpart of the ShowActive
        // call in Show.
        ShowInactive();
    }
	
}
