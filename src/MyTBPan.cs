/*
 * Moves and zooms the orthographic camera this component sits on, driven by FingerGestures drag
 * and pinch messages. Drags shift the camera by the finger motion in world units. On release they
 * glide on through an iTween whose update callback re-clamps the position. Pinches change a zoom
 * amount that sets orthographicSize and keeps the pinched world point under the fingers. Both
 * paths rebuild moveArea from the current size before clamping, so the reachable region shrinks as
 * the view widens.
 */
using UnityEngine;

/** <summary>
 * Dragging will result in panning, pinching will result in zooming.
 * </summary>
 */
[RequireComponent(typeof(PinchRecognizer))]
[RequireComponent(typeof(DragRecognizer))]
public class MyTBPan : MonoBehaviour
{
	public static MyTBPan mIns = null;
	/// <summary>
	/// While true, drag updates stop moving the camera; the start and end phases still run.
	/// </summary>
	public static bool isCompMove = false;
	private Transform cachedTransform;
	public float mapW = 1920;
	public Camera mCamera;
	Vector3 pinchStartWorldP;
	private int skyHigh = 515;
	public BoxCollider moveArea;

	Vector3 distanceFromCameraCenter = Vector3.zero;
	/// <summary>
	/// A pinch may overshoot maxZoomAmount by this much; the release then bounces back to
	/// maxZoomAmount.
	/// </summary>
	float beyondZoomIn = 50;
	
	void Awake()
	{
		mIns = this;
		// keep track of starting parameters for restoration upon zoom
		defaultOrthoSize = camera.orthographicSize;
		cachedTransform = transform;
		
	}

    void Start()
    {
       

        idealPos = cachedTransform.position;
        // drag recognizer is required for this script to function
        if (!GetComponent<DragRecognizer>())
        {
            Debug.LogWarning("No drag recognizer found on " + name + ". Disabling TBPan.");
            enabled = false;
        }
		initialPosition = transform.localPosition;

    }

    public bool canDrag = false;

