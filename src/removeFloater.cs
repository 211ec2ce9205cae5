/*
 * Animates a pooled floating label: it sets the text, sizes a background to fit, pops the label
 * in, drifts it down while fading, and returns it to the "Pool" pool. Set floaterText and layer
 * before calling CreateFloater.
 */
using UnityEngine;
using System.Collections;

public class removeFloater : MonoBehaviour
{
	#region VARIABLES

	public string floaterText;
	public int layer;

	#endregion

	#region REMOVE

	public void CreateFloater()
	{
		StartCoroutine(DestroyFloater());
	}

	IEnumerator DestroyFloater()
	{
		tk2dSlicedSprite floaterBg = gameObject.transform.FindChild("bg").GetComponent<tk2dSlicedSprite>();
		tk2dTextMesh displayText = gameObject.GetComponent<tk2dTextMesh>();
		// Both parts start fully transparent on each run. Because the object is despawned rather
		// than destroyed, this also resets a reused floater.
		floaterBg.color = new Color(floaterBg.color.r, floaterBg.color.g, floaterBg.color.b, 0.0f);
		displayText.color = new Color(displayText.color.r, displayText.color.g, displayText.color.b, 0.0f);

		// The bounds are estimated from floaterText itself, so they do not depend on when the text
		// is assigned.
		Bounds textBox = displayText.GetEstimatedMeshBoundsForString(floaterText);
		displayText.text = floaterText;
		displayText.Commit();

		floaterBg.SortingOrder = layer;
		// The text gets one sorting order above its background, so it is drawn on top.
		displayText.SortingOrder = layer + 1;

		// extents.x is half the width, so text 200 units wide gives a background 360 wide; the
		// height stays unchanged.
		floaterBg.dimensions = new Vector2(textBox.extents.x * 2.0f + 160, floaterBg.dimensions.y);

		gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

		iTween.MoveTo (gameObject, iTween.Hash("y", gameObject.transform.localPosition.y + 10, "islocal", true, "time", 0.5f, "easeType", iTween.EaseType.easeOutBounce));
		iTween.ScaleTo (gameObject, iTween.Hash ("x", 1.05, "y", 1.05, "z", 1.05, "islocal", true, "time", 0.5f, "easeType", iTween.EaseType.easeOutBounce));

		Holoville.HOTween.HOTween.To(displayText, 0.3f, new Holoville.HOTween.TweenParms().Prop("color", new Color(displayText.color.r, displayText.color.g, displayText.color.b, 1.0f)));
		Holoville.HOTween.HOTween.To(floaterBg, 0.3f, new Holoville.HOTween.TweenParms().Prop("color", new Color(floaterBg.color.r, floaterBg.color.g, floaterBg.color.b, 1.0f)));
		// A random hold of 0.75 to 0.95 s comes before the drift.
		yield return new WaitForSeconds(Random.Range(0.75f, 0.95f));

		iTween.ScaleTo(gameObject, iTween.Hash("x", 0.9f, "y", 0.9f, "z", 0.9f, "islocal", true, "time", 2.0f, "easeType", iTween.EaseType.linear));
		iTween.MoveTo(gameObject, iTween.Hash("y", gameObject.transform.localPosition.y - 50, "islocal", true, "time", 2.0f, "easeType", iTween.EaseType.linear));

		// The fade starts 1 s into the 2 s drift and ends at 2 s; the despawn comes at about 2.2
		// s, just after both finish.
		yield return new WaitForSeconds(1.0f);

		Holoville.HOTween.HOTween.To(displayText, 1, new Holoville.HOTween.TweenParms().Prop("color", new Color(displayText.color.r, displayText.color.g, displayText.color.b, 0.0f)));
		Holoville.HOTween.HOTween.To(floaterBg, 1, new Holoville.HOTween.TweenParms().Prop("color", new Color(floaterBg.color.r, floaterBg.color.g, floaterBg.color.b, 0.0f)));
		yield return new WaitForSeconds(1.2f);

		PathologicalGames.PoolManager.Pools["Pool"].Despawn(gameObject.transform);
	}
	#endregion
}
