using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The builder tutorial's bubble (prefab "builderTutorialBubble": a sliced sprite with the children
/// "text" and "shadow"). builderController instantiates it under "UI", fills it through
/// CreateTutorialBubble and fades it out itself.
/// </summary>
public class tutorialBubbleController : MonoBehaviour {

	/// <summary>
	/// Sizes the bubble and its shadow to fit the text, then fades and drops it in over 0.5 s at
	/// (xPos, yPos), like gameController's own tutorial bubble.
	/// </summary>
	public void CreateTutorialBubble(string text, float xPos, float yPos) {

		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

		tk2dTextMesh textMesh = gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>();
		tk2dSlicedSprite bubbleSprite = gameObject.GetComponent<tk2dSlicedSprite>();
		tk2dSlicedSprite shadowSprite = gameObject.transform.FindChild("shadow").GetComponent<tk2dSlicedSprite>();

		textMesh.text = text;
		textMesh.Commit();
		Bounds bounds = textMesh.GetEstimatedMeshBoundsForString(text);

		// The bubble is 110 units larger than the text on each axis, 55 per side, and the shadow
		// has the bubble's size.
		bubbleSprite.dimensions = new Vector2((bounds.extents.x * 2) + 110, (bounds.extents.y * 2) + 110);
		shadowSprite.dimensions = bubbleSprite.dimensions;
		// Puts the text's left edge 15 units right of the centred span, keeping the current y and
		// z.
		textMesh.gameObject.transform.localPosition = new Vector3(-bounds.extents.x + 15, textMesh.gameObject.transform.localPosition.y, textMesh.gameObject.transform.localPosition.z);

		// Starts 40 units higher and fully transparent; the bounce lands it exactly at (xPos, yPos)
		// while the fades bring the alpha up to 1.
		gameObject.transform.localPosition = new Vector3(xPos, yPos + 40, 0);

		bubbleSprite.color = new Color(bubbleSprite.color.r, bubbleSprite.color.g, bubbleSprite.color.b, 0f);
		shadowSprite.color = new Color(shadowSprite.color.r, shadowSprite.color.g, shadowSprite.color.b, 0f);
		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0f);

		iTween.MoveTo(gameObject, iTween.Hash("y", yPos, "islocal", true, "easeType", "easeOutBounce", "time", .5f));

		HOTween.To(bubbleSprite, 0.5f, new TweenParms().Prop("color", new Color(bubbleSprite.color.r, bubbleSprite.color.g, bubbleSprite.color.b, 1f)));
		HOTween.To(shadowSprite, 0.5f, new TweenParms().Prop("color", new Color(shadowSprite.color.r, shadowSprite.color.g, shadowSprite.color.b, 1f)));
		HOTween.To(textMesh, 0.5f, new TweenParms().Prop("color", new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1f)));
	}
}
