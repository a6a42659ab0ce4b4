/*
 * When clicked, calls every handler on onClick with its stored Hashtable. SetHashtable first
 * clears the table it held, then replaces it.
 */
using UnityEngine;
using System.Collections;

public class DialogButton : MonoBehaviour
{
    public DialogController.DialogCallBack onClick;
    [HideInInspector]
    public Hashtable hashtable = new Hashtable();

    public void OnClick()
    {
        onClick(hashtable);
    }

    public void SetHashtable(Hashtable ht)
  {
      if (hashtable!=null&&hashtable.Count > 0)
      {
          hashtable.Clear();
      }
      hashtable = ht;
  }
}
