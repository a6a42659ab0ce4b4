/*
 * Runs monster evolution. A base monster is shown with a preview of its next evolution role, the
 * player picks a feed monster from a grid of eligible ones, and the server is asked to evolve it.
 * ShowFromMonsterPub and ShowFromMap set the Close and afterEvolutionCall callbacks and decide
 * whether mbc is null. Show then fills the items and starts Operating to build the grid. The
 * button sprite doubles as the enabled flag that Evolution checks. On a successful reply, the
 * evolved role is applied, the feed monster leaves local storage, and AfterEvolutionShow animates
 * the before and after stats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding.Serialization.JsonFx;

public class MonsterEvolutionPanel : OperateBase
{	
	/// <summary>
	/// Set by the first Show call; nothing here clears it.
	/// </summary>
	public static MonsterEvolutionPanel mIns;
	public EvolutionItem BaseMonsterItem;
	public EvolutionItem RightMonsterItem;
	public EvolutionItem EvolutionSuccedMonsterItem;
	public GameObject beforeEvo;
	public GameObject afterEvo;
	public monsterPorpertBar[] monsterPorpertBar;
	/// <summary>
	/// Chosen by the entry method and invoked by Hide, so it is either HideToMap or
	/// HideToMonsterPub.
	/// </summary>
	public CallBack Close;
	public UISprite buttonSprite;
	Role mRole;
	Role evolutionRole;
	public BuildingInfo evolutionBuildingInfo;
	
	public delegate void CallBack();
	
	public delegate void EvolutionCall();
	/// <summary>
	/// Set by the entry method to apply the evolved role, either through the pub data or through
	/// the map component. Evolution invokes it directly, so one of the ShowFrom methods must have
	/// run first.
	/// </summary>
	public EvolutionCall afterEvolutionCall;
	
	
	GameObject successVfx;
	public GameObject vfxParent;
	/// <summary>
	/// Taken in Show before anything changes the role. AfterEvolutionShow reads it for the before
	/// values.
	/// </summary>
	BuildingInfo recordBi;
	public GameObject zhaozi;
	public GameObject dizuo;
	public GameObject lingtBack;
	 
	public void ShowFromMonsterPub(ref BuildingInfo bi,bool clearRightMonster = true)
	{ 
		
		// A null mbc marks the pub as the origin, and ShowFromInfo relies on this to choose the
		// way back.
		mbc = null;
		MonsterPubManager.mIns.HideNotShowGrid();
		CompDetailGridContoller.mIns.MoveHide();
		Close =  new CallBack(HideToMonsterPub);
		afterEvolutionCall = new EvolutionCall(FromMonsterPubEvolutionSetRole);

		
		Show(ref bi,clearRightMonster);
	}
	
	/// <summary>
	/// Reopens the panel from whichever origin was last used. It passes false so the chosen feed
	/// monster stays in the right slot.
	/// </summary>
	public override void ShowFromInfo(ref BuildComponent bc)
	{	
		if(mbc == null)
		{
			ShowFromMonsterPub(ref mBuildingInfo,false);
		}
		else
		{
			ShowFromMap(ref mbc,false);
		}
	} 
	
	public void ShowFromMap(ref BuildComponent bc,bool clearRightMonster = true)
	{ 
		mbc = bc; 
		 
	 	BuildingInfo bi = mbc.mBuildingInfo; 
		CompDetailGridContoller.mIns.MoveHide();
		Close = new CallBack(HideToMap);
		afterEvolutionCall = new EvolutionCall(FromMapBuildCpmEvolutionSetRole);
		Show(ref bi,clearRightMonster);
		
	}
	public  void Show(ref BuildingInfo bi,bool clearRightMonster = true)
	{ 
		if(mIns == null)
		{
			mIns = this;
		}
	 	
		
		mBuildingInfo = bi;
		recordBi = mBuildingInfo.getShallowCopy();
		mRole = mBuildingInfo.role;
		// evolutionRole comes from NextEvolutionRole of the current role and is placed in
		// evolutionBuildingInfo. Only the preview item shows it until afterEvolutionCall applies
		// it.
		evolutionRole =	mBuildingInfo.role.NextEvolutionRole().getCopy();
		evolutionBuildingInfo = mBuildingInfo.getShallowCopy();
		evolutionBuildingInfo.role = evolutionRole;
		this.title.text = MLocalization.instance.Get(mBuildingInfo.BuildingName);
		BaseMonsterItem.Init(ref mBuildingInfo);
		
		// True empties the right slot and disables the button. False keeps the slot, and the
		// sprite then follows whether the slot holds a monster.
		if(clearRightMonster)
		{
			InitRightMonster();
			buttonSprite.spriteName = "button_common4";
		}
		else
		{
			if(RightMonsterItem.mBuildingInfo == null)
			{
				buttonSprite.spriteName = "button_common4";
			}
			else
			{
				buttonSprite.spriteName = "button_common2";
			}
		}
		
		EvolutionSuccedMonsterItem.Init(ref evolutionBuildingInfo); 
		EvolutionSuccedMonsterItem.icon.MakePixelPerfect();
		// The preview stays tinted dark until AfterEvolutionShow turns it white.
		EvolutionSuccedMonsterItem.icon.color =  new Color(77f/255f,66f/255f,55f/255f);
		EvolutionSuccedMonsterItem.lv.text = "Lv."+evolutionBuildingInfo.Level.ToString(); ;

		
		afterEvo.gameObject.SetActive(false);
		BaseMonsterItem.gameObject.SetActive(true);
		RightMonsterItem.gameObject.SetActive(true);
		beforeEvo.gameObject.SetActive(true);
		zhaozi.SetActive(true);
		dizuo.gameObject.SetActive(true);
		lingtBack.gameObject.SetActive(false);
		scrollView.ResetPosition();
		ShowActive();
		// Each Show starts a new Operating coroutine to fill the grid.
		StartCoroutine(Operating());
		
	}
	
	/// <summary>
	/// Empties the right slot and wires it to this panel's list callbacks, grid, scroll view and
	/// shared list, the same wiring each grid item gets in Operating.
	/// </summary>
	public void InitRightMonster()
	{
		RightMonsterItem.Init(); 
		RightMonsterItem.ListADD = new UpgradeMonsterItem.CallBack(FeedListAdd);
		RightMonsterItem.ListRemove = new UpgradeMonsterItem.CallBack(FeedListRemove);
		RightMonsterItem.GridRefresh = new UpgradeMonsterItem.GridRefreshCall(RepositionGrid);
		RightMonsterItem.storageTransform = grid.transform;
		RightMonsterItem.storageScrollView= scrollView;
		RightMonsterItem.m_list = upgradeMonsterItem;
	}
	
	public override IEnumerator Operating()
	{
		yield return new WaitForSeconds(0.21f);
		// EvolutionMonster is read as a comma-separated list of role IDs. Example: "12,15" admits
		// stored monsters whose RoleID is 12 or 15, except the base monster itself and the one
		// already in the right slot.
		List<string> monsters =  mRole.EvolutionMonster.Split(',').ToList();
		BuildingInfo[] monsterStorage = LocalValue.mIns.monsterStorage.FindAll((p) => {return p.buildID!=mBuildingInfo.buildID&&monsters.Contains(p.role.RoleID.ToString());}).ToArray();
		int count = monsterStorage.Length; 
		for(int i=0;i<count;i++)
		{			
			if(RightMonsterItem.mBuildingInfo!=null&&monsterStorage[i] == RightMonsterItem.mBuildingInfo) continue;	
			GameObject go = NGUITools.AddChild(grid,item);

			EvolutionItem smi = go.GetComponent<EvolutionItem>();
			smi.Init(ref monsterStorage[i]); 
			smi.ListADD = new UpgradeMonsterItem.CallBack(FeedListAdd);
			smi.ListRemove = new UpgradeMonsterItem.CallBack(FeedListRemove);
			smi.GridRefresh = new UpgradeMonsterItem.GridRefreshCall(RepositionGrid);
			smi.storageTransform = grid.transform;
			smi.storageScrollView = scrollView;
			smi.m_list = upgradeMonsterItem;
		}
		// Repositions the grid once, after all children are added.
		grid.GetComponent<UIGrid>().repositionNow = true;
		yield return null;
	}
	
	public override void FeedListAdd(ref BuildingInfo binfo)
	{
		// The sprite update is delayed by 1.2 s through Invoke, which finds the method by the name
		// "ChangeSprite", so renaming that method breaks this call.
		Invoke("ChangeSprite",1.2f);
		
	}
	
	public void ChangeSprite()
	{
		// The first entry of upgradeMonsterItem decides: a monster there sets the enabled sprite,
		// and none sets button_common4.
		if(upgradeMonsterItem[0].mBuildingInfo !=null)
		{
			buttonSprite.spriteName = "button_common2";
		}
		else
		{
			buttonSprite.spriteName = "button_common4";
		}
	}
	
	/// <summary>
	/// Unlike FeedListAdd, this updates the sprite immediately.
	/// </summary>
	public override void FeedListRemove(ref BuildingInfo binfo)
	{
		if(upgradeMonsterItem[0].mBuildingInfo !=null)
		{
			buttonSprite.spriteName = "button_common2";
		}
		else
		{
			buttonSprite.spriteName = "button_common4";
		}
	}
	
	public void Evolution()
	{
		// button_common4 marks the disabled state, so no request is sent while no feed monster is
		// set.
		if(buttonSprite.spriteName !="button_common4")	
		{	
			Hashtable table = new Hashtable();
			table.Add("userid",LocalValue.mIns.playerID);
			table.Add("id",mBuildingInfo.buildID);
			// The feed monster sent to the server is the first entry of upgradeMonsterItem.
			table.Add("food",upgradeMonsterItem[0].mBuildingInfo.buildID.ToString()); 
			
			
			WebServer.mIns.LoadDBCode("monster","evolve",table,(val) => {
				Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string,object>>(val);
				if(dict.ContainsKey("message"))
				{
					// The reply nests the status under "message". Serializing that value and
					// parsing it again turns it into a dictionary whose "megContext" must equal
					// "Success".
					string msg = JsonWriter.Serialize(dict["message"]);
					Dictionary<string, object> megDict = JsonReader.Deserialize<Dictionary<string,object>>(msg); 
					if(megDict.ContainsKey("megContext")&&megDict["megContext"].Equals("Success"))
					{  
						// The role is applied before the coroutine starts, so AfterEvolutionShow
						// reads the evolved role's maxima from mBuildingInfo.
						afterEvolutionCall();  
						// The fed monster, taken from RightMonsterItem, is dropped from local
						// storage.
						LocalValue.mIns.monsterStorage.Remove(RightMonsterItem.mBuildingInfo);  
						StartCoroutine(AfterEvolutionShow());   
						MMtool.NoHomeMonsterReCall();
					}
				}
				
			} );
		}
	}
	
	public void Hide()
	{ 
		// Removes any effect left by AfterEvolutionShow before the Close callback runs.
		if(successVfx!= null)
		{
			Destroy(successVfx);
		}
		Close(); 
	}
	
	public void HideToMap()
	{ 	 
		CompDetailGridContoller.mIns.RoundButtonReOpen();
		ShowInactive();
	}
	
	public void PubUpgradeHide()
	{
		CompDetailGridContoller.mIns.MoveShow();		
		ShowInactive();
	}
	public void HideToMonsterPub()
	{ 
		CompDetailGridContoller.mIns.MoveShow();		
		ShowInactive();
		HudManage.mIns.monsterPubManager.Show();
	}
	
	public void FromMonsterPubEvolutionSetRole()
	{
		mBuildingInfo.role = evolutionRole.getCopy();
		// A pub monster may have no placed BuildComponent. The role still changes on
		// mBuildingInfo, and a component is updated only when one shares its buildID.
		BuildComponent m_bc = BuildComponent.BuildComponentList.Find((p)=>{return p.mBuildingInfo.buildID == mBuildingInfo.buildID;});
		if(m_bc != null)
		{ 			
			m_bc.MonsterEvolution();
		}
	}
	
	public void FromMapBuildCpmEvolutionSetRole()
	{
		// mbc was set in ShowFromMap. This path applies the role to its building info and lets the
		// component react through MonsterEvolution.
		mbc.mBuildingInfo.role = evolutionRole.getCopy();  
		mbc.MonsterEvolution();
		
	}
	
	public IEnumerator AfterEvolutionShow()
	{ 
		beforeEvo.SetActive(false);
		afterEvo.SetActive(false);
		// Clones of both item objects are placed under the drag root at the originals' world
		// positions. While the originals are hidden, the clones are tweened onto the preview item
		// over 1 s.
		GameObject beforeMonsteIcon = NGUITools.AddChild(HeroDragDropRoot.root.gameObject,BaseMonsterItem.gameObject);
		beforeMonsteIcon.transform.position = BaseMonsterItem.gameObject.transform.position;
		GameObject rightMonsterIcon = NGUITools.AddChild(HeroDragDropRoot.root.gameObject,RightMonsterItem.gameObject);
		rightMonsterIcon.transform.position = RightMonsterItem.gameObject.transform.position;
		BaseMonsterItem.gameObject.SetActive(false);
		RightMonsterItem. gameObject.SetActive(false);
		
		iTween.MoveTo(beforeMonsteIcon,iTween.Hash("position",EvolutionSuccedMonsterItem.transform.position,"islocal",false,"time",1 )); 
		iTween.MoveTo(rightMonsterIcon,iTween.Hash("position",EvolutionSuccedMonsterItem.transform.position,"islocal",false,"time",1 )); 
		  
		
		afterEvo.SetActive(true);
		// Each bar shows the new stat behind and the old stat in front, both as fractions of the
		// evolved role's maxima. Example: Hp of 120 before and 150 after, with a MaxHp of 300,
		// gives a back value of 0.5, a front value of 0.4 and the label 120.
		this.monsterPorpertBar[0].InitBackSildeValue((float)mBuildingInfo.MonsterHp()/(float)mBuildingInfo.role.MaxHp());
		this.monsterPorpertBar[1].InitBackSildeValue((float)mBuildingInfo.MonsterAtk()/(float)mBuildingInfo.role.MaxAtk());
		this.monsterPorpertBar[2].InitBackSildeValue((float)mBuildingInfo.MonsterDef()/(float)mBuildingInfo.role.MaxDef());
		this.monsterPorpertBar[3].InitBackSildeValue((float)mBuildingInfo.MonsterProduce()/(float)mBuildingInfo.role.MaxProduce());
		this.monsterPorpertBar[4].InitBackSildeValue((float)mBuildingInfo.MonsterResearch()/(float)mBuildingInfo.role.MaxResearch());
		this.monsterPorpertBar[5].InitBackSildeValue((float)mBuildingInfo.MonsterCreation()/(float)mBuildingInfo.role.MaxCreation());
		
		this.monsterPorpertBar[0].InitSildeValue((float)recordBi.MonsterHp()/(float)mBuildingInfo.role.MaxHp());
		this.monsterPorpertBar[1].InitSildeValue((float)recordBi.MonsterAtk()/(float)mBuildingInfo.role.MaxAtk());
		this.monsterPorpertBar[2].InitSildeValue((float)recordBi.MonsterDef()/(float)mBuildingInfo.role.MaxDef());
		this.monsterPorpertBar[3].InitSildeValue((float)recordBi.MonsterProduce()/(float)mBuildingInfo.role.MaxProduce());
		this.monsterPorpertBar[4].InitSildeValue((float)recordBi.MonsterResearch()/(float)mBuildingInfo.role.MaxResearch());
		this.monsterPorpertBar[5].InitSildeValue((float)recordBi.MonsterCreation()/(float)mBuildingInfo.role.MaxCreation());
		
		this.monsterPorpertBar[0].InitLabelValue(recordBi.MonsterHp());
		this.monsterPorpertBar[1].InitLabelValue(recordBi.MonsterAtk());
		this.monsterPorpertBar[2].InitLabelValue(recordBi.MonsterDef());
		this.monsterPorpertBar[3].InitLabelValue(recordBi.MonsterProduce());	
		this.monsterPorpertBar[4].InitLabelValue(recordBi.MonsterResearch());
		this.monsterPorpertBar[5].InitLabelValue(recordBi.MonsterCreation());

		zhaozi.SetActive(false);
		dizuo.gameObject.SetActive(false);
		lingtBack.gameObject.SetActive(true);

		// After 1.1 s the clones are removed, one new Card_effect instance replaces any earlier
		// one, and the preview turns white.
		yield return new WaitForSeconds(1.1f);
		Destroy(beforeMonsteIcon);
		Destroy(rightMonsterIcon);
		if(successVfx!=null)
		{
			Destroy(successVfx);
		}
		
		successVfx = NGUITools.AddChild(vfxParent,Resources.Load(PathString.Card_effect) as GameObject);  
		EvolutionSuccedMonsterItem.icon.color = Color.white;

		// 0.5 s later, each bar shows its gain as new minus old (30 in the Hp example), then moves
		// to the new value and label.
		yield return new WaitForSeconds(0.5f);
		this.monsterPorpertBar[0].UpdateLevelUp(string.Empty,(mBuildingInfo.MonsterHp()-recordBi.MonsterHp()).ToString());
		this.monsterPorpertBar[1].UpdateLevelUp(string.Empty,(mBuildingInfo.MonsterAtk()-recordBi.MonsterAtk()).ToString());
		this.monsterPorpertBar[2].UpdateLevelUp(string.Empty,(mBuildingInfo.MonsterDef()-recordBi.MonsterDef()).ToString());
		this.monsterPorpertBar[3].UpdateLevelUp(string.Empty,(mBuildingInfo.MonsterProduce()-recordBi.MonsterProduce()).ToString());
		this.monsterPorpertBar[4].UpdateLevelUp(string.Empty,(mBuildingInfo.MonsterResearch()-recordBi.MonsterResearch()).ToString());
		this.monsterPorpertBar[5].UpdateLevelUp(string.Empty,(mBuildingInfo.MonsterCreation()-recordBi.MonsterCreation()).ToString());
		
		this.monsterPorpertBar[0].InitSildeValue((float)mBuildingInfo.MonsterHp()/(float)mBuildingInfo.role.MaxHp());
		this.monsterPorpertBar[1].InitSildeValue((float)mBuildingInfo.MonsterAtk()/(float)mBuildingInfo.role.MaxAtk());
		this.monsterPorpertBar[2].InitSildeValue((float)mBuildingInfo.MonsterDef()/(float)mBuildingInfo.role.MaxDef());
		this.monsterPorpertBar[3].InitSildeValue((float)mBuildingInfo.MonsterProduce()/(float)mBuildingInfo.role.MaxProduce());
		this.monsterPorpertBar[4].InitSildeValue((float)mBuildingInfo.MonsterResearch()/(float)mBuildingInfo.role.MaxResearch());
		this.monsterPorpertBar[5].InitSildeValue((float)mBuildingInfo.MonsterCreation()/(float)mBuildingInfo.role.MaxCreation());
		
		this.monsterPorpertBar[0].InitLabelValue(mBuildingInfo.MonsterHp());
		this.monsterPorpertBar[1].InitLabelValue(mBuildingInfo.MonsterAtk());
		this.monsterPorpertBar[2].InitLabelValue(mBuildingInfo.MonsterDef());
		this.monsterPorpertBar[3].InitLabelValue(mBuildingInfo.MonsterProduce());
		this.monsterPorpertBar[4].InitLabelValue(mBuildingInfo.MonsterResearch());
		this.monsterPorpertBar[5].InitLabelValue(mBuildingInfo.MonsterCreation());
	}
	
}
