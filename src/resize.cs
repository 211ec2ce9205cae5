using UnityEngine;

/// <summary>
/// Has no behaviour; Awake is empty.
/// </summary>
public class resize : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		
	}
}
