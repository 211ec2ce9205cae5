// Stand-in for 2D Toolkit (tk2d), including the members the game's own modified copy added:
// sprites, sliced sprites, text meshes, sprite animators and the UI items, text inputs and
// scrollable areas. Values are kept; nothing is drawn.
using UnityEngine;

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForTk2dCamera() { return new tk2dSpriteCollectionSize(); }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	// A property, so that HOTween can tween it by the name "color".
	public Color color { get; set; } = Color.white;
	public int SortingOrder { get; set; }
	public Vector3 scale { get; set; } = Vector3.one;

	// Makes a new object carrying a sprite of type T made from the texture.
	public static GameObject CreateFromTexture<T>(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) where T : tk2dBaseSprite
	{
		GameObject go = new GameObject("SpriteFromTexture");
		go.AddComponent<T>();
		return go;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	public string spriteName { get; private set; }

	public void SetSprite(string name) { spriteName = name; }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
	public Anchor anchor { get; set; }
	public float borderLeft, borderBottom, borderRight, borderTop;

	public void SetBorder(float left, float bottom, float right, float top)
	{
		borderLeft = left; borderBottom = bottom; borderRight = right; borderTop = top;
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	// Without the font, every glyph is estimated at one width and every line at one height.
	const float CharWidth = 20f, LineHeight = 40f;

	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public int SortingOrder { get; set; }

	// Applies the pending changes to the mesh; there is no mesh here.
	public void Commit() { }

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Bounds(Vector3.zero, new Vector3(longest * CharWidth, lines.Length * LineHeight, 0));
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	// The clip last played (null: the default clip), its frame, and whether it plays.
	public string CurrentClip { get; private set; }
	public int CurrentFrame { get; private set; }
	public bool Playing { get; private set; }

	public void Play() { PlayFromFrame(0); }
	public void Play(string name) { CurrentClip = name; PlayFromFrame(0); }
	public void PlayFromFrame(int frame) { CurrentFrame = frame; Playing = true; }
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// The host's click: it lands only while the item is shown and its collider is on.
	public void SimulateClick()
	{
		if (!gameObject.activeInHierarchy) return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null && box.enabled && sendMessageTarget != null && SendMessageOnClickMethodName != "")
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	public GameObject SendMessageTarget;
	public string SendMessageOnTextChangeMethodName = "";
	string text = "";

	public string Text
	{
		get { return text; }
		set
		{
			text = value;
			if (SendMessageTarget != null && SendMessageOnTextChangeMethodName != "")
				SendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, this);
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	public float VisibleAreaLength { get; set; }
	public float ContentLength { get; set; }
	public bool canScroll = true;
	public float swipeCurrVelocity, snapBackVelocity;
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}

	public void SetScrollPercentWithoutEvent(float percent) { Value = percent; }

	// The content reaches as far as its farthest child along the scroll axis, plus the padding
	// `length` (the game's lists pass 20 in most places, so that is the default).
	public void CalculateContentLength(float length = 20f)
	{
		float end = 0;
		if (contentContainer != null)
			foreach (Transform child in contentContainer.transform)
				end = Mathf.Max(end, scrollAxes == Axes.XAxis ? child.localPosition.x : -child.localPosition.y);
		ContentLength = end + length;
	}
}
