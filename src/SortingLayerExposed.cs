/*
 * Copies the public order onto the attached Renderer's sortingOrder, once in Awake and again on
 * each UpdateOrder call.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerExposed : MonoBehaviour {

	public int order;
	
	public SortingLayerExposed() {
		
		
	}

	void Awake() {
		Renderer rend = gameObject.GetComponent<Renderer> ();
		rend.sortingOrder = order;
	}
	
	public void UpdateOrder() {
		Renderer rend = gameObject.GetComponent<Renderer> ();
		rend.sortingOrder = order;
	}
       
}
