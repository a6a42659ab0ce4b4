/*
 * Holds the combat state of one unit or building: HP, skills, buffs and the triggers that feed its
 * BaseAI. Initial picks skills from LocalData, then the PassiveSkill coroutine applies the
 * passive, sets maxHP and hp through BuffChangeProperty, enables the Behavior and spawns the
 * trigger objects whose events go to baseAI. Damage and healing pass through AddHP and BuffBurst
 * into the hp setter, which handles death or revival, updates the HP bar and raises onHPChange.
 * Buffs are Buff components added by AddBuff and listed in buffs, and BuffChangeProperty folds
 * their bonuses into any base value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pathfinding;

public class BattleInfo : MonoBehaviour {

	public Role role;
	public RoleValue roleValue;
	public int maxHP;
	/// <summary>
	/// Raw HP store. Writing it directly skips the setter's death, bar and event handling;
	/// BattleController reads it directly.
	/// </summary>
	public int _hp;

	private HPShow hpSlider;
	public MonsterTrigger monsterTrigger;
	public RangTrigger rangTrigger;
	public Skill normalSkill;
	public Skill specialSkill;
	public Skill lifeSkill;

	//当前攻击次数，做特殊攻击判断
	public int attackTime;

	//Building相关
	public BuildComponent buildComponent;
	public Transform headTransform;
	public Transform hitTransform;

	public Transform rootTransform;

	public BaseAI baseAI;
	public delegate void BattleInfoHandler(BattleInfo bt);
	public event BattleInfoHandler onDeath;

	public delegate void BeAttackedHandler(BattleInfo bi);
	public event BeAttackedHandler onHitted;

	//特殊点debug
	public bool isDebug;

	public bool isUsed;

	public delegate void HPHandler(int _hp,int _maxHP,BuildingInfo _bi);
	public event HPHandler onHPChange;

	public List<Buff> buffs = new List<Buff>();

	public delegate void BuffHandler(BuffInfo bf);
	public event BuffHandler onAddBuff;
	public event BuffHandler onRemoveBuff;

	/// <summary>
	/// Makes the first write to hp skip creating the HP bar and raising onHPChange.
	/// </summary>
	bool isInitial = true;

	public bool isDead{
		get{
			return hp <=0?true:false;
		}
	}
	
	public int hp{
		get{return _hp;}
		// The death branch runs only when HP crosses from positive to zero or below, so hits on a
		// unit already at 0 never raise onDeath again.
		set{

			//如果最后要死了
			if(value <= 0 && _hp >0){
				
				//复活BUFF逻辑
				if(specialSkill!=null && specialSkill.SkillID == 1001){//复活技能
					// The revive chance is the first comma field of SkillData, read as a percent.
					int random = int.Parse(specialSkill.SkillData.Split(new char[]{','})[0]);
					
					// Random.Range with int bounds excludes the upper bound, giving 1 to 100, so a
					// value of 30 revives on 30 of 100 rolls.
					if(Random.Range(1,101) <= random){//复活概率
						
						// _hp still ends at 0 below, so isDead is true and no onDeath is raised
						// until ReBirth restores maxHP 0.3 seconds later.
						StartCoroutine(ReBirth());
						
					}else{
						_hp = 0;

						if(onDeath!=null){
							onDeath(this);
						}
						
						DestroyShow();
						
						//清除所有buff
						DestroyAllBuff();
					}
				}else{
					_hp = 0;

					if(onDeath!=null){
						onDeath(this);
					}

					DestroyShow();

					//清除所有buff
					DestroyAllBuff();
				}
			
			}
			
			// Runs after either branch; negative values are clamped to 0.
			_hp = value;
			if(_hp <0){
				_hp = 0;
			}

			//玩家抓娃娃的时候，主角hp为null的时候不创建血量条会报错
			if(isInitial){
				isInitial = false;
			}else{
				if(!hpSlider){
					hpSlider = BattleManager.mIns.AddHPSlider();
					hpSlider.transform.parent = transform;
					hpSlider.transform.localScale = new Vector3(1,1,1);
					if(headTransform){
						// The bar is placed at the head transform when there is one, converted
						// into this object's local space.
						hpSlider.transform.localPosition = transform.InverseTransformPoint(headTransform.position);
					}else{
						hpSlider.transform.localPosition = new Vector3(0,100,-100);
					}
					// Only x and y from above are kept; z is set to -400.
					hpSlider.transform.localPosition = new Vector3(hpSlider.transform.localPosition.x,hpSlider.transform.localPosition.y,-400);
					hpSlider.transform.localEulerAngles = Vector3.zero;
				}
				hpSlider.SetValue(_hp,maxHP);
				
				if(onHPChange!=null){
					// Non-building units pass a null BuildingInfo.
					onHPChange(_hp,maxHP,buildComponent==null?null:buildComponent.mBuildingInfo);
				}
			}



		}
	}
	
	public int mapX {
		get{
			return buildComponent.topLeftMapX;
		}
	}
	public int mapY {
		get{
			return buildComponent.topLeftMapY;
		}
	}
	
	/// <summary>
	/// A BattleInfo with no buildComponent is never a trap.
	/// </summary>
	public bool isTrap{
		get{
			if(buildComponent != null)
				return buildComponent.mBuildingInfo.BuildingType == BuildType.Trap;
			return false;
		}
	}

	
	/// <summary>
	/// Skills are loaded only outside the Home state or during the guide, so at home the unit has
	/// neither skills nor a passive nor triggers.
	/// </summary>
	public void Initial(RoleValue _roleValue,Role _role){

		role = _role;
		roleValue = _roleValue;
		
		//引导战斗和自由战斗先不抹除，给初期玩家看效果 20160601
		if(LocalValue.mIns.gameState != GameState.Home || LocalValue.mIns.guideState == GuideState.Guide){
			//初始化技能
			if(_role.RoleAttackSkill != -1){
				normalSkill = LocalData.mIns.skill.Find(p=>p.SkillID == _role.RoleAttackSkill);
				if(normalSkill == null)
					Debug.LogError("没找到普通技能="+_role.RoleAttackSkill);
			}
			
			if(_role.RoleSpecialSkill != -1){
				// The special skill must match both the role's skill ID and roleValue.SkillLevel.
				specialSkill = LocalData.mIns.skill.Find(p=>p.SkillID == _role.RoleSpecialSkill && p.SkillLevel == roleValue.SkillLevel);
				if(specialSkill == null)
					Debug.LogError("没找到特殊技能="+_role.RoleSpecialSkill);
			}

			StartCoroutine(PassiveSkill());
		}
	}


	/// <summary>
	/// 被动技能
	/// </summary>
	/// <returns>The skill.</returns>
	IEnumerator PassiveSkill(){
		// Waits one frame before the passive skill is applied.
		yield return 1;
		
		Skill passiveSkill = GetPassiveSkill();
		if(passiveSkill != null){
			//DOTA式光环判定
			if(passiveSkill.SkillType == 2){
				GameObject buffRangeTriggerGO = (GameObject)Instantiate(Resources.Load("Battle/BuffRangeTrigger"));
				BuffRangeTrigger buffRangeTrigger = buffRangeTriggerGO.GetComponent<BuffRangeTrigger>();
				buffRangeTrigger.Initial(passiveSkill, this);
				baseAI.AddCastEffect(passiveSkill);

				//战吼（陷阱/普通兵）
			}else if(passiveSkill.SkillType == 0){
				AddBuff(passiveSkill.SkillBuffID1);
			}

		}

		//确保BUFF只执行一次
		yield return 1;

		//战斗重置HP
		if(role!=null && roleValue!=null){
			// HP is computed after the passive buff is added, so a passive HP bonus counts in
			// maxHP.
			float tempHP = BuffChangeProperty(PropertyTpye.HP,role.Hp(roleValue.Level));
			maxHP = (int)tempHP;

			hp = (int)tempHP;

			Behavior behavior = gameObject.GetComponent<Behavior>();
			if(behavior!=null){
				behavior.EnableBehavior();
			}
		}


		GameObject monsterTriggerGO = (GameObject)Instantiate(Resources.Load("Battle/MonsterTrigger"));
		monsterTrigger = monsterTriggerGO.GetComponent<MonsterTrigger>();
		monsterTrigger.Initial(transform,role);

		GameObject rangTriggerGO = (GameObject)Instantiate(Resources.Load("Battle/RangeTrigger"));
		rangTrigger = rangTriggerGO.GetComponent<RangTrigger>();
		rangTrigger.Initial(transform,this);
		
		// The monster trigger takes the AI's tag.
		monsterTrigger.gameObject.tag = baseAI.tag;
		
		// Range-trigger enter, stay and exit events are routed to baseAI.
		rangTrigger.onTriggerIn += baseAI.OnTriggerIn;
		rangTrigger.onTriggerConsist += baseAI.OnTriggerConsist;
		rangTrigger.onTriggerOut += baseAI.OnTriggerOut;	

	}
	
	/// <summary>
	/// Returns HP after the change. onHitted fires only for damage that leaves the unit alive, not
	/// for healing or a killing blow.
	/// </summary>
	public int AddHP(int _hp,BattleInfo _attacker){
		
		if(_hp!=0){
			hp +=_hp;
		}

		if(_hp<0 && hp >0 && onHitted!=null){
			onHitted(_attacker);
		}
		
		return hp;
	}

	/// <summary>
	/// attackTime grows by the normal skill's cast rate (truncated to int) per normal attack. With
	/// normal rate 1 and special rate 3, calls 1 to 3 return the normal skill and call 4 returns
	/// the special and resets the counter, unless baseAI.isQuite is set.
	/// </summary>
	public Skill GetSkill(out bool isSpecial){

		if(specialSkill != null && specialSkill.SkillType == 1 && attackTime>= specialSkill.SkillCastRate && !baseAI.isQuite){
			attackTime = 0;
			isSpecial = true;
			return specialSkill;
		}else if(normalSkill!=null){
			attackTime+=(int)normalSkill.SkillCastRate;
			isSpecial = false;
			return normalSkill;
		}
		
		isSpecial = false;
		return null;
	}


	/// <summary>
	/// Gets the passive skill.
	/// </summary>
	/// <returns>The passive skill.</returns>
	public Skill GetPassiveSkill(){
		// Any special skill whose type is not 1 is treated as passive.
		if(specialSkill!=null && specialSkill.SkillType!=1){
			return specialSkill;
		}
		return null;
	}
	
	/// <summary>
	/// Destroies the owner or activity.
	/// </summary>
	public virtual void DestroyShow(){
		// Only units with a BuildComponent forward the destroy visuals.
		if(buildComponent){
			buildComponent.DestroyShow ();
		}
	}


	public void AddBuff(string _s){

		//传入的数据格式为 1011,1022（由于战斗中触发和穿戴物品触发共用，所以用格式（没有细分，目前容易改出问题））
		if(!string.IsNullOrEmpty(_s)&&_s!="-1"){
			// Takes a comma list of buff IDs, e.g. "1011,1022"; each ID is int.Parsed and looked
			// up, and IDs with no BuffInfo give null, which the other overload ignores.
			string[] infos = _s.Split(new char[]{','});

			foreach(string s in infos){
				//查找buffInfo数据是否存在
				BuffInfo bi = LocalData.mIns.buff.Find(p=>p.BuffID == int.Parse(s));
				
				AddBuff(bi);
			}
		}
	}

	public void AddBuff(BuffInfo bi){

		if(bi != null){


			// Invincible units ignore buffs of the Enemy type.
			if(baseAI.isInvincible && bi.BuffType == (int)BuffType.Enemy)
				return;

			//查找是否有相同buff
			Buff fm = FindSame(bi);


			//有同类型buff  刷新时间即可  如果能否存在没有判断
			if(fm!=null){

				//covertype = 0   只刷新时间
				if(bi.CoverType == 0 ){
					//刷新同类buff时间
					fm.ReBuff(bi.GetCopy());
				}else if(bi.CoverType == 1 ){
					// CoverType 1 adds a stack and refreshes the time; CoverType 0 only refreshes.
					// Any other cover type leaves the existing buff unchanged and adds nothing.
					fm.buffStack++;
					//只刷新时间
					fm.buffInfo.BuffTime = bi.BuffTime;
					fm.ReBuff(bi.GetCopy());
				}


			}

			//没有才添加
			if(fm == null){
				
				//动态添加component
				Buff bb = gameObject.AddComponent<Buff>();
				// A new Buff component is added only when no buff with the same ID or group
				// exists.
				bb.Initial(bi,this);

				buffs.Add(bb);

				if(onAddBuff!=null){
					onAddBuff(bb.buffInfo);
				}

			}
			
		}
	}

	bool CheckFinalBuffInfo(){
		return false;
	}

	/// <summary>
	/// 移除BUFF的方式有2种，到期自行移除，主动用其他情况移除（如驱散）
	/// </summary>
	/// <param name="buff">Buff.</param>
	public void RemoveBuff(Buff buff){
		
		// Buffs not in the list are ignored, so removing twice raises onRemoveBuff once.
		if(buffs.Contains(buff)){
			buffs.Remove(buff);

			if(onRemoveBuff!=null){
				onRemoveBuff(buff.buffInfo);

			}
		}

	}

	/// <summary>
	/// 特指驱散
	/// </summary>
	/// <param name="fm">Fm.</param>
	public void RemoveBuff(BuffInfo buffInfo){

		// Matches by BuffInfo reference, not by ID, and calls TimeOver on the found Buff.
		Buff fm =buffs.Find(p=>p.buffInfo == buffInfo);
		if(fm!=null){
			fm.TimeOver();
		}
	}


	/// <summary>
	/// 固定伤害BUFF结算
	/// </summary>
	public void BuffBurst(Buff bi){

		// Damage is TickDamage times stacks, e.g. 15 with 3 stacks deals 45. It goes through the
		// hp setter, so a tick can kill.
		if(bi.buffInfo.TickDamage!=0){
			hp = hp- bi.buffInfo.TickDamage*bi.buffStack;

			Debug.Log("固定伤害buff="+bi.buffInfo.BuffID+"造成伤害="+bi.buffInfo.TickDamage*bi.buffStack+"buff层级="+bi.buffStack);
		}
	}

	/// <summary>
	/// 查找同样BUFF GROUP的BUFF
	/// </summary>
	/// <returns>The same.</returns>
	/// <param name="_bi">Bi.</param>
	private Buff FindSame(BuffInfo _bi){
		// A group of -1 means ungrouped, so such buffs match only by identical BuffID.
		Buff fm  = buffs.Find(p=>p.buffInfo.BuffID == _bi.BuffID || (p.buffInfo.BuffGroup != -1 && p.buffInfo.BuffGroup == _bi.BuffGroup ) );
		if(fm!=null){
			return fm;
		}

		return null;
	}


	/// <summary>
	/// 清除所有BUFF
	/// </summary>
	private void DestroyAllBuff(){
		for(int i=0;i<buffs.Count;i++){
			Buff fm = buffs[i];
			// Each slot is nulled before its component is destroyed, then the list is cleared.
			buffs[i] = null;
			Destroy(fm);
		}
		
		//连同数据一起移除
		buffs.Clear();
	}

	IEnumerator ReBirth(){
		yield return new WaitForSeconds(0.3f);
		
		if(baseAI!=null){
			baseAI.behavior.EnableBehavior();
		}

		// Assigned through the setter; because _hp is 0 and the new value is positive, the death
		// branch is skipped and the bar and onHPChange update.
		hp = maxHP;
	}

	/// <summary>
	/// 受到击退移除所有带有移动效果buff（只要没有终段就包含）
	/// </summary>
	public void MoveDebuff(){
		// Sends every Enemy-type buff to RemoveBuff(BuffInfo).
		for(int i=0;i<buffs.Count;i++){
			if(buffs[i].buffInfo.BuffType == (int)BuffType.Enemy){
				RemoveBuff(buffs[i].buffInfo);
			}

		}
	}


	/// <summary>
	/// 计算BUFF或者穿戴加成
	/// </summary>
	public float BuffChangeProperty(PropertyTpye pt,float origin){



		//等级系数
		int level = roleValue == null?1:roleValue.Level;

		//属性加成
		float _plus = 0;
		// The multiplier is a percentage starting at 100, so buff values add percentage points.
		float _multiply = 100;
		//只加不乘
		float _levelPlus = 0;


		//计算BUFF带来的加成（多个可叠加）

		foreach(Buff bi in buffs){
			// "-1" marks a buff that changes no property.
			if(bi.buffInfo.PropertyTpye1 != "-1"){
				
				//加成
				string[] _ownPropertyName = bi.buffInfo.PropertyTpye1.Split(new char[]{','});
				string[] _ownPropertyPlus = bi.buffInfo.Plus1.Split(new char[]{','});
				string[] _ownPropertyMultiply = bi.buffInfo.Multiply1.Split(new char[]{','});
				
				//只加
				string[] _ownPropertyPart1 = bi.buffInfo.LevelPlus1.Split(new char[]{','});
				
				for (int i=0;i<_ownPropertyName.Length;i++) {
					// Property names are the enum's numeric value as text, e.g. "3", matched
					// position by position against the Plus1, Multiply1 and LevelPlus1 lists.
					if (((byte)pt).ToString() == _ownPropertyName[i]) {
						// Each term is multiplied by the stack count.
						_plus += float.Parse (_ownPropertyPlus [i])*bi.buffStack;
						_multiply += float.Parse (_ownPropertyMultiply [i])*bi.buffStack;
						
						
						_levelPlus += float.Parse (_ownPropertyPart1 [i])*bi.buffStack;
					}
				}
				
			}

		}

		
		// Example: origin 100, _plus 20, _multiply 110, level 5, _levelPlus 2 gives 120*110/100 +
		// 5*2 = 142.
		origin = (origin + _plus)* _multiply /100+level * _levelPlus;
		


		// The result never goes below 0.
		if(origin<0)
			origin = 0;

		return origin;
	}

	
	//有时候传不过来这么多参数_atkRange,_atkRate,,_atkMove,_hp
	public static int BuffChangeProperty(PropertyTpye pt,float origin,RoleValue rv,int bf){
		
		
		float rel = origin;
		
		// Applies one buff by ID without stacks; if the ID has no BuffInfo, origin is returned
		// truncated to int.
		BuffInfo bi = LocalData.mIns.buff.Find(p=>p.BuffID == bf);
		
		if(bi!=null){
			
			//等级系数
			int level = rv == null?1:rv.Level;
			
			//属性加成
			float _plus = 0;
			float _multiply = 100;
			//只加不乘
			float _levelPlus = 0;
			
			if(bi.PropertyTpye1 != "-1"){
				//加成
				string[] _ownPropertyName = bi.PropertyTpye1.Split(new char[]{','});
				string[] _ownPropertyPlus = bi.Plus1.Split(new char[]{','});
				string[] _ownPropertyMultiply = bi.Multiply1.Split(new char[]{','});
				
				//只加
				string[] _ownPropertyPart1 = bi.LevelPlus1.Split(new char[]{','});
				
				for (int i=0;i<_ownPropertyName.Length;i++) {
					if (((byte)pt).ToString() == _ownPropertyName[i]) {
						
						_plus += float.Parse (_ownPropertyPlus [i]);
						_multiply += float.Parse (_ownPropertyMultiply [i]);
						
						_levelPlus += float.Parse (_ownPropertyPart1 [i]);
					}
				}
				
			}
			
			// Same formula as the instance version, but with a single stack and no clamp at 0.
			rel = (origin + _plus)* _multiply /100+level * _levelPlus;
			
		}
		
		return (int)rel;
	}
}
