/*
 * Shows the detail panel for a single mail opened from a list row. Show keeps the row and its
 * value. DelayShow fills the text, builds the award grid for award mail (Type above 0), and half a
 * second later marks unread plain mail (Type below 1) as read through the readMail request. Award
 * mail is claimed with the OK button: OnConfirm sends readMail, applies the returned bonus through
 * MMtool.Bonus, has NoticeController remove the mail, closes this panel, and closes the list too
 * when no mail is left. Hide plays the panel clip backward and then runs OnClose.
 */
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;

public class NoticeItemController : MonoBehaviour
{
    public UIButton buttonOK;
    public UIButton buttonReturn;
    public UIButton buttonClose;
    public UIScrollBar uiScrollBar;
    public UISprite icon;
    public UISprite spriteConfirm;

    public UILabel labelConfirm;
    public UILabel title;
    public UILabel sender;
    public UILabel date;
    public UILabel content;
    public UIScrollView uiScrollView;

    public GameObject body;
    public GameObject AwardInfo;
    public GameObject uiGridObj;
    public GameObject upArrow;
    public GameObject downArrow;
    public GameObject pfbNoticItem;

    public Animation animation;

    public static NoticeItemController mIns;
    private NoticeItemValue noticeItemValue;
    /// <summary>
    /// The list row this mail came from. The server replies update it and hand it to
    /// NoticeController.
    /// </summary>
    private NoticeItemShow noticeItemShow;
    private UIGrid uiGrid;

    void Awake()
    {
        mIns = this;
    }

    void Start()
    {
        uiGrid = uiGridObj.GetComponent<UIGrid>();
        EventDelegate.Add(buttonClose.onClick, OnClose);
        EventDelegate.Add(buttonReturn.onClick, OnClose);
        EventDelegate.Add(buttonOK.onClick, OnConfirm);
        EventDelegate.Add(uiScrollBar.onChange, OnScrollBarChang);
    }

    public void Show(NoticeItemShow _noticeItemShow)
    {
        noticeItemShow = _noticeItemShow;
        noticeItemValue = noticeItemShow.item;
        StartCoroutine(DelayShow());
    }

    private IEnumerator DelayShow()
    {
        InitUI();
        if (noticeItemValue.Type > 0)
        {
            InitNoticeItemShow();
            // Waits briefly after queuing the grid layout, then has the scroll view update its
            // position.
            yield return new WaitForSeconds(0.05f);
            uiScrollView.UpdatePosition();
        }

        yield return new WaitForSeconds(0.5f);
        // Only unread plain mail is marked read automatically. Award mail stays unread until it is
        // claimed.
        if (noticeItemValue.Type < 1 && !noticeItemValue.IsRead)
        {
            ReadNotic();
        }
    }

    private void InitUI()
    {
        ClearChild();
        body.SetActive(true);
        title.text = noticeItemValue.Title;
        sender.text = MLocalization.instance.Get("mailbox_10002") + noticeItemValue.Sender;
        date.text = noticeItemValue.Date;

        // Plain mail hides the OK button, the awards and the arrows, and uses a 560x240 content
        // box. Award mail shows them and uses 560x510.
        if (noticeItemValue.Type < 1)
        {
            buttonOK.gameObject.SetActive(false);
            icon.spriteName = "icon_mail";

            AwardInfo.SetActive(false);
            upArrow.SetActive(false);
            downArrow.SetActive(false);

            content.SetDimensions(560, 240);
        }
        else
        {
            buttonOK.gameObject.SetActive(true);
            icon.spriteName = "icon_resbonus";
            AwardInfo.SetActive(true);
            content.SetDimensions(560, 510);
        }

        // Already read mail gets a disabled OK button and a grey label with a localised caption.
        if (noticeItemValue.IsRead)
        {
            buttonOK.enabled = false;
            spriteConfirm.enabled = false;
            labelConfirm.text = MLocalization.instance.Get("ui_chongzhi_10007");
            labelConfirm.color = Color.grey;
        }
        else
        {
            // Unread plain mail gets the new-mail icon in place of icon_mail.
            if (noticeItemValue.Type < 1)
            {
                icon.spriteName = "icon_newmail";
            }

            buttonOK.enabled = true;
            spriteConfirm.enabled = true;
            labelConfirm.text = MLocalization.instance.Get("mailbox_10005");
            labelConfirm.color = Color.white;
        }

        content.text = noticeItemValue.Content;
    }

