/*
 * A base for pop-up panels that show and hide by playing the "pubPanel" clip forward or backward,
 * and that own a monster grid sorted through a popup list. A selection change sorts the shared
 * LocalValue.mIns.monsterStorage list, has the grid follow that order through MMtool.MonsterSort
 * and repositions it. Ten frames later it restores horizontal sorting. InitSortToggle must supply
 * mGrid before any sort or reverse. The concrete subclass type decides which guide step starts.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;



public class BaseAnimation : MonoBehaviour
{
		public Animation mAnimation;
		public BoxCollider BaseUpgradeCollider;

		public UILabel currentText;
		public UIPopupList popupList;
	
		[HideInInspector]
		public UIGrid mGrid;

		public  GridCall gridCall;
	
		public delegate bool GridCall ();

		/// <summary>
		/// Makes the first SetCurrentSelection call do nothing except clear this flag.
		/// </summary>
		private bool isStart = true;
	
	
		public void ShowActive ()
		{
				// Starts at a fifth of full size; BaseShowWithNoAnimation instead sets full size
				// and plays nothing.
				mAnimation.gameObject.transform.localScale = Vector3.one / 5;
				gameObject.SetActive(true);
				StartCoroutine(AnimationShow());
		}
	
		public void BaseShowWithNoAnimation ()
		{
				mAnimation.gameObject.transform.localScale = Vector3.one;
				gameObject.SetActive(true);
		}
		
		public void ShowInactive ()
		{
				StartCoroutine(AnimationHide());
		}
	
		public IEnumerator AnimationShow ()
		{
				yield return 1;
				mAnimation ["pubPanel"].speed = 1;
				mAnimation.Play("pubPanel");
		}
	
		public IEnumerator AnimationHide ()
		{
				// Reverse playback: the state is moved to the clip's end and run at speed -1, and
				// the object is deactivated after that many seconds.
				mAnimation ["pubPanel"].time = mAnimation ["pubPanel"].clip.length;
				mAnimation ["pubPanel"].speed = -1;
				mAnimation.Play("pubPanel");
				yield return new WaitForSeconds(mAnimation ["pubPanel"].time);
		
				gameObject.SetActive(false);
		}

		public void SetBoxCollider (bool enabled)
		{
				BaseUpgradeCollider.enabled = enabled;
		}
	
		/// <summary>
		/// 设置当前popUp的值并且排序
		/// </summary>
		public void SetCurrentSelection ()
		{
				if (!isStart) {
						if (popupList != null) {
								// A localized popup holds a key, so the label shows the
								// translation while SortChange switches on the raw key.
								currentText.text = popupList.isLocalized ? MLocalization.instance.Get(popupList.value) : popupList.value;
                                StartCoroutine(SortChange(popupList.value));
                  
						}
                   
				} else {
						isStart = false;
				}
		}
	
		/// <summary>
		/// 参数是popUp的id
		/// </summary>
		/// <param name="popupListValue">Popup list value.</param>
		public IEnumerator SortChange (string popupListValue)
		{
				//排序要等1帧
				yield return null;
				// Each case sorts the shared list with RoleID ascending as the tie-breaker. Level
				// sorts ascending and every other key descending through the negated difference.
				// For example, in ui_monster_10034, HP 80 against 50 returns -30, so the 80-HP
				// monster comes first. An unmatched key leaves the list as it was but still
				// repositions.
				switch (popupListValue) {
				case "ui_monster_10031":
						//level,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								if (x.Level == y.Level) {
										return x.role.RoleID - y.role.RoleID;
								}
								return x.Level - y.Level;
						});
						break;
				case "ui_monster_10032":
						//rank,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								if (x.role.RoleRank == y.role.RoleRank) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -(x.role.RoleRank - y.role.RoleRank);
						});
						break;
				case "ui_monster_10033":
						//homeid,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								if (x.roleValue.homeID == y.roleValue.homeID) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -(x.roleValue.homeID - y.roleValue.homeID);
						});
						break;
				case "ui_monster_10034":
						//hp,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								int hpMinus = x.MonsterHp() - y.MonsterHp();
								if (hpMinus == 0) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -hpMinus;
						});
						break;
				case "ui_monster_10035":
						//atk,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								int atkMinus = x.MonsterAtk()   - y.MonsterAtk();
								if (atkMinus == 0) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -atkMinus;
						});
						break;
				case "ui_monster_10036":
						//def,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								int defMinus = x.MonsterDef() - y.MonsterDef();
								if (defMinus == 0) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -defMinus;
						});
						break;
				case "ui_monster_10037":
						//produce,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								int proMinus = x.MonsterProduce() - y.MonsterProduce();
								if (proMinus == 0) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -proMinus;
						});
						break;
				case "ui_monster_10038":
						//Research,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								int resMinus = x.MonsterResearch() - y.MonsterResearch();
								if (resMinus == 0) {
										return x.role.RoleID - y.role.RoleID;
								}
								return -resMinus;
						});
						break;
				case "ui_monster_10039":
						//Creation,id
						LocalValue.mIns.monsterStorage.Sort((x, y) => {
								int creMinus = x.MonsterCreation() - y.MonsterCreation();
								if (creMinus == 0)
										return x.role.RoleID - y.role.RoleID;
								return -creMinus;
						});
						break;
				}
				// MMtool.MonsterSort is used only for this reposition; ChangeGridDeafultSort later
				// swaps the grid back to UIGrid.SortHorizontal.
				mGrid.onCustomSort = MMtool.MonsterSort;
				yield return new WaitForSeconds(0.21f);
				//当怪物排序的时候要reposition grid
				GridReposition();
				RecordOnCustomSort = mGrid.onCustomSort;

					
				// The guide ID passed to MissionManager with this grid is chosen by the concrete
				// subclass; any other subclass starts no guide.
				if (this is MonsterPubManager) {
						MissionManager.mIns.GuideSetFirst(mGrid.transform, "1021", delegate(Guide val) {
						});
				} else if (this is MonsterUpgradePanelManager) {
						MissionManager.mIns.GuideSetFirst(mGrid.transform, "1023", delegate(Guide val) {

						});
				} else if (this is MineralWorkManage) {
						MissionManager.mIns.GuideSetFirst(mGrid.transform, "1016", delegate(Guide val) {

						});
				}
				
			StartCoroutine(ChangeGridDeafultSort());
		}

		/// <summary>
		/// The comparer the grid used for the last sort or reverse, saved before the grid goes back
		/// to horizontal sorting.
		/// </summary>
		public BetterList <Transform>.CompareFunc RecordOnCustomSort;
	
		/// <summary>
		/// 重新排序
		/// </summary>
		public void GridReposition ()
		{
				if (mGrid) {
						mGrid.repositionNow = true;
				}
		}
	
		/// <summary>
		/// 逆序
		/// </summary>
		public void Reversed ()
		{
				mGrid.onCustomSort = MMtool.MonsterSort;
				// Reverses whatever order the list holds now, so two calls restore the previous
				// order.
				LocalValue.mIns.monsterStorage.Reverse();

				GridReposition();
				RecordOnCustomSort = mGrid.onCustomSort;
				StartCoroutine(ChangeGridDeafultSort());
		}
	

		public IEnumerator ChangeGridDeafultSort ()
		{
				// Each of these ten yields holds the coroutine for one frame, letting the pending
				// reposition run with the monster comparer before that comparer is swapped out.
				yield return 0;
				yield return 1;
				yield return 2;
				yield return 3;
				yield return 4;
				yield return 5;
				yield return 7;
				yield return 8;
				yield return 9;
				yield return 10;
				mGrid.onCustomSort = UIGrid.SortHorizontal;
				// If the panel's clip area no longer overlaps the scroll view's content bounds,
				// the view is scrolled back to its start.
				if (!mGrid.transform.parent.GetComponent<UIPanel>().ClipBounds().Intersects(mGrid.transform.parent.GetComponent<UIScrollView>().bounds)) {
						mGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
				}
		}
	
		public void InitSortToggle (ref UIGrid grid)
		{
				mGrid = grid;
		}

		public void OnDrawGizmos ()
		{
		}
}
