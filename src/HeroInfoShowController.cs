/*
 * Fills a hero detail panel from a Role definition and a RoleValue instance. Rank picks the frame
 * sprites, the special skill's name and text are localized through MLocalization, and skill level
 * is drawn as stars. Show does nothing when the Role is null, and Hide only turns off the body.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroInfoShowController : MonoBehaviour
{
		public static HeroInfoShowController mIns;

		public GameObject body;

		public UISprite spriteQuality;

		public UISprite spriteQualityBack;

		public UISprite spriteHero;

		public UILabel labelHP;

		public UILabel labelDamage;

		public UILabel labelSkillName;

		public UILabel labelSkillDescript;

		public UILabel labelVitality;

		public List<UISprite> starList = new List<UISprite> ();

		void Awake ()
		{
				mIns = this;
		}

		public void Show (RoleValue rv, Role ro)
		{
				if (ro != null) {
						body.SetActive (true);
						labelHP.text = ro.RoleHp.ToString ();
						labelDamage.text = ro.RoleAttack.ToString ();
						spriteHero.spriteName = ro.RoleIconRes + "_head";
						spriteQuality.spriteName = "bg_hero" + ro.RoleRank;
						spriteQualityBack.spriteName = "bg_hero" + ro.RoleRank + "b";
						SkillLevel (rv.SkillLevel);
						int skillID = ro.RoleSpecialSkill;
						Skill skill = LocalData.mIns.skill.Find (p => p.SkillID == skillID);
						// A skill ID with no match clears both skill labels so that earlier text
						// is not left showing.
						if (skill != null) {
								labelSkillName.text = MLocalization.instance.Get (skill.SkillName);
								labelSkillDescript.text = MLocalization.instance.Get (skill.SkillDescription);
						}
						else {
								labelSkillName.text = string.Empty;
								labelSkillDescript.text = string.Empty;
						}
						// These overwrite the base values set above with values scaled by the
						// RoleValue's Level.
						labelDamage.text = ro.Atk (rv.Level).ToString ();
						labelHP.text = ro.Hp (rv.Level).ToString ();
				}
		}

		public void Hide ()
		{
				if (body != null)
						body.SetActive (false);
		}

		void SkillLevel (int _level)
		{
				// Each star is worth two levels. Level 5 gives full stars (icon_skillstar2) at
				// indexes 0 and 1, a half star (icon_skillstar1) at index 2, and hides the rest.
				int realLevel = _level / 2;
				int addlevel = _level % 2;
				for (int i = 0; i < starList.Count; i++) {
						if (i < realLevel) {
								starList [i].enabled = true;
								starList [i].spriteName = "icon_skillstar2";
						}
						else if (i == realLevel && addlevel == 1) {
								starList [i].enabled = true;
								starList [i].spriteName = "icon_skillstar1";
						}
						else
								starList [i].enabled = false;
				}
		}
}
