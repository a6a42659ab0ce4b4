/*
 * Shows one award cell: an icon name on one of two sprites, chosen by isReplaceAtlas with the
 * other sprite hidden, plus the count text.
 */
using UnityEngine;

public class NoticeItemAwardShow : MonoBehaviour
{
    public UISprite icon;
    public UISprite iconItem;
    public UILabel  count;
    
    /// <summary>
    /// When isReplaceAtlas is true, the icon goes on iconItem; otherwise it goes on icon.
    /// MakePixelPerfect resizes the visible sprite to its source size.
    /// </summary>
    public void Init(string _icon, int _count, bool isReplaceAtlas = false)
    {
        if (isReplaceAtlas)
        {
            iconItem.enabled = true;
            iconItem.spriteName = _icon;
            icon.enabled = false;

            iconItem.MakePixelPerfect();
        }
        else
        {
            icon.enabled = true;
            icon.spriteName = _icon;
            iconItem.enabled = false;

            icon.MakePixelPerfect();
        }
        count.text = _count.ToString();
    }
}
