/*
 * On Awake, fills the loadButton/text child with the localized "selection.loadmore" string and
 * commits the mesh.
 */
using UnityEngine;

public class selectionLoadController : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		gameObject.transform.FindChild("loadButton/text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("selection.loadmore");
		gameObject.transform.FindChild("loadButton/text").gameObject.GetComponent<tk2dTextMesh>().Commit();
	}
}
