/*
 * Marks an object as the target of a tutorial step. When the mission manager announces a mission
 * whose game-state key and trigger condition match this component, it remembers that mission,
 * optionally pans the camera, and after a delay shows the arrow and moves the collider to the
 * tutorial layer. When that same mission completes, it restores the layer, hides the arrow,
 * destroys the extra object and gives back drag behaviour, which Start suspends. Handlers are
 * subscribed in Start and removed on completion when isDestroy is set, or in OnDestroy.
 */
using UnityEngine;

/// <summary> 指引 </summary>
public class Guide : ConditionTrigger {
    /// <summary>
    /// A value of 0 means unset: Start and SetMCollier capture the collider's layer only while this
    /// is 0, so a non-zero inspector value wins.
    /// </summary>
    public int originLayer;
    /// <summary>
    /// The mission this guide is showing, or null when idle; OnMissionComplete compares it by
    /// reference.
    /// </summary>
    MissionValue missionValue;
    public CameraType cameraType = CameraType.Camera3D;
    public Collider mCollider;
    public int offsetY = 40;
    public float delayShowTime;
    public bool isMoveCamera = true;
    public bool isDestroy = true;
    UIDragScrollView mUIDragScrollView;
    UIDragDropItem mUIDragDropItem;
    UIDragDropItem.Restriction mRestriction;
    public int rotate;
    public GameObject otherShowGameObject;
    public bool isSelfAdd = true;

    void Start() {
        if (mCollider == null) {
            mCollider = gameObject.GetComponent<Collider>();
        }
        if (mCollider && originLayer == 0) {
            originLayer = mCollider.gameObject.layer;
        }
        MissionManager.mIns.OnMissionAdd += OnMissionAdd;
        MissionManager.mIns.OnMissionComplete += OnMissionComplete;
        // Handles a mission that was already active before the subscription; with isSelfAdd false,
        // only later add events can start the guide.
        if (LocalValue.mIns.missionValue.Count > 0 && isSelfAdd) {
            OnMissionAdd(LocalValue.mIns.missionValue[0]);
        }
        mUIDragScrollView = transform.GetComponent<UIDragScrollView>();
        if (mUIDragScrollView) {
            mUIDragScrollView.enabled = false;
        }
        mUIDragDropItem = transform.GetComponent<UIDragDropItem>();
        if (mUIDragDropItem) {
            mRestriction = mUIDragDropItem.restriction;
            mUIDragDropItem.restriction = UIDragDropItem.Restriction.PressAndHold;
        }
    }
    void OnMissionComplete(MissionValue mv) {
        if (mv == missionValue) {
            missionValue = null;
            ChangeToOriginLayer();
            ArrowController.mIns.Hide();
            if (otherShowGameObject) {
                Destroy(otherShowGameObject);
            }
        }
    }
    void OnMissionAdd(MissionValue mv) {
        // "-1" accepts any state; otherwise "gameState,guideState" must match exactly, e.g. states
        // 2 and 5 need "2,5". A null mv skips this check.
        if (mv != null && mv.mission.GameState != "-1") {
            string t = ((int)LocalValue.mIns.gameState) + "," + ((int)LocalValue.mIns.guideState);
            if (t != mv.mission.GameState) { return; }
        }
        if (MissionManager.mIns.CheckIsCurrentMissionTrigger(conditionType, param, mv)) {
            missionValue = mv;
            if (isMoveCamera) {
                MyTBPan.mIns.CameraMoveTo(ArrowController.mIns.ChangeV3ToCamera(transform.position, cameraType), gameObject);
            } else {
                OnMoveCameraComplete();
            }
        }
    }
    void OnMoveCameraComplete() {
        // OnDisable cancels this pending call, so a guide disabled during the delay shows nothing.
        Invoke("YieldShow", delayShowTime);
    }
    void YieldShow() {
        // A mission completed during the delay leaves nothing to show.
        if (missionValue == null) {
            return;
        }
        if (otherShowGameObject) {
            otherShowGameObject.SetActive(true);
        }
        ArrowController.mIns.Show(transform.position, 0, offsetY, cameraType, rotate);
        ChangeToTutorialLayer();
    }
    void ChangeToTutorialLayer() {
        // CameraDontDestroy targets keep their layer even though the arrow is shown.
        if (mCollider && cameraType != CameraType.CameraDontDestroy) {
            mCollider.gameObject.layer = MissionManager.mIns.tutorialLayer;
        }
    }
    void ChangeToOriginLayer() {
        if (mCollider) {
            mCollider.gameObject.layer = originLayer;
        }
        // Destroy takes effect at the end of the frame, so the drag restoration below still runs.
        if (isDestroy) {
            MissionManager.mIns.OnMissionAdd -= OnMissionAdd;
            MissionManager.mIns.OnMissionComplete -= OnMissionComplete;
            Destroy(this);
        }
        if (mUIDragScrollView) {
            mUIDragScrollView.enabled = true;
        }
        if (mUIDragDropItem) {
            mUIDragDropItem.restriction = mRestriction;
        }
    }
    void OnDestroy() {
        MissionManager.mIns.OnMissionAdd -= OnMissionAdd;
        MissionManager.mIns.OnMissionComplete -= OnMissionComplete;
    }
    /// <summary>
    /// Supplies the collider from outside, with the same originLayer rule as Start.
    /// </summary>
    public void SetMCollier(Collider _c) {
        mCollider = _c;
        if (mCollider && originLayer == 0) {
            originLayer = mCollider.gameObject.layer;
        }
    }
    void OnDisable() {
        CancelInvoke("YieldShow");
    }
}
