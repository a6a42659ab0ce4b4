/*
 * Loads MapScene asynchronously with activation held back and advances the slider by 0.1 per frame
 * regardless of real progress. At 0.9 it sets the slider to 1, waits one frame and activates the
 * scene.
 */
using UnityEngine;
using System.Collections;

public class LoadBattleMap : MonoBehaviour
{
	public UISlider prgoress;
	IEnumerator Start()
	{
		float prg=0;
		AsyncOperation async=Application.LoadLevelAsync("MapScene");
		async.allowSceneActivation=false;

		while(!async.isDone)
		{
			if(prg>=0.9f)
			{
				break;
			}
			
			prgoress.value=prg;
			
			prg+=0.1f;
			
			yield return 0;
		}

		prgoress.value=1;
		yield return 0;

		async.allowSceneActivation=true;
	}
}
