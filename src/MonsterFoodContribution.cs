/*
 * Fills one card showing a monster's icon and frame and, when the monster contributed, the stat it
 * raised and by how much. Init shows every part of the card, while NoContribution hides the
 * mutation mark, the stat icon and the value. Both methods activate the card, and Hide deactivates
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterFoodContribution : MonoBehaviour {
	public UISprite mutation;
	public UISprite icon;
	public UISprite frame;
	public UISprite contributeType;
	public UILabel contributeValue;
 
	private static Dictionary<string, int> rf;
	
	public void Init(Role role,string type,int cv)
	{
		mutation.gameObject.SetActive(true);
		contributeType.gameObject.SetActive(true);
		contributeValue.gameObject.SetActive(true);
		icon.spriteName = role.RoleIconRes;
		icon.MakePixelPerfect();
		// The icon is made pixel-perfect and then cut to 80 percent, truncated to int, so 100 by
		// 125 becomes 80 by 100.
		icon.width = (int)(0.8f*icon.width);
		icon.height = (int)(0.8f*icon.height);
		frame.spriteName = MMtool.FrameType(role);
		contributeType.spriteName = ContributeType(type);
		// The amount carries a plus sign, so a value of 25 reads "+25".
		contributeValue.text = "+"+cv.ToString();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Maps a role stat field name to its icon sprite; any other name gives null.
	/// </summary>
	string ContributeType(string type)
	{
		switch (type) 
		{
			case "RoleHpValue":return "icon_hp";
			case "RoleAttackValue":return    "icon_attack";
		    case "RoleDefenseValue":return "icon_def";
		    case "RoleProduceValue":return "icon_produce";
		   	case "RoleResearchValue":return "icon_research";
		    case "RoleCreationValue":return "icon_creation";
		   default:return null; 
		} 
	}

	public void NoContribution(Role role)
	{
		mutation.gameObject.SetActive(false);
		contributeType.gameObject.SetActive(false);
		contributeValue.gameObject.SetActive(false);
		icon.spriteName = role.RoleIconRes;
		icon.MakePixelPerfect();
		// Uses the same 80 percent sizing as Init, but leaves the stat parts hidden.
		icon.width = (int)(0.8f*icon.width);
		icon.height = (int)(0.8f*icon.height);
		frame.spriteName = MMtool.FrameType(role);
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
