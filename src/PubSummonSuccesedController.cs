/*
 * Shows a summoned hero in two steps. Show hides the identity: it blanks the name and level, uses
 * a silhouette icon and the rank-1 background, fills in the level-1 stats and the special skill,
 * and plays the rotate clip named by the caller ("pubLeft" or "pubCenter"). ShowDesPanel, reached
 * through PubRotateIconAnimationCall, then reveals the name, icon and rank background and spawns
 * the success effect. Hide destroys that effect and reactivates both card roots that HeroPub hid.
 * Start initialises heroPub.
 */
using UnityEngine;

public class PubSummonSuccesedController : MonoBehaviour 
{
	public HeroPub heroPub;
	public UILabel name;
	public UILabel lv;
	public UILabel hp;
	public UILabel atk;
	public UILabel def;
	public UILabel skillName;
	public UILabel skill;
	public UISprite Icon;
	public UISprite back;
	public Animation rotateAnimation;
	public Animation desPanelAnimation;
	public GameObject rotateIcon;
	public GameObject desPanel;
	public GameObject vfxParent;
	private GameObject successVfx;
	private Role mRole;
	#region 继承函数
	void Start ()
	{
		heroPub.Init ();
	}
	#endregion

	public void Show(Role role, string anim)
	{
		vfxParent.SetActive (false);
		// ShowDesPanel reads the stored role later, so Show has to have run first.
		mRole = role;
		name.text = string.Empty;
		lv.text = string.Empty;
		hp.text = role.Hp (1).ToString ();
		atk.text = role.Atk (1).ToString ();
		def.text = role.Def (1).ToString ();
		Skill skill = LocalData.mIns.skill.Find (p=>p.SkillID == role.RoleSpecialSkill);
		skillName.text = MLocalization.instance.Get (skill.SkillName);
		this.skill.text = MLocalization.instance.Get (skill.SkillDescription);
		Icon.spriteName = "icon_herosilhouette";
		Icon.MakePixelPerfect ();
		back.spriteName = "bg_hero1";
		rotateIcon.SetActive (true);
		rotateAnimation.Play (anim);
		AudioManager.mIns.PlaySound(ESoundName.sound_monster002);
	}
	public void ShowDesPanel()
	{
		name.text = MLocalization.instance.Get (mRole.RoleName);
		lv.text = "Lv. " + mRole.RoleLevel;
		Icon.spriteName = mRole.RoleIconRes;
		Icon.MakePixelPerfect ();
		// The background depends on the rank; rank 3 gives "bg_hero3".
		back.spriteName = "bg_hero" + mRole.RoleRank;
		desPanel.SetActive (true);
		vfxParent.SetActive (true);
		successVfx = NGUITools.AddChild(vfxParent, Resources.Load(PathString.Card_effect) as GameObject);
		desPanelAnimation.Play ("pubDesPanel");
	}

	public void Hide()
	{
		vfxParent.SetActive (false);
		Destroy (successVfx);
		rotateIcon.SetActive (false);
		desPanel.SetActive (false);
		heroPub.leftCardRoot.SetActive(true);
		heroPub.CenterCardRoot.SetActive(true);
	}
}
