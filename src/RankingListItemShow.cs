/*
 * Fills one ranking row from a server entry: rank, name, win rate with a percent sign and
 * competitive value go into labels, and the rank chooses a medal sprite. Society lists use guild
 * medals and backgrounds. Clicking asks RankinglistController to show the player at this row's
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingListItemShow : MonoBehaviour {
	public UILabel lableNo_; 
	public UILabel lableName;
	public UILabel lableWinRateTitle;
	public UILabel lableWinRateValue;
	public UILabel lableMMValue; 
	public UISprite spriteNo_;
	public UISprite spriteNo1;
	public UISprite spriteBackground;
	
	private RankingListType rankingListType;
	
	public void InitByType(Dictionary<string, object> rankingListItem, string nameSuffix, Color lableWinRateTitleColor, RankingListType rankingListType)
	{
		this.rankingListType = rankingListType;
		lableNo_.text = rankingListItem["rank"].ToString();
		lableName.text = rankingListItem["name"].ToString();
		lableWinRateValue.text = rankingListItem["winning"].ToString() + "%";
		lableMMValue.text = rankingListItem["competitive"].ToString();
		lableWinRateTitle.color = lableWinRateTitleColor;
		// The background name is a prefix plus nameSuffix, e.g. society rows get bg_listguild
		// followed by the suffix.
		int no_ = int.Parse(rankingListItem["rank"].ToString());
		if (rankingListType == RankingListType.Society)
		{
			SetSpriteNO(no_, "guild");
			spriteBackground.spriteName = "bg_listguild" + nameSuffix;
		}
		else
		{
			SetSpriteNO(no_, string.Empty);
			spriteBackground.spriteName = "bg_listpersonal" + nameSuffix;
		}
	}
	
	/// <summary>
	/// Ranks 1 to 3 get gold, silver and bronze medals, and other ranks a silhouette. nameExtra is
	/// appended, so rank 2 in a society list gives icon_medalsilverguild. Only rank 1 turns
	/// spriteNo1 on, and nothing here turns it off.
	/// </summary>
	private void SetSpriteNO(int NO_, string nameExtra = "")
	{
		if(NO_ == 1)
		{
			spriteNo_.spriteName = "icon_medalgold" + nameExtra;
			spriteNo1.gameObject.SetActive(true);	
		}
		else if (NO_ == 2)
		{
			spriteNo_.spriteName = "icon_medalsilver" + nameExtra;	
		}
		else if (NO_ == 3)
		{
			spriteNo_.spriteName = "icon_medalbronze" + nameExtra;	
		}
		else
		{
			spriteNo_.spriteName = "icon_medalsilhouette" + nameExtra;	
		}
	}
	
	private void OnClick()
	{
		// Passes the displayed name and the row's world position.
		RankinglistController.mIns.ShowPersonInfo(lableName.text, transform.position);
	}
}
