/*
 * A table of string constants that other scripts pass to GameObject.Find or Resources.Load, such
 * as the "path" entry PlayVfxManage.Play instantiates, plus one shared color. Most entries are
 * Resources paths under the "Particals/" folder. Nothing here runs logic. Every member is a public
 * static field rather than a const or readonly value, so assigning one at runtime changes it for
 * every later reader.
 */
using UnityEngine;

public class PathString
{
	/// <summary>
	/// HudManage.Start passes this full hierarchy path to GameObject.Find; renaming any node along
	/// it makes that lookup return null.
	/// </summary>
	public static string CoverSceneMangeNode = "UI Root (3D)/CoverScene/BuildComponents";
	public static string Component_down = "Particals/Component_down";
	public static string Component_Upgrade = "Particals/Part_level";
	public static string Component_Levelup_UI = "Particals/Levelup_UI";
	public static string Component_Levelup_UIS = "Particals/Levelup_UI_s";
	public static string Component_Destruct = "Particals/Part_die";

	public static string Component_OreUnfind = "Particals/Ironmine_unfind";
	public static string Component_GoldUnfind = "Particals/Goldmine_unfind";
	public static string Component_MagicmineUnfind = "Particals/Magicmine_unfind";

	public static string Component_Laboratory_unwork = "Particals/laboratory_unwork";
	public static string Component_Laboratory_working = "Particals/laboratory_working";
	public static string Component_longxue_1 = "Particals/longxue_1";
	public static string Component_longxue_2 = "Particals/longxue_2";
	public static string Component_longxue_3 = "Particals/longxue_3";

	public static string Component_OreWorking = "Particals/Ironmine_working";
	public static string Component_GoldWorking = "Particals/Goldmine_working";
	public static string Component_MagicmineWorking = "Particals/Magicmine_working";

	public static string Component_Card_levelup = "Particals/Card_levelup";

	public static string Component_Chuansong = "Particals/Chuansong";

	public static string Component_ShouGold = "Particals/Goldmine_correct";
	public static string Component_ShouIron = "Particals/Ironmine_correct";
	public static string Component_ShouMagic = "Particals/Magicmine_correct";
	public static string Component_ShouRecipe = "Particals/Component_finish";


	public static string Component_LevelUp = "Particals/Component_level_up";
	public static string Component_LevelUp2 = "Particals/Component_level_up2";
	public static string Component_LevelUp3 = "Particals/Component_level_up3";

	public static string Card_effect = "Particals/Card_effect";
	public static string Monster_summon = "Particals/Monster_summon";
	/// <summary>
	/// Unlike the entries above, these four have no "Particals/" prefix, so any Resources.Load with
	/// them resolves from the Resources root.
	/// </summary>
	public static string Component_scale1 = "Component_scale1";
	public static string Component_scale2 = "Component_scale2";
	public static string Component_scale3 = "Component_scale3";
	public static string Component_Levelup_scale = "Levelup_scale";

	/// <summary>
	/// Channels are 0-1 floats: 200/255 ≈ 0.78 red and 20/255 ≈ 0.08 green and blue, with alpha
	/// defaulting to 1.
	/// </summary>
	public static Color colorGreyRed = new Color (200f/255, 20f/255, 20f/255);
}
