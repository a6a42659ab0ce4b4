/*
 * Implements a drag-and-drop hero slot on top of NGUI's UIDragDropItem. Init fills the level, icon
 * and rank sprites, and it points Storage items at the grid and scroll view of whichever
 * controller matches HeroCastleStateController's castleState: HeroStorageListManage for None, or
 * the evolution and skill-upgrade controllers. Dragging a Button slot clones it, moves the
 * RoleValue into the clone and empties the slot. On release, the RoleValue is swapped with a
 * Button slot under the pointer, or the item returns to the storage grid. In the Evolution and
 * SkillUpgrade states, a click moves the item between the storage grid and a one-slot team grid on
 * the next frame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Allows drag & drop functionality to be applied to any 2D or 3D object.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Hero Item")]
public class HeroItem : UIDragDropItem
{
  /// <summary>
  /// Button items are cloned when dragged, Storage items move themselves, and ResetItem turns an
  /// item into a Team item.
  /// </summary>
  public HeroItemType heroItemType = HeroItemType.Storage;
  public TweenColor tweenColor;

  public UILabel lv;
  public UISprite icon;
  public UISprite lvBack;

  public UISprite spriteDefaultBack;
  public UISprite spriteHighlightBack;

  public UIToggle toggle;

  public bool canDrag = true;

  public int number;
  /// <summary>
  /// In the None state, a Button slot accepts a drop only when this equals HeroStorageListManage's
  /// Team.
  /// </summary>
  public int Team;
  public RoleValue rv;
  public Role role;

  /// <summary>
  /// Set on a drag clone to the Button slot it came from; used to hand a displaced RoleValue back
  /// to that slot.
  /// </summary>
  HeroItem recordHeroItem;
  bool isSelected = false;

  /// <summary>
  /// Also called directly through HeroOnStart on a new clone, so this handler and the base setup
  /// are in place before its drag begins.
  /// </summary>
  void Start() {
    base.Start();
    EventDelegate.Add(toggle.onChange, Toggle);
  }

	public void Init(ref RoleValue r){

    // Every branch below may write to mDragScrollView, so one is found or added first.
    if (mDragScrollView == null) {
      if (this.gameObject.GetComponent<UIDragScrollView> () == null) {
        mDragScrollView = this.gameObject.AddComponent ("UIDragScrollView") as UIDragScrollView;
      } else {
        mDragScrollView = this.GetComponent<UIDragScrollView> ();
      }
    }

    rv = r;

    if (r != null) {
      role = LocalData.mIns.role.Find (p => p.RoleID == rv.TypeID).getCopy();
      lv.gameObject.SetActive (true);
      lv.text = "Lv." + rv.Level.ToString();
      icon.gameObject.SetActive (true);
      icon.spriteName = role.RoleIconRes;
      icon.MakePixelPerfect ();

      // Shrinks the pixel-perfect size to 80%, truncating. For example, a width of 101 gives
      // (int)80.8 = 80.
      icon.width = (int)(icon.width * 0.8f);
      icon.height = (int)(icon.height * 0.8f);

      lvBack.gameObject.SetActive (true);
      lvBack.spriteName = "icon_herorank"+role.RoleRank;

      gameObject.SetActive(true);

      // Button slots use the toggle and never scroll. Storage items take their return parent and
      // scroll view from the controller for the current castleState, and stay unchanged in any
      // other state.
      if (HeroItemType.Button == heroItemType) {
        toggle.enabled = true;
        mDragScrollView.enabled = false;
      } else if (HeroItemType.Storage == heroItemType) {
        mDragScrollView.enabled = false;
        if (CastleState.None == HeroCastleStateController.mIns.castleState) {
          mParent = HeroStorageListManage.mIns.storageGrid.transform;
          mDragScrollView.scrollView = HeroStorageListManage.mIns.scrollView;
        } else if (HeroCastleStateController.mIns.castleState == CastleState.Evolution) {
          mParent = HeroEvolutionController.mIns.storageGrid.transform;
          mDragScrollView.scrollView = HeroEvolutionController.mIns.scrollView;
        } else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade) {
          mParent = HeroSkillUpgradeController.mIns.storageGrid.transform;
          mDragScrollView.scrollView = HeroSkillUpgradeController.mIns.scrollView;
        }
      }
    } else {
      role = null;
      lv.gameObject.SetActive (false);
      icon.gameObject.SetActive (false);
      lvBack.gameObject.SetActive (false);

      if (HeroItemType.Button == heroItemType) {
        toggle.enabled = false;
        if (mDragScrollView != null) {
          mDragScrollView.enabled = false;
        }
      }
    }
	}

  /// <summary>
  /// Turns the item into an empty slot with the default back showing. Button slots also reset their
  /// toggle and pressed scale.
  /// </summary>
  public void Init(){
    rv = null;
    role = null;

    lv.gameObject.SetActive (false);
    icon.gameObject.SetActive (false);
    lvBack.gameObject.SetActive (false);

    spriteDefaultBack.gameObject.SetActive (true);
    spriteDefaultBack.enabled = true;
    spriteHighlightBack.gameObject.SetActive (false);

    if (HeroItemType.Button == heroItemType) {
      RestDeafult ();

      toggle.enabled = false;
      if (mDragScrollView != null) {
        mDragScrollView.enabled = false;
      }
    }
  }

  public void DisableCollider(){
    gameObject.SetActive (true);
    collider.enabled = false;
  }

  void SetItem(HeroItemType heroItemType){
    this.heroItemType = heroItemType;
  }

  public void RestDeafult(){
    
    // Looks up its own UIToggle rather than using the toggle field.
    UIToggle toggle = GetComponent<UIToggle> ();

    if (toggle != null) {
      toggle.value = false;
    }
    
    UIButtonScale buttonScale = GetComponent<UIButtonScale> ();
    
    if (buttonScale != null) {
      // Sends a released press so a slot left pressed by a drag returns to its normal scale.
      buttonScale.SendMessage ("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }
  }

  void OnDragStart ()
  {
    // Empty or locked items never drag. A touch ID other than int.MinValue means a drag is already
    // running.
    if (rv == null || !canDrag) {
      return;
    }

    if (!enabled || mTouchID != int.MinValue)
      return;

    if (restriction!= Restriction.None)
    {
      if (restriction == Restriction.Horizontal)
      {
        Vector2 totalDelta = UICamera.currentTouch.totalDelta;
        if (Mathf.Abs(totalDelta.x) < Mathf.Abs(totalDelta.y)) return;
      }
      else if (restriction == Restriction.Vertical)
      {
        Vector2 totalDelta = UICamera.currentTouch.totalDelta;
        // Mostly horizontal moves are rejected only while the scroll view is enabled, leaving them
        // to the scroll view.
        if (mDragScrollView.enabled == true && Mathf.Abs(totalDelta.x) > Mathf.Abs(totalDelta.y)) return;
      }
      else if (restriction == Restriction.PressAndHold)
      {
        // Press-and-hold needs at least one second between press and drag.
        if (mPressTime + 1f > RealTime.time) return;
      }
    }
    if (HeroItemType.Button == heroItemType) {
      // The clone is created under the same parent with the same local position, rotation and
      // scale, and takes the source's UIButtonColor default color.
      GameObject clone = NGUITools.AddChild(transform.parent.gameObject, gameObject);

      clone.transform.localPosition = transform.localPosition;
      clone.transform.localRotation = transform.localRotation;
      clone.transform.localScale = transform.localScale;

      UIButtonColor bc = clone.GetComponent<UIButtonColor>();
      if (bc != null) {
        bc.defaultColor = this.GetComponent<UIButtonColor>().defaultColor;
      }

      // Releases the press on this slot and retargets the current touch, so the remaining drag
      // events reach the clone.
      UICamera.Notify(UICamera.currentTouch.pressed, "OnPress", false);
      UICamera.currentTouch.pressed = clone;
      UICamera.currentTouch.dragged = clone;

      HeroItem item = clone.GetComponent<HeroItem>();
      item.recordHeroItem = this;

      // After this, the clone carries the hero, and Init() below leaves this slot empty.
      MMtool.Swap(ref item.rv, ref rv);

      item.HeroOnStart();
      item.HeroOnDragDropStart();
      Init();
    } else {
      OnDragDropStart();
    }
  }

  public void HeroOnStart(){
    Start ();
  }

  public void HeroOnDragDropStart(){
    OnDragDropStart ();
  }

  /// <summary>
  /// Makes this a Storage item: it moves itself instead of cloning, is restricted vertically,
  /// returns to the current controller's storage grid, and scrolls with its view again.
  /// </summary>
  public void SetToStorageGrid(){
    this.cloneOnDrag = false;
    heroItemType = HeroItemType.Storage;
    this.restriction = Restriction.Vertical;
    if (CastleState.None == HeroCastleStateController.mIns.castleState) {
      mParent = HeroStorageListManage.mIns.storageGrid.transform;
      mDragScrollView.scrollView = HeroStorageListManage.mIns.scrollView;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.Evolution) {
      mParent = HeroEvolutionController.mIns.storageGrid.transform;
      mDragScrollView.scrollView = HeroEvolutionController.mIns.scrollView;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade) {
      mParent = HeroSkillUpgradeController.mIns.storageGrid.transform;
      mDragScrollView.scrollView = HeroSkillUpgradeController.mIns.scrollView;
    }
    if (mDragScrollView != null) {
      mDragScrollView.enabled = true;
    }
  }

  /// <summary>
  /// Records the touch, remembers the parent and grid, and moves the item under the current
  /// controller's heroDragDropRoot with z set to 0. It stops position tweens and springs, then has
  /// the old grid reposition to close the gap.
  /// </summary>
  protected override void OnDragDropStart ()
  {

    if (mDragScrollView != null) mDragScrollView.enabled = false;

    // Disable the collider so that it doesn't catch mouse events
    if (mCollider != null) mCollider.enabled = false;

    mTouchID = UICamera.currentTouchID;
    mParent = mTrans.parent;
    mRoot = NGUITools.FindInParents<UIRoot>(mParent);
    mGrid = NGUITools.FindInParents<MMUIGrid>(mParent);
    if (CastleState.None == HeroCastleStateController.mIns.castleState) {

      mTrans.parent = HeroStorageListManage.mIns.heroDragDropRoot;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.Evolution) {

      mTrans.parent = HeroEvolutionController.mIns.heroDragDropRoot;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade) {

      mTrans.parent = HeroSkillUpgradeController.mIns.heroDragDropRoot;
    }
    Vector3 pos = mTrans.localPosition;
    pos.z = 0f;
    mTrans.localPosition = pos;

    // Disable the spring and draggable components
    TweenPosition tp = GetComponent<TweenPosition>();
    if (tp != null) tp.enabled = false;

    SpringPosition sp = GetComponent<SpringPosition>();
    if (sp != null) sp.enabled = false;
    // Re-parent the item
    NGUITools.MarkParentAsChanged(gameObject);
    if (mGrid != null) mGrid.repositionNow = true;
  }

  protected override void OnDragDropRelease (GameObject surface)
  {
    mTouchID = int.MinValue;
    // Re-enable the collider
    if (mCollider != null) mCollider.enabled = true;

    HeroItem item = surface ? surface.GetComponent<HeroItem>() : null;
    // Case one: a Storage item is dropped on a Button slot that accepts it; in the None state, the
    // slot's Team must match. The slot shows this hero. If the slot was empty, this item is now
    // empty and is destroyed; otherwise it carries the displaced hero back to the storage grid.
    if (item != null && HeroItemType.Button == item.heroItemType && (CastleState.None != HeroCastleStateController.mIns.castleState || 
      CastleState.None == HeroCastleStateController.mIns.castleState && item.Team == HeroStorageListManage.mIns.Team) && heroItemType == HeroItemType.Storage) {

      MMtool.Swap(ref rv, ref item.rv);

      item.Init(ref item.rv);

      if (null == rv) {
        UpdateState();
        // Destroy takes effect after the frame, so the shared tail below still runs on this item.
        Destroy (gameObject);
      } else {
        SetToStorageGrid();
        Init (ref rv);
        mTrans.parent = mParent;
        RestDeafult();
      }
    } else if (item != null && HeroItemType.Button == item.heroItemType && (CastleState.None != HeroCastleStateController.mIns.castleState || 
      CastleState.None == HeroCastleStateController.mIns.castleState && item.Team == HeroStorageListManage.mIns.Team) && HeroItemType.Button == heroItemType) {

      // Case two: a Button clone is dropped on a Button slot.
      MMtool.Swap(ref rv, ref item.rv);

      item.Init (ref item.rv);
      Init (ref rv);
      // If the target slot was empty, the clone is not needed.
      if (null == rv) {
        Destroy (gameObject);
      } else {
        // The source slot was emptied at drag start. It receives the displaced hero while the
        // clone slides to it for 0.2 seconds, and RecordHeroItemInit then redraws the slot and
        // removes the clone.
        MMtool.Swap(ref rv, ref recordHeroItem.rv);
        iTween.MoveTo (gameObject, iTween.Hash ("position", recordHeroItem.gameObject.transform.position,
         "time", 0.2f, "Oncomplete", "RecordHeroItemInit"));
      }
    } else {
      // Any other drop, including a Button clone dropped off a slot, sends the item to the storage
      // grid as a Storage item.
      Debug.Log("加入到仓库");
      SetToStorageGrid();
      Init (ref rv);
      mTrans.parent = mParent;
      RestDeafult();
    }

    // Re-reads the parent and grid from where the item ended up, so the right grid repositions and
    // the right controller is updated.
    mParent = mTrans.parent;
    mGrid = NGUITools.FindInParents<MMUIGrid>(mParent);

    mDragScrollView.enabled = true;

    // Re-parent the item
    NGUITools.MarkParentAsChanged(gameObject);
    if (mGrid != null) mGrid.repositionNow = true;

    UpdateState ();
  }

  /// <summary>
  /// In Evolution and SkillUpgrade, the controller also recomputes its own state before updating
  /// its scroll view.
  /// </summary>
  void UpdateState(){
    if (CastleState.None == HeroCastleStateController.mIns.castleState) {
      HeroStorageListManage.mIns.UpdateDragScrollViewState();
    } else if (HeroCastleStateController.mIns.castleState == CastleState.Evolution) {
      HeroEvolutionController.mIns.UpdateEvolutionState();
      HeroEvolutionController.mIns.UpdateDragScrollViewState();
    } else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade) {
      HeroSkillUpgradeController.mIns.UpdateSkillUpgradeState();
      HeroSkillUpgradeController.mIns.UpdateDragScrollViewState();
    }
  }

  /// <summary>
  /// Named as the completion callback in the iTween hash built in OnDragDropRelease.
  /// </summary>
  public void RecordHeroItemInit(){
    recordHeroItem.Init (ref recordHeroItem.rv);

    Destroy (gameObject);
  }

  /// <summary>
  /// Places the item under mParent as a Team item and stops its movement components.
  /// </summary>
  void ResetItem() {
    transform.parent = mParent;
    heroItemType = HeroItemType.Team;

    ResetItween ();
    NGUITools.MarkParentAsChanged(gameObject);
  }

  void ResetItween(){
    mDragScrollView.enabled = false;

    TweenPosition tp = GetComponent<TweenPosition>();
    if (tp != null) tp.enabled = false;
    
    SpringPosition sp = GetComponent<SpringPosition>();
    if (sp != null) sp.enabled = false;
  }
  
  public void OnClick()
  {
    // In the None state, a hero is shown in CompDetailGridContoller, with only the role reference
    // filled, and in the storage list's HeroInfo panel.
    if (rv != null && CastleState.None == HeroCastleStateController.mIns.castleState) {
      Map map = null;
      BuildComponent buildComponent = null;
      RoleValue roleValue = rv;
      BuildingInfo buildingInfo = null;
      CompDetailGridContoller.mIns.Show (ref map, ref buildComponent, ref roleValue, ref buildingInfo);
      HeroStorageListManage.mIns.heroInfo.Show (ref rv);
    }

    if (CastleState.Evolution == HeroCastleStateController.mIns.castleState || CastleState.SkillUpgrade == HeroCastleStateController.mIns.castleState) {
      StartCoroutine (DelayOnclick ());
    }
  }

  IEnumerator DelayOnclick(){

    // Yields one frame, so the move happens after the current click has been handled.
    yield return 1;

    // From the evolution storage grid while nothing is selected: the team slot's current child is
    // destroyed and this item takes its place. Detaching first makes the grid drop the child at
    // once, even though Destroy is delayed.
    if (HeroCastleStateController.mIns.castleState == CastleState.Evolution && transform.parent == HeroEvolutionController.mIns.storageGrid.transform && !HeroEvolutionController.mIns.isSelected) {
      if (HeroEvolutionController.mIns.teamGrid.transform.GetChild (0) != null) {
        GameObject go = HeroEvolutionController.mIns.teamGrid.transform.GetChild (0).gameObject;
        HeroEvolutionController.mIns.teamGrid.transform.DetachChildren ();
        if (go != null) {
          Destroy (go);
        }
      }
      mParent = HeroEvolutionController.mIns.teamGrid.transform;
      ResetItem ();
      HeroEvolutionController.mIns.ResetGrid ();
      UpdateState ();
      HeroEvolutionController.mIns.isSelected = true;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.Evolution && transform.parent == HeroEvolutionController.mIns.teamGrid.transform && HeroEvolutionController.mIns.isSelected) {
      mParent = HeroEvolutionController.mIns.storageGrid.transform;
      transform.parent = mParent;
      this.heroItemType = HeroItemType.Storage;
      ResetItween ();
      NGUITools.MarkParentAsChanged(gameObject);

      if (HeroEvolutionController.mIns.teamGrid.transform.childCount < 1) {
        GameObject clone = NGUITools.AddChild(HeroEvolutionController.mIns.teamGrid.transform.gameObject, gameObject);
        UIButtonColor bc = clone.GetComponent<UIButtonColor>();
        if (bc != null) {
          bc.defaultColor = this.GetComponent<UIButtonColor>().defaultColor;
        }
        HeroItem item = clone.GetComponent<HeroItem>();
        item.heroItemType = HeroItemType.Team;
        item.Init();
      }

      HeroEvolutionController.mIns.ResetGrid ();
      UpdateState ();
      HeroEvolutionController.mIns.isSelected = false;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade && transform.parent == HeroSkillUpgradeController.mIns.storageGrid.transform && !HeroSkillUpgradeController.mIns.isSelected) {
      if (HeroSkillUpgradeController.mIns.teamGrid.transform.GetChild (0) != null) {
        GameObject go = HeroSkillUpgradeController.mIns.teamGrid.transform.GetChild (0).gameObject;
        HeroSkillUpgradeController.mIns.teamGrid.transform.DetachChildren ();
        if (go != null) {
          Destroy (go);
        }
      }
      mParent = HeroSkillUpgradeController.mIns.teamGrid.transform;
      ResetItem ();
      HeroSkillUpgradeController.mIns.ResetGrid ();
      UpdateState ();
      HeroSkillUpgradeController.mIns.isSelected = true;
    } else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade && transform.parent == HeroSkillUpgradeController.mIns.teamGrid.transform && HeroSkillUpgradeController.mIns.isSelected) {
      mParent = HeroSkillUpgradeController.mIns.storageGrid.transform;
      transform.parent = mParent;
      this.heroItemType = HeroItemType.Storage;
      ResetItween ();
      NGUITools.MarkParentAsChanged(gameObject);

      if (HeroSkillUpgradeController.mIns.teamGrid.transform.childCount < 1) {
        GameObject clone = NGUITools.AddChild(HeroSkillUpgradeController.mIns.teamGrid.transform.gameObject, gameObject);
        UIButtonColor bc = clone.GetComponent<UIButtonColor>();
        if (bc != null) {
          bc.defaultColor = this.GetComponent<UIButtonColor>().defaultColor;
        }
        HeroItem item = clone.GetComponent<HeroItem>();
        item.heroItemType = HeroItemType.Team;
        item.Init();
      }

      HeroSkillUpgradeController.mIns.ResetGrid ();
      UpdateState ();
      HeroSkillUpgradeController.mIns.isSelected = false;
    }
  }

  /// <summary>
  /// Storage items are removed when disabled; other types revert to empty slots.
  /// </summary>
  void OnDisable(){
    if (heroItemType == HeroItemType.Storage) {
      Destroy (gameObject);
    } else {
      Init ();
    }
  }
 
  /// <summary>
  /// While the toggle is on, the color tween runs; when off, it stops at white.
  /// </summary>
  void Toggle(){
    if (toggle.value) {
      tweenColor.enabled = true;
    } else {
      tweenColor.value = Color.white;
      tweenColor.enabled = false;
    }
  }
}
