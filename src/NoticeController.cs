/*
 * Runs the mailbox list panel. Start wires the buttons, refreshes the unread badge, and opens the
 * list one second after start on the first login of the day if the game is at Home in the free
 * guide state with unread mail. Show plays the panel animation, clears the grid and, after 0.3
 * seconds, builds one row for each entry in LocalValue's notice dictionary. NoticeItemController
 * calls RemoveNoticeItem and UpdateNewMailCount to keep the list and badge in step. The scroll
 * arrows follow the scroll bar position.
 */
using UnityEngine;
using System.Collections;

public class NoticeController : MonoBehaviour
{
    public UIButton buttonClose;
    public UIButton buttonOnShow;
    public UIScrollBar uiScrollBar;
    public GameObject body;
    public GameObject uiGridObj;
    public GameObject upArrow;
    public GameObject downArrow;
    public GameObject pfbNoticItem;
    public GameObject blackBackground;
    public UISprite newMail;
    public UISprite noMail;

    public UILabel newMailCountTxt;

    public Animation animation;

    public static NoticeController mIns;

    private UIGrid uiGrid;
    private PropItemValue curPropItemValue;
    /// <summary>
    /// Written by GetNewMailCount as a side effect and read by UpdateNewMailCount for the badge
    /// text.
    /// </summary>
    private int newMailCount;

    void Awake()
    {
        mIns = this;
    }

    void Start()
    {
        uiGrid = uiGridObj.GetComponent<UIGrid>();
        EventDelegate.Add(buttonClose.onClick, OnClose);
        EventDelegate.Add(buttonOnShow.onClick, Show);
        EventDelegate.Add(uiScrollBar.onChange, OnScrollBarChang);

        UpdateNewMailCount();
        if (LocalValue.mIns.firstLoginToday && LocalValue.mIns.guideState == GuideState.Free && LocalValue.mIns.gameState == GameState.Home && GetNewMailCount() > 0)
        {
            StartCoroutine(ShowAfterStarted());
        }
    }

    /// <summary>
    /// With unread mail, shows the count and the new-mail sprite. Otherwise shows only the no-mail
    /// sprite.
    /// </summary>
    public void UpdateNewMailCount()
    {
        if (GetNewMailCount() > 0)
        {
            newMailCountTxt.enabled = true;
            newMail.enabled = true;
            noMail.enabled = false;

            newMailCountTxt.text = newMailCount.ToString();
        }
        else
        {
            newMailCountTxt.enabled = false;
            newMail.enabled = false;
            noMail.enabled = true;
        }
    }

    /// <summary>
    /// Counts the entries whose IsRead is false, stores the count in newMailCount and returns it.
    /// </summary>
    private int GetNewMailCount()
    {
        newMailCount = 0;
        foreach (var v in LocalValue.mIns.dictNoticeItemValue)
        {
            if (!v.Value.IsRead)
            {
                newMailCount++;
            }
        }

        return newMailCount;
    }

    private IEnumerator ShowAfterStarted()
    {
        yield return new WaitForSeconds(1.0f);
        Show();
    }

    public void Show()
    {
        UpdateNewMailCount();
        ClearChild();
        body.SetActive(true);
        blackBackground.SetActive(true);

        animation["pubPanel"].speed = 1;
        animation.Play("pubPanel");

        StartCoroutine(DelayShow());
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so each child is deactivated first.
    /// DetachChildren then empties the transform, so childCount is zero right away.
    /// </summary>
    private void ClearChild()
    {
        for (int i = 0; i < uiGridObj.transform.childCount; i++)
        {
            uiGridObj.transform.GetChild(i).gameObject.SetActive(false);
            Destroy(uiGridObj.transform.GetChild(i).gameObject);
        }
        uiGridObj.transform.DetachChildren();
    }

    private IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(0.3f);
        InitNoticeItemShow();
    }

    /// <summary>
    /// Rows appear in the dictionary's enumeration order. A row without a NoticeItemShow component
    /// is added but not initialised.
    /// </summary>
    private void InitNoticeItemShow()
    {
        foreach (var v in LocalValue.mIns.dictNoticeItemValue)
        {
            GameObject go = NGUITools.AddChild(uiGridObj, pfbNoticItem);
            go.SetActive(true);
            NoticeItemShow noticItem = go.GetComponent<NoticeItemShow>();

            if (noticItem != null)
            {
                noticItem.Init(v.Value);
            }
        }

        // Asks UIGrid to lay out the new rows and scrolls back to the top.
        uiGrid.repositionNow = true;

        uiScrollBar.value = 0;
    }

    public void OnClose()
    {
        animation["pubPanel"].time = animation["pubPanel"].clip.length;
        animation["pubPanel"].speed = -1;
        animation.Play("pubPanel");
        NoticeItemController.mIns.Hide();
        // Hides after a fixed 0.3 seconds rather than the clip length, and also closes any open
        // mail detail panel.
        Invoke("AnimationEndHide", 0.3f);
    }

    public void AnimationEndHide()
    {
        body.SetActive(false);
        blackBackground.SetActive(false);
        ClearChild();
        UpdateNewMailCount();
    }

    private void OnScrollBarChang()
    {
        // With fewer than five rows, both arrows are hidden.
        if (uiGridObj.transform.childCount < 5)
        {
            upArrow.SetActive(false);
            downArrow.SetActive(false);
            return;
        }

        // The ends are matched with a 0.01 tolerance. For example, 0.005 shows only the down
        // arrow, 0.995 shows only the up arrow, and 0.5 shows both.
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

    /// <summary>
    /// Drops the mail from local data by its ID, destroys its row, re-lays out the grid from the
    /// top and refreshes the badge.
    /// </summary>
    public void RemoveNoticeItem(NoticeItemShow _noticeItemShow)
    {
        LocalValue.mIns.dictNoticeItemValue.Remove(_noticeItemShow.item.ID);
        DestroyObject(_noticeItemShow.gameObject);

        uiGrid.repositionNow = true;
        uiScrollBar.value = 0;

        UpdateNewMailCount();
    }
}
