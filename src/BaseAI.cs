/*
 * Base behaviour for a battle unit, with virtual hooks for subclasses. Initial must run first: it
 * adds the BattleInfo component, subscribes to its death, hit and buff events, and sets roleType
 * from the tag. The moveTarget and attackTarget setters subscribe to the chosen target's death
 * event so the field clears itself when that target dies. An attack runs IAttack, or IDamage for
 * special skills. Non-bullet hits go through ApplyDamageAndAddBuff, which uses GetTargets, AddBuff
 * and CaculatDamage. Bullets get their damage computed up front in CastSkill. The hitTargets list
 * is shared between these calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class BaseAI : MonoBehaviour {
		
	//是否輸出debug訊息
	public bool isDebug = false;
	//位置
	public int position = 0;	
	//身體
	public GameObject body;	

	/// <summary>
	/// The attribute covers only battleInfo. It is created at runtime by Initial, and isDead reads
	/// it, so the target setters throw until Initial has run.
	/// </summary>
	[System.NonSerialized]
	//基本資訊
	public BattleInfo battleInfo;	
	//技能
	public Skill skill;	
	//是否大招
	public bool isSpecial = false;	
	
	//手上特效
	public GameObject castPartical1;
	//手下特效
	public GameObject castPartical2;
	//自身特效
	public GameObject castPartical3;
	//子彈特效
	public GameObject castPartical5;
	//打中自身特效
	public GameObject hitPartical3;

	[System.NonSerialized]
	//行为树
	public Behavior behavior;

	
	/// <summary>
	/// Assigning these backing fields directly skips the death-event wiring the properties do.
	/// </summary>
	public BattleInfo _moveTarget = null; 	//移动目标
	public BattleInfo _attackTarget = null;	//攻击目标
	/// <summary>
	/// ApplyDamageAndAddBuff does nothing unless this equals attackTarget.
	/// </summary>
	public BattleInfo damageTarget = null;	//伤害目标	
	
	//发射子弹位置
	public Transform shootTransform;

	//是否昏眩
	public bool isDizzy = false;
	//是否无敌
	private bool _isInvincible = false;	
	//是否静止
	public bool isQuite = false;
	
	//角色類型
	public RolesType roleType;
	
	/// <summary>
	/// Hides Component.tag; it holds the tag passed to Initial, while enemy checks use
	/// monsterTrigger's real tag.
	/// </summary>
	public new string tag;
	
	public BattleInfo moveTarget {
		get {
			return _moveTarget;
		}
		// Ignored when unchanged or while this unit is dead. Otherwise it moves the death
		// subscription from the old target to the new one, so only the current target's death
		// clears the field.
		set {
			if(_moveTarget != value && !isDead) {
				if(isDebug){
					print("target+"+battleInfo.hp);
				}
				if(_moveTarget!=null){			
					_moveTarget.onDeath -= MoveTargtDeath;
				}
				if(value!=null){	
					value.onDeath += MoveTargtDeath;	
				}								
				_moveTarget = value;				
			}				
		}
	}
	

	
	public BattleInfo attackTarget {
		get {
			return _attackTarget;
		}
		// Same pattern as moveTarget: the death handler stays attached only to the current attack
		// target.
		set {
			if(_attackTarget != value && !isDead) {
				if(_attackTarget!=null){			
					_attackTarget.onDeath -= AttackTargtDeath;
				}
				if(value!=null){	
					value.onDeath += AttackTargtDeath;	
				}				
				_attackTarget = value;				
			}				
		}
	}
	
	/// <summary>
	/// Bitmasks for layers 9 and 12; monsterLayerMask filters the area search in GetTargets.
	/// </summary>
	public LayerMask wallLayerMask = (1<<9);
	public LayerMask monsterLayerMask = (1<<12);
	
	/// <summary>
	/// attackers holds each registered unit once and drops it when it dies. hitTargets is reused
	/// as-is whenever it is non-empty, and it is not cleared in this class.
	/// </summary>
	public List<BattleInfo> attackers = new List<BattleInfo>();
	public List<BattleInfo> hitTargets = new List<BattleInfo>();
	
	/// <summary>
	/// "-1" is the "no effect" marker in every skill field, so any other ThrowingEffect means a
	/// bullet.
	/// </summary>
	public bool isBulletAttack {
		get {
			if(skill!=null&&skill.ThrowingEffect!="-1"){
				return true;		
			}
			return false;
		}
	}
	
	//認定狀態
	public bool isInvincible {
		get {
			return _isInvincible;
		}
		// Turning invincibility on calls MoveDebuff on battleInfo; turning it off restores
		// nothing.
		set {
			_isInvincible = value;
			if(_isInvincible) {
				battleInfo.MoveDebuff();
			}
		}
	}
	public bool isDead {
		get {
			return battleInfo.hp>0?false:true;
		}
	}
	
	/// <summary>
	/// The _tag argument picks roleType: "Hero" gives Hero, "Monster" (the default) gives Monster,
	/// and anything else gives Comp.
	/// </summary>
	public virtual void Initial(RoleValue rv,Role ro,int pos,string _tag="Monster"){
		tag = _tag;
				
		battleInfo = this.gameObject.AddComponent<BattleInfo>();
		battleInfo.baseAI = this;
		battleInfo.Initial(rv,ro);	
		
		battleInfo.onDeath += OnDeath;
		battleInfo.onHitted += OnHitted;
		battleInfo.onAddBuff += OnAddBuff;
		battleInfo.onRemoveBuff += OnRemoveBuff;
		
		if(BattleController.mIns!=null){
			BattleController.mIns.onGameOver += OnGameOver;	
		}
		
		if(_tag=="Hero"){
			roleType = RolesType.Hero;
		}else
		if(_tag=="Monster"){
			roleType = RolesType.Monster;
		}else{
			roleType = RolesType.Comp;
		}	
		
	}
	
	void OnDestroy () {
		BattleController.mIns.onGameOver -= OnGameOver;	
	}

	/// <summary>
	/// The handler unsubscribes itself, so game over is handled once; overrides should call the
	/// base to keep that.
	/// </summary>
	public virtual void OnGameOver(){
		BattleController.mIns.onGameOver -= OnGameOver;
	}
		
	public virtual void OnRemoveBuff(BuffInfo bf){
			
	}
	
	public virtual void OnAddBuff(BuffInfo bf){
	}


	//處理死亡
	public virtual void OnDeath(BattleInfo bt){
		
		// These use Unity's object truth test, which is false for null and for destroyed
		// components.
		if(moveTarget){
			moveTarget.onDeath -= MoveTargtDeath;
		}
		if(attackTarget){
			attackTarget.onDeath -= AttackTargtDeath;
		}
		BattleController.mIns.onGameOver -= OnGameOver;
		moveTarget = null;
		attackTarget = null;
		
		battleInfo.monsterTrigger.Hide();
		if(battleInfo.rangTrigger!=null){
			battleInfo.rangTrigger.Hide();
		}
		
		if (castPartical1) {
			Destroy(castPartical1);
		}
		if (castPartical2) {
			Destroy(castPartical2);
		}
		if (castPartical3) {
			Destroy(castPartical3);
		}
		
	}
	
	//接觸到何觸發器
	public virtual void OnTriggerIn(Collider other){
	}
	//持續在觸發器
	public virtual void OnTriggerConsist(Collider other){
	}
	//離開觸發器
	public virtual void OnTriggerOut(Collider other){
	}
	
	//遭受攻擊
	public virtual void OnHitted(BattleInfo bi){
		
	}
	
	/// <summary>
	/// The duplicate check also keeps the death handler from being attached twice to one attacker.
	/// </summary>
	public virtual void AddAttacker(BattleInfo bt){
		bool isContain = attackers.Contains(bt);
		if(isContain==false){
			attackers.Add(bt);
			bt.onDeath += OnAttackerDeath;
		}		
	}
	
	public virtual void OnAttackerDeath(BattleInfo bt){		
		bool isContain = attackers.Contains(bt);
		if(isContain){
			attackers.Remove(bt);	
			bt.onDeath -= OnAttackerDeath;
		}
	}
	
	/// <summary>
	/// Returns the nearest attacker whose trigger tag counts as an enemy, or null. For example,
	/// with enemies at distances 5 and 3 it returns the one at 3; on a tie the earlier entry wins.
	/// </summary>
	public BattleInfo FindClosedAttacker(){
		BattleInfo result = null;
		float distance = 0;
		for(int i=0;i<attackers.Count;i++){
			if(CheckIsEnemy(attackers[i].monsterTrigger.tag)){
				float targetdis = Vector3.Distance(attackers[i].transform.position,transform.position);		
				if(result==null){
					distance = targetdis;
					result = attackers[i];
				}else			
				if(targetdis < distance){
					distance = targetdis;
					result = attackers[i];
				}				
			}
		}
		return result;
	}
	

	
	/// <summary>
	/// Passes the current attackTarget rather than the argument; the handler is only attached to
	/// that target.
	/// </summary>
	private void AttackTargtDeath(BattleInfo bt){		
		OnAttackTargetDeath(attackTarget);	
	}
	
	public virtual void OnAttackTargetDeath(BattleInfo bi){	
		if(bi==attackTarget)	{
			attackTarget = null;
		}		
	}
	
	private void MoveTargtDeath(BattleInfo bi){
		OnMoveTargtDeath(bi);	
	}
	
	public virtual void OnMoveTargtDeath(BattleInfo bi){
		if(bi==moveTarget)	{
			moveTarget = null;
		}		
	}
	
	/// <summary>
	/// The default coroutine waits one frame and ends.
	/// </summary>
	public virtual IEnumerator BeginAttack(){
		yield return 0;
		
	}
	
	//開始攻擊
	public virtual void IAttack(){		
		// For a non-special melee skill, hit effects spawn on the target first. CastSkill then
		// fires a bullet if the skill has one. Direct damage happens here only for non-bullet,
		// non-special skills; special ones wait for IDamage.
		if(attackTarget!=null){			
			if(isSpecial==false&&skill.ThrowingEffect=="-1"){
				if(skill.HitEffect1!="-1"){
					attackTarget.baseAI.AddEffect(skill.HitEffect1,ParticalType.Bound,true);
				}
				if(skill.HitEffect2!="-1"){
					attackTarget.baseAI.AddEffect(skill.HitEffect2,ParticalType.NoBound,true);
				}
				if(skill.HitEffect3!="-1"){
					attackTarget.baseAI.AddEffect(skill.HitEffect3,ParticalType.World,true);
				}
				if(skill.HitEffect5!="-1"){
					attackTarget.baseAI.AddEffect(skill.HitEffect5,ParticalType.WorldAndFollow,true);
				}
			}						
			CastSkill(skill,shootTransform);					
			
			//發聲技能動作效果= 0
			if(isBulletAttack==false&&isSpecial==false){
				ApplyDamageAndAddBuff();
			}
		}
	}
	
	public void AddCastEffect(Skill s){
		
		//地面特效
		bool add_to_parent = true;
		// The flag is passed as AddEffect's isDestroy argument, so SkillType 2 cast effects skip
		// the 5-second timed Destroy.
		if(s.SkillType == 2) {
			add_to_parent = false;
		}
		//施放特效
		if(s.CastEffect1!="-1"){			
			AddEffect(s.CastEffect1,ParticalType.Bound,add_to_parent);			
		}
		//施放特效
		if(s.CastEffect2!="-1"){			
			AddEffect(s.CastEffect2,ParticalType.NoBound,add_to_parent);			
		}
		//施放特效
		if(s.CastEffect3!="-1"){			
			AddEffect(s.CastEffect3,ParticalType.World,add_to_parent);			
		}
		//施放特效
		if(s.CastEffect5!="-1"){			
			AddEffect(s.CastEffect5,ParticalType.WorldAndFollow,add_to_parent);			
		}
	}
	
	/// <summary>
	/// CaculatDamage returns negative values for damage and positive values for healing, and each
	/// value goes to AddHP unchanged. hpsum keeps only the value dealt to attackTarget, and
	/// lifesteal is based on it. Lifesteal is skipped when the target's trigger is tagged "Tower".
	/// </summary>
	public void ApplyDamageAndAddBuff(){
		
		if(isDebug){
			Debug.LogError(skill.SkillID+"=ApplyDamageA%$%$%$ndAddBuff="+hitTargets.Count);				
		}		
		if(attackTarget!=null&&attackTarget==damageTarget){	
			bool isTower = attackTarget.monsterTrigger.CompareTag("Tower");
			if(hitTargets.Count==0){
				hitTargets = GetTargets(skill);
			}
						
			if(isDebug){
				Debug.LogError(skill.SkillID+"&&&"+hitTargets.Count);	
			}
			//被影響目標說明GetHitTarget
			int hpsum = 0;
			// Buffs are applied before any damage, so they reach targets this hit will kill.
			AddBuff();
	
			foreach(BattleInfo bt in hitTargets){
				//目標不能死				
				if (bt == null) {
					continue;
				}
				BaseAI other = bt.transform.GetComponent<BaseAI>();	
				if(other!=null){
					int damage = CaculatDamage(battleInfo,bt,skill);
					
					if(attackTarget==bt){
						hpsum = damage;
					}
					other.battleInfo.AddHP(damage,battleInfo);
										
					//傷害反射
					if(skill.SkillTarget==(int)SkillTarget.Enemy&&skill.SkillRangeType==0){
						if(battleInfo.role.RoleRange<=1){
							float bai = bt.BuffChangeProperty(PropertyTpye.RoleAgainst,bt.role.RoleAgainst);
							if (bai > 0) {			
								battleInfo.AddHP((int)(bai*damage),null);							
							}
						}
					}			
				}					
			}		
			if(!isTower){
				// hpsum is negative, so the leading minus turns it into a gain: hpsum -120 gives
				// AddHP(60).
				if(skill.SkillID==30001){
					//吸血結構
					Debug.Log("30001吸血="+((int)(hpsum*50/100f)));
					battleInfo.AddHP(-(int)(hpsum*50/100f),null);					
				}else{
					//4100職業天賦
					float vampireParams = battleInfo.BuffChangeProperty(PropertyTpye.RoleVampire,battleInfo.role.RoleVampire);
					if(vampireParams!=0){
						Debug.Log("buff吸血="+((int)-(hpsum*vampireParams/100f))+"吸血率="+vampireParams+"伤害="+hpsum);
						// Example: hpsum -200 and vampireParams 10 give -(int)(-20), so AddHP(20).
						battleInfo.AddHP(-(int)(hpsum*vampireParams/100f),null);	
					}				
				}
			}			
		}		
	}
	
	/// <summary>
	/// The self buff needs a real ID and a living caster. SkillBuffID1 goes to every living hit
	/// target.
	/// </summary>
	public void AddBuff(){
		//添加自己身上的buff
		if(skill.SkillSelfBuffID != "-1" && !battleInfo.isDead) {
			battleInfo.AddBuff(skill.SkillSelfBuffID);
		}		
		foreach(BattleInfo bt in hitTargets){		
			//目標狀態所有攻擊都判定，雷阿德主動技能沒判定目標有無死亡-做保險			
			if(!bt.isDead){				
				bt.AddBuff(skill.SkillBuffID1);
			}			
		}				
	}
	
	
	//技能開始生效
	public virtual void IDamage(){
		// A special skill without a bullet deals its damage here instead of in IAttack.
		if(isBulletAttack==false&&isSpecial){
			ApplyDamageAndAddBuff();
		}
	}
	
	//被攻擊者死亡
	public virtual void IDead(){
	}
	//真正需要被影響的**目標
	public virtual List<BattleInfo> GetTargets(Skill s){
		// SkillRangeType 0 hits the single target. Type 1 hits enemy colliders inside a sphere
		// whose radius is SkillRangeSize times BattleManager.mIns.rang. Any other type gives an
		// empty list. When GetTarget returns null, every hero is returned instead.
		List<BattleInfo> bis = new List<BattleInfo>();		
		BattleInfo bt = GetTarget(s);
		if(bt!=null){
			if(s.SkillRangeType==0){
				bis.Add(bt);
			}else
			if(s.SkillRangeType==1){		
				Vector3 rangecenter = Vector3.zero;
				// The sphere centres on the target unless HitEffect3 is set. Then it uses
				// hitPartical3 with this unit's z, and it stays at the origin if hitPartical3 is
				// null.
				if(s.HitEffect3=="-1"){
					rangecenter = bt.transform.position;
				}else
				if(hitPartical3!=null){
					rangecenter = hitPartical3.transform.position;
					rangecenter = new Vector3(rangecenter.x,rangecenter.y,transform.position.z);
				}
				//面板的實際範圍篩選				
				Collider[] srColliders = Physics.OverlapSphere(rangecenter,skill.SkillRangeSize*BattleManager.mIns.rang,monsterLayerMask);
				foreach(Collider col in srColliders){
					if(col.transform.parent!=null&&CheckIsEnemy(battleInfo.monsterTrigger.transform.tag,col.transform.tag)){
						// Below 360 the area is a cone around the direction to attackTarget: an
						// angle of 90 keeps colliders within 45 degrees.
						if(s.SkillRangeAngle==360){
							BattleInfo other = col.transform.parent.GetComponent<BattleInfo>();
							if(other != null) {
								bis.Add(other);
							}
						}else{
							Vector3 vc1 = col.transform.position-transform.position;
							Vector3 vc2 = attackTarget.transform.position-transform.position;
							float angluar = Vector3.Angle(vc1,vc2);
							if(angluar<s.SkillRangeAngle/2f){
								BattleInfo other = col.transform.parent.GetComponent<BattleInfo>();
								if(other != null) {
									bis.Add(other);
								}
							}					
						}						
					}
				}					
			}
		}else{
			//自身範圍
			foreach(HeroController hero in BattleController.mIns.heros) {
				bis.Add(hero.battleInfo);	
			}		
		}		
		return bis;
	}
	
	//判斷是否為敵人
	public bool CheckIsEnemy(string other){
		return CheckIsEnemy(battleInfo.monsterTrigger.tag,other);		
	}
	//判斷是否為敵人
	public static bool CheckIsEnemy(string my,string other){
		if (my == other) {
			return false;	
		}else
		if(my=="Hero"){
			return true;
		}else
		if(other=="Hero"){
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// Returns null for an enemy skill with no attackTarget, and GetTargets then falls back to all
	/// heroes.
	/// </summary>
	public BattleInfo GetTarget(Skill s){
		if(s.SkillTarget==(int)SkillTarget.Self){
			return battleInfo;
		}else{
			if(attackTarget!=null&&s.SkillTarget==(int)SkillTarget.Enemy){
				return attackTarget;
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Type 0 gives 0, type 1 gives negative damage, type 2 gives a positive amount, and any other
	/// type gives 0. The attacker's Atk is read at this unit's own level.
	/// </summary>
	public int CaculatDamage(BattleInfo _attacker,BattleInfo _defencer,Skill _skill){		
		if(_skill.SkillDamageTpye==0){
			//技能無傷害
			return 0;
		}else
		if(_skill.SkillDamageTpye==1){
			//直接攻擊
			int damage = 0;
			//技能攻擊			
			int skatk = _skill.SkillAttack+(int)_attacker.BuffChangeProperty(PropertyTpye.RoleAtk,_attacker.role.Atk(battleInfo.roleValue.Level));
			int dfdef = (int)_defencer.BuffChangeProperty(PropertyTpye.RoleDef,_defencer.role.Def(_defencer.roleValue.Level))-(int)_attacker.BuffChangeProperty(PropertyTpye.RoleDefIgnore,_attacker.role.RoleDefenseIgnore);
			
			// Defence ignore can push defence below zero, so it is floored at 0.
			if(dfdef<= 0) {
				dfdef = 0;
			}
			// Random.Range with ints yields 1 to 100, so a crit rate of 30 crits on rolls 1 to 29
			// and multiplies damage by 1.5.
			float criticalRate = UnityEngine.Random.Range(1,101)<_attacker.BuffChangeProperty(PropertyTpye.RoleCritRate,_attacker.role.RoleCritRate)?1.5f:1;
			
			// If penetration is under a tenth of attack, damage is 10% of attack plus special
			// damage. Otherwise, for example, attack 200, defence 50, SkillRate 20, reduce 10 and
			// no crit give 150*120/100*90/100 = 162, returned as -162.
			if((skatk - dfdef) < (int)(skatk/10f)) {
				damage = (int)(skatk * 0.1f * criticalRate + _attacker.BuffChangeProperty(PropertyTpye.RoleSpecialDamage,_attacker.role.RoleSpecialDamage));
			}
			else {
				damage = (int)((skatk - dfdef) * (100 + _attacker.BuffChangeProperty(PropertyTpye.RoleDamageRate,_attacker.role.RoleDamageRate) + _skill.SkillRate) / 100f  * criticalRate * (100-_defencer.BuffChangeProperty(PropertyTpye.RoleDamageReduce,_defencer.role.RoleDamageReduce)) / 100f + _attacker.BuffChangeProperty(PropertyTpye.RoleSpecialDamage,_attacker.role.RoleSpecialDamage));
			}
			
			// "&&" binds first: invincibility cancels only positive damage, while a trap defender
			// always takes 0.
			if(_defencer.baseAI.isInvincible&&damage>0 || _defencer.isTrap) {
				return 0;
			}
			//伤害目标值
			return -damage;
		}else
		if(_skill.SkillDamageTpye==2){
			//技能攻击
			int skatk =(int)_attacker.BuffChangeProperty(PropertyTpye.RoleAtk,_attacker.role.Atk(battleInfo.roleValue.Level))+_skill.SkillAttack;
			//伤害公式=((技能攻击力(回复量*(1+友方伤害率%+技能固定加成%)
			int chane =  skatk * (100 + (int)_attacker.BuffChangeProperty(PropertyTpye.RoleDamageRate,_attacker.role.RoleDamageRate) + _skill.SkillRate)/100;
			return chane;
		}
				
		return 0;
	}
	
	//施放技能
	public bool CastSkill(Skill s,Transform _shootTransform){
		if(s.ThrowingEffect!="-1"){
			GameObject bulletGO = Instantiate(Resources.Load("Battle/Bullet")) as GameObject; 
			Bullet bullet = bulletGO.GetComponent<Bullet>();
			bullet.Initial(attackTarget,_shootTransform,s,CaculatDamage(battleInfo,attackTarget,s),battleInfo);
			return true;
		}
		return false;
	}
	
	//添加特效
	public GameObject AddEffect(string s,ParticalType pType, bool isDestroy = true){
		GameObject go = Resources.Load("Skill Particals/"+s) as GameObject;
		if(go){
			GameObject particalObject = Instantiate(go,transform.position,Quaternion.identity) as GameObject;			
			Transform targetParent = null;
			// Bound effects follow the unit. Names containing "_b_" track hitTransform with a -200
			// z offset; others track rootTransform.
			if(pType==ParticalType.Bound){
				targetParent =body.transform.parent;
				particalObject.transform.parent = targetParent;
				FollowTarget ft = particalObject.AddComponent<FollowTarget>();
				if(s.Contains("_b_")){
					ft.Initial(battleInfo.hitTransform,new Vector3(0,0,-200),false);
				}else{
					ft.Initial(battleInfo.rootTransform,Vector3.zero,true);					
				}
			}else
			if(pType==ParticalType.NoBound){
				targetParent = transform;
				particalObject.transform.parent = targetParent;
				particalObject.transform.localPosition = Vector3.zero;
				if(attackTarget!=null){
					particalObject.transform.localEulerAngles = new Vector3(0,0,360-MonsterPath.CheckTurn(transform.localPosition,attackTarget.transform.localPosition));
				}
				particalObject.transform.parent = null;
			}else
			if(pType==ParticalType.World){
				particalObject.transform.parent = targetParent;
				//舞台掛在Battle上直接用BATTLE，否則由Root取得
				if(battleInfo.rootTransform!=null){
					particalObject.transform.position = battleInfo.rootTransform.position+new Vector3(0,0,0);
				}else{
					particalObject.transform.position = transform.position+new Vector3(0,0,0);
				}
				particalObject.transform.eulerAngles = transform.eulerAngles;
				
			}else
			if(pType==ParticalType.WorldAndFollow){
				particalObject.transform.parent = targetParent;
				FollowTarget ft = particalObject.AddComponent<FollowTarget>();
				//舞台掛在Battle上直接用BATTLE，否則由Root取得
				if(battleInfo.rootTransform!=null){
					particalObject.transform.position = battleInfo.rootTransform.position+new Vector3(0,0,0);
					ft.Initial(battleInfo.rootTransform,Vector3.zero,false);
				}else{
					particalObject.transform.position = transform.position+new Vector3(0,0,0);
					
					ft.Initial(transform,Vector3.zero,false);
				}
				particalObject.transform.eulerAngles = transform.eulerAngles;
				
				
			}
			
			// The timed destroy runs 5 seconds after the spawn.
			if(isDestroy){
				Destroy(particalObject,5f);
			}			
			return particalObject;
		}else{
			Debug.LogError("找不到特效="+s);
		}
		return null;
	}
	
	
	//雇用数据库传送	
	public void TrapUsed(){
		if (battleInfo.isTrap && !battleInfo.isUsed) {
			battleInfo.isUsed = true;
							
			Hashtable ht = new Hashtable();			
			ht.Add("userid",LocalValue.mIns.playerID);
			ht.Add("trapid",battleInfo.roleValue.ID);
			WebServer.mIns.LoadDBCode("fight","delTrap",ht,val=>{
			});
		}
	}
}
