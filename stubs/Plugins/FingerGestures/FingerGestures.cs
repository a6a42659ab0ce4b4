// Stand-in for FingerGestures (the touch gesture library): gestures (Gesture, ContinuousGesture,
// DragGesture, PinchGesture, TapGesture), recognizers (DragRecognizer, PinchRecognizer, TapRecognizer)
// and the float.Centimeters() distance extension.
// There is no touch screen: the host fires a gesture through a recognizer on the object whose
// scripts handle it, e.g. GetComponent<DragRecognizer>().Fire(ContinuousGesturePhase.Updated, pos,
// delta) or GetComponent<PinchRecognizer>().Fire(phase, pos, delta) or TapRecognizer.Fire(pos,
// selection). The recognizer fills the gesture and sends it by SendMessage to its GameObject under
// its message name (OnDrag, OnPinch, OnTap), as FingerGestures does.
using UnityEngine;

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended,
}

public abstract class Gesture
{
	public GestureRecognizer Recognizer;
	public float StartTime;
	public Vector2 StartPosition;
	public Vector2 Position;

	/// <summary>The object under the finger when the gesture began (null when none).</summary>
	public GameObject Selection;
}

public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase = ContinuousGesturePhase.None;
}

public class DragGesture : ContinuousGesture
{
	/// <summary>Finger travel since the last update, in pixels.</summary>
	public Vector2 DeltaMove;

	/// <summary>Finger travel since the start, in pixels.</summary>
	public Vector2 TotalMove;
}

public class PinchGesture : ContinuousGesture
{
	/// <summary>Change of the gap between the two fingers since the last update, in pixels (positive: apart).</summary>
	public float Delta;

	/// <summary>Gap between the two fingers, in pixels.</summary>
	public float Gap;
}

public class TapGesture : Gesture
{
	public int Taps = 1;
}

public static class FingerGesturesDistance
{
	/// <summary>Screen density used to turn pixels into centimetres.</summary>
	public static float ScreenDpi = 160f;

	/// <summary>A pixel distance in centimetres.</summary>
	public static float Centimeters(this float pixels)
	{
		return pixels / ScreenDpi * 2.54f;
	}
}

public abstract class GestureRecognizer : MonoBehaviour
{
	/// <summary>Name of the message the gesture is sent under (the recognizer's default when empty).</summary>
	public string EventMessageName;

	protected abstract string DefaultMessageName { get; }

	/// <summary>Sends the gesture to the scripts on this object.</summary>
	protected void Send(Gesture gesture)
	{
		gesture.Recognizer = this;
		if (!enabled) return;
		string message = string.IsNullOrEmpty(EventMessageName) ? DefaultMessageName : EventMessageName;
		transform.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
	}
}

public class DragRecognizer : GestureRecognizer
{
	DragGesture mGesture;

	protected override string DefaultMessageName { get { return "OnDrag"; } }

	/// <summary>The gesture under way (or last ended).</summary>
	public DragGesture Gesture { get { return mGesture; } }

	/// <summary>A drag step at the screen position that moved by deltaMove; Started begins a new gesture.</summary>
	public DragGesture Fire(ContinuousGesturePhase phase, Vector2 position, Vector2 deltaMove, GameObject selection = null)
	{
		if (phase == ContinuousGesturePhase.Started || mGesture == null)
		{
			mGesture = new DragGesture();
			mGesture.StartPosition = position - deltaMove;
			mGesture.StartTime = Time.time;
			mGesture.Selection = selection;
		}
		mGesture.Phase = phase;
		mGesture.Position = position;
		mGesture.DeltaMove = deltaMove;
		mGesture.TotalMove = position - mGesture.StartPosition;
		Send(mGesture);
		return mGesture;
	}
}

public class PinchRecognizer : GestureRecognizer
{
	PinchGesture mGesture;

	protected override string DefaultMessageName { get { return "OnPinch"; } }

	public PinchGesture Gesture { get { return mGesture; } }

	/// <summary>A pinch step centred at the screen position whose finger gap changed by delta.</summary>
	public PinchGesture Fire(ContinuousGesturePhase phase, Vector2 position, float delta, GameObject selection = null)
	{
		if (phase == ContinuousGesturePhase.Started || mGesture == null)
		{
			mGesture = new PinchGesture();
			mGesture.StartPosition = position;
			mGesture.StartTime = Time.time;
			mGesture.Selection = selection;
			mGesture.Gap = 0f;
		}
		mGesture.Phase = phase;
		mGesture.Position = position;
		mGesture.Delta = delta;
		mGesture.Gap += delta;
		Send(mGesture);
		return mGesture;
	}
}

public class TapRecognizer : GestureRecognizer
{
	protected override string DefaultMessageName { get { return "OnTap"; } }

	/// <summary>A tap at the screen position on the selected object (null for none).</summary>
	public TapGesture Fire(Vector2 position, GameObject selection = null)
	{
		TapGesture gesture = new TapGesture();
		gesture.StartPosition = position;
		gesture.Position = position;
		gesture.StartTime = Time.time;
		gesture.Selection = selection;
		Send(gesture);
		return gesture;
	}
}
