using UnityEngine;

public class MMUIGrid : UIGrid
{
	// Use this for initialization
	void Start () 
	{
		base.Start ();
	}
}
