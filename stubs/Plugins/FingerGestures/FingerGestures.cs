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

/// <summary>A recognizer of a gesture that goes on over several steps (drag, pinch).</summary>
public abstract class ContinuousGestureRecognizer<T> : GestureRecognizer where T : ContinuousGesture, new()
{
	T mGesture;

	/// <summary>The gesture under way (or last ended).</summary>
	public T Gesture { get { return mGesture; } }

	/// <summary>One step at the screen position: Started (or the first step) begins a new gesture at startPosition.</summary>
	protected T Step(ContinuousGesturePhase phase, Vector2 position, Vector2 startPosition, GameObject selection)
	{
		if (phase == ContinuousGesturePhase.Started || mGesture == null)
		{
			mGesture = new T();
			mGesture.StartPosition = startPosition;
			mGesture.StartTime = Time.time;
			mGesture.Selection = selection;
		}
		mGesture.Phase = phase;
		mGesture.Position = position;
		return mGesture;
	}
}

public class DragRecognizer : ContinuousGestureRecognizer<DragGesture>
{
	protected override string DefaultMessageName { get { return "OnDrag"; } }

	/// <summary>A drag step at the screen position that moved by deltaMove; Started begins a new gesture.</summary>
	public DragGesture Fire(ContinuousGesturePhase phase, Vector2 position, Vector2 deltaMove, GameObject selection = null)
	{
		DragGesture gesture = Step(phase, position, position - deltaMove, selection);
		gesture.DeltaMove = deltaMove;
		gesture.TotalMove = position - gesture.StartPosition;
		Send(gesture);
		return gesture;
	}
}

public class PinchRecognizer : ContinuousGestureRecognizer<PinchGesture>
{
	protected override string DefaultMessageName { get { return "OnPinch"; } }

	/// <summary>A pinch step centred at the screen position whose finger gap changed by delta.</summary>
	public PinchGesture Fire(ContinuousGesturePhase phase, Vector2 position, float delta, GameObject selection = null)
	{
		PinchGesture gesture = Step(phase, position, position, selection);
		gesture.Delta = delta;
		gesture.Gap += delta;
		Send(gesture);
		return gesture;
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
