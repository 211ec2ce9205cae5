/*
 * Holds four public GameObject references, named top, right, left and bottom.
 */
using UnityEngine;

public class cardHighlightController : MonoBehaviour {

	public GameObject top;
	public GameObject right;
	public GameObject left;
	public GameObject bottom;
}
