using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

/// <summary>
/// The dungeon browser of BuilderSelectionScene: fills the list of uploaded dungeons from the
/// server, a page at a time, and rolls the carpet over the screen while it swaps between the list
/// and the drafts.
/// </summary>
public class DungeonSelectionController : MonoBehaviour {

	public GameObject carpet;
	public GameObject scrollUI;
	public GameObject loadItem;
	public draftController drafts;

	// The server sends this many dungeons a page; a shorter page is the last one.
	private int pageSize = 10;
	private int itemHeight = 240;
	private int loadedDungeons;
	private bool isLoading;

	void Awake() {
		drafts.builderButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		drafts.builderButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OpenDrafts";

		drafts.closeBtnSelection.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		drafts.closeBtnSelection.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		loadItem.transform.FindChild("loadButton").GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		loadItem.transform.FindChild("loadButton").GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "LoadMore";

		GameObject.Find("MusicTrader").GetComponent<sharedAudio>().FadeIn();
	}

	void Start() {
		StartCoroutine(CoLoadDungeons());
	}

	void LoadMore() {
		// A second tap while a page is on its way would ask for the same page again.
		if (!isLoading) {
			StartCoroutine(CoLoadDungeons());
		}
	}

	/// <summary>
	/// Asks for the page after the rows already shown, newest dungeons first. The reply is
	/// {"dungeons":[{"ID","name","creator","cards","player","totalcards","rating","plays"}]}, every
	/// value a string. On an error the list stays as it is and the load button asks again.
	/// </summary>
	IEnumerator CoLoadDungeons() {
		isLoading = true;

		string url = "http://www.studio.example/dungeons/getDungeons.php?start=" + loadedDungeons;
		WWW www = new WWW(url);
		yield return www;

		if (www.error == null && www.text != "error") {
			var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
			List<object> dungeonList = new List<object>();
			object allData;
			if (dict.TryGetValue("dungeons", out allData)) {
				dungeonList = (List<object>)allData;
			}

			foreach (object dungeon in dungeonList) {
				var dungeonData = (Dictionary<string, object>)dungeon;

				GameObject selectionItem = Instantiate(Resources.Load("selectionItem")) as GameObject;
				selectionItem.transform.parent = scrollUI.transform.FindChild("Content").transform;
				selectionItem.transform.localScale = new Vector3(1, 1, 1);
				selectionItem.transform.localPosition = new Vector3(0, -itemHeight * loadedDungeons, 0);

				selectionItemController itemData = selectionItem.GetComponent<selectionItemController>();
				itemData.ID = (string)dungeonData["ID"];
				itemData.name = (string)dungeonData["name"];
				itemData.creator = (string)dungeonData["creator"];
				itemData.cards = (string)dungeonData["cards"];
				itemData.player = int.Parse((string)dungeonData["player"]);
				itemData.totalcards = int.Parse((string)dungeonData["totalcards"]);
				itemData.rating = int.Parse((string)dungeonData["rating"]);
				itemData.plays = int.Parse((string)dungeonData["plays"]);
				itemData.Setup();

				loadedDungeons++;
			}

			// The load button sits below the last row, and only while more may follow.
			loadItem.transform.localPosition = new Vector3(0, -itemHeight * loadedDungeons, 0);
			loadItem.SetActive(dungeonList.Count == pageSize);

			scrollUI.GetComponent<tk2dUIScrollableArea>().CalculateContentLength(20);
		}

		isLoading = false;
	}

	void OpenDrafts() {
		StartCoroutine(CoOpenDrafts());
	}

	/// <summary>
	/// The way back of draftController.CoClose: the UI swaps at 0.6 seconds, under the carpet.
	/// </summary>
	IEnumerator CoOpenDrafts() {
		StartCoroutine(CoRollInCarpet());
		yield return new WaitForSeconds(0.6f);

		drafts.BrowseUI.SetActive(false);
		drafts.DraftUI.SetActive(true);
		drafts.closeBtnSelection.SetActive(false);
		drafts.closeBtnDraft.SetActive(true);

		StartCoroutine(CoRollOutCarpet());
	}

	/// <summary>
	/// The carpet drops from above the screen and covers it in 0.5 seconds.
	/// </summary>
	public IEnumerator CoRollInCarpet() {
		carpet.transform.localPosition = new Vector3(0, 1900, carpet.transform.localPosition.z);
		iTween.MoveTo(carpet, iTween.Hash("y", 0, "islocal", true, "easetype", iTween.EaseType.easeOutCubic, "time", 0.5f));
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// The carpet rolls back up out of sight in 0.5 seconds.
	/// </summary>
	public IEnumerator CoRollOutCarpet() {
		iTween.MoveTo(carpet, iTween.Hash("y", 1900, "islocal", true, "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));
		yield return new WaitForSeconds(0.5f);
	}

	void Close() {
		ObscuredPrefs.SetBool("startAnimation", false);
		StartCoroutine(CoLoadLevel("StartScene"));
	}

	IEnumerator CoLoadLevel(string level) {
		ObscuredPrefs.SetString("levelToLoad", level);
		ObscuredPrefs.Save();
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);
		yield return null;
	}
}
