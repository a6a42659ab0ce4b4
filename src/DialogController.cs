/*
 * Routes dialog requests by numeric id. The id is looked up in LocalData's dialog messages, and
 * the entry's outputtype picks either a floating red HUD text or one of six MDialog panels. The
 * panels receive the caller's confirm and cancel callbacks, hashtable and price. Ids with no entry
 * fall back to showing the localized id as HUD text. The static mIns is set in Start, so calls
 * made before then find it null.
 */
using UnityEngine;
using System.Collections;

public class DialogController : MonoBehaviour
{
    public HUDText HUDTextDialog;
    public MDialog AlternativeDialog;
    public MDialog ConsumeDialog;
    public MDialog TipDialog;
    public MDialog IsBattleDialog;
    public MDialog PaymentDialog;
    public MDialog ReconnectDialog;
    public AnyKeyHide anyKeyHide;
	 public delegate void DialogCallBack(Hashtable hashtable);
     public static  DialogController mIns = null;
     DialogMessage message;

     void Start()
    {
        mIns = this;
    }
     public void DialogControllerShow(object Id,DialogController.DialogCallBack confirm = null, DialogController.DialogCallBack cancel = null,Hashtable hashtable = null,int price = 0,ItemType  itemType= ItemType.Gem)
     {
         // Id must print as an integer, because int.Parse throws before the no-entry fallback is
         // reached; a string "10001" and the int 10001 find the same entry.
         message = LocalData.mIns.dialogMessage.Find(p => p.id ==int.Parse(Id.ToString()));
         if (message!=null)
         {
             switch (message.outputtype)
             {
                 case 1:
                    
                     if (message != null)
                     {
                         HUDTextDialog.Add(MLocalization.instance.Get(message.contents), Color.red, 0f, Vector3.zero);
                     }
                     else
                     {
                         HUDTextDialog.Add(MLocalization.instance.Get(Id.ToString()), Color.red, 0f, Vector3.zero);

                     }
               
                
             break;
             case 2:
             
                 AlternativeDialog.ShowDialog(message.title, message.contents, confirm, cancel, hashtable, price, ItemType.Gem);

                     break;

             case 3:
                 // Only the consume panel receives the caller's itemType; the other panels always
                 // get Gem.
                 ConsumeDialog.ShowDialog(message.title, message.contents, confirm, cancel, hashtable, price, itemType);
                  break;
                 case 4:
                 TipDialog.ShowDialog(message.title, message.contents, confirm, cancel, hashtable, price, ItemType.Gem);
                 break;
                 case 5:
                  // Cases 5 to 7 pass price 0, so any price the caller gives is dropped.
                  IsBattleDialog.ShowDialog(message.title, message.contents, confirm, cancel, hashtable, 0, ItemType.Gem);
                 break;
                 case 6:
                 PaymentDialog.ShowDialog(message.title, message.contents, confirm, cancel, hashtable, 0, ItemType.Gem);
                 break;
                 case 7:
                 ReconnectDialog.ShowDialog(message.title, message.contents, confirm, cancel, hashtable, 0, ItemType.Gem);
                     // The countdown starts after the panel is shown, so its title label is
                     // already set when the first tick reads it.
                     ReconnectDialog.ReconnectStart();
                 break;
                 default:
                     Debug.LogWarning("not find this dialog type="+message.outputtype);
         break;
             }
         }
         else
         {
             HUDTextDialog.Add(MLocalization.instance.Get(Id.ToString()), Color.red, 0f, Vector3.zero);
         }
     }

     public void AnyKeyHideShow(string text,Vector3 p)
     {
         this.anyKeyHide.Show(text, p);
     }

     public void ReconnectDialogHide()
     {
         // Hide is passed null because it does not read its hashtable argument.
         this.ReconnectDialog.Hide(null);
         ReconnectDialog.ReconnectStop();
     }

     /// <summary>
     /// Dialog ids (Json/info) the code names. PurchaseFarmer is the farmer offer MapController
     /// also shows as 10001; the other two take ids no other caller uses.
     /// </summary>
     public enum DialogEnum
     {
         PurchaseFarmer = 10001,
         FarmerMaxReachedWD = 10002,
         NotEnoughDiamondWD = 10009
     }
}