    /** <summary>
     * called by DragRecognizer when a pan drag is performed
     * </summary>
     * <remarks>
     * performs a 1:1 world->screen space translation of the drag
     * </remarks>
     */
    void OnDrag(DragGesture gesture) {
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            canDrag = true;
			CameraShake.mIns.Stop ();

			// A drag that starts on an NGUI collider other than a WayPoint is refused for the
			// whole gesture, so dragging across buttons does not pan the map.
			Collider hit = UICamera.lastHit.collider;
			if(hit!=null)
			{
				GameObject go = hit.gameObject;
				if( go != null &&  go.tag!="WayPoint")
				{  
					canDrag = false;
					return;
				}
			}

            
        }
        if (gesture.Phase == ContinuousGesturePhase.Ended)
        {
            if (canDrag)
            {
                // The camera glides on by the last frame's finger delta, reversed, over one
                // second, and DragEndUpdate clamps it at each tween step.
                iTween.MoveBy(cachedTransform.gameObject,
               iTween.Hash("delay", 0, "x", -gesture.DeltaMove.x, "y", -gesture.DeltaMove.y, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInOutSine, "time", 1, "onupdate", "DragEndUpdate"));
            }
            canDrag = false;
        }
       if (canDrag && !isCompMove && gesture.Phase == ContinuousGesturePhase.Updated)
       {
           /// 计算 camera 2D在屏幕范围内移动的比例
           float scale = (mCamera.orthographicSize * 2) / Screen.height;

           // With orthographicSize 540 on a 1080-pixel-high screen, scale is 1, so a 30-pixel drag
           // moves the camera 30 units the other way and the map follows the finger.
           idealPos = cachedTransform.localPosition -
           new Vector3(gesture.DeltaMove.x * scale, gesture.DeltaMove.y * scale, 0);

           idealPos = ConstrainToMoveArea(idealPos);


           cachedTransform.localPosition = idealPos;///最后的位置

       }

    }
	/** <summary>
	 * 拖动惯性移动时 撤回超出界限的位置
	 * </summary>
	 */
	
	public void DragEndUpdate()
	{
		
		idealPos = ConstrainToMoveArea(cachedTransform.localPosition);
        cachedTransform.position = idealPos;
	}

	/** 拖动或者拉伸后的滚动限制界限
	 * */ 
	public Vector3 ConstrainToMoveArea(Vector3 p)
	{
		if (moveArea)
		{
           
			// Relative to the collider's transform, x is kept between half the view width and mapW
			// minus that, and y between orthographicSize - nextGridCount*64 and skyHigh -
			// orthographicSize. The size terms in the center cancel, and the halving is integer
			// division. Example: mapW 1920, a 16:9 screen, size 270 and nextGridCount 10 give x in
			// [480, 1440] and y in about [-370, 245].
			moveArea.center = new Vector3(mapW / 2, skyHigh - ((LocalValue.mIns.nextGridCount * 64 + skyHigh) / 2 - mCamera.orthographicSize) - mCamera.orthographicSize, 0);
            moveArea.size = new Vector3(mapW - mCamera.orthographicSize * Screen.width / Screen.height * 2, skyHigh + LocalValue.mIns.nextGridCount * 64 - mCamera.orthographicSize * 2, 0);
			Vector3 min = moveArea.bounds.min;
			Vector3 max = moveArea.bounds.max;

			p.x = Mathf.Clamp(p.x, min.x, max.x);
			p.y = Mathf.Clamp(p.y, min.y, max.y);
		}
        return p;
	}
	
	/// <summary>
	/// 限制最大放大的区域
	/// </summary>
	public float IdealZoomAmount
	{
		set { idealZoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount + beyondZoomIn); }
		get { return idealZoomAmount; }
	} 
	/** <summary>
	 * called by PinchRecognizer when a scale gesture is performed
	 * </summary>
	 * <remarks>
	 * performs a pseudo zoom
	 * </remarks>
	 */
	void OnPinch(PinchGesture gesture) {

        // Cancels any glide or bounce tween so it cannot fight the pinch.
        iTween.Stop(gameObject);

		if (gesture.Phase == ContinuousGesturePhase.Started) {
			pinching = true;
			//框住 pinch 的 中点
			pinchStartWorldP = mCamera.ScreenToWorldPoint(gesture.StartPosition);
			// The offset of the pinch start from the screen centre, used with pinchStartWorldP to
			// keep that world point under the fingers while zooming.
			distanceFromCameraCenter = gesture.StartPosition - new Vector2((Screen.width >> 1), (Screen.height >> 1));
			lastDeta	=	gesture.Delta.Centimeters ();
			// Each step is the finger travel in centimetres times zoomSpeed and ZoomPercent, so
			// 0.5 cm at ZoomPercent 2 adds 80.
			IdealZoomAmount += (zoomSpeed * gesture.Delta.Centimeters())*ZoomPercent;
		}
		else if(gesture.Phase == ContinuousGesturePhase.Ended)
		{
			MTAController.mIns.PinchScreen( 0);
			pinching = false;
			// Inside the range the zoom coasts on by half the last step with a one-second bounce.
			// Above maxZoomAmount it springs back in half a second. At exactly a limit, no tween
			// runs.
			if (ZoomAmount > minZoomAmount && ZoomAmount < maxZoomAmount)
			{
                float from = ZoomAmount;
                float to = zoomSpeed * lastDeta * ZoomPercent / 2 + ZoomAmount;

				iTween.ValueTo(cachedTransform.gameObject, iTween.Hash("from", from, "to", to,
				               "easetype",iTween.EaseType.easeOutBounce, "time", 1f,
				               "onupdate", "PinchEndUpdate"));
			}
            else if (ZoomAmount > maxZoomAmount)
            {
                iTween.ValueTo(cachedTransform.gameObject, iTween.Hash("from", ZoomAmount, "to", maxZoomAmount,
                               "easetype", iTween.EaseType.easeOutBounce, "time", 0.5f,
                               "onupdate", "PinchEndUpdate"));
                
             
            }
		}
		else if(gesture.Phase == ContinuousGesturePhase.Updated)
		{
            lastDeta = gesture.Delta.Centimeters();
            IdealZoomAmount += (zoomSpeed * gesture.Delta.Centimeters())*ZoomPercent;
			
		}

    }
    float zoomSpeed = 80;

    /// <summary>
    /// 放大释放恢复到最大比例
    /// </summary>
    public void PinchEndUpdate(float f)
	{
		ZoomAmount 			= f;
		// Syncing the ideal value makes the next pinch start from the tweened zoom.
		IdealZoomAmount 	= ZoomAmount;
	}

	public float ZoomPercent
	{
		get
		{
            // Scales zoom steps from nearly 2 at minZoomAmount down to 1 at maxZoomAmount, so
            // pinching slows as the view zooms in.
            return Mathf.Clamp( 2 - (ZoomAmount + beyondZoomIn - minZoomAmount) / (maxZoomAmount + beyondZoomIn - minZoomAmount),1,2);
		}

	}
	/// <summary>
	/// 记录是不是放大状态
	/// </summary>
	private bool pinching = false;
	private float lastDeta;
    void Update()
	{
		
		if (pinching)
		{
			// Going through the setter resizes and repositions the camera every frame of the
			// pinch.
			ZoomAmount 		= Mathf.Lerp(ZoomAmount, IdealZoomAmount, Time.time * SmoothSpeed);//对应放大的方向
		}
       
	}
    public float ZoomAmount
    {
        set
        {
            zoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount + beyondZoomIn);
            // A larger zoom shrinks the size and magnifies: with defaultOrthoSize 540, a zoom of
            // 100 gives 440 and minZoomAmount gives 1219. The 0.1 floor keeps the size positive.
            mCamera.orthographicSize =  Mathf.Max(defaultOrthoSize - zoomAmount, 0.1f);
           transform.position = PinchConstrainToMoveArea();
        }
        get { return zoomAmount; }
    }

	/// <summary>
	/// 限制射线位置在移动范围
	/// </summary>
	/// <returns></returns>
	public Vector3 PinchConstrainToMoveArea()
	{
		Vector3 p = Vector3.zero ;
		// This is where the anchor now lands on screen. Making the screen point offset from it by
		// distanceFromCameraCenter the new centre puts the anchor back at the pinch start.
		Vector3 sp = mCamera.WorldToScreenPoint(pinchStartWorldP);
		 p = mCamera.ScreenToWorldPoint(sp - distanceFromCameraCenter);

		moveArea.center = new Vector3(mapW / 2, skyHigh - ((LocalValue.mIns.nextGridCount * 64 + skyHigh) / 2 - mCamera.orthographicSize) - mCamera.orthographicSize, 0);
		moveArea.size = new Vector3(mapW - mCamera.orthographicSize * Screen.width / Screen.height* 2, skyHigh + LocalValue.mIns.nextGridCount * 64 - mCamera.orthographicSize * 2, 0);
		Vector3 min = moveArea.bounds.min;
		Vector3 max = moveArea.bounds.max;

		p.x = Mathf.Clamp(p.x, min.x, max.x);
		p.y = Mathf.Clamp(p.y, min.y, max.y);

		return p;
	}


	/// <summary>
	/// 摄像头移动到点p
	/// </summary>
	public void CameraMoveTo(Vector3 p)
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", ConstrainToMoveArea(new Vector3(p.x, p.y, -9000)), "time", 2f));
	}
    /// <summary>
	/// 摄像头移动到点p
	/// </summary>
	public void CameraMoveTo(Vector3 p, GameObject go)//重载添加回调方法
    {
        // On arrival, iTween calls OnMoveCameraComplete on go.
        iTween.MoveTo(gameObject, iTween.Hash("position", ConstrainToMoveArea(new Vector3(p.x, p.y, -9000)), "time", 0.68f, "oncompletetarget", go, "oncomplete", "OnMoveCameraComplete"));
    }
    /// <summary>
    /// 设置 是否 可以拖动 或者 缩放
    /// </summary>
	public void CanBeDrageAndMove( bool enable)
	{
		// With both recognizers off, OnDrag and OnPinch stop arriving and camera input freezes.
		dragRecognizer.enabled = enable;
		pinchRecognizer.enabled = enable;
	}
    #region params
    public DragRecognizer dragRecognizer;
    public PinchRecognizer pinchRecognizer;
    float idealZoomAmount = 0;
    float zoomAmount = 0;
    float maxZoomAmount;
    float minZoomAmount = -679;
    float defaultOrthoSize;
   
    Vector3 idealPos;
    float SmoothSpeed = 1000;
    #endregion
	public Vector3 initialPosition;
}
