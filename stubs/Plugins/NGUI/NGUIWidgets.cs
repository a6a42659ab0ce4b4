// Stand-in for the NGUI plug-in (Tasharen): UIRect, UIWidget, sprites, labels, textures, UIPanel,
// UIDrawCall, UIRoot, UIAtlas and the inert helpers (UIAnchor, UIPlayAnimation, SpringPosition).
// Widgets keep their state (text, sprite, colour, size, depth, pivot); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	Transform mTrans;

	public Transform cachedTransform
	{
		get { if (mTrans == null) mTrans = transform; return mTrans; }
	}

	public abstract float alpha { get; set; }

	/// <summary>Called each frame by the engine, and by the game to refresh a widget at once.</summary>
	public void Update() { OnUpdate(); }

	protected virtual void OnUpdate() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public bool isDirty;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; isDirty = true; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; isDirty = true; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; isDirty = true; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; isDirty = true; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; isDirty = true; }
	}

	/// <summary>0-1 place of the pivot inside the widget (0,0 bottom-left).</summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft) ? 0f :
				(mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) ? 1f : 0.5f;
			float y = (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) ? 0f :
				(mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight) ? 1f : 0.5f;
			return new Vector2(x, y);
		}
	}

	/// <summary>The widget's rectangle in its own space: left, bottom, right, top.</summary>
	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public virtual Texture mainTexture { get; set; }

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>No art here: a widget's native size is the size it had at its first call.</summary>
	public virtual void MakePixelPerfect()
	{
		if (mNativeWidth == 0) { mNativeWidth = mWidth; mNativeHeight = mHeight; }
		mWidth = mNativeWidth;
		mHeight = mNativeHeight;
	}

	int mNativeWidth, mNativeHeight;

	public void SetDirty() { isDirty = true; }
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	public enum Flip { Nothing, Horizontally, Vertically, Both }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected float mFillAmount = 1f;

	public Type type
	{
		get { return mType; }
		set { mType = value; isDirty = true; }
	}

	public Flip flip
	{
		get { return mFlip; }
		set { mFlip = value; isDirty = true; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); isDirty = true; }
	}
}

public class UIAtlas : MonoBehaviour
{
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; isDirty = true; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; isDirty = true; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; isDirty = true; }
	}

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; isDirty = true; }
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] string mText = "";
	[SerializeField] Effect mEffectStyle = Effect.None;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; isDirty = true; }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { mEffectStyle = value; isDirty = true; }
	}
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
	public enum RenderQueue { Automatic, StartAt, Explicit }

	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>Called when the clip offset changes (a scroll view moved its content).</summary>
	public OnClippingMoved onClipMove;

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>Clip rectangle: centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset.x == value.x && mClipOffset.y == value.y) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	/// <summary>The clip region moved by the clip offset.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>Offset that brings the given bounds (in the panel's space) inside the clip region.</summary>
	public virtual Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x; minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x; maxArea.y -= mClipSoftness.y;
		}
		Vector2 offset = NGUIMath.ConstrainRect(min, max, minArea, maxArea);
		return new Vector3(offset.x, offset.y, 0f);
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

/// <summary>Keeps a widget at a screen side; nothing to do without a screen.</summary>
public class UIAnchor : MonoBehaviour
{
}

/// <summary>Plays an animation on click; inert here.</summary>
public class UIPlayAnimation : MonoBehaviour
{
}

/// <summary>Moves the object toward a target position; the game only switches it off or removes it.</summary>
public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
}
