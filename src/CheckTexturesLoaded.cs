using UnityEngine;

/// <summary>
/// Memory check: lists the textures still loaded, e.g. after Resources.UnloadUnusedAssets when a
/// run restarts.
/// </summary>
public class CheckTexturesLoaded {

	public static void Show () {
		Object[] textures = Object.FindObjectsOfType (typeof(Texture));
		Debug.Log ("Textures loaded: " + textures.Length);
		foreach (Object texture in textures) {
			Debug.Log ("Texture: " + texture.name);
		}
	}
}
