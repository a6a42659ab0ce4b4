/*
 * One slot in the monster pub grid: Init(ref bi) fills it from a monster's building info, Init()
 * turns it into an empty placeholder, and a click opens that monster's detail grid and clears its
 * new marker. Slots destroy themselves whenever they are disabled, so the grid is rebuilt each
 * time it is shown.
 */
using UnityEngine;
using System;

public class MonsterPubItem : MonoBehaviour, IBuildingInfo
{
    [System.NonSerialized]
    public BuildingInfo mBuildingInfo;
    public UISprite Icon;
    public UISprite lvBack;
    public UILabel Level;
    public UILabel state;
    public GameObject newCall;

    private Role mRole;

    public BuildingInfo IGetBuildingInfo
    {
        get
        {
            return mBuildingInfo;
        }
    }

    public void Init(ref BuildingInfo bi )
    {
        mBuildingInfo = bi;
       
        Role role = bi.role;

        if (role !=null)
        {
            Icon.spriteName = role.RoleIconRes;
        }
        Icon.MakePixelPerfect();
        // The icon is sized to its sprite, then scaled to 80%; e.g. 100x120 becomes 80x96.
        Icon.width =(int)(Icon.width * 0.8f);
        Icon.height = (int)(Icon.height * 0.8f);

        Level.text = "lv." + bi.Level.ToString();
        lvBack.spriteName = MMtool.LvBackType(role);

        // State text is one of three cases: no home, a home where MonsterCanEaten is false
        // (white), or else the home building's localized name in yellow.
        if (mBuildingInfo.roleValue.homeID == 0)
        {
            state.text = MLocalization.instance.Get("ui_product_10013");       
        }else if(mBuildingInfo.roleValue.homeID != 0)
        {
            if (MMtool.MonsterCanEaten(mBuildingInfo) == false)
            {
              
                state.text = MLocalization.instance.Get("ui_product_10014");
                state.color = Color.white;
            }
            else
            {
                // The home is the first building whose buildID equals the monster's homeID.
                state.text = MLocalization.instance.Get(BuildComponent.BuildComponentList.Find(p => p.mBuildingInfo.buildID == mBuildingInfo.roleValue.homeID).mBuildingInfo.BuildingName);
                state.color = new Color(1.0f, 1.0f, 1 / 255.0f);
            }
        }

        if (bi.roleValue.newCall)
        {
            newCall.SetActive(true);
        }
        else
        {
            newCall.SetActive(false);
        }
        this.gameObject.SetActive(true);
    }

    public void Init()
    {
        mBuildingInfo = null;
        // Empty slots cannot be toggled and show no icon, level, state or marker.
        GetComponent<UIToggle>().enabled = false;
        this.Icon.gameObject.SetActive(false);
        this.Level.gameObject.SetActive(false);
        this.lvBack.gameObject.SetActive(false);
        this.state.gameObject.SetActive(false);
        this.newCall.SetActive(false);

        this.gameObject.SetActive(true);
    }
    public void OnDisable()
    {
        Destroy(this.gameObject);
    }


    public void OnClick()
    {
        // Empty placeholder slots ignore clicks.
        if (mBuildingInfo == null)
            return;

        Map mMap = null;
        BuildComponent mB = null;
        RoleValue mRV = null;

        BuildingInfo mBI = this.mBuildingInfo;

        // Map, component and role value are passed as null; only the building info is filled.
        CompDetailGridContoller.mIns.Show(ref mMap,ref mB,ref mRV,ref mBI);

        mBuildingInfo.roleValue.newCall = false;
        newCall.gameObject.SetActive(false);
    }
}
