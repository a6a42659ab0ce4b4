/*
 * Each time this object is enabled, it asks baseAnimation to run SetCurrentSelection by message.
 */
using UnityEngine;

public class SendBaseAnimationMessage : MonoBehaviour {

    public BaseAnimation baseAnimation;
    public void OnEnable()
    {
        baseAnimation.SendMessage("SetCurrentSelection");
    }
}
