/*
 * Moves a pooled monster along A* paths with iTween and turns its body model to face the way it
 * goes. The grid overload of WalkTo heads for a map cell. When that tween ends in the Walking
 * state, WalkComplete hands off to WalkEnd, which plays the attack animation. In the GoBack state,
 * WalkComplete returns the object to the pool instead. Update samples the position every checkTime
 * seconds, and CheckTurn turns the displacement into one of four facings. lastPosition and
 * isWalkEnd link walking, completion and these samples.
 */
using UnityEngine;

public class MonsterPath : MonoBehaviour {

	private float speed = 250;

	private float lastTime;
	private float checkTime = 0.05f;

	public Vector3 lastPosition;
	public Vector3 endPosition;

	public Transform body;

	public Animation monsterAnimation;

	public MonsterState monsterState = MonsterState.Wait;

	public int targetRow;
	public int targetColumn;
    private bool isWalkEnd;

	/// <summary>
	/// Backing field of moveRotation; writing it directly skips the body rotation that the property
	/// setter starts.
	/// </summary>
	public MoveRotation _moveRotation;

	private float rotaTime = 0.1f;
	public bool isDebug;
	/// <summary>
	/// Each set maps the direction to a body y angle (Down 0, Left 90, Up 180, Right 270). It
	/// starts a rotation tween even when the value has not changed.
	/// </summary>
	public MoveRotation moveRotation
	{
		get{return _moveRotation;}
		set
		{
			_moveRotation = value;
			switch (value) {
			case MoveRotation.Up:
				{
					RotateTo(180);
					break;
				}
			case MoveRotation.Left:
				{
					RotateTo(90);
					break;
				}
			case MoveRotation.Right:
				{
					RotateTo(270);
					break;
				}
			case MoveRotation.Down:
				{
					RotateTo(0);
					break;
				}
			}
		}
	}	

	void  Start()
	{
		lastPosition = this.transform.localPosition;	
	}

	/// <summary>
	/// Grid walk: maps is indexed column first. A null path despawns the monster at once. A single
	/// point becomes a straight move, and more points become a linear path at _speed. iTween sends
	/// WalkComplete to this object when the tween ends.
	/// </summary>
	public void WalkTo(int row , int col , MonsterState state , int _speed = 600)
	{
        isWalkEnd = false;
		monsterAnimation.Play("move");
		monsterState = state;
		//判断是 在场景内移动还是 寻路
		endPosition = MapController.mIns.maps[col,row].transform.localPosition;
		targetRow = row;
		targetColumn = col;
		Vector3[] _paths = AStarController.mIns.PathFind(transform.localPosition,col,row);
        if(_paths == null)
        {
			if(transform.gameObject.activeSelf)
			{
				PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform);
			}
			return;
        }

