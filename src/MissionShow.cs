/*
 * One line of the mission list, spawned from the pool for each running mission: shows the
 * mission's title and aim, is named by its place in the list so the grid keeps that order, and on
 * a tap opens the mission's detail panel.
 */
using UnityEngine;

public class MissionShow : MonoBehaviour
{
	public UILabel labelTitle;
	public UILabel labelDescript;

	private Mission mission;

	public void Show(Mission _mission, int index)
	{
		mission = _mission;
		gameObject.name = index.ToString("D3");
		if (mission != null)
		{
			labelTitle.text = MLocalization.instance.Get(mission.Tutorial);
			labelDescript.text = MLocalization.instance.Get(mission.PurposeDes);
		}
		gameObject.SetActive(true);
	}

	void OnClick()
	{
		if (mission != null && MissionDetailController.mIns != null)
		{
			MissionDetailController.mIns.Show(mission);
		}
	}
}
