/*
 * A static access point, set in Awake, for HUD references used by other scripts, such as the panel
 * and prefab that CommodityBase builds components from. CoverScene stays null until Start finds it
 * by path.
 */
using UnityEngine;

public class HudManage : MonoBehaviour
{
		public static HudManage mIns;

		public GameObject ComponentBuild;
	
		[HideInInspector]
		public GameObject
				CoverScene;
		

		public GameObject moveCompPanel;
		public UIPanel CoverScenePanel;
		public GameObject VfxScene;
   
		public HUDText hudText ;
   

		public GameObject cangKu;
		public Camera mapCam;
		public CompDetailGridContoller compDetailGridContoller;
		void Awake ()
		{
				mIns = this;
		}

		public MonsterPubManager monsterPubManager;
		public GameObject produceTimer;
	
		[HideInInspector]
		public GameObject monsterUpgrade;

		public MonsterUpgradeByTrain monsterUpgradeByTrain;
	
		void Start ()
		{
				CoverScene = GameObject.Find(PathString.CoverSceneMangeNode);
		}

}
