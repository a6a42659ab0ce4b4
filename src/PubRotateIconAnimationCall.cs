using UnityEngine;

public class PubRotateIconAnimationCall : MonoBehaviour 
{
	public PubSummonSuccesedController pubSummonSuccesedController;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void PubSuccesedCall()
	{
		pubSummonSuccesedController.ShowDesPanel();
	}
}