		if (_paths.Length != 1) {
			iTween.MoveTo (this.gameObject, iTween.Hash ("path", _paths, "speed", _speed, "easetype", iTween.EaseType.linear, "oncomplete", "WalkComplete"));
		} else {
			iTween.MoveTo (this.gameObject, iTween.Hash ("position", _paths [0], "speed", _speed, "easetype", iTween.EaseType.linear, "oncomplete", "WalkComplete"));
		}
	}

	/// <summary>
	/// This walk always uses the Moving state, so WalkComplete only marks the walk as ended.
	/// Multi-point paths use the speed field (250) and a delay of _position * 0.1 s; for example,
	/// _position 3 waits 0.3 s, which staggers several walkers. An empty path starts no tween, so
	/// isWalkEnd stays false.
	/// </summary>
	public void WalkTo( Vector3 mV3 , Vector3 tarV3 ,int _position = 0)
	{
		monsterState = MonsterState.Moving;
        isWalkEnd = false;
		monsterAnimation.Play("move");
		Vector3[] _paths = AStarController.mIns.FightPathFind(mV3,tarV3);
		if(_paths == null)
		{
            print("寻路失败");
			WalkComplete();
			return;
		}

		if (_paths.Length == 1) {
			iTween.MoveTo (this.gameObject, iTween.Hash ("position", _paths [0], "speed", 400, "easetype", iTween.EaseType.linear, "oncomplete", "WalkComplete"));
		} else if (_paths.Length > 1) {
			iTween.MoveTo (this.gameObject, iTween.Hash ("path", _paths, "speed", speed, "delay", _position * 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "WalkComplete"));
		} 
	}


	public void StopGoBack()
	{
	    iTween.Stop(gameObject);
	}



	/// <summary>
	/// Only Walking leads on to WalkEnd and only GoBack despawns; any other state just stops the
	/// turn sampling in Update.
	/// </summary>
	public virtual void WalkComplete()
	{
        isWalkEnd = true;
		if(monsterState == MonsterState.Walking)
		{
			lastPosition = this.transform.localPosition;
			WalkEnd(transform.localPosition,endPosition);
		}
		else if(monsterState == MonsterState.GoBack)
		{
			PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform);
		}
	}

	public void WalkEnd(Vector3 _beginPosition,Vector3 _endPosition)
	{
		monsterState = MonsterState.Working;
		monsterAnimation.Play("attack");
		CheckEndTurn(_beginPosition,_endPosition);
		MapController.mIns.maps[targetColumn,targetRow].AddPartical();
	}

	void Update()
	{
		//每隔0.05s 判断是否转弯
		
		if(Time.time - lastTime > checkTime && !isWalkEnd && monsterState != MonsterState.Fighting)
		{			
			// At speed 250, one 0.05 s sample covers about 12.5 units, well over the 1-unit
			// threshold in CheckTurn.
			CheckTurn(transform.localPosition - lastPosition);
			lastPosition = transform.localPosition;
			lastTime = Time.time;
		}
	}

	/// <summary>
	/// Turns the body toward end with a short 0.05 s tween, using the same angle mapping as the
	/// static CheckTurn.
	/// </summary>
	public void CheckEndTurn(Vector3 cur,Vector3 end)
	{
		Vector3 delta = end - cur;

		// Dividing by a zero x is expected here. For delta (0, 1) the ratio is +infinity, atan
		// gives 90, and the first branch yields 270 - 90 = 180, the Up facing. For delta (1, 0)
		// the second branch yields 270, Right.
		float y = Mathf.Atan(delta.y / delta.x)  / Mathf.PI * 180;

		if (delta.x >= 0f && delta.y > 0f) {
			y = 270 -y;
		} else if(delta.x > 0f && delta.y <= 0f){
			y = 270 + (Mathf.Abs (y));
		}else if(delta.x < 0f && delta.y >= 0f){
			y = 90 + (Mathf.Abs (y));
		}else if(delta.x <= 0f && delta.y < 0f){
			if(delta.x == 0f){
				y = 0f;
			}else{
				y = 90 - (Mathf.Abs (y));
			}
		}
		if (!float.IsInfinity (y)) {
			iTween.RotateTo (body.gameObject, iTween.Hash ("y", y, "time", 0.05f, "easetype", iTween.EaseType.linear, "islocal", true));
		}
	}

	/// <summary>
	/// Returns the facing angle from cur to end on the same scale as the moveRotation setter. For
	/// delta (1, 1), atan gives 45 and the first branch yields 225, between Up and Right. For delta
	/// (0, -1) the ratio is -infinity and the x == 0 case forces 0, Down.
	/// </summary>
	public static float CheckTurn(Vector3 cur,Vector3 end){
		Vector3 delta = end - cur;

		float y = Mathf.Atan(delta.y / delta.x)  / Mathf.PI * 180;

		if (delta.x >= 0f && delta.y > 0f) {
			
			y = 270 -y;
			
		} else if(delta.x > 0f && delta.y <= 0f){
			
			y = 270 + (Mathf.Abs (y));
			
		}else if(delta.x < 0f && delta.y >= 0f){
			
			y = 90 + (Mathf.Abs (y));
			
		}else if(delta.x <= 0f && delta.y < 0f){
			if(delta.x == 0f){
				y = 0f;
			}else{
				y = 90 - (Mathf.Abs (y));
			}
		}
		return y;
	}

	/// <summary>
	/// Keeps the current facing when both axes moved at most 1 unit or both moved equally. For
	/// example, (3, -1) gives Right, while (0.5, 0.5) changes nothing.
	/// </summary>
	private void CheckTurn(Vector3 ve)
	{
		float x = Mathf.Abs(ve.x);
		float y = Mathf.Abs(ve.y);

		if(x > 1f || y > 1f )
		{

			if(x > y)
			{
				//向右
				if(ve.x > 0)
				{
					moveRotation = MoveRotation.Right;
				}
				//向左
				else if(ve.x < 0)
				{
					moveRotation = MoveRotation.Left;
				}
			}
			//纵轴
			else if(x < y)
			{
				//向上
				if(ve.y > 0)
				{
					moveRotation = MoveRotation.Up;
				}
				//向下
				else if(ve.y < 0)
				{
					moveRotation = MoveRotation.Down;
				}
			}
		}
	}  

	private void RotateTo(float f)
	{
		iTween.RotateTo(body.gameObject,iTween.Hash("y", f,"time",rotaTime,"easetype",iTween.EaseType.linear,"islocal",true));
	}

	/// <summary>
	/// Stops this object's tweens when it is despawned or disabled, so a pooled monster does not
	/// keep following an old path.
	/// </summary>
	void OnDisable()
	{
		iTween.Stop(gameObject);
	}
}
