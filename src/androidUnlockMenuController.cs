using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;

#if UNITY_ANDROID
using OnePF;
#endif

public class androidUnlockMenuController : MonoBehaviour {

	public GameObject closeButton;
	public GameObject unlockButton;
	public GameObject headerText;
	public GameObject descText;
	public GameObject unlockText;
	public string type;
	
	void Awake () {
		gameObject.name = "androidUnlockMenu";
	}
	
	public void Setup () {
		StartCoroutine( CoDisplay() );
	}
	
	IEnumerator CoDisplay () {
		
		headerText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlock.header."+ type);
		headerText.GetComponent<tk2dTextMesh>().Commit();
		
		descText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlock.desc."+ type);
		descText.GetComponent<tk2dTextMesh>().Commit();
		
		unlockText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlock.desc");
		unlockText.GetComponent<tk2dTextMesh>().Commit();
		
		
		unlockButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
    	unlockButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Unlock";
		
		string buttonText = ObscuredPrefs.GetBool("isAmazon") ? string.Empty : GameObject.Find("AndroidStoreManager").GetComponent<androidStoreManager>().localizedPrice;
		
		if (!string.IsNullOrEmpty(buttonText)) {
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = buttonText;
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		} else {
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlock.noprice");
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		}
		
		closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
    	closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound( "menuAppear" );
		
		
		float ratio = (float) Screen.height / (float) Screen.width;
		
		float maxHeight = 2272;
		
		if ( ratio <= 1.5f) {
			maxHeight = 1920;
		}
		
		float yPos = - (maxHeight/2);
		
		iTween.MoveTo( gameObject,  iTween.Hash("x", 0, "y", yPos, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1.0f) );
		
		yield return new WaitForSeconds(0.4f);
		
		for ( int i = 0; i < 2; i ++ ) {
			GameObject smokePuff = Instantiate( Resources.Load("smokePuffFx")) as GameObject;
		
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300.0f;
			if ( i == 1) x = 300.0f;
			smokePuff.transform.localPosition  = new Vector3( x + Random.Range(-200, 200), yPos, 1.0f );
			smokePuff.transform.localScale  = new Vector3( 1.0f, 1.0f, 1.0f );
			
			smokePuff.GetComponent<SortingLayerExposed>().order = 95;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(0.4f);
		}
		
		yield return null;
	}
	
	void Unlock() {
		if ( ObscuredPrefs.GetBool("isAmazon") ) {
			
			GameObject.Find("AmazonStoreManager").GetComponent<amazonStoreManager>().Buy();
		} else {
		
			GameObject.Find("AndroidStoreManager").GetComponent<androidStoreManager>().Buy();
		}
	}
	
	public void Close () {
		StartCoroutine( CoClose() );
	}
	
	IEnumerator CoClose () {
		iTween.MoveTo( gameObject,  iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f) );
		
		yield return new WaitForSeconds(0.75f);
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach (GameObject button in buttons) {
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		if ( GameObject.Find("ShopScene") ) {
			GameObject.Find("ShopController").GetComponent<shopController>().KeyAndPack( true );
		}
		
		Destroy(gameObject);
	}
}
