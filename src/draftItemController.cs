/*
 * Shows one saved draft slot and opens the deck builder for it. Setup reads the hasDraft and
 * draftJson keys, each suffixed with draftID, from ObscuredPrefs. It labels the slot either as a
 * numbered dungeon with its card count or as an empty slot. In both cases the button calls
 * OpenBuilder, which stores draftID and loads BuilderBuilderScene through the MainController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public class draftItemController : MonoBehaviour {

    public int draftID;

    public GameObject draftButton;
    public GameObject dungeonNameText;
    public GameObject cardText;

    public void Setup() {
        if (ObscuredPrefs.GetBool("hasDraft" + draftID)) {
            int totalCards = 0;
            string jsonString = ObscuredPrefs.GetString("draftJson" + draftID);
            var dict = Json.Deserialize(jsonString) as Dictionary<string, object>;

            object draftObject;
            List<object> draft = new List<object>();
            // A missing "draft" key leaves the list empty, so the count shows 0.
            if (dict.TryGetValue("draft", out draftObject)) {
                draft = (List<object>)draftObject;
            }
            if (draft.Count > 0) {
                foreach (object x in draft) {
                    Dictionary<string, object> entry = (Dictionary<string, object>)x;

                    // totalCards is stored as a string; with several entries, the last entry's
                    // value is the one shown.
                    totalCards = int.Parse((string)entry["totalCards"]);
                }
            }

            // draftID is zero-based, so slot 0 reads as dungeon 1.
            dungeonNameText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("draft.dungeon") + " " + (draftID + 1);
            dungeonNameText.GetComponent<tk2dTextMesh>().Commit();

            cardText.GetComponent<tk2dTextMesh>().text = totalCards.ToString();
            cardText.GetComponent<tk2dTextMesh>().Commit();

            draftButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("draft.edit");
            draftButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

            draftButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
            draftButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OpenBuilder";
        }
        else {
            dungeonNameText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("draft.empty");
            dungeonNameText.GetComponent<tk2dTextMesh>().Commit();

            cardText.GetComponent<tk2dTextMesh>().text = "0";
            cardText.GetComponent<tk2dTextMesh>().Commit();

            draftButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("draft.new");
            draftButton.transform.FindChild("text").gameObject.GetComponent<tk2dTextMesh>().Commit();

            // Only the label differs from a saved slot: an empty slot also opens the builder,
            // using draft.new instead of draft.edit.
            draftButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
            draftButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OpenBuilder";
        }
    }

    void OpenBuilder() {
        // The chosen slot number is stored and flushed under draftID before the load starts.
        ObscuredPrefs.SetInt("draftID", draftID);
        ObscuredPrefs.Save();

        StartCoroutine(CoLoadLevel("BuilderBuilderScene"));
    }

    IEnumerator CoLoadLevel(string level) {
        ObscuredPrefs.SetString("levelToLoad", level);
        ObscuredPrefs.Save();
        GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(level);
        yield return null; 
    }
}
