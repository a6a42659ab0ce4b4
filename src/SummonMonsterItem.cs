/*
 * Fills one entry in the monster summon list from summonReqDic, using one of three layouts: magic
 * cost when MagicReq > 0, else gem cost when GemReq > 0, else the third layout. The entry destroys
 * its own GameObject whenever it is disabled.
 */
using UnityEngine;

public class SummonMonsterItem : MonoBehaviour {
	public SummonType[] summonType;
	public UILabel Des;

	#region 其他函数
	public void Init(string id)
	{
		SummonReq sr = LocalData.mIns.summonReqDic [id];
		if(sr.MagicReq > 0)
		{
			summonType[0].gameObject.SetActive(true);
			summonType[1].gameObject.SetActive(false);
			summonType[2].gameObject.SetActive(false);
			summonType[0].TypeOne(sr);
		}
		else if(sr.GemReq > 0)
		{
			summonType[0].gameObject.SetActive(false);
			summonType[1].gameObject.SetActive(true);
			summonType[2].gameObject.SetActive(false);
			summonType[1].TypeTwo(sr);
		}
		else
		{
			summonType[0].gameObject.SetActive(false);
			summonType[1].gameObject.SetActive (false);
			summonType[2].gameObject.SetActive(true);
			summonType[2].TypeThree(sr);
		}
		Des.text = MLocalization.instance.Get (sr.Description);
		transform.localScale = Vector3.one;
		gameObject.SetActive(true);
	}
	#endregion

	private void OnDisable()
	{
		Destroy(gameObject);
	}
}
