/*
 * Builds one OutTeamShow entry inside a UIGrid for each team whose IsInBattle() is above zero. It
 * does this for every team in LocalValue when the lobby starts, or for a single team on request,
 * and then has the grid lay its children out again.
 */
using UnityEngine;

public class OutTeamShowController : MonoBehaviour
{

    public static OutTeamShowController mIns;
    public UIGrid uigrid;
    public OutTeamShow outTeamShowPre;
    void Awake()
    {
        mIns = this;
    }
    void Start()
    {
        if (LocalValue.mIns.gameState == GameState.LOBBY)
        {
            Show();
        }
    }
    public void Show()
    {
        foreach (var tv in LocalValue.mIns.teamValue)
        {
            if (tv.IsInBattle() > 0)
            {
                OutTeamShow show = GameObject.Instantiate(outTeamShowPre) as OutTeamShow;
                show.transform.parent = uigrid.transform;
                show.transform.localScale = new Vector3(1, 1, 1);
                show.Show(tv);
            }
        }
        uigrid.Reposition();
    }
    public void Show(TeamValue tv)
    {
        if (tv.IsInBattle() > 0)
        {
            OutTeamShow show = GameObject.Instantiate(outTeamShowPre) as OutTeamShow;
            show.transform.parent = uigrid.transform;
            show.transform.localScale = new Vector3(1, 1, 1);
            show.Show(tv);
        }
        // Reposition runs even when no entry was added for this team, so the grid layout is
        // refreshed either way.
        uigrid.Reposition();

    }
}
