/*
 * Plays a timed logo sequence while LoginScene loads in the background. loadLevel starts the
 * asynchronous load with activation held back. ImageSwitch activates the logo objects step by step
 * and then sets canLoadLogin. loginLevelAcitve polls that shared flag every frame and lets the
 * scene switch in once it is set. The waits add up to about 6 seconds before the switch is
 * allowed.
 */
using UnityEngine;
using System.Collections;

public class LogoController : MonoBehaviour
{

    public GameObject redlogo1;
    public GameObject redlogo2;
    public GameObject toplogo1;
    public GameObject toplogo2;
    public GameObject bottomlogo1;
    public GameObject bottomlogo2;
    public GameObject alviRologo;
    private bool canLoadLogin = false;

    private AsyncOperation async = null;

    void Start()
    {
        StartCoroutine(ImageSwitch());
        StartCoroutine(loadLevel());
    }

    private IEnumerator ImageSwitch()
    {
        yield return new WaitForSeconds(0.3f);

        AudioManager.mIns.PlayMusic(ESoundName.sound_logo,true);

        redlogo1.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        toplogo1.SetActive(true);
        bottomlogo1.SetActive(true);
        redlogo2.SetActive(true);
        yield return new WaitForSeconds(1);
        // toplogo2 and bottomlogo2 flash on and off twice in 0.1-second pulses before the final
        // logo appears.
        toplogo2.SetActive(true);
        bottomlogo2.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        toplogo2.SetActive(false);
        bottomlogo2.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        toplogo2.SetActive(true);
        bottomlogo2.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        toplogo2.SetActive(false);
        bottomlogo2.SetActive(false);
        yield return new WaitForSeconds(1);
        alviRologo.SetActive(true);
        yield return new WaitForSeconds(2);
        canLoadLogin = true;
    }

    IEnumerator loadLevel()
    {
        async = Application.LoadLevelAsync("LoginScene");
        // Keeps the loaded scene from replacing the logo scene until the sequence finishes.
        async.allowSceneActivation = false;
        yield return null;
        // Waits one frame after starting the load before polling for the flag.
        StartCoroutine(loginLevelAcitve());
    }

    IEnumerator loginLevelAcitve()
    {
        while (!canLoadLogin)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
        yield return null;
    }
}
