/*
 * Fills the panel shown before a production building starts work, from one recipe plus the
 * player's pr, c and r points and a level total, and decides whether work can start. Show picks
 * the title and button text by building type, then Refresh stores the recipe and runs RecipeGain
 * and RecipeCost in that order. RecipeGain shows a bonus object, an item reward or a resource
 * reward with its point-based percentage. RecipeCost shows the first applicable ability or level
 * requirement, the first resource cost and any item cost, marking unmet ones red and clearing
 * canWorking, which chooses the button sprite and stays readable afterward.
 */
using UnityEngine;

public class BeforeOperateButtom : MonoBehaviour
{
    public UISprite additionProp;//增益图标
    public UILabel name;
    public GameObject additionGo;//增益道具

    public GameObject shouyi;  //收益

    public UILabel shouyiType;
    public UILabel addition; //加成
    public UILabel time;
    public UILabel operateTitle;
    public ConsumableRequired earnings;//回报
    public ConsumableRequired earningProp; //回报道具类
	public ConsumableRequired[] consumableRequired;//请求列表
	public UILabel abilityTip;			//对应产能提示
	public OperateRecipe operateRecipe;//配方列表
    //按钮
    public GameObject commonButton;//常规按钮
    public UISprite buttonSprite;
    public UILabel buttonLabel;

    public GameObject diaButton;//钻石按钮
    public UISprite diaButtonSprite;
    public UILabel diaLabel;
    public GameObject bonus;//道具
    /// <summary>
    /// Reset to true at the start of each RecipeCost and cleared by any unmet requirement, so it
    /// reflects only the last recipe shown.
    /// </summary>
    public bool canWorking = true;

    public void Show(BuildingInfo bi ,OperateRecipe orp,int pr,int c,int r,int totalLevel)
    {

        // Building types 14 and 19 get their own title and start-button keys; every other type
        // uses the general ones.
        if (bi.BuildingType == BuildType.Training)
        {
            operateTitle.text = MLocalization.instance.Get("ui_product_10028");//冶炼提高产量
            buttonLabel.text = MLocalization.instance.Get("ui_product_10025");//开始冶炼

        }
        else if (bi.BuildingType == 19)//水晶管道
        {
            operateTitle.text = MLocalization.instance.Get("ui_product_10029");//能力提高产量
            buttonLabel.text = MLocalization.instance.Get("ui_product_10026");//开始研磨
        }
        else
        {
            operateTitle.text = MLocalization.instance.Get("ui_product_10027");//工匠提高产量
            buttonLabel.text = MLocalization.instance.Get("ui_product_10007");//开始工作
        }

        // Filled before the panel is activated, so it never appears showing the previous recipe's
        // values.
        Refresh(orp,pr,c,r, totalLevel);
        gameObject.SetActive(true);
    }
    public void Refresh(OperateRecipe orp,int pr,int c,int r,int totalLevel)
    {
        // Kept for callers; gain is drawn before cost, and both read only the arguments, not this
        // field.
        operateRecipe = orp;
        RecipeGain(orp,pr,c,r);
        RecipeCost(orp,pr,c,r,totalLevel);
    }
    
