/*
 * Fills an upgrade preview for one building component and starts the upgrade when the player
 * confirms. Show stores the component, fills the stat rows by building type (4 for the heart, 2
 * and 12 for resource buildings, 10), and decides whether a next level exists. It then calls
 * NextLevelNeed for the cost slots and the level lock, and TimeAndIcon for the icon, title and
 * build time. The confirm button's sprite and collider carry the result. UpgradeComp does not
 * trust that look: it re-checks through CanUpgrade using the same component and the player data in
 * localValue.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// Every exit path of the panel, whether confirm, close or hide, ends in the inherited ShowInactive
/// call.
/// </summary>
public class UpgradePanel : BaseAnimation
{
	/// <summary>
	/// Banner shown when no upgrade is offered: either no next level was found, or a non-heart
	/// building needs a higher heart level. Des holds its message.
	/// </summary>
	public GameObject ShowRedBar;
	public UILabel Title;
	public UILabel Des;
	public UISprite Icon;
	public GameObject back;
	/// <summary>
	/// Row 0 is HP and row 1 is production or storage. Rows 2 to 4 are the heart's gold, iron and
	/// magic limits, so the heart path needs at least five entries.
	/// </summary>
	public UpgradeItem[] infoItem;
	/// <summary>
	/// Cost slots that NextLevelNeed packs from index 0. Up to four are used (gem, gold, ore and
	/// spring), so there must be four entries when every cost is positive.
	/// </summary>
	public ConsumableRequired[] Required;
	public UIEventListener close;
	public UIEventListener confirmUpgrade;
	/// <summary>
	/// Set to button_common6 when confirm is offered and button_common4 when it is not, always
	/// together with SetBoxCollider.
	/// </summary>
	public UISprite confirmUpgradeSprite;
	
	private BuildComponent _mBuildComponent;
	public UILabel Time;
	
	/// <summary>
	/// Cached in Awake, so Show must not run before Awake. It supplies the heart building, the
	/// resource counts and MoneyCanBuild.
	/// </summary>
	private LocalValue localValue;
	
	void Awake() {
		confirmUpgrade.onClick += UpgradeComp;
		close.onClick += Close;
		localValue = LocalValue.mIns;
	}
	
	public BuildComponent mBuildComponent
	{
		get {return _mBuildComponent;}
		set {_mBuildComponent = value;}
	}
	
	/// <summary>
	/// Upgrade runs only when CanUpgrade agrees. CanUpgrade returns false for every type other than
	/// 4, 2, 12 and 10, so the inner type test always holds once reached. When CanUpgrade refuses,
	/// the component's detail grid is refreshed and the panel closes without upgrading.
	/// </summary>
	void UpgradeComp(GameObject go)
	{
		if(mBuildComponent != null && CanUpgrade())
		{
			if(mBuildComponent.mBuildingInfo.BuildingType == 4 ||
				mBuildComponent.mBuildingInfo.BuildingType == 2 ||
					mBuildComponent.mBuildingInfo.BuildingType == 12 ||
					mBuildComponent.mBuildingInfo.BuildingType == 10)
			{
				mBuildComponent.Upgrade();
				ShowInactive();
			}
		}
		else
		{				
			if(mBuildComponent != null)
				mBuildComponent.UpdateCompDetailGridContoller();
			ShowInactive();
		}
	}
	
	/// <summary>
	/// The component is stored before anything else because NextLevelNeed and CanUpgrade read
	/// mBuildComponent. In every branch the button is first set from whether a next level exists,
	/// and NextLevelNeed runs afterwards so that its cost and lock checks can only turn the button
	/// off, never back on.
	/// </summary>
	public void Show(BuildComponent bc)
	{
		this.gameObject.SetActive(true);
		mBuildComponent = bc;
		ShowActive();
		
		if(bc != null)
		{
			if(bc.mBuildingInfo.BuildingType == 4)
			{
				// Heart levels start at 1 but dungeonCore is indexed from 0. At level 3 with 5
				// entries, current is entry 2 and next is entry 3. At level 5 the level equals
				// Count, so next stays null.
				DungeonCore currentDungeonCore = LocalData.mIns.dungeonCore[localValue.heartBuilding.BuildingLevel - 1];
				DungeonCore nextDungeonCore = null;
				if(localValue.heartBuilding.BuildingLevel < LocalData.mIns.dungeonCore.Count)
					nextDungeonCore = LocalData.mIns.dungeonCore[localValue.heartBuilding.BuildingLevel];
				// The next-value label and arrow of every row follow whether the heart table has
				// another level.
				if(nextDungeonCore != null)
				{
					//PROPERTY ITEM
					foreach(UpgradeItem item in infoItem)
					{
						if(item != null)
						{
							if(item.RightVlaue)
								item.RightVlaue.gameObject.SetActive(true);
							if(item.ArrowHead)
								item.ArrowHead.SetActive(true);
						}
					}
					
					confirmUpgradeSprite.spriteName = "button_common6";
					SetBoxCollider(true);
				}
				else
				{
					foreach(UpgradeItem item in infoItem)
					{
						if(item != null)
						{
							if(item.RightVlaue != null)
								item.RightVlaue.gameObject.SetActive(false);
							if(item.ArrowHead)
								item.ArrowHead.SetActive(false);
						}
					}
					
					confirmUpgradeSprite.spriteName = "button_common4";
					SetBoxCollider(false);
				}
				
				
				//HP
				infoItem[0].Icon.spriteName = "icon_hp";
				infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
				// Current HP is read from the role whose RoleID equals the building's MonsterID.
				infoItem[0].LeftVlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bc.mBuildingInfo.MonsterID).RoleHp.ToString();
				// The next level is the building info whose BuildingID equals this building's
				// BuildingRequire.
				BuildingInfo nextBi = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == bc.mBuildingInfo.BuildingRequire && bc.mBuildingInfo.BuildingID != -1);
				if(nextBi != null)
					infoItem[0].RightVlaue.text = LocalData.mIns.role.Find(p => p.RoleID == nextBi.MonsterID).RoleHp.ToString();
				
				// For the heart, costs are handled before the limit rows are filled, and those
				// rows never touch the button.
				NextLevelNeed(nextBi, bc.mBuildingInfo);
				//GOLD
				infoItem[2].Icon.spriteName = "icon_gold";
				infoItem[2].Propert.text = MLocalization.instance.Get("ui_info_10005");
				// The limit rows come from the dungeonCore table rather than from nextBi, so they
				// depend only on the heart level.
				infoItem[2].LeftVlaue.text = currentDungeonCore.Goldlimit.ToString();
				if(nextDungeonCore != null)
					infoItem[2].RightVlaue.text = nextDungeonCore.Goldlimit.ToString();
				//IRON
				infoItem[3].Icon.spriteName = "icon_iron";
				infoItem[3].Propert.text = MLocalization.instance.Get("ui_info_10006");
				infoItem[3].LeftVlaue.text = currentDungeonCore.Ironlimit.ToString();
				if(nextDungeonCore != null)
					infoItem[3].RightVlaue.text = nextDungeonCore.Ironlimit.ToString();
				//MAGIC
				infoItem[4].Icon.spriteName = "icon_magic";
				infoItem[4].Propert.text = MLocalization.instance.Get("ui_info_10007");
				infoItem[4].LeftVlaue.text = currentDungeonCore.Powerlimit.ToString();
				if(nextDungeonCore != null)
					infoItem[4].RightVlaue.text = nextDungeonCore.Powerlimit.ToString();
				
				
				TimeAndIcon(bc.mBuildingInfo);
			}
			else if(bc.mBuildingInfo.BuildingType == 2 || bc.mBuildingInfo.BuildingType == 12)
			{
				// Rows 0 and 1 are forced visible because type 10 hides row 1 and the same panel
				// is reused for every building.
				infoItem[0].gameObject.SetActive(true);
				//HP
				infoItem[0].Icon.spriteName = "icon_hp";
				infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
				infoItem[0].LeftVlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bc.mBuildingInfo.MonsterID).RoleHp.ToString();
				BuildingInfo nextBi = null;
				// A building whose BuildingRequire is -1 never gets a next level here, whatever
				// the list holds.
				BuildingInfo found = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == bc.mBuildingInfo.BuildingRequire && bc.mBuildingInfo.BuildingRequire != -1);
				if(found != null)
					nextBi = found.getCopy();
				if(nextBi != null)
					infoItem[0].RightVlaue.text = LocalData.mIns.role.Find(p => p.RoleID == nextBi.MonsterID).RoleHp.ToString();
				
				//PRODUCTIVITY
				infoItem[1].gameObject.SetActive(true);
				// ResType 1, 2 and 3 choose the gold, iron and magic icons. Any other value leaves
				// the sprite from the previous Show.
				if(bc.mBuildingInfo.ResType == 1)
				{
					infoItem[1].Icon.spriteName = "icon_gold";
				}
				else if(bc.mBuildingInfo.ResType == 2)
				{
                    infoItem[1].Icon.spriteName = "icon_iron";
				}
				else if(bc.mBuildingInfo.ResType == 3)
				{
                    infoItem[1].Icon.spriteName = "icon_magic";
				}
                infoItem[1].Icon.MakePixelPerfect();
				
				if(bc.mBuildingInfo.BuildingType == 2)
				{
					//PRODUCTIVITY
					infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10008");
					// Type 2 shows production. The recipe whose ProductID equals BuildinglistID
					// supplies the gain for the building's resource, multiplied by 60 for display,
					// so a GoldGain of 5 shows 300.
					OperateRecipe currentOr = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == bc.mBuildingInfo.BuildinglistID);
					if(bc.mBuildingInfo.ResType == 1)
					{
						infoItem[1].LeftVlaue.text = (currentOr.GoldGain * 60).ToString();
					}
					else if(bc.mBuildingInfo.ResType == 2)
					{
						infoItem[1].LeftVlaue.text = (currentOr.IronGain * 60).ToString();
					}
					else if(bc.mBuildingInfo.ResType == 3)
					{
						infoItem[1].LeftVlaue.text = (currentOr.MagicGain * 60).ToString();
					}
					
					if(nextBi != null)
					{
						OperateRecipe nextOr = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == nextBi.BuildinglistID);
						if(bc.mBuildingInfo.ResType == 1)
						{
							infoItem[1].RightVlaue.text = (nextOr.GoldGain * 60).ToString();
						}
						else if(bc.mBuildingInfo.ResType == 2)
						{
							infoItem[1].RightVlaue.text = (nextOr.IronGain * 60).ToString();
						}
						else if(bc.mBuildingInfo.ResType == 3)
						{
							infoItem[1].RightVlaue.text = (nextOr.MagicGain * 60).ToString();
						}
					}
				}
				else if(bc.mBuildingInfo.BuildingType == 12)
				{
					// Type 12 shows capacity instead: ResStorage of the current and next building
					// info, labelled by resource type.
					if(bc.mBuildingInfo.ResType == 1)
					{
                        infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10005");
					}
					else if(bc.mBuildingInfo.ResType == 2)
					{
                        infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10006");
					}
					else if(bc.mBuildingInfo.ResType == 3)
					{
                        infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10007");
					}
					infoItem[1].LeftVlaue.text = bc.mBuildingInfo.ResStorage.ToString();
					if(nextBi != null)
					{
						infoItem[1].RightVlaue.text = nextBi.ResStorage.ToString();
					}
				}
				
				
				
				// Every row's next-value label and arrow are toggled together, including rows this
				// type did not fill.
				if(nextBi != null)
				{
					//PROPERTY ITEM
					foreach(UpgradeItem item in infoItem)
					{
						item.RightVlaue.gameObject.SetActive(true);
						item.ArrowHead.SetActive(true);
					}
					confirmUpgradeSprite.spriteName = "button_common6";
					SetBoxCollider(true);
				}
				else
				{
					foreach(UpgradeItem item in infoItem)
					{
						item.RightVlaue.gameObject.SetActive(false);
						item.ArrowHead.SetActive(false);
					}
					confirmUpgradeSprite.spriteName = "button_common4";
					SetBoxCollider(false);
				}
				
				NextLevelNeed(nextBi, bc.mBuildingInfo);
				TimeAndIcon(bc.mBuildingInfo);
			}
			else if(bc.mBuildingInfo.BuildingType == 10)
			{
				infoItem[0].gameObject.SetActive(true);
				//HP
				infoItem[0].Icon.spriteName = "icon_hp";
				infoItem[0].Propert.text = MLocalization.instance.Get("ui_info_10001");
				infoItem[0].LeftVlaue.text = LocalData.mIns.role.Find(p => p.RoleID == bc.mBuildingInfo.MonsterID).RoleHp.ToString();
				BuildingInfo nextBi = null;
				BuildingInfo found = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == bc.mBuildingInfo.BuildingRequire && bc.mBuildingInfo.BuildingRequire != -1);
				if(found != null)
					nextBi = found.getCopy();
				if(nextBi != null)
					infoItem[0].RightVlaue.text = LocalData.mIns.role.Find(p => p.RoleID == nextBi.MonsterID).RoleHp.ToString();
				
				
				// Type 10 has no second stat. Row 1 is hidden but its icon and label are still
				// reset.
				infoItem[1].gameObject.SetActive(false);
				infoItem[1].Icon.spriteName = "icon_gold";
				infoItem[1].Propert.text = MLocalization.instance.Get("ui_info_10008");
				
				//PROPERTY ITEM
				if(nextBi != null)
				{
					foreach(UpgradeItem item in infoItem)
					{
						item.RightVlaue.gameObject.SetActive(true);
						item.ArrowHead.SetActive(true);
					}
					confirmUpgradeSprite.spriteName = "button_common6";
					SetBoxCollider(true);
				}
				else
				{
					foreach(UpgradeItem item in infoItem)
					{
						item.RightVlaue.gameObject.SetActive(false);
						item.ArrowHead.SetActive(false);
					}
					confirmUpgradeSprite.spriteName = "button_common4";
					SetBoxCollider(false);
				}
				
				NextLevelNeed(nextBi, bc.mBuildingInfo);
				TimeAndIcon(bc.mBuildingInfo);
			}
		}
	}
	
	/// <summary>
	/// The building's icon sprite is applied at native size before the title and the CDtime build
	/// duration are written.
	/// </summary>
	void TimeAndIcon(BuildingInfo bi)
	{
		Icon.spriteName = bi.Icon;
		Icon.MakePixelPerfect();
        if (bi.BuildingType == 10)
        {
            // Type 10 icons are scaled to 75% after MakePixelPerfect, so 128 by 96 becomes 96 by
            // 72.
            Icon.width = (int)(0.75f * Icon.width);
            Icon.height = (int)(0.75f * Icon.height);
        }
		//NAME
		Title.text = MLocalization.instance.Get(bi.BuildingName) + string.Format(MLocalization.instance.Get("ui_select_10001"), bi.BuildingLevel);
		//CD
		StringBuilder resBuilder = new StringBuilder();
		// CDtime seconds are split into days, hours, minutes and seconds. Only nonzero parts are
		// appended, each followed by its localized unit: 3725 gives 1 hour, 2 minutes and 5
		// seconds with no day part, and 0 gives an empty label.
		int Day = System.TimeSpan.FromSeconds(bi.CDtime).Days;
		int Hour = System.TimeSpan.FromSeconds(bi.CDtime).Hours;
		int Minute = System.TimeSpan.FromSeconds(bi.CDtime).Minutes;
		int Second = System.TimeSpan.FromSeconds(bi.CDtime).Seconds;
		if(Day > 0)
		{
			resBuilder.Append(Day).Append(MLocalization.instance.Get("ui_cd_10004"));
		}
		if(Hour > 0)
		{
			resBuilder.Append(Hour).Append(MLocalization.instance.Get("ui_cd_10003"));
		}
		if(Minute > 0)
		{
			resBuilder.Append(Minute).Append(MLocalization.instance.Get("ui_cd_10002"));
		}
		if(Second > 0)
		{
			resBuilder.Append(Second).Append(MLocalization.instance.Get("ui_cd_10001"));
		}
		if(Time != null)
			Time.text = resBuilder.ToString();
	}
	
	/// <summary>
	/// Has the same effect as Close. Its GameObject parameter matches the UIEventListener click
	/// signature.
	/// </summary>
	public void Hide(GameObject go)
	{
		ShowInactive();
	}
	
	public void Close(GameObject go)
	{
		ShowInactive();
	}
	
	/// <summary>
	/// Repeats the next-level lookup and asks localValue.MoneyCanBuild instead of reading the
	/// button state. Types 2, 12 and 10 are also refused while DungeonLevel exceeds the heart
	/// level: DungeonLevel 5 with the heart at level 4 returns false. The heart has no level gate.
	/// </summary>
	private bool CanUpgrade()
	{
		if(mBuildComponent.mBuildingInfo.BuildingType == 4)
		{
			BuildingInfo found = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == mBuildComponent.mBuildingInfo.BuildingRequire && p.BuildingID != -1);
			BuildingInfo nextBi = found != null ? found.getCopy() : null;
			if(nextBi != null
			   && localValue.MoneyCanBuild(mBuildComponent))
			{
				return true;
			}
			else
				return false;
		}
		else if(mBuildComponent.mBuildingInfo.BuildingType == 2
		|| mBuildComponent.mBuildingInfo.BuildingType == 12
			|| mBuildComponent.mBuildingInfo.BuildingType == 10)
		{
			// The heart-level test does not depend on p, so it either blocks the whole search or
			// none of it.
			BuildingInfo found = LocalData.mIns.buildingInfoList.Find(p => (p.BuildingID == mBuildComponent.mBuildingInfo.BuildingRequire && p.BuildingID != -1
																		 && !(mBuildComponent.mBuildingInfo.DungeonLevel > localValue.heartBuilding.BuildingLevel)));
			BuildingInfo nextBi = found != null ? found.getCopy() : null;
			if(nextBi != null)
			{
				if(localValue.MoneyCanBuild(mBuildComponent))
					return true;
				else
					return false;
			}
			else
				return false;
		}
		else
			return false;
	}
	
	/// <summary>
	/// bi decides whether there is a next level at all, while every listed cost is read from
	/// currentBi. When bi is null, mBuildComponent is read instead, so Show must store the
	/// component first.
	/// </summary>
	void NextLevelNeed(BuildingInfo bi, BuildingInfo currentBi = null)
	{
		int index = 0;
		if(bi != null)
		{
			// Level lock for non-heart buildings: the red bar names the required DungeonLevel and
			// confirm is disabled. Costs are skipped, and because index stays 0, every slot is
			// hidden below.
			if(currentBi != null && currentBi.DungeonLevel > localValue.heartBuilding.BuildingLevel && currentBi.BuildingType != 4)
			{
				ShowRedBar.SetActive(true);
				Des.text = string.Format(MLocalization.instance.Get("ui_info_10010"), currentBi.DungeonLevel);
				confirmUpgradeSprite.spriteName = "button_common4";
				SetBoxCollider(false);
			}
			else
			{
				ShowRedBar.SetActive(false);
				//GEM
				if(currentBi.GemRequire > 0)
				{
					Required[index].gameObject.SetActive(true);
					Required[index].icon.spriteName = "icon_gem";
					Required[index].numRequired.text = currentBi.GemRequire.ToString();
					if(localValue.gem >= currentBi.GemRequire)
					{
						Required[index].numRequired.color = Color.white;
					}
					else
					{
						Required[index].numRequired.color = Color.red;
						confirmUpgradeSprite.spriteName = "button_common4";
						SetBoxCollider(false);
					}
					index++;
				}
                //GOLD
                if (currentBi.GoldRequire > 0)
                {
                    Required[index].gameObject.SetActive(true);
                    Required[index].icon.spriteName = "icon_gold";
                    Required[index].numRequired.text = currentBi.GoldRequire.ToString();
                    if (localValue.gold >= currentBi.GoldRequire)
                    {
                        Required[index].numRequired.color = Color.white;
                    }
                    else
                    {
                        Required[index].numRequired.color = Color.red;
                        confirmUpgradeSprite.spriteName = "button_common4";
                        SetBoxCollider(false);
                    }
                    index++;
                }
				//FIRST RESOURCE
				if(currentBi.OreRequire > 0)
				{
					Required[index].gameObject.SetActive(true);
					Required[index].icon.spriteName = "icon_gainiron";
					Required[index].numRequired.text = currentBi.OreRequire.ToString();
					if(localValue.ore >= currentBi.OreRequire)
					{
						Required[index].numRequired.color = Color.white;
					}
					else
					{
						Required[index].numRequired.color = Color.red;
						confirmUpgradeSprite.spriteName = "button_common4";
						SetBoxCollider(false);
					}
					index++;
				}
				//SECOND RESOURCE
				if(currentBi.SpringRequire > 0)
				{
					Required[index].gameObject.SetActive(true);
					Required[index].icon.spriteName = "icon_magic";
					Required[index].numRequired.text = currentBi.SpringRequire.ToString();
					if(localValue.spring >= currentBi.SpringRequire)
					{
						Required[index].numRequired.color = Color.white;
					}
					else
					{
						Required[index].numRequired.color = Color.red;
						confirmUpgradeSprite.spriteName = "button_common4";
						SetBoxCollider(false);
					}
					index++;
				}
			}
		}
		else
		{
			// With no next level, the red bar shows the ui_info_10011 text and confirm is
			// disabled. The heart and the other types take identical steps.
			ShowRedBar.SetActive(true);
			if(mBuildComponent.mBuildingInfo.BuildingType == 4)
			{
				Des.text = MLocalization.instance.Get("ui_info_10011");
				confirmUpgradeSprite.spriteName = "button_common4";
				SetBoxCollider(false);
			}
			else
			{
				Des.text = MLocalization.instance.Get("ui_info_10011");
				confirmUpgradeSprite.spriteName = "button_common4";
				SetBoxCollider(false);
			}
			
		}
		
		// Hides the slots past the last cost written so that values from an earlier Show do not
		// stay visible.
		for(int i = index; i < Required.Length; i++)
		{
			Required[i].gameObject.SetActive(false);
		}	
	}
}
