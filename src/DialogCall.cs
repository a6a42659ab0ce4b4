/*
 * On click, asks the shared DialogController to show dialog id.
 */
using UnityEngine;

public class DialogCall : MonoBehaviour
{
    public string id;

    public void OnClick()
    {
        DialogController.mIns.DialogControllerShow(id);
    }
}
