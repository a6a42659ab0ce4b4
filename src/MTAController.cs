/*
 * Reports the player's actions to the analytics service as named events with a value: the kind
 * of attack chosen (0 online, 1 offline) and the end of a pinch on the map. The service itself is
 * not part of the game, so the report goes to the log.
 */
using UnityEngine;

public class MTAController
{
	static MTAController _mIns;

	public static MTAController mIns
	{
		get
		{
			if (_mIns == null)
			{
				_mIns = new MTAController();
			}
			return _mIns;
		}
	}

	public void AttackType(int type)
	{
		TrackEvent("AttackType", type);
	}

	public void PinchScreen(int phase)
	{
		TrackEvent("PinchScreen", phase);
	}

	void TrackEvent(string name, int value)
	{
		Debug.Log("Analytics event " + name + " = " + value);
	}
}
