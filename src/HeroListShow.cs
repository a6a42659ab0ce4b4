/*
 * Manages the row of HeroPanContainer slots before battle. It rebuilds the team's hero panels,
 * charges vitality to non-friend heroes, counts and removes friend heroes, and finds a free slot.
 * A slot's occupant is always looked up through HasHeroPanShow, so every query reflects the panels
 * currently parented under the containers.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroListShow : MonoBehaviour
{
		public List<HeroPanContainer> containerList = new List<HeroPanContainer> ();

		public void ShowTeamHeros (List<RoleValue> _list)
		{
				foreach (HeroPanContainer con in containerList) {
						con.Clear ();
				}

				for (int i = 0; i < _list.Count; i++) {
						GameObject obj = Instantiate (BattleBeforeController.mIns.heroPanShow) as GameObject;
						// Position is 1-based, so a hero at Position 1 goes into containerList[0].
						// A Position outside 1 to Count throws.
						obj.transform.parent = containerList [_list [i].Position - 1].transform;
						obj.transform.localScale = new Vector3 (1, 1, 1);
						obj.transform.localPosition = new Vector3 (0, 0, 0);
						HeroPanShow hps = obj.GetComponent<HeroPanShow> ();
						hps.Show (_list [i], containerList [_list [i].Position - 1]);
				}
		}

		public void UseVitality ()
		{
				foreach (HeroPanContainer con in containerList) {
						HeroPanShow hps = con.HasHeroPanShow ();
						if (hps != null) {
								if (!hps.isFriend)
										hps.ChangeVitality (-LocalData.mIns.config.Healthcon);
						}
				}
		}

		public int CheckFriendCount ()
		{
				int count = 0;

				foreach (HeroPanContainer con in containerList) {
						HeroPanShow hps = con.HasHeroPanShow ();
						if (hps != null) {
								if (hps.isFriend)
										count++;
						}
				}
				return count;
		}

		public HeroPanContainer NullContainer ()
		{
				for (int i = 0; i < containerList.Count; i++) {
						// The HeroPanShow result converts to bool through Unity's object null
						// check. The first slot without a panel is returned, or null when all
						// slots are full.
						bool occupied = containerList [i].HasHeroPanShow ();
						if (!occupied)
						return containerList [i];
				}
				return null;
		}

		public void ClearFriend ()
		{
				foreach (HeroPanContainer con in containerList) {
						HeroPanShow hps = con.HasHeroPanShow ();
						if (hps != null) {
								if (hps.isFriend) {
										RoleValue rv = hps.roleValue;
										if (LocalValue.mIns.friendList.Contains (rv))
												LocalValue.mIns.friendList.Remove (rv);
										Destroy (hps.gameObject);
								}
						}
				}
		}
}
