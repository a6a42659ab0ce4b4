/*
 * Asks the server's getFriend call for the player's friends. When the reply arrives, it clears
 * every HeroPanContainer, fills up to five of them with pooled HeroPanShow objects built from the
 * friend data, and reveals the body. Hide clears the containers and hides the body again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Pathfinding.Serialization.JsonFx;

public class SelectFriendController : MonoBehaviour
{
    public static SelectFriendController mIns;
    public GameObject heroPanShowPrefebs;
    public List<HeroPanContainer> containerList = new List<HeroPanContainer>();
    public GameObject body;
    void Awake()
    {
        mIns = this;
    }
    public void Show()
    {
        var ch = new Hashtable();
        ch.Add("userid", LocalValue.mIns.playerID);
        WebServer.mIns.LoadDBCode("hero", "getFriend", ch, (val) =>
            {
                var result = JsonReader.Deserialize<FriendInfo[]>(val);
                foreach (var item in containerList)
                {
                    item.Clear();
                }
                for (int i = 0; i < result.Length; i++)
                {
                    // At most five friends are shown, and friend i goes into containerList[i], so
                    // the list needs an entry for each friend shown.
                    if (i >= 5) break;

                    RoleValue rv = new RoleValue();
                    rv.TypeID = result[i].RoleID;
                    rv.Level = result[i].HeroLevel;
                    rv.ID = result[i].Ownid;
                    // Position is 1-based: the first friend gets 1.
                    rv.Position = i + 1;
                    Transform trans = PoolManager.Pools["Pool"].Spawn("HeroPanShow");
                    trans.transform.parent = containerList[i].transform;
                    trans.transform.localScale = new Vector3(1, 1, 1);
                    trans.transform.localPosition = new Vector3(0, 0, 0);
                    var hps = trans.GetComponent<HeroPanShow>();
                    hps.Show(rv, containerList[i]);
                }
                body.SetActive(true);
            });
    }
    public void Hide()
    {
        foreach (var item in containerList)
        {
            item.Clear();
        }
        body.SetActive(false);
    }
}
