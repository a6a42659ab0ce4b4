/*
 * Drives a progress bar while the map scene loads, with a slower step on Android. Each coroutine
 * first creeps the bar up to 0.2 while it waits for LoginController to allow loading. It then
 * starts the scene load with activation held back and advances the bar to 0.9. Finally it allows
 * activation and sets the bar to full.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour
{
    public UISlider prgoress;

    public void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            StartCoroutine(AndroidLoadLevel());
        }
        else
        {
            StartCoroutine(LoadLevel());
        }
    }

    IEnumerator LoadLevel()
    {
        prgoress.value = 0;
        // At 0.01 every 0.02 seconds, the bar reaches the 0.2 cap after about 20 ticks and then
        // holds there.
        while (!LoginController.canLoadingMapScene)
        {
            prgoress.value += 0.01f;
            if (prgoress.value >= 0.2f)
            {
                prgoress.value = 0.2f;
            }
            
            yield return new WaitForSeconds(0.02f);
        }
            
        AsyncOperation async = Application.LoadLevelAsync("MapScene");
       
        // While activation is held back, Unity keeps isDone false, so this loop normally ends when
        // the bar reaches 0.9, about 70 ticks later.
        async.allowSceneActivation = false;
        while (!async.isDone && prgoress.value < 0.9f)
        {
            prgoress.value += 0.01f;
            yield return new WaitForSeconds(0.02f);  
        }
        async.allowSceneActivation = true;
        prgoress.value = 1f;
      
        yield return async;
    }

    IEnumerator AndroidLoadLevel()
    {
        prgoress.value = 0;
        while (!LoginController.canLoadingMapScene)
        {
            // A step of 0.004 takes 50 ticks to reach 0.2 and about 175 more to reach 0.9.
            prgoress.value += 0.004f;
            if (prgoress.value >= 0.2f)
            {
                prgoress.value = 0.2f;
            }

            yield return new WaitForSeconds(0.02f);
        }

        AsyncOperation async = Application.LoadLevelAsync("MapScene");
       
        async.allowSceneActivation = false;
        while (!async.isDone && prgoress.value < 0.9f)
        {
            prgoress.value += 0.004f;
            yield return new WaitForSeconds(0.02f);  
        }

        async.allowSceneActivation = true;
        prgoress.value = 1f;

        yield return async;
    }
}