    /// <summary>
    /// Cells are added for diamonds, iron, magic and gold when each is positive, then for items
    /// found in dictPropItem, then for roles found in the role list. IDs with no match are skipped.
    /// </summary>
    private void InitNoticeItemShow()
    {
        if (noticeItemValue.DiamondEtc > 0)
        {
            CreatNoticeItemAwardShow("icon_boxgem", noticeItemValue.DiamondEtc);
        }

        if (noticeItemValue.IronEtc > 0)
        {
            CreatNoticeItemAwardShow("icon_boxiron", noticeItemValue.IronEtc);
        }

        if (noticeItemValue.PowerEtc > 0)
        {
            CreatNoticeItemAwardShow("icon_boxmagic", noticeItemValue.PowerEtc);
        }

        if (noticeItemValue.GoldEtc > 0)
        {
            CreatNoticeItemAwardShow("icon_boxgold", noticeItemValue.GoldEtc);
        }

        for (int i = 0; i < noticeItemValue.listPropItemValue.Count; i++)
        {
            string id = noticeItemValue.listPropItemValue[i].ItemID;
            if (LocalData.mIns.dictPropItem.ContainsKey(id))
            {
                CreatNoticeItemAwardShow(LocalData.mIns.dictPropItem[id].Icon, noticeItemValue.listPropItemValue[i].ItemCount);
            }
        }

        for (int i = 0; i < noticeItemValue.listRoleID.Count; i++)
        {
            Role role = LocalData.mIns.role.Find(p => p.RoleID == noticeItemValue.listRoleID[i]);
            if (role != null)
            {
                // Role portraits pass false, so they go on the icon sprite instead of the item
                // sprite.
                CreatNoticeItemAwardShow(role.RoleIconRes, 1, false);
            }
        }

        uiGrid.repositionNow = true;

        uiScrollBar.value = 0;
    }

    private void ClearChild()
    {
        for (int i = 0; i < uiGridObj.transform.childCount; i++)
        {
            uiGridObj.transform.GetChild(i).gameObject.SetActive(false);
            Destroy(uiGridObj.transform.GetChild(i).gameObject);
        }
        uiGridObj.transform.DetachChildren();
    }

    /// <summary>
    /// Defaults to the item sprite, which the resource and item cells use.
    /// </summary>
    private void CreatNoticeItemAwardShow(string icon, int count, bool isReplaceAtlas = true)
    {
        GameObject go = NGUITools.AddChild(uiGridObj, pfbNoticItem);
        go.SetActive(true);
        NoticeItemAwardShow noticItemAward = go.GetComponent<NoticeItemAwardShow>();
        noticItemAward.Init(icon, count, isReplaceAtlas);
    }

    private void ReadNotic()
    {
        // Keeps the row that was open when the request was sent, so the reply updates that row
        // even if another mail has been opened since.
        NoticeItemShow TempNoticeItemShow = noticeItemShow;

        System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
        hashtable.Add("userid", LocalValue.mIns.playerID);
        hashtable.Add("id", noticeItemValue.ID);
        WebServer.mIns.LoadDBCode("res", "readMail", hashtable, delegate(string val)
        {
            var dicParam = JsonReader.Deserialize<System.Collections.Generic.Dictionary<string, object>>(val);
            System.Collections.Generic.Dictionary<string, object> dicMsg = null;

            // Only a "message" object with a msgid other than "200" counts as an error. Any other
            // reply marks the row read and refreshes the badge.
            if (dicParam.ContainsKey("message"))
            {
                dicMsg = dicParam["message"] as System.Collections.Generic.Dictionary<string, object>;
            }
            if (dicMsg != null && dicMsg.ContainsKey("msgid") && !dicMsg["msgid"].ToString().Equals("200"))
            {
                string msgid = dicMsg["msgid"].ToString();
                DialogController.mIns.DialogControllerShow(msgid, null, null);
            }
            else
            {
                TempNoticeItemShow.item.IsRead = true;
                TempNoticeItemShow.UpdateUI();
                NoticeController.mIns.UpdateNewMailCount();
            }
        });
    }

