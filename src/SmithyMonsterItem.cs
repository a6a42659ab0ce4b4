/*
 * Handles dragging and clicking monster cards in the smithy's team selection. A storage card may
 * join the team only if MonsterCanEaten approves it; otherwise dialog 10029 is shown. A team card
 * is moved back to storage. These moves are allowed only while smithManage permits swapping and
 * its operating panel is visible. Outside selection mode, a click instead records the monster's
 * home and starts the smithy operation.
 */
using UnityEngine;

public class SmithyMonsterItem : UpgradeMonsterItem {

	#region 继承函数
	public override void Init (ref BuildingInfo r)
	{
		base.Init (ref r);
	}

	public override void Init ()
	{
		base.Init ();
	}

	public override void OnDragStart()
	{
		// Ignores the drag if the item is disabled or if a touch is already being tracked.
		if(!enabled || mTouchID != int.MinValue)return; 
		
		if (restriction != Restriction.None)
		{
			// A horizontal restriction needs the total drag to be at least as wide as it is tall.
			// A vertical restriction needs the reverse.
			if (restriction == Restriction.Horizontal)
			{
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				if (Mathf.Abs(totalDelta.x) < Mathf.Abs(totalDelta.y)) return;
			}
			else if (restriction == Restriction.Vertical)
			{
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				if (Mathf.Abs(totalDelta.x) > Mathf.Abs(totalDelta.y)) return;
			}
			else if (restriction == Restriction.PressAndHold)
			{
				// Press-and-hold starts the drag only after the press has lasted at least one
				// second.
				if (mPressTime + 1f > RealTime.time) return;
			}
		}

		// 拖动位置
		if(smithManage.CanSwapMonster () && smithManage.OperatingButtom.activeSelf)
		{
			if(mBuildingInfo == null)
				return;
			// 仓库中的怪物拖动进入上阵位置
			if(heroItemType == HeroItemType.Storage)
			{
				if(MMtool.MonsterCanEaten (mBuildingInfo))
				{
					base.OnDragStart ();
				}
				else
				{
					DialogController.mIns.DialogControllerShow (10029, null, null, null, 0, ItemType.Gem);
				}
			}
			else
			{
				base.OnDragStart ();
			}
		}
	}

	public override void OnClick ()
	{
		if(smithManage.CanSwapMonster () && smithManage.OperatingButtom.activeSelf)
		{
			if(mBuildingInfo == null)
				return;

			// 仓库中的怪物拖动进入上阵位置
			if(heroItemType == HeroItemType.Storage)
			{
				if(MMtool.MonsterCanEaten (mBuildingInfo))
				{
					// 寻找是否有空位置
					UpgradeMonsterItem findEmpty = m_list.Find(p=>p.mBuildingInfo==null);
					// When no slot is free, the click does nothing.
					if(findEmpty != null)
					{
						// Registers the monster, gives it the empty slot's position, and swaps its
						// info into that slot.
						ListADD(ref mBuildingInfo);
						mBuildingInfo.roleValue.SetPos(findEmpty.mPlace);
						MMtool.Swap(ref mBuildingInfo, ref findEmpty.mBuildingInfo);
						GameObject item = Instantiate(gameObject) as GameObject;
						item.transform.position = transform.position;
						item.transform.parent = HeroDragDropRoot.root;
						item.transform.localRotation = Quaternion.identity;
						item.transform.localScale = Vector3.one;
						
						// A copy of this card flies to the slot over 1 second, and
						// PerformanceOnClickToTeam receives the slot and the copy as it finishes.
						// The original card is destroyed right away.
						iTween.MoveTo(item,iTween.Hash(
							new object[]{"position", findEmpty.transform.position,
								"islocal", false,
								"time", 1,
								"oncomplete", "PerformanceOnClickToTeam",
								"oncompleteparams", new GameObject[]{findEmpty.gameObject, item}}));
						Destroy(this.gameObject);
						
						GridRefresh();
					}
				}
				else
				{
					DialogController.mIns.DialogControllerShow (10029, null, null, null, 0, ItemType.Gem);
				}
			}
			else if(heroItemType == HeroItemType.Team)
			{
				// Clones the card into storage and wires the clone with the same list delegates,
				// storage references and team list. Without these the clone could not move back
				// into the team later.
				GameObject clone = NGUITools.AddChild(storageTransform.gameObject, this.gameObject);
				clone.transform.position = transform.position;
				clone.transform.localRotation = transform.localRotation;
				clone.transform.localScale = transform.localScale;
				SmithyMonsterItem item = clone.GetComponent<SmithyMonsterItem>();
				item.recordHeroItem = this;
				// The swap gives this slot's info to the clone. ListRemove then takes that monster
				// off the team list.
				MMtool.Swap(ref item.mBuildingInfo, ref mBuildingInfo);
				item.ListADD = ListADD;
				item.ListRemove = ListRemove;
				item.GridRefresh = GridRefresh;
				item.storageTransform = storageTransform;
				item.storageScrollView = storageScrollView;
				item.m_list = m_list;
				item.SetToStorageGrid();
				// Resets and re-initialises this team slot, which now holds the clone's former
				// info.
				RestDeafult();
				item.HeroOnStart();
				item.infoButton.SetActive(true);
				Init();
				ListRemove(ref item.mBuildingInfo);
				item.InsideInit();
				GridRefresh();
			}
		}
		else
		{
			smithManage.RecordMonsterHome ();
			StartCoroutine(smithManage.Operating ());
		}
	}

	public override void Info ()
	{
		smithManage.Hide ();
		// Opens the info panel in selection mode while the operating panel is visible, and in main
		// mode otherwise.
		if(smithManage.OperatingButtom.activeSelf)
		{
			monsterInfoPanel.ShowFromMonsterWorkingSlectMonster (ref mBuildingInfo, smithManage);
		}
		else
		{
			monsterInfoPanel.ShowFromMonsterWorkingMain (ref mBuildingInfo, smithManage);
		}

	}
	#endregion
}
