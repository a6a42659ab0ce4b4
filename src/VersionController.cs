/*
 * Runs a version check and self-update on Android. It asks the server for the current version and
 * package location. When that version differs from localVersion, a worker thread downloads the
 * package to persistentDataPath, while a coroutine reads progress and status from AppDomain data
 * every second and then calls a Java static method to install the file. When the versions match,
 * onVersionController is raised instead.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System.Threading;
using UnityEngine;
using System;
using System.IO;
using System.Net;

public class VersionController : MonoBehaviour
{
    private const string filename_android = "monster.apk";

    /// <summary>
    /// Versions are compared by exact string equality, so any difference triggers a download, even
    /// when the server's version is older.
    /// </summary>
    public string localVersion = "1.0.0";

    public UILabel uiLabelLocalVersion;

    private string url = "http://192.168.1.93:8080/MonsterMaster/Xml/monster.apk";
    private string filename = string.Empty;
    private string serviceVersion = string.Empty;

    /// <summary>
    /// Raised only when the server version equals the local one.
    /// </summary>
    public static event VersionControllHandler onVersionController;
    public delegate void VersionControllHandler();
    public static AndroidJavaObject contextInstance;

    public GameObject goProgress;
    public UILabel uiLabelProgress;
    public UILabel uiLabelServiceVersion;
    public UISlider uiSlider;

    private AndroidJavaClass androidClass;

    void Start()
    {
        uiLabelLocalVersion.text = "version:" + localVersion;

        // On other platforms only the label is set, with no check and no event.
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        filename = Application.persistentDataPath + "/" + filename_android;
        print(filename);
        // The thread is attached to JNI before the Java objects are created; the current activity
        // is kept for the install call.
        AndroidJNI.AttachCurrentThread();
        androidClass = new AndroidJavaClass("com.zalsanix.installapk.HP_MainActivity");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            contextInstance = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        VersionCheck();
    }

    private void VersionCheck()
    {
        Hashtable table = new Hashtable();
        table.Add("channel", "downjoy");
        WebServer.mIns.LoadDBCode("file", "getVersion", table, delegate(string val)
        {
            print("file/getVersion");
            print(val);
            Dictionary<string, object> dicatt = JsonReader.Deserialize<Dictionary<string, object>>(val);
            // A reply lacking either key does nothing: there is no download and no event.
            if (dicatt.ContainsKey("version") && dicatt.ContainsKey("url"))
            {
                serviceVersion = dicatt["version"].ToString();
                url = dicatt["url"].ToString();

                if (!localVersion.Equals(serviceVersion))
                {
                    StartDownLoad();
                }
                else
                {
                    if (onVersionController != null)
                    {
                        onVersionController();
                    }
                }
            }
        });
    }

    private void StartDownLoad()
    {
        goProgress.SetActive(true);
        uiLabelServiceVersion.text = MLocalization.instance.Get("updataing") + ": V" + serviceVersion + " ......";

        // The blocking HTTP download runs off the main thread and reports only through AppDomain
        // data.
        Thread thread = new Thread(new ThreadStart(DownLoad));
        thread.Start();

        StartCoroutine(ReadProgress());
    }

    private void DownLoad()
    {
        DownloadFile(url, filename);
    }

    IEnumerator ReadProgress()
    {
        // The first wait gives the worker time to store msg, which is read with ToString and so
        // must already be set.
        yield return new WaitForSeconds(1);

        while (true)
        {
            yield return new WaitForSeconds(1);
            double progress = Convert.ToDouble(Thread.GetDomain().GetData("progress"));
            uiSlider.value = (float)progress;
            // Shows a fraction, not a percentage; 0.4567 appears as 0.46.
            uiLabelProgress.text = string.Format("{0:0.00}", progress);

            string msg = Thread.GetDomain().GetData("msg").ToString();
            // The status strings must match exactly what DownloadFile stores.
            if ("complet".Equals(msg))
            {
                print("main thread know download completed");
                InstallApk();
                break;
            }
            else if ("stop".Equals(msg))
            {
                print("main thread know download stop");
                uiLabelServiceVersion.text = MLocalization.instance.Get("networkerron");
                break;
            }
        }
    }

    IEnumerator DelayQuit()
    {
        yield return new WaitForSeconds(1);
        Application.Quit();
    }


    private bool DownloadFile(string URL, string filename)
    {
        try
        {
            print("download begin.");
            Thread.GetDomain().SetData("msg", "begin");
            Thread.GetDomain().SetData("progress", (double)0);
            HttpWebRequest Myrq = (HttpWebRequest)HttpWebRequest.Create(URL);
            HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
            System.IO.Stream st = myrp.GetResponseStream();
            System.IO.Stream so = new System.IO.FileStream(filename, System.IO.FileMode.Create);

            // ContentLength is the expected total, and the download counts as complete only if
            // exactly that many bytes arrive.
            long totalDownloadedByte = myrp.ContentLength;
            long realDownloadedByte = 0;

            print("download lengh:" + totalDownloadedByte + "realLength:" + realDownloadedByte);
            byte[] by = new byte[1024 * 800];
            int osize = st.Read(by, 0, by.Length);
            while (osize > 0)
            {
                realDownloadedByte = realDownloadedByte + osize;
                // Reading 400,000 of 1,600,000 bytes gives a progress of 0.25.
                float progress = 1f * realDownloadedByte / totalDownloadedByte;
                Thread.GetDomain().SetData("progress", progress);
                so.Write(by, 0, osize);
                osize = st.Read(by, 0, by.Length);
            }

            // The streams are closed before the completion status is set, so the installer
            // receives a finished file.
            so.Close();
            st.Close();
            myrp.Close();
            Myrq.Abort();
            print("download end.lengh:" + totalDownloadedByte + "realLength:" + realDownloadedByte);

            if (totalDownloadedByte == realDownloadedByte)
            {
                print("download completed.");
                Thread.GetDomain().SetData("msg", "complet");
            }
            else
            {
                print("download uncompleted.");
                Thread.GetDomain().SetData("msg", "stop");
            }
            return true;
        }
        catch (WebException e)
        {
            print("download error WebException:" + e.Message);
            Thread.GetDomain().SetData("msg", "stop");
            return false;
        }
        catch (Exception e)
        {
            print("download error:" + e.Message);
            Thread.GetDomain().SetData("msg", "stop");
            return false;
        }
    }

    private void InstallApk()
    {
        // The Java method receives the downloaded file path and the current activity.
        object[] parameters = new object[2];
        parameters[0] = filename;
        parameters[1] = contextInstance;
        androidClass.CallStatic("InstallApk", parameters);
    }

}
