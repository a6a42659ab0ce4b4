/*
 * On click, shows the localized text for id at this object's position plus offset.
 */
using UnityEngine;

public class CallAnyKeyShow : MonoBehaviour
{
    public string id;
    public Vector3 offset;
    public void OnClick()
    {
        DialogController.mIns.AnyKeyHideShow(MLocalization.instance.Get(id), this.gameObject.transform.position+offset);
    }
}
