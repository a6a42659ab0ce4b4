/*
 * Opens the monster info panel for this item after hiding smithManage.
 */
using UnityEngine;

public class EvolutionItem : UpgradeMonsterItem {

	public override  void Info()
	{
		smithManage.Hide();
		monsterInfoPanel.ShowFromMonsterWorkingSlectMonster(ref mBuildingInfo,smithManage);
	 
		
	}
}
