/*
 * Ends a building upgrade with the same server round trip as the build timer. A returned time is
 * written to RemainUpgradeTime instead of restarting a countdown, and on an error msgid this
 * happens before the dialog is shown. FastEnd and CancelBuild finish locally, and CancelBuild
 * skips the cached callback. RailSet picks the sprite for the building's place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class ComponentUpgrade : BaseUpdate
{
  public UISprite rail;
 
  public override void EndSet()
  {
      Hashtable tableEnd = new Hashtable();
      tableEnd.Add("userid", LocalValue.mIns.playerID);
      tableEnd.Add("id", mBuildingInfo.buildID);
      // The upgrade timer stays stopped after this call, because no branch of the reply restarts
      // it.
      CancelInvoke("UpgradeEndTimer");

      WebServer.mIns.LoadDBCode("build", mEndAction, tableEnd, (val) =>
      {
          Dictionary<string, object> table = JsonReader.Deserialize<Dictionary<string, object>>(val);

          if (table.ContainsKey("msgid"))
          {
              string msgid = table["msgid"].ToString();
              if (msgid != "200")
              {
                  if (table.ContainsKey("time"))
                  {
                      mBuildingInfo.RemainUpgradeTime = (int)table["time"];
                  }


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
              }

          }
          else if (table.ContainsKey("time"))
          {
              mBuildingInfo.RemainUpgradeTime = (int)table["time"];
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
      CancelInvoke("UpgradeEndTimer");
  }


  public void CancelBuild()
  {


      LocalValue.mIns.currentFarmer += 1;
      this.gameObject.SetActive(false);
      CancelInvoke("UpgradeEndTimer");
  }

  public override void RailSet()
  {
      // Only the four places 1|1 to 4|4 change the sprite; any other value keeps the current one,
      // which MakePixelPerfect then resizes to its native size.
      if (mBuildingInfo.Place == "1|1")
      {
          rail.spriteName = "building1";
      }
      else if (mBuildingInfo.Place == "2|2")
      {
          rail.spriteName = "building2";
      }
      else if (mBuildingInfo.Place == "3|3")
      {
          rail.spriteName = "building3";
      }
      else if (mBuildingInfo.Place == "4|4")
      {
          rail.spriteName = "building4";
      }
      rail.MakePixelPerfect();
  }
}
