/*
 * One selectable recipe icon in SmithyManage's list; turning its toggle on passes its recipe to
 * UpdateRecipe.
 */
using UnityEngine;

public class RecipeItem : MonoBehaviour {
    public SmithyManage smithyManage;
    public UISprite icon;
    public UISprite hightLight;
    public UIToggle toggle;
    private OperateRecipe operateRecipe;

    public void Init(OperateRecipe orpe){
        operateRecipe = orpe;
        EventDelegate.Add(toggle.onChange, Toggle);
            icon.spriteName = orpe.ProductIcon;
            gameObject.SetActive (true);

    }

    /// <summary>
    /// Placeholder entry with no recipe and no change handler, so it never changes the selection.
    /// </summary>
    public void Init(){
        operateRecipe = null;
        icon.spriteName = "icon_unknown";
        gameObject.SetActive (true);
    }

    /// <summary>
    /// Disabling the entry destroys it.
    /// </summary>
    public void OnDisable(){
        Destroy (gameObject);
    }

    public void Toggle(){
        if (toggle.value &&operateRecipe!=null) {
            smithyManage.UpdateRecipe(operateRecipe);
        }
    }

}