    public void RecipeGain(OperateRecipe orp,int pr,int c,int r)
    {
        name.text = MLocalization.instance.Get(orp.ProductName);

        //如果是道具获得类型,回报只以道具类型体现
        if (orp.BonusID > 0)
        {
            bonus.gameObject.SetActive(true);
            earnings.gameObject.SetActive(false);
            earningProp.gameObject.SetActive(false);
            additionGo.gameObject.SetActive(false);
        }
        else if (orp.ItemGainCount > 0 && LocalData.mIns.dictPropItem.ContainsKey(orp.ItemGain))
        {
            bonus.gameObject.SetActive(false);
            earnings.gameObject.SetActive(false);
            earningProp.gameObject.SetActive(true);
            additionGo.gameObject.SetActive(false);
            if (LocalData.mIns.dictPropItem.ContainsKey(orp.ItemGain))
            {
                
                earningProp.icon.spriteName = LocalData.mIns.dictPropItem[orp.ItemGain].Icon;
                // The item's description text fills the number slot instead of a count.
                earningProp.numRequired.text = LocalData.mIns.dictPropItem[orp.ItemGain].Description;
                
            }
            else
            {
                earningProp.gameObject.SetActive(false);
            }
        }
        else
        {
            bonus.gameObject.SetActive(false);
            earnings.gameObject.SetActive(true);
            earningProp.gameObject.SetActive(false);
            additionGo.gameObject.SetActive(true);
            // The icon and number come from the first positive gain in the order exp, gold, iron,
            // magic; with none positive they keep whatever the previous recipe set.
            if (orp.ExpGain > 0)
            {
                earnings.icon.spriteName = "icon_exp";
                earnings.numRequired.text = orp.ExpGain.ToString();

            }
            else if (orp.GoldGain > 0)
            {
                earnings.icon.spriteName = "icon_gold";
                earnings.numRequired.text = orp.GoldGain.ToString();

            }
            else if (orp.IronGain > 0)
            {
                earnings.icon.spriteName = "icon_iron";
                earnings.numRequired.text = orp.IronGain.ToString();
            }
            else if (orp.MagicGain > 0)
            {
                earnings.icon.spriteName = "icon_magic";
                earnings.numRequired.text = orp.MagicGain.ToString();
            }

            if (orp.ExpGain <= 0)//经验配方没有加成界面
            {
                addition.gameObject.SetActive(true);
                // Each Add string is "step,rate"; a step of "-1" means that kind of point gives
                // nothing. Each points total adds (points / step) × rate with integer division,
                // and a step of 0 throws DivideByZeroException. Example: pr 25 with "10,0.05"
                // gives 2 × 0.05 = 0.1; r 45 with "20,0.1" gives 2 × 0.1 = 0.2; total 0.3.
                string[] produceAdd = orp.ProduceAdd.Split(',');
                string[] creationAdd = orp.CreationAdd.Split(',');
                string[] researchAdd = orp.ResearchAdd.Split(',');
                float totalAddition = 0f;
                shouyiType.text = MLocalization.instance.Get("ui_product_10004");
                if (produceAdd[0] != "-1")
                {
                    totalAddition += pr / int.Parse(produceAdd[0]) * float.Parse(produceAdd[1]);
                    
                }
                if (creationAdd[0] != "-1")
                {
                    totalAddition += c / int.Parse(creationAdd[0]) * float.Parse(creationAdd[1]);
                   
                }
                if (researchAdd[0] != "-1")
                {
                    totalAddition += r / int.Parse(researchAdd[0]) * float.Parse(researchAdd[1]);
                    
                }

                shouyi.gameObject.SetActive(true);
                // The percent format multiplies by 100 and keeps whole numbers, so 0.3 shows as
                // "30%" and 0.333 as "33%".
                addition.text =string.Format("{0:0%}",totalAddition);
            }
            else
            {
                shouyiType.text = MLocalization.instance.Get("ui_product_10021");//研究点数

                shouyi.gameObject.SetActive(false);
                addition.gameObject.SetActive(false);
            }
        }
        
    }

