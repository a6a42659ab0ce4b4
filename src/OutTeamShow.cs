/*
 * Shows one team's return progress. Show sets the team number and the leader's head icon, taken
 * from the member first in position order, and reads the total return time from config. Update
 * then fills the slider and destroys the object when it is full.
 */
using UnityEngine;

public class OutTeamShow : MonoBehaviour
{
    
    public UILabel labelTeam;
    public UISprite spriteLeader;
    public UISlider slider;
    private float totalTime;
    private TeamValue teamValue;
    public void Show(TeamValue tv)
    {
        teamValue = tv;
        labelTeam.text = tv.ID.ToString();
        totalTime = float.Parse(LocalData.mIns.configTransform["ReturnHour"].ToString());
        var teamList = BattleBeforeController.mIns.GetTeamList(tv.ID);
        teamList.Sort(TeamShow.SortByPosition);
        var role = LocalData.mIns.role.Find(p => p.RoleID == teamList[0].TypeID);
        spriteLeader.spriteName = role.RoleIconRes + "_head";
        
    }

    public void Hide()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        slider.value = (totalTime - teamValue.IsInBattle()) / totalTime;
        if (slider.value ==1)
        {
            Hide();
        }
    }

}
