// Stand-in for FingerGestures: the gesture recognizers and finger event detectors, the screen
// raycaster, the gesture and event objects, and the host's way of delivering a tap, a drag or a
// long press at an object. Each recognizer or detector sends its message (OnDrag, OnTap,
// OnLongPress, OnFingerUp, OnFingerDown) to its own object.
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended }

public class Gesture
{
	public GameObject Selection;
	public Vector2 Position;
	public GestureRecognitionState State;
}

public class DragGesture : Gesture
{
	public ContinuousGesturePhase Phase;
	public Vector2 DeltaMove, TotalMove;
}

public class TapGesture : Gesture
{
}

public class LongPressGesture : Gesture
{
}

public class FingerEvent
{
	public GameObject Selection;
	public Vector2 Position;
}

public class FingerUpEvent : FingerEvent
{
}

public class FingerDownEvent : FingerEvent
{
}

public class ScreenRaycaster : MonoBehaviour
{
	public Camera[] Cameras;
}

public class DragRecognizer : MonoBehaviour
{
	// The game's own resting value (it puts it back to 0.15 after raising it).
	public float MoveTolerance = 0.15f;
}

public class TapRecognizer : MonoBehaviour
{
}

public class LongPressRecognizer : MonoBehaviour
{
}

public class FingerUpDetector : MonoBehaviour
{
}

public class FingerDownDetector : MonoBehaviour
{
}

public static class FingerGestures
{
	public enum SwipeDirection { Right, UpperRightDiagonal, Up, UpperLeftDiagonal, Left, LowerLeftDiagonal, Down, LowerRightDiagonal }

	// Updated messages a drag sends between its Started and Ended.
	const int DragSteps = 5;

	// The nearest of the eight directions, in 45 degree sectors counted from Right.
	public static SwipeDirection GetSwipeDirection(Vector2 dir)
	{
		double degrees = System.Math.Atan2(dir.y, dir.x) * 180 / System.Math.PI;
		return (SwipeDirection)((int)System.Math.Round((degrees + 360) / 45) % 8);
	}

	public static void SimulateTap(GameObject target)
	{
		Vector2 at = target.transform.position;
		Send<FingerDownDetector>("OnFingerDown", new FingerDownEvent { Selection = Hit(target), Position = at });
		Engine.Step();
		Send<FingerUpDetector>("OnFingerUp", new FingerUpEvent { Selection = Hit(target), Position = at });
		Engine.Step();
		Send<TapRecognizer>("OnTap", new TapGesture { Selection = Hit(target), Position = at, State = GestureRecognitionState.Ended });
	}

	// While the finger moves, the object it started on (which follows it) stays the selection;
	// at the end the raycast finds the object it was dropped on.
	public static void SimulateDrag(GameObject from, GameObject to)
	{
		Vector2 start = from.transform.position, end = to.transform.position, last = start;
		Send<FingerDownDetector>("OnFingerDown", new FingerDownEvent { Selection = Hit(from), Position = start });
		Engine.Step();
		Send<DragRecognizer>("OnDrag", new DragGesture { Selection = Hit(from), Position = start, State = GestureRecognitionState.Started, Phase = ContinuousGesturePhase.Started });
		for (int i = 1; i <= DragSteps; i++)
		{
			Engine.Step();
			Vector2 at = Vector2.Lerp(start, end, (float)i / DragSteps);
			Send<DragRecognizer>("OnDrag", new DragGesture { Selection = Hit(from), Position = at, State = GestureRecognitionState.InProgress, Phase = ContinuousGesturePhase.Updated, DeltaMove = at - last, TotalMove = at - start });
			last = at;
		}
		Engine.Step();
		Send<DragRecognizer>("OnDrag", new DragGesture { Selection = Hit(to), Position = end, State = GestureRecognitionState.Ended, Phase = ContinuousGesturePhase.Ended, TotalMove = end - start });
		Engine.Step();
		Send<FingerUpDetector>("OnFingerUp", new FingerUpEvent { Selection = Hit(to), Position = end });
	}

	// The finger stays down on the object until SimulateFingerUp.
	public static void SimulateLongPress(GameObject target)
	{
		Vector2 at = target.transform.position;
		Send<FingerDownDetector>("OnFingerDown", new FingerDownEvent { Selection = Hit(target), Position = at });
		Engine.Step();
		Send<LongPressRecognizer>("OnLongPress", new LongPressGesture { Selection = Hit(target), Position = at, State = GestureRecognitionState.Ended });
	}

	public static void SimulateFingerUp(GameObject target)
	{
		Send<FingerUpDetector>("OnFingerUp", new FingerUpEvent { Selection = target ? Hit(target) : null, Position = target ? (Vector2)target.transform.position : Vector2.zero });
	}

	// What the raycaster would hit at the object: the object itself while it is shown and its
	// collider is on.
	static GameObject Hit(GameObject target)
	{
		if (!target.activeInHierarchy) return null;
		BoxCollider box = target.GetComponent<BoxCollider>();
		return box != null && box.enabled ? target : null;
	}

	static void Send<T>(string message, object value) where T : MonoBehaviour
	{
		foreach (T sender in Object.FindObjectsOfType<T>())
			if (sender.enabled && sender.gameObject.activeInHierarchy)
				sender.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}
}
