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
		if(!enabled || mTouchID != int.MinValue)return; 
		
		if (restriction != Restriction.None)
		{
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
					if(findEmpty != null)
					{
						ListADD(ref mBuildingInfo);
						mBuildingInfo.roleValue.SetPos(findEmpty.mPlace);
						MMtool.Swap(ref mBuildingInfo, ref findEmpty.mBuildingInfo);
						GameObject item = Instantiate(gameObject) as GameObject;
						item.transform.position = transform.position;
						item.transform.parent = HeroDragDropRoot.root;
						item.transform.localRotation = Quaternion.identity;
						item.transform.localScale = Vector3.one;
						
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
				GameObject gameObject = NGUITools.AddChild(storageTransform.gameObject, this.gameObject);
				gameObject.transform.position = transform.position;
				gameObject.transform.localRotation = transform.localRotation;
				gameObject.transform.localScale = transform.localScale;
				SmithyMonsterItem component = gameObject.GetComponent<SmithyMonsterItem>();
				component.recordHeroItem = this;
				MMtool.Swap(ref component.mBuildingInfo, ref mBuildingInfo);
				component.ListADD = ListADD;
				component.ListRemove = ListRemove;
				component.GridRefresh = GridRefresh;
				component.storageTransform = storageTransform;
				component.storageScrollView = storageScrollView;
				component.m_list = m_list;
				component.SetToStorageGrid();
				RestDeafult();
				component.HeroOnStart();
				component.infoButton.SetActive(true);
				Init();
				ListRemove(ref component.mBuildingInfo);
				component.InsideInit();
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
