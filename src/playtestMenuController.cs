/*
 * Shows the result panel after a playtest of a deck being built. A win with an empty GC.deck marks
 * the draft as complete in ObscuredPrefs and offers only the Done button. Any other outcome shows
 * Retry and Edit, with text saying whether the run was lost or won with cards still left. Done and
 * Edit both return to the builder scene through Done, while Retry restarts the game in place.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using CodeStage.AntiCheat.ObscuredTypes;

public class playtestMenuController : MonoBehaviour {

	public GameObject btnDone;
	public GameObject btnEdit;
	public GameObject btnRetry;

	public GameObject topText;
	public GameObject resultText;
	public GameObject stateText;
	public GameObject[] cardIcons;
	/// <summary>
	/// Indexes into specialCardTypes.cardTypes; StartResult reads five entries, so it must hold at
	/// least five.
	/// </summary>
	public int[] specialCardsUsed;

	/// <summary>
	/// Compared against the literal "win"; any other value counts as a loss.
	/// </summary>
	public string result;
	public int finalScore;

	GameObject overlay;
	/// <summary>
	/// Looked up in StartResult, so Retry and CoDisplay need StartResult to have run first.
	/// </summary>
	gameController GC;

	/// <summary>
	/// Requires result, finalScore and specialCardsUsed to be set before the call. The panel starts
	/// at local y 660, and CoDisplay drops it to -1420.
	/// </summary>
	public void StartResult() {
		transform.localPosition = new Vector3(0,660,0);
		GC = GameObject.Find("GameController").GetComponent<gameController>();

		name = "playtestMenu";

		for(int i=0; i<5; i++) {
			cardIcons[i].GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[specialCardsUsed[i]]);
		}
 
		if(result=="win") {
			if(GC.deck.Count==0) { // 0 mean all cards have been collected
				// The completion flag is keyed by draft ID, so draft 3 writes isComplete3. It is
				// saved at once so the flag persists even if the scene changes right after.
				ObscuredPrefs.SetBool("isComplete"+ObscuredPrefs.GetInt("draftID"),true);
				ObscuredPrefs.Save();
				btnDone.SetActive(true);
				btnDone.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
				btnDone.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Done";
				btnDone.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.done");
				btnDone.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
				
				btnEdit.SetActive(false);
				btnRetry.SetActive(false);

				topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.win");
				topText.GetComponent<tk2dTextMesh>().Commit();
				stateText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.state.win");
				stateText.GetComponent<tk2dTextMesh>().Commit();
			} else {
				// A win with cards still in the deck gets the same buttons as a loss; SetFailUI
				// chooses the text from result.
				SetFailUI();
			}
		} else {
			SetFailUI();
		}

		// Gold is shown for every outcome, after either branch has set the other texts.
		resultText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.gold")+" $"+finalScore;
		resultText.GetComponent<tk2dTextMesh>().Commit();

		StartCoroutine(CoDisplay());
	}
	/// <summary>
	/// Wires Retry, routes Edit to the same Done handler, and hides Done, so only Retry and Edit
	/// remain active.
	/// </summary>
	void SetFailUI() {
		btnRetry.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnRetry.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Retry";

		if(result=="win") {
			topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.win");
			topText.GetComponent<tk2dTextMesh>().Commit();
			stateText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.state.deck");
			stateText.GetComponent<tk2dTextMesh>().Commit();
		}
		else {
			topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.lose");
			topText.GetComponent<tk2dTextMesh>().Commit();
			stateText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.state.lose");
			stateText.GetComponent<tk2dTextMesh>().Commit();
		}
		btnRetry.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.retry");
		btnRetry.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();

		btnEdit.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnEdit.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Done";
		btnEdit.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("playtest.edit");
		btnEdit.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		btnDone.SetActive(false);
	}
	/// <summary>
	/// Creates at most one overlay, fading it from transparent to half alpha over 0.2 seconds.
	/// </summary>
	void EnableLoadOverlay() {
		if(!overlay) {
			overlay = Instantiate(Resources.Load("loadOverlay")) as GameObject;
			overlay.transform.parent = GameObject.Find("tk2dCamera/Anchor (UpperCenter)").transform;
			overlay.transform.localPosition = new Vector3(0,0,-2);
			tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
			overlayComp.SortingOrder = 99;
			overlayComp.color = new Color32(0,0,0,0);
        	HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b,overlayComp.color.g,overlayComp.color.b,0.5f)));
		}
	}
	void DisableLoadOverlay() {
		StartCoroutine(CoDisableLoadOverlay());
	}
	/// <summary>
	/// Fades the overlay out over 0.2 seconds and destroys it once the wait ends; does nothing
	/// without an overlay.
	/// </summary>
	IEnumerator CoDisableLoadOverlay() {
		if(overlay) {
			tk2dSlicedSprite overlayComp = overlay.GetComponent<tk2dSlicedSprite>();
			HOTween.To(overlayComp, 0.2f, new TweenParms().Prop("color", new Color(overlayComp.color.b,overlayComp.color.g,overlayComp.color.b,0f)));
			yield return new WaitForSeconds(0.2f);
			Destroy(overlay);
		}
	} 
	/// <summary>
	/// Called by both the Done and Edit buttons. It fades the game music out when music is on and
	/// then loads the builder scene.
	/// </summary>
	public void Done() {
		if(ObscuredPrefs.GetBool("music")) {
			GameObject.Find("MusicGame").GetComponent<sharedAudio>().FadeTo(0.0f);
		}
		StartCoroutine(CoLoadSceneGame("BuilderBuilderScene"));
	}
	void Retry() {
		StartCoroutine(CoRetry());
	}
	/// <summary>
	/// Blocks taps, and on a win with the Raner dealer raises the undead. It then waits 0.55
	/// seconds so the 0.5-second slide-out completes before RestartGame runs and the panel is
	/// destroyed.
	/// </summary>
	IEnumerator CoRetry() {
		GC.canTap = false;
		if(result=="win" && GC.activeDealer==(int)Dealers.Raner) {
			GC.keeper.RaiseUndead();
			GameObject.Find("Sound").GetComponent<audioController>().PlaySound("undeadRaise");
		}

		iTween.MoveTo(gameObject,iTween.Hash("y",600,"islocal",true,"easeType",iTween.EaseType.easeInCubic,"time",0.5f));
		yield return new WaitForSeconds(0.55f);
		GC.RestartGame();
		Destroy(gameObject);
	} 
	/// <summary>
	/// Persists the scene name under levelToLoad before mainController.LoadLevel is called.
	/// </summary>
	IEnumerator CoLoadSceneGame(string scene) {
		ObscuredPrefs.SetString("levelToLoad",scene);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
		yield return null;
	}
	/// <summary>
	/// Drops the panel with a bounce to y -1420, then spawns two smoke puffs 0.4 seconds apart,
	/// around x -300 and x 300 with up to 200 of random shift. Nothing is loaded after the puffs.
	/// </summary>
	IEnumerator CoDisplay() {
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
		iTween.MoveTo(gameObject,iTween.Hash("y",-1420,"islocal",true,"easeType","easeOutBounce","time",1.0f));
		yield return new WaitForSeconds(0.4f);
		for (int i=0; i<2; i++) {
			GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
			smokePuff.transform.parent = GameObject.Find("Scaler").transform;
			float x = -300;
			if(i==1) {
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x+UnityEngine.Random.Range(-200,200),-1900,1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			smokePuff.GetComponent<SortingLayerExposed>().order = GC.GetNextHighestSortLayer()+14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();

			yield return new WaitForSeconds(0.4f);
		}
	}
}
