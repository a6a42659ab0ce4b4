/*
 * Returns a panel's visible rectangle in its local space: centered on clipOffset plus
 * baseClipRegion when clipping, otherwise at zero, and sized from the view.
 */
using UnityEngine;

public static class UIPanelTextend
{
    public static Bounds ClipBounds(this UIPanel self)
    {
        var useClipping = (self.clipping != UIDrawCall.Clipping.None);
        var clipOffset = useClipping ?
            new Vector3(self.clipOffset.x + self.baseClipRegion.x, self.clipOffset.y + self.baseClipRegion.y)
            : Vector3.zero;
        var viewSize = self.GetViewSize();
        // Soft clipping removes the softness border on both sides: a 400-wide view with softness 8
        // gives a 384-wide box.
        if (self.clipping == UIDrawCall.Clipping.SoftClip)
        {
            viewSize.x -= self.clipSoftness.x * 2f;
            viewSize.y -= self.clipSoftness.y * 2f;
        }
        return new Bounds(new Vector2(clipOffset.x, clipOffset.y), viewSize);
    }
}
