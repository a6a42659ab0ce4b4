/*
 * Declares the small enums that describe how a tween plays: its direction, whether to disable
 * after one direction, which input event starts it, and what to do when the target is disabled.
 */
using UnityEngine;


/// <summary>
/// Direction that the tweener should go (if play style requires it).
/// </summary>

namespace AnimationOrTween
{
    public enum Direction
    {
        /// <summary>
        /// The signed values let Reverse and Forward mirror each other, with Toggle at 0 between
        /// them.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// Behavior when the play style is set to something other than 'once'.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The sign matches Direction, so -1 pairs with Reverse and 1 pairs with Forward.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// Some built-in triggers.
    /// </summary>

    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    };

    /// <summary>
    /// What to do if the target game object happens to be disabled.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is 0, which makes it the default value.
        /// </summary>
        DoNothing,
        EnableThenPlay,
    }

}
