/*
 * A generic dialog panel. Awake gives every child UIWidget a 0.2 second alpha tween and hooks Hide
 * to both buttons. ShowDialog fills the labels and adds the caller's callbacks to the buttons.
 * Hide fades the panel out, deactivates it after the fade and removes those callbacks again.
 * ReconnectStart and ReconnectStop drive a 60 second countdown in timeLabel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MDialog : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel desLabel;
    public UILabel PriceLabel;
    public UILabel timeLabel;
	public DialogButton confirmButton;
	public DialogButton cancelButton;
	public DialogController.DialogCallBack Confirm;
	public DialogController.DialogCallBack Cancel; 
    /// <summary>
    /// These keep the last shown callbacks so Hide can remove exactly them from the buttons.
    /// </summary>
    public DialogController.DialogCallBack tempconfirm;
    public DialogController.DialogCallBack tempCancel; 
    public UISprite spriteItem;
    private int timeCount;
    private List<TweenAlpha> AlphaList = new List<TweenAlpha>();

    void Awake()
    {
      
          // The fade list is built once: any widget without a TweenAlpha gets one, and widgets
          // added later are not faded.
          UIWidget[] list = this.GetComponentsInChildren<UIWidget>();
          foreach (var item in list)
          {
              var script = item.GetComponent<TweenAlpha>();
              if (script == null)
              {
                  script = item.gameObject.AddComponent<TweenAlpha>();
              }
              script.tweenGroup = (byte)TweenerToggleGroup.DialogAlpha;
              script.from = 0;
              script.to = 1;
              script.duration = 0.2f;
              AlphaList.Add(script);
          }


          if (confirmButton != null)
          {
              confirmButton.onClick += Hide;
          }

          if (cancelButton != null)
          {
              cancelButton.onClick += Hide;
          }
        
       
    }

    public virtual void ShowDialog(string title, string des,DialogController.DialogCallBack confirm = null, DialogController.DialogCallBack cancel = null, Hashtable hashtable = null, int price = 0, ItemType itemTpye= ItemType.Gem)
	{
           this.gameObject.SetActive(true);

           if (cancelButton != null)
           {
               // During the guide, the cancel button of the dialog titled info_title_10005 is made
               // unclickable by disabling its collider; every other show enables it again.
               if (LocalValue.mIns.guideState == GuideState.Guide && title == "info_title_10005")
               {
                   cancelButton.GetComponent<Collider>().enabled = false;
               }
               else
               {
                   cancelButton.GetComponent<Collider>().enabled = true;
               }
           }
         
           AlphaPlayForward(); 
        titleLabel.text = MLocalization.instance.Get(title);

        if (desLabel != null)
        {
            // The localized description is a format string, so a {0} in it is replaced by price.
            desLabel.text = string.Format(MLocalization.instance.Get(des), price);
        }


           if (confirmButton != null)
         {
             // A Boom show takes Hide off the confirm button; each show puts it back once.
             confirmButton.onClick -= Hide;
             confirmButton.onClick += Hide;
             confirmButton.onClick += confirm;
             confirmButton.SetHashtable(hashtable);
         }

         if (cancelButton != null)
         {
             // cancel is added on each show and removed by Hide through tempCancel, so a handler
             // stays single only if Hide runs between shows.
             cancelButton.onClick += cancel;
             cancelButton.SetHashtable(hashtable);
         }

         tempconfirm = confirm;
         tempCancel = cancel;
         if (PriceLabel != null)
         {
             PriceLabel.text = price.ToString();
         }

         if (spriteItem != null)
         {
             if (itemTpye == ItemType.Gem)
             {
                 spriteItem.spriteName = "button_common12";
             }
             else if (itemTpye == ItemType.Boom)
             {
                 spriteItem.spriteName = "button_boom";
                 confirmButton.onClick -= Hide;
             }
         }
      
	}

       public void Hide(Hashtable hashtable)
	{
           AlphaPlayReverse();

           // The 0.2 second delay matches the tween duration, so the fade finishes before the
           // object is deactivated.
           Invoke("setDialogDisacitive", 0.2f);

           if (confirmButton != null)
           {
               // Removing a null callback leaves the delegate unchanged, so shows without
               // callbacks need no check here.
               confirmButton.onClick -= tempconfirm ;
           }

           if (cancelButton != null)
           {
               cancelButton.onClick -= tempCancel;
           }
	}

       public void AlphaPlayForward()
       {
          
              foreach (var item in AlphaList)
              {
                  item.PlayForward();
              }
           
       }

       public void AlphaPlayReverse()
       {
           foreach (var item in AlphaList)
           {
               item.PlayReverse();
           }
       }


       private void setDialogDisacitive()
       {
          
               this.gameObject.SetActive(false);
       }

       public void ReconnectStart()
       { 

           ReconnectStop() ;
           StartCoroutine("UpdateTimer");
       }

       public void ReconnectStop()
       {
           // Zeroing the count and stopping the coroutine by name ends any countdown in progress.
           timeCount = 0;
           StopCoroutine("UpdateTimer");
       }

       IEnumerator UpdateTimer()
       {
           // Counts from 60 down to 1, rewriting timeLabel once a second as the title text, the
           // count and a localized suffix; the first tick shows the title followed by 60.
           timeCount = 60;
           while (timeCount>0)
           {
               timeLabel.text = this.titleLabel.text + timeCount.ToString() + MLocalization.instance.Get("ui_cd_10001"); ;
               timeCount--;
               yield return new WaitForSeconds(1f);
           }
       }


}
