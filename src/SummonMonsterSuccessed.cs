/*
 * Plays the monster summon reveal. Show activates the object first, because a coroutine cannot
 * start on an inactive object, and then runs the sequence. The sequence fades and moves the type
 * icon, drops the egg, waits 1 s, replaces the summon effect, shakes the egg, and waits 0.5 s. It
 * then fills the stats at the monster's level, the special and passive skills and the rank frames,
 * and shows the details. Hide reverses the icon tweens and puts the icon back at its resting
 * position.
 */
using UnityEngine;
using System.Collections;

public class SummonMonsterSuccessed : MonoBehaviour 
{
	#region 继承函数
	public GameObject childs;
	public Animation eggAnimation;
	public UISprite Icon;
	public UILabel name;
	public UISprite frame;
	public UISprite icnoBack;
	public UILabel[] property;
	public UILabel atk;
	public UILabel skill1;
	public UILabel skill1Des;
	public TweenAlpha backTweenAlpha;
	public UILabel skill2;
	public UILabel skill2Des;
	public UISprite vfxParent;
	public GameObject vfxRoot;

	private GameObject vfx;
	#endregion

	#region 其他函数
	private SummonType mSt;
	public float delay = 1f;

	public void Show(ref BuildingInfo bi, ref SummonType st)
	{
		// Hide uses the stored summon type to undo its tweens.
		mSt = st;
		gameObject.SetActive (true);
		StartCoroutine (Show (bi, st));
	}
	

	public IEnumerator Show(BuildingInfo bi, SummonType st)
	{
		childs.gameObject.SetActive (false);
		mSt.iconTweenAlpha.PlayForward();
		mSt.iconTweenPosition.PlayForward();
		vfxParent.gameObject.SetActive(true);
		backTweenAlpha.PlayForward();
		vfxParent.spriteName = st.Icon.spriteName;
		eggAnimation.Play ("eggdown");
		yield return new WaitForSeconds (1);
		// Destroys any earlier effect, so only one effect exists at a time.
		if(vfx != null)
			Destroy(vfx);
		vfx = NGUITools.AddChild(vfxRoot, Resources.Load(PathString.Monster_summon) as GameObject);
		eggAnimation.Play ("shakeEgg");
		AudioManager.mIns.PlaySound(ESoundName.sound_monster002);
		yield return new WaitForSeconds (0.5f);
		vfxParent.gameObject.SetActive(false);
		Role role = bi.role;
		Icon.spriteName = bi.Icon;
		name.text = MLocalization.instance.Get (role.RoleName);
		// The six labels are, in order: hp, attack, defence, production, research and creation,
		// all at the monster's level.
		property[0].text = role.Hp (bi.Level).ToString ();
		property[1].text = role.Atk (bi.Level).ToString ();
		property[2].text = role.Def (bi.Level).ToString ();
		property[3].text = role.Produce (bi.Level).ToString ();
		property[4].text = role.Research (bi.Level).ToString ();
		property[5].text = role.Creation (bi.Level).ToString ();
		Skill skill = LocalData.mIns.skill.Find (p=>p.SkillID == role.RoleSpecialSkill);
		skill1.text = MLocalization.instance.Get (skill.SkillName);
		skill1Des.text = MLocalization.instance.Get (skill.SkillDescription);
		Skill passiveSkill = LocalData.mIns.skill.Find (p=>p.SkillID == bi.roleValue.passiveSkill);
		skill2.text = MLocalization.instance.Get (passiveSkill.SkillName);
		skill2Des.text = MLocalization.instance.Get (passiveSkill.SkillDescription);
		
		icnoBack.spriteName = "bg_hero" + role.RoleRank;
		frame.spriteName = "bg_hero" + role.RoleRank + "b";
		
		childs.gameObject.SetActive (true);
		
		if(LocalValue.mIns.guideState == GuideState.Guide)
		{
			// During the guide, trigger "1001" fires when the most recent completed mission has ID
			// 1103. Otherwise, trigger "1002" fires.
			if(LocalValue.mIns.completeMissionValue.Count > 0 && 
			   LocalValue.mIns.completeMissionValue[LocalValue.mIns.completeMissionValue.Count - 1].ID == 1103)
			{
				MissionManager.mIns.Trigger(ConditionType.ServerBack, "1001");
			}
			else
			{
				MissionManager.mIns.Trigger(ConditionType.ServerBack, "1002");
			}
		}
	}

	public void Hide()
	{
		if(vfx != null)
			Destroy(vfx);
		// Resets the icon to (0, 4, 0), then resets or reverses the tweens that Show played
		// forward.
		mSt.Icon.transform.localPosition = new Vector3(0, 4, 0);
		backTweenAlpha.ResetToBeginning();
		mSt.iconTweenPosition.ResetToBeginning();
		mSt.iconTweenAlpha.PlayReverse();
		mSt.Icon.MakePixelPerfect ();
		gameObject.SetActive(false);
	}
	#endregion
}
