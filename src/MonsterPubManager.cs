/*
 * Fills the monster pub grid with one item per stored monster, pads it to 15 slots with empty
 * items, and keeps a background grid sized and scrolled along with it. Show also clears the pool
 * building's new-monster state, updates the population label and hides the detail grid. inPub is
 * set true on Show and only RealHide sets it back to false.
 */
using UnityEngine;

public class MonsterPubManager : BaseAnimation
{
    public static MonsterPubManager mIns = null;        //单例
    public UIPanel uiPanel;
    public GameObject grid;
    public GameObject item;                             //预制item图标
    public UILabel population;
    public GameObject itemBack;
    public UIGrid itemBackGrid;
    
 
    private UIGrid uiGrid;
    [HideInInspector]
    public bool inPub = false;       //在怪物市场打开详细情况

    public void Show()
    {
        // The clip listener and sort toggles are set up only on the first Show, so later Shows do
        // not add the clip handler again.
        if (mIns == null)
        {
            mIns = this;

            uiPanel.onClipMove += MoveBackItem;
            uiGrid = grid.GetComponent<UIGrid>();    
			InitSortToggle(ref uiGrid);		
        }

        BuildComponent bc = BuildComponent.BuildComponentList.Find(p => p.mBuildingInfo.BuildingType == BuildType.MosterPool);
        // Only the first building of type MosterPool is used.
        bc.NewMonsterKnow();

        SumMonsterItemNum();

        //初始化grid
        int storageMonsterCount = LocalValue.mIns.monsterStorage.Count;
        BuildingInfo[] storageMonster = LocalValue.mIns.monsterStorage.ToArray();
        for (int i = 0; i < storageMonsterCount; i++)
        {
            GameObject o = NGUITools.AddChild(grid, item);
            o.GetComponent<MonsterPubItem>().Init(ref storageMonster[i]);    //初始化item
        }
        //不够15格则补空格
        if (storageMonsterCount < 15)
        {
            for (int i = storageMonsterCount; i < 15; i++)
            {
                GameObject o = NGUITools.AddChild(grid, item);
                o.GetComponent<MonsterPubItem>().Init();
            }
        }

        ItemBack();

        CompDetailGridContoller.mIns.Hide();
        inPub = true;

        ShowActive();
    }

    void ItemBack()
    {
        // One background row per five grid items plus 8 extra, rounded up, and only the missing
        // rows are added. E.g. 17 items: ceil(3.4 + 8) = 12.
        int count = Mathf.CeilToInt(uiGrid.transform.childCount / 5.0f + 8);
        for (int i = itemBackGrid.transform.childCount; i < count; i++)
        {
            GameObject o = NGUITools.AddChild(itemBackGrid.gameObject, itemBack);
            // The flip alternates by index so neighbouring rows are mirrored.
            o.GetComponent<UISprite>().flip = (UISprite.Flip)(i % 2);
            o.SetActive(true);
        }
        itemBackGrid.GetComponent<UIGrid>().repositionNow = true;
    
    }

    public void Hide()
    {
        BuildComponent bc = BuildComponent.BuildComponentList.Find(p => p.mBuildingInfo.BuildingType == BuildType.MosterPool);
        CompDetailGridContoller.mIns.RoundButtonReOpen(ref bc);

        ShowInactive();
    }

    public void HideNotShowGrid()
    {
        this.gameObject.SetActive(false);
    }

    public void SumMonsterItemNum()
    {
        int usedCount = LocalValue.mIns.monsterStorage.Count;
        // Capacity comes from the dungeonCore entry for the heart building's level, at index level
        // minus one; level 1 reads entry 0.
        DungeonCore dc = LocalData.mIns.dungeonCore[LocalValue.mIns.heartBuilding.BuildingLevel-1];
        population.text = usedCount.ToString() + "/" + dc.MonsterStorage;
    }

    public void RealHide()
    {
        inPub = false;
        Hide();
    }

    public void MoveBackItem(UIPanel panel)
    {
        // Keeps the background under the scrolled items: x follows the clip offset and y moves
        // opposite to it, starting from 645.
        itemBackGrid.transform.localPosition = new Vector3( panel.clipOffset.x, 645-panel.clipOffset.y,0);
    }
}
