/*
 * Runs the team screen. Show activates the body, slides it in and fills each TeamShow with its
 * TeamValue and hero list. Hide slides it out and deactivates the body when the tween ends.
 * TeamControllerUp and TeamControllerDown move the hero list, team list and bottom buttons, then
 * refresh each team's battle button. ShowTeam scrolls the team row.
 */
using UnityEngine;

public class TeamController : MonoBehaviour
{

    public static TeamController mIns;
    public GameObject body;
    public TweenPosition tweenerHeroList;
    public TweenPosition tweenerTeamList;
    public TweenPosition tweenerBody;
    public TweenPosition tweenerDownButtons;
    public TweenPosition tweenerRegroupButton;
    public TweenPosition tweenerHireButton;
    [HideInInspector]
    public TeamShow currentTeamShow;
    void Awake()
    {
        mIns = this;
    }
    public void Show()
    {
        body.SetActive(true);
        tweenerBody.PlayForward();
        foreach (var ts in teamShow)
        {
            // Find returns null when no TeamValue has this ID, and that null is passed on to Show.
            var tv = LocalValue.mIns.teamValue.Find(p => p.ID == ts.teamID);
            ts.Show(tv);
            var roles = BattleBeforeController.mIns.GetTeamList(ts.teamID);
            ts.heroListShow.ShowTeamHeros(roles);

        }
    }
    public void Hide()
    {
        tweenerBody.PlayReverse();
        EventDelegate.Add(tweenerBody.onFinished, Oncomplete, true);

    }
    private void Oncomplete()
    {
        body.SetActive(false);
    }
    public void TeamControllerUp()
    {
        tweenerHeroList.PlayForward();
        tweenerTeamList.PlayForward();
        tweenerDownButtons.PlayForward();
        foreach (var item in teamShow)
        {
            item.CheckIsShowBattleButton();
        }
    }
    public void TeamControllerDown()
    {
        tweenerHeroList.PlayReverse();
        tweenerTeamList.PlayReverse();
        tweenerDownButtons.PlayReverse();
        foreach (var item in teamShow)
        {
            item.CheckIsShowBattleButton();
        }

    }
    /// <summary>
    /// Tweens left in the Forward direction are reset to their start values when the object is
    /// disabled.
    /// </summary>
    void OnDisable()
    {
        if (tweenerHeroList.direction == AnimationOrTween.Direction.Forward)
            tweenerHeroList.ResetToBeginning();
        if (tweenerTeamList.direction == AnimationOrTween.Direction.Forward)
            tweenerTeamList.ResetToBeginning();
        if (tweenerDownButtons.direction == AnimationOrTween.Direction.Forward)
            tweenerDownButtons.ResetToBeginning();
        if (tweenerRegroupButton.direction == AnimationOrTween.Direction.Forward)
            tweenerRegroupButton.ResetToBeginning();
        if (tweenerHireButton.direction == AnimationOrTween.Direction.Forward)
            tweenerHireButton.ResetToBeginning();
    }

    /// <summary>
    /// Returns the ID of the first team, in teamShow order, whose IsInBattle() is zero or less, or
    /// 0 when all are in battle.
    /// </summary>
    public int FirstCanClick()
    {
        foreach (var item in teamShow)
        {
            if (item.teamValue.IsInBattle() <= 0)
            {
                return item.teamID;
            }
        }
        return 0;
    }
    public GameObject teamParent;
    public void ShowTeam(int i)
    {
        // Teams sit 800 units apart: team 1 moves to x 0, and team 3 to x -1600.
        iTween.MoveTo(teamParent, iTween.Hash("x", -(i - 1) * 800, "time", 0.35f, "easetype", iTween.EaseType.linear, "islocal", true));

    }
    public TeamShow[] teamShow = new TeamShow[3];
}
