/*
 * Holds a slider and an icon reference and has no behaviour.
 */
using UnityEngine;

public class ProduceTimer : MonoBehaviour {
    public UISlider uislider;
    public UISprite icon;

}
