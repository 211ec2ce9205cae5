/*
 * Shows a localized panel that offers an in-app unlock, with a price button and a close button,
 * and runs its slide-in, smoke puffs and slide-out. Setup starts CoDisplay, which fills the texts,
 * wires both buttons to call Unlock or Close on this object by message name, and then tweens the
 * panel in. Unlock passes the purchase to the Amazon or Android store manager, chosen by the
 * stored isAmazon flag; the same flag decides whether a store price is shown. Close slides the
 * panel away, re-enables colliders on objects tagged button, refreshes the shop when it is open,
 * and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class androidUnlockInfoMenuController : MonoBehaviour {

	#region VARIABLES
	
	public GameObject closeButton;
	public GameObject unlockButton;

	public GameObject headerText;
	public GameObject descText;

	#endregion

	#region INIT

	void Awake()
	{
		// Renaming replaces Unity's "(Clone)"-suffixed instance name with a fixed one.
		gameObject.name = "androidUnlockMenu";
	}

	public void Setup()
	{
		StartCoroutine(CoDisplay());
	}
	
	IEnumerator CoDisplay()
	{
		headerText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlockInfo.header");
		headerText.GetComponent<tk2dTextMesh>().Commit();

		descText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlockInfo.desc");
		descText.GetComponent<tk2dTextMesh>().Commit();

		unlockButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		// Clicks reach Unlock through SendMessage by this string, so renaming the method makes the
		// button stop working silently.
		unlockButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Unlock";

		// On Amazon the price is forced empty, so the else branch below shows the no-price text
		// there; an empty localizedPrice on Android ends up in the same branch.
		string buttonText = ObscuredPrefs.GetBool("isAmazon") ? string.Empty : GameObject.Find("AndroidStoreManager").GetComponent<androidStoreManager>().localizedPrice;
		if (!string.IsNullOrEmpty(buttonText))
		{
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = buttonText;
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		}
		else
		{
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("androidUnlock.noprice");
			unlockButton.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		}

		closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");

		// For example, 1280/800 = 1.6 keeps 2272 and the panel lands at y -1136, while 960/640 =
		// 1.5 switches to 1920 and it lands at -960.
		float ratio = (float)Screen.height / (float)Screen.width;
		float maxHeight = 2272;
		if (ratio <= 1.5f)
		{
			maxHeight = 1920;
		}

		float yPos = -(maxHeight / 2.0f);

		iTween.MoveTo(gameObject, iTween.Hash("x", 0, "y", yPos, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1.0f));
		yield return new WaitForSeconds(0.4f);

		// Two puffs are spawned 0.4 s apart at the panel's landing height, the first near x -300
		// and the second near x 300, each shifted by an integer from -200 to 199.
		for(int i = 0;i < 2;i++)
		{
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("UI").transform;

			float x = -300;
			if (i == 1)
			{
				x = 300;
			}

			smokePuff.transform.localPosition = new Vector3(x + Random.Range(-200, 200), yPos, 1);
			smokePuff.transform.localScale = new Vector3(1, 1, 1);

			SortingLayerExposed smokePuffSorting = smokePuff.GetComponent<SortingLayerExposed>();

			smokePuffSorting.order = 95;
			smokePuffSorting.UpdateOrder();

			yield return new WaitForSeconds(0.4f);
		}
		
		yield return null;
	}

	#endregion

	#region BUTTONS

	void Unlock()
	{
		if (ObscuredPrefs.GetBool("isAmazon"))
		{
			GameObject.Find("AmazonStoreManager").GetComponent<amazonStoreManager>().Buy();
		}
		else
		{
			GameObject.Find("AndroidStoreManager").GetComponent<androidStoreManager>().Buy();
		}
	}

	public void Close()
	{
		StartCoroutine(CoClose());
	}
	
	IEnumerator CoClose()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));

		// The wait slightly outlasts the 0.7 s tween, so the panel is off screen before colliders
		// come back and it is destroyed.
		yield return new WaitForSeconds(0.75f);

		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			// Every object tagged button must carry a BoxCollider; each one found is enabled,
			// whatever its state was before.
			button.GetComponent<BoxCollider>().enabled = true;
		}

		if (GameObject.Find("ShopScene"))
		{
			GameObject.Find("ShopController").GetComponent<shopController>().KeyAndPack(true);
		}

		Destroy(gameObject);
	}
	
	#endregion

}
