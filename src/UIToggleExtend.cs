/*
 * Sets a toggle's state after allowing none, so a grouped toggle can be switched off directly.
 */
using UnityEngine;

public static class UIToggleExtend
{
    public static void ForceSet(this UIToggle self, bool state)
    {
        self.optionCanBeNone = true;
        self.value = state;
    }
}
