// The scene and prefab tables: what Unity's .unity and .prefab files would hold, as data.
// Line form: "<path> : <Component>, <Component> : <setting>; <setting>"
//   path: '/'-separated hierarchy; a scene line whose components are "@name" instantiates prefab <name> there.
//   setting: "Comp.field=value" or "Comp.field.field=value" (through arrays: each element; "a|b|c" gives each its own); "tag=X", "layer=N",
//   "active=false", "position=x,y,z" (local), "clips=<table>" (the Animation's clips with their events, ModelClips or PubClips below).
//   Values: "@name" = prefab; "[n]" = array of n blanks; "+A,B" = a blank that also carries A and B ("[n]+A": each
//   element does); "./a/b" = the owner's child a/b (made if missing); "x/y" = that scene object;
//   "{http}", "{tcp}", "{host}" = the settings; else a plain value. Components the Game assembly lacks are skipped
//   (reported). Every other null Inspector field gets a blank (Builder.Fill).
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static class Scenes
	{
		// Build order; the logo scene (index 0) is where the player starts. AudioManager, MLocalization and
		// MTAController make themselves on first use, so no scene carries them.
		public static readonly string[] Names = { "Logo", "LoginScene", "Loading", "MapScene", "LoadBattleMap" };

		public static readonly string[] Logo = {
			"UI Root/Logo : LogoController",
		};

		public static readonly string[] LoginScene = {
			"dontDestroy : @dontDestroy",
			"UI Root/Dialogs : DialogController",
			"UI Root/Login : LoginController, VersionController : VersionController.url=http://{host}:{http}/monster.apk; LoginController.activePanel=UI Root/Login/activePanel; LoginController.uiLabelActiveCode=UI Root/Login/activePanel/uiLabelActiveCode",
			"UI Root/Login/activePanel/uiLabelActiveCode : UILabel, UIInput",   // the activation code is typed into its label
		};

		public static readonly string[] Loading = {
			"UI Root/Loading : Loading",
		};

		public static readonly string[] LoadBattleMap = {
			"UI Root/LoadBattleMap : LoadBattleMap",
		};

		// One scene for home (LocalValue.gameState normal) and battle modes. Order matters: Awake and Start run in
		// table order (MapController before AStarController; HudManage and the tiles before MapController.Start).
		public static readonly string[] MapScene = new[] {
			"MissionManager : MissionManager",
			"UI Root (3D)/Camera : Camera, DragRecognizer, PinchRecognizer, MyTBPan, CameraShake : tag=MainCamera; position=920,-64,-9000; Camera.orthographicSize=540; MyTBPan.moveArea=UI Root (3D)/MoveArea",   // over the heart; the map's bounds stay with the map
			"UI Root (3D)/CoverScene : UIPanel, CoverSceneMange, TapRecognizer",
			"UI Root (3D)/CoverScene/BuildComponents",
			"UI Root (3D)/HUD : HudManage : HudManage.ComponentBuild=@ComponentBuild; HudManage.CoverScenePanel=UI Root (3D)/CoverScene",
			"#tiles UI Root (3D)/CoverScene/Maps",
			"UI Root (3D)/Map : MapController, AStarController",
			"UI Root (2D) : UIRoot",
			"UI Root (2D)/Camera : Camera, UICamera : tag=Camera2D; Camera.nearClipPlane=-10",   // NGUI's UI camera: the UI at z 0 is in front of it
			"UI Root (2D)/CameraDontDestroy : Camera : tag=CameraDontDestroy",
			"UI Root (2D)/Game : GameController : GameController.uiSlider=[3]",
			"UI Root (2D)/Dialogs : DialogController",
			"UI Root (2D)/Top : TopInfoController",
			"UI Root (2D)/TrapBar : TweenPosition, TrapBarController : TrapBarController.TrapGrid=UI Root (2D)/TrapBar/Scroll/TrapGrid",
			"UI Root (2D)/TrapBar/Scroll : UIScrollView",   // the trap items are pulled out of it onto the map
			"UI Root (2D)/Menu/OnFarm : UIEventListener",
			"UI Root (2D)/Menu/HideMuen : UIEventListener",
			"UI Root (2D)/Menu : MenuController, HideMenu : MenuController.toggleFarm=UI Root (2D)/Menu/OnFarm; MenuController.HideMenutoggleFarm=UI Root (2D)/Menu/HideMuen",
			// The building panels beside the round menu, which a tap on a building hides.
			"UI Root (2D)/BuildingPanels/infoPanel0 : InfoPanel",
			"UI Root (2D)/BuildingPanels/infoPanel1 : InfoPanel",
			"UI Root (2D)/BuildingPanels/upgradePanel0 : UpgradePanel",
			"UI Root (2D)/BuildingPanels/upgradePanel1 : UpgradePanel",
			"UI Root (2D)/BuildingPanels/hatchController : HatchController",
			"UI Root (2D)/CompDetailGrid : CompDetailGridContoller : CompDetailGridContoller.compInfoButton=[17]; CompDetailGridContoller.infoPanel=UI Root (2D)/BuildingPanels/infoPanel0,UI Root (2D)/BuildingPanels/infoPanel1; CompDetailGridContoller.upgradePanel=UI Root (2D)/BuildingPanels/upgradePanel0,UI Root (2D)/BuildingPanels/upgradePanel1; CompDetailGridContoller.hatchController=UI Root (2D)/BuildingPanels/hatchController; CompDetailGridContoller.monsterCantUpgradePanel=UI Root (2D)/Monster/CantUpgrade",
			"UI Root (2D)/Notice : NoticeController, NoticeItemController : NoticeController.uiGridObj=+UIGrid; NoticeController.pfbNoticItem=@Props/NoticeItem; NoticeItemController.uiGridObj=+UIGrid; NoticeItemController.pfbNoticItem=@Props/NoticeAward",
			"UI Root (2D)/Mission : MissionShowController, MissionDetailController, ArrowController",
			"UI Root (2D)/GuidePrompt : GuidePromptController : GuidePromptController.anchorTop=UI Root (2D)/AnchorTop; GuidePromptController.anchorBottom=UI Root (2D)/AnchorBottom; GuidePromptController.body=./body; GuidePromptController.labelDescript=./body/labelDescript",
			"UI Root (2D)/Vfx : PlayVfxManage, SpriteBlock",
			"UI Root (2D)/Passerby : PasserbyController : PasserbyController.passerby=@Passerby",
			// Each panel its own object, so that its blanks (body, buttonSure, buttonBack, uigrid) have paths of their own.
			"UI Root (2D)/Battle : BattleManager, BattleController",
			"UI Root (2D)/Battle/Before : BattleBeforeController",
			"UI Root (2D)/BattleResult : BattleResultBottomController, BattleResultController, BattleSourceController : BattleResultController.dontDestroy=@dontDestroy",
			"UI Root (2D)/Team : TeamController, OutTeamShowController",
			"UI Root (2D)/Team/Hire : HireController",
			"UI Root (2D)/Team/Regroup : UnGroupHeroController",
			"UI Root (2D)/Team/SelectFriend : SelectFriendController",
			// The raid reward popup: its slots and labels inside the body it shows and hides.
			"UI Root (2D)/Team/OnlineReward/body/reward0 : Reward", "UI Root (2D)/Team/OnlineReward/body/reward1 : Reward", "UI Root (2D)/Team/OnlineReward/body/reward2 : Reward",
			"UI Root (2D)/Team/OnlineReward : OnlineRewardController : OnlineRewardController.body=UI Root (2D)/Team/OnlineReward/body; OnlineRewardController.reward=UI Root (2D)/Team/OnlineReward/body/reward0,UI Root (2D)/Team/OnlineReward/body/reward1,UI Root (2D)/Team/OnlineReward/body/reward2; OnlineRewardController.labelTeamNum=UI Root (2D)/Team/OnlineReward/body/labelTeamNum",
			"UI Root (2D)/Hero : HeroGoController, HeroStorageListManage, HeroUpgradeController, HeroEvolutionController, HeroCastleStateController, HeroInfoShowController, HeroSkillUpgradeController, HeroSaleController : HeroStorageListManage.storageGrid=UI Root (2D)/Hero/Storage/Grid; HeroStorageListManage.teamGrid=UI Root (2D)/Hero/Team/Grid; HeroStorageListManage.item=@Hero/HeroItem",
			"UI Root (2D)/Hero/Storage/Grid : MMUIGrid",
			"UI Root (2D)/Hero/Team/Grid : UIGrid",
			"UI Root (2D)/Menu/HeroPub : UIToggle, BoxCollider",
			"UI Root (2D)/Pub : HeroPub, PubSummonSuccesedController : HeroPub.uiMutex=UI Root (2D)/Menu/HeroPub; HeroPub.pubTime=[1]; HeroPub.pubTime.heroPub=UI Root (2D)/Pub; PubSummonSuccesedController.rotateIcon=UI Root (2D)/Pub/rotateIcon; PubSummonSuccesedController.rotateAnimation=UI Root (2D)/Pub/rotateIcon",
			"UI Root (2D)/Pub/rotateIcon : Animation, PubRotateIconAnimationCall : clips=PubClips",
			// The monster panels, each its own object; list items are cloned from the Templates, each inactive itself, so a
			// clone wakes only when its Init shows it in an open panel (a clone disabled under a hidden panel destroys itself).
			"UI Root (2D)/DragDropRoot : HeroDragDropRoot",
			"UI Root (2D)/Monster/Templates/PubItem : MonsterPubItem, UIToggle : active=false",
			"UI Root (2D)/Monster/Templates/UpgradeItem : UpgradeMonsterItem, UIToggle : active=false",
			"UI Root (2D)/Monster/Templates/EvolutionItem : EvolutionItem, UIToggle : active=false",
			"UI Root (2D)/Monster/Templates/SmithyItem : SmithyMonsterItem, UIToggle : SmithyMonsterItem.smithManage=UI Root (2D)/Monster/Smithy; active=false",
			"UI Root (2D)/Monster/Templates/RecipeItem : RecipeItem, UIToggle : active=false",
			"UI Root (2D)/Monster/Pub : MonsterPubManager : MonsterPubManager.grid=+UIGrid; MonsterPubManager.item=UI Root (2D)/Monster/Templates/PubItem; MonsterPubManager.itemBack=+UISprite",
			"UI Root (2D)/Monster/Smithy : SmithyManage : SmithyManage.grid=+UIGrid; SmithyManage.item=UI Root (2D)/Monster/Templates/SmithyItem; SmithyManage.recipeGrid=+UIGrid; SmithyManage.recipeItem=UI Root (2D)/Monster/Templates/RecipeItem; SmithyManage.monsterPropert=[3]; SmithyManage.upgradeMonsterItem=[5]+SmithyMonsterItem; SmithyManage.upgradeMonsterItem.heroItemType=Team; SmithyManage.upgradeMonsterItem.smithManage=UI Root (2D)/Monster/Smithy; SmithyManage.upgradeMonsterItem.mPlace=1|2|3|4|5; SmithyManage.workingButtom=UI Root (2D)/Monster/Smithy/Working; SmithyManage.beforeOperateButtom=UI Root (2D)/Monster/Smithy/Before",
			"UI Root (2D)/Monster/Smithy/Working : WorkingButtom : WorkingButtom.button=[3]; WorkingButtom.earnings=[2]",
			"UI Root (2D)/Monster/Smithy/Before : BeforeOperateButtom : BeforeOperateButtom.consumableRequired=[3]",
			"UI Root (2D)/Monster/Templates/MineralItem : SmithyMonsterItem, UIToggle : SmithyMonsterItem.smithManage=UI Root (2D)/Monster/MineralWork; active=false",
			"UI Root (2D)/Monster/MineralWork : MineralWorkManage : MineralWorkManage.grid=+UIGrid; MineralWorkManage.item=UI Root (2D)/Monster/Templates/MineralItem; MineralWorkManage.monsterPropert=[3]; MineralWorkManage.upgradeMonsterItem=[5]+SmithyMonsterItem; MineralWorkManage.upgradeMonsterItem.heroItemType=Team; MineralWorkManage.upgradeMonsterItem.smithManage=UI Root (2D)/Monster/MineralWork; MineralWorkManage.upgradeMonsterItem.mPlace=1|2|3|4|5",
			"UI Root (2D)/Monster/Evolution : MonsterEvolutionPanel : MonsterEvolutionPanel.grid=+UIGrid; MonsterEvolutionPanel.item=UI Root (2D)/Monster/Templates/EvolutionItem; MonsterEvolutionPanel.RightMonsterItem=UI Root (2D)/Monster/Evolution/Right; MonsterEvolutionPanel.upgradeMonsterItem=UI Root (2D)/Monster/Evolution/Right; MonsterEvolutionPanel.monsterPorpertBar=[6]",
			"UI Root (2D)/Monster/Evolution/Right : EvolutionItem : EvolutionItem.heroItemType=InTeam",
			"UI Root (2D)/Monster/Upgrade : MonsterUpgradePanelManager : MonsterUpgradePanelManager.Grid=+UIGrid; MonsterUpgradePanelManager.Item=UI Root (2D)/Monster/Templates/UpgradeItem; MonsterUpgradePanelManager.upgradeMonsterItem=[6]; MonsterUpgradePanelManager.upgradeMonsterItem.heroItemType=InTeam; MonsterUpgradePanelManager.levelUp=[4]; MonsterUpgradePanelManager.consumableRequired=[3]; MonsterUpgradePanelManager.monsterUpgradeEndPanel=UI Root (2D)/Monster/UpgradeEnd",
			"UI Root (2D)/Monster/UpgradeEnd : MonsterUpgradeEndPanel : MonsterUpgradeEndPanel.monsterPorpertBar=[6]; MonsterUpgradeEndPanel.monsterFoodContribution=[6]; MonsterUpgradeEndPanel.stars=[5]; MonsterUpgradeEndPanel.monsterUpgradePanelManager=UI Root (2D)/Monster/Upgrade; MonsterUpgradeEndPanel.monsterCantUpgradePanel=UI Root (2D)/Monster/CantUpgrade",
			"UI Root (2D)/Monster/CantUpgrade : MonsterCantUpgradePanel : MonsterCantUpgradePanel.monsterUpgradePanelManager=UI Root (2D)/Monster/Upgrade",
			"UI Root (2D)/Monster/Info : MonsterInfoPanel : MonsterInfoPanel.monsterPorpertBar=[6]; MonsterInfoPanel.leftStar=[5]; MonsterInfoPanel.rightStar=[5]",
			"UI Root (2D)/Monster/Summon : SummonMonsterManager : SummonMonsterManager.grid=+UIGrid; SummonMonsterManager.item=@Monster/SummonItem",
			"UI Root (2D)/Props : PropController, RankinglistController, PaymentController, ShiledController, SetManage, LoginAwardController : PropController.buttonUseObj=+UIButton; PropController.uiGridObj=+UIGrid; PropController.propItemPrefab=@Props/PropItem; RankinglistController.rankinglistItemShowPrefab=@Props/RankingItem; RankinglistController.rankingListColor=[3]; RankinglistController.labelAwardList=[3]; PaymentController.pfbPaymentItem=@Props/PaymentItem; PaymentController.pfbPayAwardItem=@Props/PayAwardItem",
			"UI Root (2D)/Reward : RewardController : RewardController.Prefab=@Props/RewardItem",   // its children are the reward icons it clears
		}.Concat(Teams()).ToArray();

		// The three team panels (TeamShow, teamID 1-3) that TeamController and BattleBeforeController list, each with its five
		// hero slots (HeroPanContainer, position 1-5); their toggles are one group (choosing a team unchooses the others).
		static IEnumerable<string> Teams()
		{
			const string root = "UI Root (2D)/Team/Team";
			yield return "UI Root (2D)/Team : TeamController : TeamController.teamShow=" + root + "1," + root + "2," + root + "3";
			yield return "UI Root (2D)/Battle/Before : BattleBeforeController : BattleBeforeController.teamShow=" + root + "1," + root + "2," + root + "3; BattleBeforeController.heroPanShow=@Pool/HeroPanShow";
			yield return "UI Root (2D)/Battle : BattleManager : BattleManager.hpSlider=@Battle/HPSlider";
			for (int t = 1; t <= 3; t++)
			{
				yield return root + t + " : TeamShow : TeamShow.teamID=" + t + "; TeamShow.heroListShow=" + root + t + "/Heroes; TeamShow.toggle=+UIToggle; TeamShow.toggle.group=1";
				yield return root + t + "/Heroes : HeroListShow : HeroListShow.containerList=" + string.Join(",", Enumerable.Range(1, 5).Select(s => root + t + "/Heroes/Slot" + s));
				for (int s = 1; s <= 5; s++) yield return root + t + "/Heroes/Slot" + s + " : HeroPanContainer, BoxCollider : HeroPanContainer.position=" + s;
			}
		}

		// Map tiles (#tiles): MapController.maps is [21 columns, 41 rows]; each tile registers itself in Map.Start.
		public const int TileColumns = 21, TileRows = 41;
		// Laid out as MapController reads them back (widthy 92, height 64): column c, row r at (92 c, -64 r).
		public const int TileWidth = 92, TileHeight = 64;

		// Prefabs referenced by Inspector fields ("@name") and loaded by path (Resources.Load).
		public static readonly string[] Prefabs = {
			"dontDestroy : WebServer, LocalValue, ClicentNet, MessageManger : WebServer.url=http://{host}:{http}/; ClicentNet.address={host}; ClicentNet.prot={tcp}; LocalValue.localData=@localData",
			"localData : LocalData",
			"ComponentBuild : Behavior, BuildComponent : BuildComponent.affirm=[2]+UISprite,BoxCollider; BuildComponent.roundGrid=+Animation; BuildComponent.Icon=./IconParent/Icon; BuildComponent.evolution=./Name/evolution; BuildComponent.name=./Name/name",
			"Compnent/LittleCompnent : UISprite",
			"Compnent/SpriteCantOpen : UISprite",
			"Compnent/MinerPrefeb : UISprite",
			"Compnent/SpriteResType : UISprite, BoxCollider, TweenPosition",
			"Compnent/SpriteIcon : UISprite, TweenPosition",
			"Compnent/Sector : UISprite",
			"Monster/Monster : Behavior, HeroController",
			"Hero/HeroItem : HeroItem, BoxCollider",
			"Monster/SummonItem : SummonMonsterItem : SummonMonsterItem.summonType=[3]; SummonMonsterItem.summonType.resSprite=[3]; SummonMonsterItem.summonType.resCost=[3]; SummonMonsterItem.summonType.iconTweenAlpha=+TweenAlpha; SummonMonsterItem.summonType.summonMonsterSuccessed.property=[6]; active=false",
			"Battle/HPSlider : HPShow",
			"Battle/Bullet : Bullet",
			"Battle/BuffRangeTrigger : SphereCollider, BuffRangeTrigger : SphereCollider.isTrigger=true",
			"Battle/MonsterTrigger : SphereCollider, Rigidbody, MonsterTrigger : SphereCollider.isTrigger=true; Rigidbody.isKinematic=true; layer=12",
			"Battle/RangeTrigger : SphereCollider, RangTrigger : SphereCollider.isTrigger=true",
			"Battle/Tombstone",
			"Passerby : Passerby, Behavior : Behavior.startWhenEnabled=true",
			"Props/PropItem : UIToggle, PropItemShow",
			"Props/RewardItem : RewardItem",
			"Props/RankingItem : RankingListItemShow",
			"Props/PaymentItem : PaymentItem",
			"Props/PayAwardItem : PayAwardItem",
			"Props/NoticeItem : NoticeItemShow",
			"Props/NoticeAward : NoticeItemAwardShow",
		};

		// The behavior trees (Behavior Designer assets) of the fighters, from the game's tasks: "prefab : branch | branch",
		// tried in order each frame, each branch a sequence. Heroes (Monster/Monster) walk to the nearest mine the captain's
		// path search finds, help each other and fight what comes in range; with no mine left a hero waits a while before it
		// searches again (each search restarts the captain's walk out in the guided raid); defending monsters (ComponentBuild,
		// type 6) fight and chase. Towers drop theirs (TowerController.Initial). BattleInfo and MonsterController start them.
		public static readonly string[] Trees = {
			"Monster/Monster : IsDead | IsGameOver | HasAttackTarget, Attack | FindClosedAttacker, MoveToMoveTarget | HasMoveTarget, MoveToMoveTarget | AssistTeam, MoveToMoveTarget | FindMinMine, HasMoveTarget | RandomWait",
			"Passerby : RandomWait, GoToRandomPosition",
			"ComponentBuild : IsDead | IsGameOver | HasAttackTarget, Attack | FindClosedAttacker, MoveToMoveTarget | HasMoveTarget, MoveToMoveTarget",
		};

		// The models' clips that call back into Monster (animation events): "clip : Method time, Method time" (seconds of a
		// one-second clip). Attacks hit halfway (skill CastAnimation "attack"); "die" reports the death, then its end.
		public static readonly string[] ModelClips = { "attack : IAttack 0.5, IDamage 0.5", "die : IDead 0, OnDeadComplete 1" };
		// The pub's card turning over (PubSummonSuccesedController.Show); at its end the hired hero's name and level show.
		public static readonly string[] PubClips = { "pubLeft : PubSuccesedCall 1", "pubCenter : PubSuccesedCall 1" };

		// Plain VFX prefabs under Particals/.
		public static readonly string[] Particals = {
			"Ground_Hit", "Goldmine_hit", "Ironmine_hit", "Magicmine_hit", "Component_die", "monster_soul", "Component_down",
			"Part_level", "Levelup_UI", "Levelup_UI_s", "Part_die", "Goldmine_unfind", "Ironmine_unfind", "Magicmine_unfind",
			"Goldmine_working", "Ironmine_working", "Magicmine_working", "Goldmine_correct", "Ironmine_correct",
			"Magicmine_correct", "longxue_1", "longxue_2", "longxue_3", "Chuansong", "Component_finish", "Card_levelup",
			"Component_level_up", "Component_level_up2", "Component_level_up3", "Card_effect", "Monster_summon",
		};

		// PoolManager pool "Pool": item name : components.
		public static readonly string[] Pool = {
			"FarmingColdDown : FarmingColdDown",
			"Farmer : MonsterPath : tag=Farmer",
			"SpriteCantOpen : UISprite, SpriteCantOpen",
			"HeroPanShow : HeroPanShow, BoxCollider",
			"MissionShow : MissionShow",
		};

		// Monster/<Role.RoleRes> models (one per role in Json/role): "Monster/{0} : Animation, Monster".
		// Skill Particals/<effect> (Cast/Hit/Throwing/Buff effects in Json/skill, Json/buff): plain objects.

		// Components a placeholder of the key type also carries; placeholders of these types start inactive.
		public static readonly string[] PlaceholderExtras = { "DialogButton : BoxCollider", "UIButton : BoxCollider", "UIToggle : BoxCollider",
			"Monster : Animation" };
		// Blanks a field needs beyond its type, wherever it is filled (same value forms as the scene lines).
		public static readonly string[] FieldBlanks = { "Monster.shadow=+UISprite", "HeroInfo.skillStars=[5]", "UpgradePanel.infoItem=[5]", "InfoPanel.infoItem=[5]", "UpgradePanel.Required=[4]", "BaseButtonBar.Prefab=+CommodityBase,BoxCollider",
			"DialogController.IsBattleDialog=+IsBattleDialog",   // the incoming-attack dialog that accepts itself after 10 s
			"CompInfoButton.button=./" };   // the round menu button takes its own taps, where a guide on it hears them too
		// Names of the child objects some blanks are made on, where the code finds them by name (InfoItem.Awake).
		public static readonly string[] ChildNames = { "InfoItem.Icon=Sprite", "InfoItem.Propert=Name", "InfoItem.vlaue=Left" };
		// Abstract field types: what their blank is made of.
		public static readonly string[] Concrete = { "UITweener : TweenScale", "Collider : BoxCollider", "Renderer : MeshRenderer",
			"UIWidget : UISprite" };
		// Fields that hold a prefab: their blank is a template kept out of the scene (Instantiate copies it).
		public static readonly string[] PrefabFields = { "OutTeamShowController.outTeamShowPre", "TopInfoController.farmerDisappearShowPre",
			"PasserbyController.passerby", "PasserbyController.monsters", "CompDetailGridContoller.mode", "BaseButtonBar.Prefab" };
		public static readonly string[] StartInactive = { "MDialog" };
		// Field types (or Type.field) left null: the code sets them (a blank tile would register itself in MapController.maps,
		// a blank building or fighter would run its Update with no data; a tile spawns its farmer and dig timer when null).
		public static readonly string[] NoPlaceholder = { "Map", "BuildComponent", "BaseAI", "MonsterAI", "HeroController",
			"MonsterController", "TowerController", "BattleInfo", "MonsterPath", "FighterPath", "Map.farmingColdDownT", "Map.farmer" };
	}
}