    private void OnClose()
    {
        upArrow.SetActive(false);
        downArrow.SetActive(false);

        body.SetActive(false);
        body.transform.localScale = new Vector3(1, 1, 1);
        AwardInfo.SetActive(false);
        buttonOK.gameObject.SetActive(false);
        ClearChild();
    }

    public void Hide()
    {
        if (body.activeSelf)
        {
            StartCoroutine(AnimationEndHide());
        }
    }

    /// <summary>
    /// Plays "pubPanel" backward from its end, then after a fixed 0.5 seconds runs OnClose to hide
    /// the panel and clear the award grid.
    /// </summary>
    private IEnumerator AnimationEndHide()
    {
        animation["pubPanel"].enabled = false;
        animation["pubPanel"].enabled = true;
        animation["pubPanel"].time = animation["pubPanel"].clip.length;
        animation["pubPanel"].speed = -1;
        animation.Play("pubPanel");
        yield return new WaitForSeconds(0.5f);

        OnClose();
    }

    private void OnScrollBarChang()
    {
        // Plain mail, or fewer than four award cells, hides both arrows.
        if (noticeItemValue.Type < 1 || uiGridObj.transform.childCount < 4)
        {
            upArrow.SetActive(false);
            downArrow.SetActive(false);
            return;
        }

        if (uiScrollBar.value < 0.01f)
        {
            upArrow.SetActive(false);
            downArrow.SetActive(true);
        }
        else if (uiScrollBar.value > 0.99f)
        {
            upArrow.SetActive(true);
            downArrow.SetActive(false);
        }
        else
        {
            upArrow.SetActive(true);
            downArrow.SetActive(true);
        }
    }

    private void OnConfirm()
    {
        NoticeItemShow TempNoticeItemShow = noticeItemShow;

        System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
        hashtable.Add("userid", LocalValue.mIns.playerID);
        hashtable.Add("id", noticeItemValue.ID);
        WebServer.mIns.LoadDBCode("res", "readMail", hashtable, delegate(string val)
        {
            var dic = JsonReader.Deserialize<System.Collections.Generic.Dictionary<string, object>>(val);
            // Here the msgid is read from the "message" object, and a value other than "200" shows
            // a dialog and stops before any bonus is applied.
            System.Collections.Generic.Dictionary<string, object> dicResult = dic["message"] as System.Collections.Generic.Dictionary<string, object>;
            if (dicResult.ContainsKey("msgid"))
            {
                string msgid = dicResult["msgid"].ToString();
                if (!msgid.Equals("200"))
                {
                    DialogController.mIns.DialogControllerShow(msgid, null,null);
                    return;
                }
            }

            // The "bonus" object from the reply is handed to MMtool.Bonus, together with a claim
            // sound.
            System.Collections.Generic.Dictionary<string, object> dictBonusInfo = dic["bonus"] as System.Collections.Generic.Dictionary<string, object>;
            AudioManager.mIns.PlaySound(ESoundName.sound_part015);
            MMtool.Bonus(dictBonusInfo, 0, true);

            buttonOK.enabled = false;
            spriteConfirm.enabled = false;
            labelConfirm.color = Color.grey;
            labelConfirm.text = MLocalization.instance.Get("ui_chongzhi_10007");

            // Removing the mail destroys its list row and refreshes the badge. The list closes too
            // once the last mail is gone.
            NoticeController.mIns.RemoveNoticeItem(TempNoticeItemShow);
            OnClose();
            if (LocalValue.mIns.dictNoticeItemValue.Count < 1)
            {
                NoticeController.mIns.OnClose();
            }
        });

    }
}
