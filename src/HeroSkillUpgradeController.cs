/*
 * The hero skill-upgrade panel, the sibling of HeroEvolutionController: a storage grid of heroes
 * and a one-place team grid where the hero to upgrade is dropped (HeroItem moves the items between
 * them). A hero in the team grid selects it.
 */
using UnityEngine;

public class HeroSkillUpgradeController : MonoBehaviour
{
    const int maxVisibleCountPerLine = 5;

    public static HeroSkillUpgradeController mIns;
    public GameObject body;
    public Transform heroDragDropRoot;
    public GameObject storageGrid;
    public GameObject teamGrid;

    public UIScrollView scrollView;

    public bool isSelected;

    void Awake()
    {
        mIns = this;
    }

    public void Hide()
    {
        body.SetActive(false);
    }

    public void UpdateSkillUpgradeState()
    {
        HeroItem hiTeam = teamGrid.GetComponentInChildren<HeroItem>();

        if (hiTeam != null && hiTeam.rv == null)
        {
            isSelected = false;
        }

        if (hiTeam != null && hiTeam.rv != null)
        {
            isSelected = true;
        }
    }

    public void UpdateDragScrollViewState()
    {
        UIDragScrollView[] uiDSVs = storageGrid.GetComponentsInChildren<UIDragScrollView>();
        if (uiDSVs != null)
        {
            for (int i = 0; i < uiDSVs.Length; i++)
            {
                uiDSVs[i].enabled = uiDSVs.Length > maxVisibleCountPerLine ? true : false;
            }
        }
    }

    public void ResetGrid()
    {
        storageGrid.GetComponent<UIGrid>().repositionNow = true;
        teamGrid.GetComponent<UIGrid>().repositionNow = true;
    }
}
