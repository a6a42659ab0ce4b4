/*
 * Shakes this object and scatters short-lived particle copies in the lower half of the camera's
 * world view at random intervals after a 3 second delay, but only while MyTBPan.mIns.canDrag is
 * false. Awake publishes the instance through mIns so other code can call Shake or Stop directly.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {
	public static CameraShake mIns;
	public GameObject partical;
	public Camera mainCamera;
	public Vector3 position = new Vector3(20,20,20);
	public float time = 1;
	public float randomBegin = 2;
	public float randomEnd = 5;

	/// <summary>
	/// The number of copies grows with zoom. For example, an orthographic size of 400 falls in the
	/// middle band and gives 2 copies per shake.
	/// </summary>
	public int particalCount 
	{
		get
		{
			if(mainCamera.orthographicSize < 350)
			{
				return 1;
			}else if(mainCamera.orthographicSize >= 350 && mainCamera.orthographicSize <550)
			{
				return 2;
			}else
			{
				return 3;
			}
		}
	}

	void Awake()
	{
		mIns = this;
	}

	void Start()
	{
				StartCoroutine (RandomShake ());
	}

	IEnumerator RandomShake()
	{
		yield return new WaitForSeconds (3.0f);
		// The guide check runs only once, after the delay. If the guide is active then, this
		// coroutine never schedules any shakes.
		if (LocalValue.mIns.guideState != GuideState.Guide)
		{
				while (true)
				{
					yield return new WaitForSeconds(Random.Range(randomBegin,randomEnd));
					Shake ();
				}
		}
					
	}

	public void Shake()
	{
		if (!MyTBPan.mIns.canDrag)
		{
			AudioManager.mIns.PlaySound(ESoundName.sound_effect001);
			iTween.ShakePosition(gameObject,position,time);
			for(int i =0;i<particalCount;i++)
			{
				GameObject go =Instantiate(partical) as GameObject;
				if(GameController.mIns != null && GameController.mIns.particalParent != null)
				{
					go.transform.parent = GameController.mIns.particalParent;
				}
				go.transform.position= GetRandomPosition();
				Destroy(go,5.0f);
			}
		}
	}

	public void Stop()
	{
		iTween.Stop(this.gameObject);
	}

	public Vector3 GetRandomPosition()
	{
		// Only points with a negative world y are accepted. Retries keep 100 pixels off the top
		// and bottom of the screen, and after three retries a point that is still non-negative
		// makes the method return Vector3.zero.
		Vector3 v = mainCamera.ScreenToWorldPoint(new Vector3(Random.Range(0,Screen.width),Random.Range(0,Screen.height),1000));
		int count =0;

		while(v.y >= 0){
			count ++;
			v = mainCamera.ScreenToWorldPoint(new Vector3(Random.Range(0,Screen.width),Random.Range(100,Screen.height-100),1000));
			if(count>=3)//防止死循环
		 		break;
		}
		if(v.y >= 0)
		{
			return Vector3.zero;
		}
		else
			return v;
	}
}
