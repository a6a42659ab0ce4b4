/*
 * Drives a mission panel that slides in and out. Start wires the open and close buttons, the
 * scroll bar and the mission add and complete events. Show activates the body, rebuilds its rows
 * and slides it to x 0. Hide slides it to x -1000 and deactivates it only when the tween calls
 * OnTweenFinish. UpdateInfo rebuilds the list from LocalValue.mIns.missionValue whenever the panel
 * opens or a mission is added or completed.
 */
using UnityEngine;
using System.Collections;

public class MissionShowController : MonoBehaviour
{
	public static MissionShowController mIns;
	public GameObject	body;
	public UIButton		buttonMissionShow;
	public TweenPosition tweenMissionShowButton;
	public UIButton		buttonClose;
	public UIGrid		uigrid;
	public MissionShow	missionShowPrefeb;
	public UIScrollBar 	slider;
	public UISprite		spriteUp;
	public UISprite		spriteDown;
	public int 		currentToggle = 0;
	private void Awake()
	{
		mIns = this;
	}

	private void Start()
	{
				EventDelegate.Add (buttonMissionShow.onClick,		new	EventDelegate.Callback(MissionShowClick));
				EventDelegate.Add (buttonClose.onClick,				new	EventDelegate.Callback(MissionCloseClick));
				MissionManager.mIns.OnMissionComplete += mIns_OnMissionComplete;
				MissionManager.mIns.OnMissionAdd += mIns_OnMissionAdd;
				EventDelegate.Add (slider.onChange, new	EventDelegate.Callback(OnSliderChange));
	
	}

	/// <summary>
	/// A value under 0.05 hides spriteUp, and a value over 0.98 hides spriteDown. Anything in
	/// between, such as 0.5, shows both.
	/// </summary>
	void OnSliderChange ()
	{
		if (slider.value < 0.05f)
		{
			spriteUp.enabled = false;
			spriteDown.enabled = true;
						
		}
		else if (slider.value > 0.98f)
		{
			spriteUp.enabled =true;
			spriteDown.enabled = false;
				
		}
		else
		{
			spriteUp.enabled = true;
			spriteDown.enabled = true;
		}
	}

	private void mIns_OnMissionAdd(MissionValue mv)
	{
		UpdateInfo();
	}

	private void mIns_OnMissionComplete(MissionValue mv)
	{
		this.UpdateInfo();
	}

	void MissionShowClick()
	{
				Show ();
	}

	void MissionCloseClick()
	{
				Hide ();
	}

	public void Show()
	{
				body.SetActive(true);
				UpdateInfo ();
				iTween.MoveTo (body, iTween.Hash ("x", 0, "time", 0.3f,"islocal", true,"easetype", iTween.EaseType.easeOutQuad));
				StartCoroutine (YieldEnableScrobar ());
	}

	/// <summary>
	/// Waits one frame before enabling the scroll bar, after Show has already rebuilt the grid.
	/// </summary>
	IEnumerator YieldEnableScrobar ()
	{
		yield return 1;
		slider.enabled = true;
	}

	public void Hide()
	{
				// The oncomplete callback targets this object, so OnTweenFinish hides the body
				// only after the slide has finished.
				iTween.MoveTo (body, iTween.Hash ("x", -1000, "time", 0.3f, "islocal", true,"oncomplete","OnTweenFinish","oncompletetarget",this.gameObject,"easetype", iTween.EaseType.easeOutQuad));
	}

	void OnTweenFinish()
	{
				body.SetActive(false);
				currentToggle = 0;
	}

	public void UpdateInfo()
	{
		// Every existing row is returned to the pool named Pool before respawning, so rows from an
		// earlier call do not pile up.
		MissionShow[] ms = uigrid.GetComponentsInChildren<MissionShow>();
		foreach(MissionShow m in ms)
		{
			PathologicalGames.PoolManager.Pools["Pool"].Despawn(m.transform);
		}
		for(int i =0;i<LocalValue.mIns.missionValue.Count;i++)
		{
			MissionValue jmission = LocalValue.mIns.missionValue[i];
			Transform t =PathologicalGames.PoolManager.Pools["Pool"].Spawn("MissionShow");
			MissionShow show = t.GetComponent<MissionShow>();
			show.transform.parent =uigrid.transform;
			show.transform.localScale = new Vector3(1,1,1);
			// The loop index is passed along, so each row knows its position in missionValue.
			show.Show(jmission.mission,i);
		}
		uigrid.Reposition();

		// Resets the scroll bar near its start after every rebuild, which puts it under the 0.05
		// threshold that OnSliderChange uses.
		slider.value = 0.01f;
	}

	public void ShowMissionShowButton()
	{
				tweenMissionShowButton.PlayForward();
	}

	public void HideMissionShowButton()
	{
				tweenMissionShowButton.PlayReverse();
	}
}
