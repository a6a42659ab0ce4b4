/*
 * A hero slot whose occupant is a child HeroPanShow. Clicking it opens regrouping only in the
 * BattleBefore state and only when the current team is not in battle.
 */
using UnityEngine;

public class HeroPanContainer : MonoBehaviour
{
		public bool isFriend;

		public int position;

		public void Clear ()
		{
				HeroPanShow hps = HasHeroPanShow ();
				if (hps != null) {
						Destroy (hps.gameObject);
				}
		}

		public HeroPanShow HasHeroPanShow ()
		{
				return transform.GetComponentInChildren<HeroPanShow> ();
		}

		void OnClick ()
		{
				if (BattleBeforeController.mIns.battleBeforeState == BattleBeforeState.BattleBefore) {
						if (!TeamController.mIns.currentTeamShow.teamValue.isInBattle) {
								BattleBeforeController.mIns.ButtonRegroupClick ();
						}
				}
		}
}
