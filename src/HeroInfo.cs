/*
 * Fills a hero detail panel from a RoleValue by looking up its Role and that role's special Skill
 * by ID in LocalData. It then writes level-scaled stats, localized texts, rank-based sprite names
 * and skill stars into whichever optional widgets are assigned. A null RoleValue hides the panel,
 * and OnDisable routes through that path. Once CanSelected enables selection, clicks toggle the
 * selected sprite and background tint and ask HeroSaleController to refresh its sell button.
 * Heroes already in the array get dialog 10126 instead.
 */
using UnityEngine;

public class HeroInfo : MonoBehaviour {
  public UISprite Icon;
  public UISprite headFrame;
  public UISprite headBack;
  public UISprite[] skillStars;

  public UISprite spriteSelected;
  public UISprite spriteSelectedBackground;
  public UISprite spriteBackground;
  public UISprite spriteLevel;

  public UISprite front;
  public UILabel battling;

  public UILabel vit;
  public UILabel hp;
  public UILabel atk;
  public UILabel defence;

  public UILabel skillName;
  public UILabel skillDes;

  public UILabel level;
  public UILabel name;

  public Color backgroundColorToSelect;
  /// <summary>
  /// Background color captured in Show, restored when an item is deselected.
  /// </summary>
  Color backgroundColorBak;

  public Role role;
  public RoleValue rv = null;

  bool canSelect = false;

  /// <summary>
  /// Every widget is optional and is written only when assigned, except skillStars, which the star
  /// loops index directly.
  /// </summary>
  public void Show(ref RoleValue r){
    rv = r;

    if (null == rv) {
      gameObject.SetActive (false);
      return;
    }
    else {
      
      Skill skill;

      // Works on copies of the Role matched by TypeID and of the Skill matched by that role's
      // RoleSpecialSkill.
      role = LocalData.mIns.role.Find (p => p.RoleID == rv.TypeID).getCopy();
      skill = LocalData.mIns.skill.Find (p => p.SkillID == role.RoleSpecialSkill).getCopy();

      if (spriteBackground != null) {
        // Saved before any selection tint is applied, so OnClick and SetSelected can switch back
        // to it.
        backgroundColorBak = spriteBackground.color;
      }
      if (vit != null) {
        vit.text = rv.Vitality.ToString ();
      }
      if (hp != null) {
        hp.text = role.Hp(rv.Level).ToString ();
      }
      if (atk != null) {
        atk.text = role.Atk (rv.Level).ToString ();
      }
      if (defence != null) {
        defence.text = role.Def (rv.Level).ToString ();
      }
      if (level != null) {
        level.text = "Lv. " + rv.Level.ToString ();
      }
      if (name != null) {
        name.text = MLocalization.instance.Get(role.RoleName);
      }
      if (skillName != null) {
        skillName.text = MLocalization.instance.Get(skill.SkillName);
      }
      if (skillDes != null) {
        skillDes.text = MLocalization.instance.Get(skill.SkillDescription);
      }
      if (Icon != null) {
        Icon.spriteName = role.RoleIconRes + "_head";
      }
      if (headFrame != null) {
        headFrame.spriteName = "bg_hero" + role.RoleRank + "b";
      }
      if (headBack != null) {
        headBack.spriteName = "bg_hero" + role.RoleRank;
      }
      if (spriteLevel != null) {
        spriteLevel.spriteName = "icon_herorank" + role.RoleRank;
      }

      if (spriteSelected != null) {
        spriteSelected.enabled = false;
      }

      if (rv.IsInArray) {
        // The front and battling markers change only when both are assigned.
        if (front != null && battling != null) {
          front.enabled = true;
          battling.enabled = true;
        }
      } else if (front != null && battling != null) {
        front.enabled = false;
        battling.enabled = false;
      }

      int skillLevel = rv.SkillLevel;
      // Each full star stands for two skill levels. For example, level 5 gives 5 >> 1 = 2 full
      // stars; if it is odd, index 2 shows the half-star sprite and the rest are hidden.
      int fullStars = skillLevel >> 1;

      for (int k = 0; k < fullStars; k++) {
        skillStars[k].gameObject.SetActive (true);
        skillStars [k].spriteName = "icon_skillstar2";
      }
      if (MMtool.IsOddNumber (skillLevel)) {
        // The half star is drawn only while fewer than five full stars are shown.
        if (fullStars < 5) {
          skillStars[fullStars].gameObject.SetActive(true);
          skillStars [fullStars].spriteName = "icon_skillstar1";
          for (int l = fullStars + 1; l < skillStars.Length; l++) {
            skillStars [l].gameObject.SetActive (false);
          }
        }
      } else {
        for (int l = fullStars; l < skillStars.Length; l++) {
          skillStars [l].gameObject.SetActive (false);
        }
      }

      gameObject.SetActive(true);
    }
  }

  public void OnDisable(){
    rv = null;
    Show (ref rv);
  }

  void OnClick(){
    if (!canSelect) {
      return;
    }

    // Heroes in the array cannot be selected; a dialog is shown and the selection is left
    // unchanged.
    if (rv.IsInArray) {
      DialogController.mIns.DialogControllerShow (10126, null, null, null, 0, ItemType.Gem);
      return;
    }

    spriteSelected.enabled = spriteSelected.enabled ? false : true;

    spriteBackground.color = spriteSelected.enabled ? backgroundColorToSelect : backgroundColorBak;

    spriteBackground.enabled = true;

    HeroSaleController.mIns.UpdateStateOfButtonSell ();
  }

  public bool IsSelected(){
    return spriteSelected.enabled;
  }

  public RoleValue GetRoleValue(){
    return rv;
  }

  public void SetSelected(bool isSelected){
    spriteSelected.enabled = isSelected;
    spriteBackground.color = spriteSelected.enabled ? backgroundColorToSelect : backgroundColorBak;
  }

  /// <summary>
  /// Reads rv, so Show must have run first. For heroes in the array the selectable background is
  /// never shown.
  /// </summary>
  public void CanSelected(bool canSelect){
    this.canSelect = canSelect;
    if (!rv.IsInArray) {
      spriteSelectedBackground.enabled = canSelect;
    }
  }
}
