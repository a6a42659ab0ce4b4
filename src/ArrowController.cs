/*
 * Shows a guide arrow under the camera tagged CameraDontDestroy. Show maps a point from the chosen
 * camera's world space through screen space into that camera's world, then offsets it, zeroes
 * local z and rotates it. Hide rewinds the arrow's tweens and deactivates it. mIns holds the
 * single instance.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {
	public static ArrowController mIns;
	public GameObject body;
	public Transform spriteTransform;
	public Transform spriteScale;
	public TweenAlpha tweenAlpha;
	public TweenScale tweenScale;
	public TweenPosition tweenPosition;
	private Camera _camera2D;
	private Camera _camera3D;
	private Camera _cameraDontDestroy;

	public Camera camera2D{
		// The camera is found by tag on first use and cached; if no object has the tag, this
		// returns null and the search is retried on the next access.
		get{
			if(_camera2D==null){
				GameObject go = GameObject.FindGameObjectWithTag("Camera2D");
				if(go){
					_camera2D = go.GetComponent<Camera>();
				}
			}

			return _camera2D;
		}
	}

	public Camera camera3D{
		get{
			if(_camera3D==null){
				
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				if(go){
					_camera3D = go.GetComponent<Camera>();
				}
			}
			return _camera3D;
		}
	}

	public Camera cameraDontDestroy{
		get{
			if(_cameraDontDestroy==null){
				GameObject go = GameObject.FindGameObjectWithTag("CameraDontDestroy");
				if(go){
					_cameraDontDestroy = go.GetComponent<Camera>();
				}
			}
			return _cameraDontDestroy;
		}
	}
	
	void Awake(){
		mIns = this;
	}

	//生成引导箭头
	public void Show(Vector3 _v,int _rot,int _offset,CameraType _camera,int _rotate)
	{
		body.SetActive(true);
		body.transform.localEulerAngles =  new Vector3(0, 0, _rotate);
		if(_camera == CameraType.Camera3D)
		{
			Vector3 screen_v = camera3D.WorldToScreenPoint(_v);
			Vector3 world_v = cameraDontDestroy.ScreenToWorldPoint(screen_v);
			body.transform.position= world_v ;//箭头的坐标
		}
		else if (_camera == CameraType.Camera2D)
		{
			Vector3 screen_v = camera2D.WorldToScreenPoint(_v);
			Vector3 world_v = cameraDontDestroy.ScreenToWorldPoint(screen_v);
			body.transform.position= world_v ;
		}
		else if (_camera == CameraType.CameraDontDestroy)
		{
			body.transform.position= _v ;
		}

		// At a body rotation of 90 the offset goes along negative local x, otherwise along
		// positive local y, so it follows the way the arrow points.
		if(_rotate == 90)//当前方向需要偏移的i值
		{
			body.transform.localPosition += new Vector3(_offset*(-1), 0, 0)	;
		}
		else
		{
			body.transform.localPosition += new Vector3(0, _offset, 0)	;
		}
		body.transform.localPosition = new Vector3(body.transform.localPosition.x,body.transform.localPosition.y,0) ;
		// Turning the sprite about Y by _rot degrees can mirror it, e.g. 180 flips it
		// horizontally.
		spriteTransform.localEulerAngles =  new Vector3(0, _rot, 0);
	}
	
	public void Hide()
	{
		// Tweens that were playing forward are rewound so the next Show starts from their first
		// frame.
		if (tweenAlpha.direction == AnimationOrTween.Direction.Forward)
		{
			tweenAlpha.ResetToBeginning();
		}
		if (tweenPosition.direction == AnimationOrTween.Direction.Forward)
		{
			tweenPosition.ResetToBeginning();
		}

		if (tweenScale.direction == AnimationOrTween.Direction.Forward)
		{
			tweenScale.ResetToBeginning();
		}
		body.SetActive(false);
	}

	//底层摄像机的坐标(如UI camera)==》箭头摄像机的坐标 让箭头摆到UI摄像机的坐标(UI摆到箭头摄像机的坐标)
	public Vector3 ChangeV3ToCamera(Vector3 v , CameraType ct)
	{
		// A point given for Camera3D, or any unlisted type, is returned unchanged; the others are
		// mapped through screen space into camera3D's world.
		Vector3 converted = v;
		if(ct == CameraType.Camera2D){
			Vector3 screen_v = camera2D.WorldToScreenPoint(v);   //UI摄像机 的世界坐标 转到 2D摄像机的屏幕坐标
			converted = camera3D.ScreenToWorldPoint(screen_v);
		}
		else if(ct == CameraType.CameraDontDestroy){//如果是箭头摄像机
			
			Vector3 screen_v = cameraDontDestroy.WorldToScreenPoint(v);
			converted = camera3D.ScreenToWorldPoint(screen_v);
		}
		return converted;
	}
}
