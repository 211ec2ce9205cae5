using UnityEngine;

public class fackelController : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Find fails with a null error if no active fackelSpark is in the scene.
		GameObject.Find("fackelSpark").SetActive(false);

	}
}
