/*
 * Removes its own object unless the stored isAmazon flag is set.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class amazonAnroidCheck : MonoBehaviour {
	
	
	private void Start () {
		if(!ObscuredPrefs.GetBool("isAmazon")){
			Destroy(gameObject);
		}
	}
	

}
