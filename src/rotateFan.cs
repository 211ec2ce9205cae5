using UnityEngine;

public class rotateFan : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		// Random.Range with ints excludes the maximum, so the start angle is a whole degree from 0
		// to 358.
		transform.rotation = Quaternion.Euler(new Vector3(0,0,Random.Range(0,359)));
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 100 degrees per second about z, independent of frame rate.
		transform.Rotate(0, 0, 100 * Time.deltaTime);
	}
}
