/*
 * Singleton detail panel whose Show fills the title and description from localization and loads
 * the icon from Resources under "MissionTexture/"; a null mission leaves everything unchanged.
 */
using UnityEngine;

public class MissionDetailController : MonoBehaviour {
    public static MissionDetailController mIns;
    public UILabel labelTitle;
    public UILabel labelDescript;
    public UITexture texture;

    void Awake() {
        mIns = this;
    }

    public void Show(Mission mv = null) {
        if (mv != null) {
            labelTitle.text = MLocalization.instance.Get(mv.Tutorial);
            labelDescript.text = MLocalization.instance.Get(mv.TutorialDes);
            texture.mainTexture = Resources.Load("MissionTexture/" + mv.TutorialIcon) as Texture;
        }
    }

}