    public void RecipeCost(OperateRecipe orp,int pr,int c,int r,int totalLevel)
    {
        time.text = MMtool.TimeToString(orp.Cdtime);

        // Slot 0 holds the ability or level requirement, slot 1 the resource cost, slot 2 the item
        // cost. All start visible and white with canWorking true, so a previous recipe's red marks
        // or hidden slots do not carry over.
        consumableRequired[0].gameObject.SetActive(true);//需要研究生产制作等级
        consumableRequired[1].gameObject.SetActive(true);//需要资源数量
        consumableRequired[2].gameObject.SetActive(true);//需要道具
		canWorking =true;
        consumableRequired[0].numRequired.color = Color.white;
        consumableRequired[1].numRequired.color = Color.white;
        consumableRequired[2].numRequired.color = Color.white;
        // Only the first positive among ResearchReq, CreationReq, ProduceReq and LevelReq is shown
        // and checked; the rest are ignored. A requirement fails only when greater than the
        // player's value: ResearchReq 30 with r 25 turns red, while 30 with r 30 passes.
        if (orp.ResearchReq > 0)//研究
		{
			consumableRequired[0] .icon.spriteName = "icon_research";
            
            if (orp.ResearchReq > r)
            {
                consumableRequired[0].numRequired.color = Color.red;
                canWorking = false;
            }
            else
            {
                consumableRequired[0].numRequired.color = Color.white;
            }
                
            consumableRequired[0].numRequired.text = orp.ResearchReq.ToString();
			// ItemGain must parse as an integer here, while RecipeGain uses it as a dictionary
			// key; a non-numeric value throws FormatException. The tip appears when both it and
			// the step are positive, with the step number inserted into the localized text.
			if (int.Parse(orp.ItemGain) > 0 && int.Parse(orp.ResearchAdd.Split(',')[0])>0)
            {
				abilityTip.gameObject.SetActive(true);
				abilityTip.text = string.Format( MLocalization.instance.Get( "ui_product_10034"),orp.ResearchAdd.Split(',')[0]);

            }else{
				abilityTip.gameObject.SetActive(false);
			}
		}
		else if (orp.CreationReq > 0) {
			consumableRequired[0] .icon.spriteName = "icon_creation";
            
             if (orp.CreationReq > c)
            {
                consumableRequired[0].numRequired.color = Color.red;
                canWorking = false;
            }
            else
            {
                consumableRequired[0].numRequired.color = Color.white;
            }
			consumableRequired[0].numRequired.text = orp.CreationReq.ToString();
			if (int.Parse(orp.ItemGain) > 0 && int.Parse (orp.CreationAdd.Split (',') [0]) > 0) {
				abilityTip.gameObject.SetActive(true);
				abilityTip.text =string.Format( MLocalization.instance.Get( "ui_product_10035"), orp.CreationAdd.Split (',') [0]);
			} else {
				abilityTip.gameObject.SetActive(false);
			}
		}
		else if (orp.ProduceReq>0) {
			consumableRequired[0].icon.spriteName = "icon_produce";
            
			if (orp.ProduceReq > pr)
            {
                consumableRequired[0].numRequired.color = Color.red;
                canWorking = false;
            }else{
                consumableRequired[0].numRequired.color = Color.white;
            }
                
			consumableRequired[0].numRequired.text = orp.ProduceReq.ToString();
			if (int.Parse(orp.ItemGain) > 0 && int.Parse(orp.ProduceAdd.Split(',')[0])>0) {
				abilityTip.gameObject.SetActive(true);
				abilityTip.text =string.Format( MLocalization.instance.Get( "ui_product_10033"),orp.ProduceAdd.Split (',') [0]);
			} else {
				abilityTip.gameObject.SetActive(false);
			}
		}
        else if (orp.LevelReq>0)//建筑等级需求
        {
            consumableRequired[0].icon.spriteName = "icon_level";

            // The level requirement is checked against the totalLevel argument rather than a
            // points value.
            if (orp.LevelReq > totalLevel)
            {
                consumableRequired[0].numRequired.color = Color.red;
                canWorking = false;
            }
            else
            {
                consumableRequired[0].numRequired.color = Color.white;
            }

            consumableRequired[0].numRequired.text = orp.LevelReq.ToString();
            abilityTip.gameObject.SetActive(false);
        }
		else{
            // Without any requirement the slot is hidden and abilityTip keeps its earlier state.
            consumableRequired[0].gameObject.SetActive(false);
		}

        // The first positive cost among gold, iron, magic and diamond decides the slot and button.
        // Gold, iron and magic use slot 1 and the normal button, each checked through its own
        // LocalValue method.
        if (orp.GoldReq > 0)//金币等其他资产需求
        {

            commonButton.gameObject.SetActive(true);
            diaButton.gameObject.SetActive(false);
            consumableRequired[1].icon.spriteName = "icon_gold";

            if (LocalValue.mIns.GoldCanBuy(orp.GoldReq))
            {
                consumableRequired[1].numRequired.color = Color.white;
            }
            else
            {
                consumableRequired[1].numRequired.color = Color.red;
                canWorking = false;
                
            }
            consumableRequired[1].gameObject.SetActive(true);
            consumableRequired[1].numRequired.text = orp.GoldReq.ToString();
        }
        else if (orp.IronReq > 0)//金币等其他资产需求
        {

            commonButton.gameObject.SetActive(true);
            diaButton.gameObject.SetActive(false);
            consumableRequired[1].icon.spriteName = "icon_iron";

            if (LocalValue.mIns.OreCanBuy(orp.IronReq))
            {
                consumableRequired[1].numRequired.color = Color.white;
            }
            else
            {
                consumableRequired[1].numRequired.color = Color.red;
                canWorking = false;
            }
            consumableRequired[1].gameObject.SetActive(true);
            consumableRequired[1].numRequired.text = orp.IronReq.ToString();
        }
        else if (orp.MagicReq > 0)//金币等其他资产需求
        {

            commonButton.gameObject.SetActive(true);
            diaButton.gameObject.SetActive(false);
            consumableRequired[1].icon.spriteName = "icon_magic";

            if (LocalValue.mIns.SpringCanBuy(orp.MagicReq))
            {
                consumableRequired[1].numRequired.color = Color.white;
            }
            else
            {
                consumableRequired[1].numRequired.color = Color.red;
                canWorking = false;
            }
            consumableRequired[1].gameObject.SetActive(true);
            consumableRequired[1].numRequired.text = orp.MagicReq.ToString();
        }
        else if (orp.DiamondReq > 0)
        {
            // A diamond cost hides slot 1 and the normal button and shows its amount on the
            // diamond button, whose label is colored instead.
            diaButton.gameObject.SetActive(true);
            commonButton.gameObject.SetActive(false);
            consumableRequired[1].gameObject.SetActive(false);
            if (LocalValue.mIns.GemCanBuy(orp.DiamondReq))
            {
                diaLabel.color = Color.white;
            }
            else
            {
                diaLabel.color = Color.red;
                canWorking = false;
            }
            diaLabel.text = orp.DiamondReq.ToString();
        }
        else
        {
            // No resource cost: the slot is hidden and the normal button shown.
            consumableRequired[1].gameObject.SetActive(false);
            commonButton.gameObject.SetActive(true);
            diaButton.gameObject.SetActive(false);
        }

        // An item cost appears only when ItemReq is a known item, shown as "needed/owned".
        // Example: needs 3, owns 1 gives "3/1" in red; owning none of it gives "3/0" in red.
        if (LocalData.mIns.dictPropItem.ContainsKey(orp.ItemReq))
        {
            consumableRequired[2].gameObject.SetActive(true);
            consumableRequired[2].icon.spriteName = LocalData.mIns.dictPropItem[orp.ItemReq].Icon;
            if (LocalValue.mIns.dictPropItemValue.ContainsKey(orp.ItemReq))
            {
                if (orp.ItemReqCount > LocalValue.mIns.dictPropItemValue[orp.ItemReq].ItemCount)
                {
                    consumableRequired[2].numRequired.color = Color.red;
                    canWorking = false;
                }else{
                    consumableRequired[2].numRequired.color = Color.white;
                }
                consumableRequired[2].numRequired.text = orp.ItemReqCount +"/"+LocalValue.mIns.dictPropItemValue[orp.ItemReq].ItemCount;
            }
            else
            {
                consumableRequired[2].numRequired.text = orp.ItemReqCount + "/" + 0;
                consumableRequired[2].numRequired.color = Color.red;
                canWorking = false;
            }

        }
        else
        {
            
            consumableRequired[2].gameObject.SetActive(false);
        }
        // The button sprite reflects the combined result of every check above, including when the
        // diamond button is the one visible.
        if (canWorking)
        {

            buttonSprite.spriteName = "button_common2";
            diaButtonSprite.spriteName = "button_common6";
        }
        else
        {
            buttonSprite.spriteName = "button_common4";
            diaButtonSprite.spriteName = "button_common4";
        }
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
