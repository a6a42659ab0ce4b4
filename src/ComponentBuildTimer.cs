/*
 * Finishes a building's construction timer by asking the server through WebServer and reacting to
 * its reply. A 200 msgid runs the cached callback, adds one to currentFarmer and hides this
 * object. Any other msgid shows that dialog, and a reply with Time restarts the local countdown.
 * FastEnd runs the same finishing steps without contacting the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class ComponentBuildTimer : BaseUpdate
{
  

    public override void EndSet()
    {
        // The timer is stopped before the request so no tick runs while the reply is pending, and
        // on an error msgid it stays stopped.
        CancelInvoke("BuildEndTimer");
        Hashtable tableEnd = new Hashtable();
        tableEnd.Add("userid", LocalValue.mIns.playerID);
        tableEnd.Add("id", mBuildingInfo.buildID);

        WebServer.mIns.LoadDBCode("build", mEndAction, tableEnd, (val) =>
        {
            Dictionary<string, object> table = JsonReader.Deserialize<Dictionary<string, object>>(val);

            if (table.ContainsKey("msgid"))
            {
                string msgid = table["msgid"].ToString();
                if (msgid != "200")
                {
                    DialogController.mIns.DialogControllerShow(msgid);
                }
                else
                {
                    if (mCachedCallback != null)
                    {
                        mCachedCallback(this.gameObject);
                    }


                    LocalValue.mIns.currentFarmer += 1;
                    this.gameObject.SetActive(false);
                    CancelInvoke("BuildEndTimer");
                }

            }
            else if (table.ContainsKey("Time"))
            {
                // The cast unboxes, so the parsed Time value must arrive as a boxed int.
                Countdown = (int)table["Time"];
                InvokeRepeating("BuildEndTimer", 0.01f, 0.1f);
            }
        });
    }


  public void FastEnd()
  {
      if (mCachedCallback != null)
      {
          mCachedCallback(this.gameObject);
      }

      LocalValue.mIns.currentFarmer += 1;
      this.gameObject.SetActive(false);
      CancelInvoke("BuildEndTimer");
  }
}
