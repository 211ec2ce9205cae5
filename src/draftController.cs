/*
 * Builds the list of three draft slots and handles leaving it for the browse view. Awake wires the
 * draft close button to Close and creates the items. Close runs a carpet transition on the
 * DungeonSelectionController and swaps the UIs between the roll-in and the roll-out.
 */
using UnityEngine;
using System.Collections;

public class draftController : MonoBehaviour {

    public GameObject closeBtnSelection;
    public GameObject closeBtnDraft;
    public GameObject builderButton;
    public GameObject draftUI;
    public GameObject DraftUI;
    public GameObject BrowseUI;

    void Awake() {
        closeBtnDraft.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
        closeBtnDraft.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

        CreateDraftUI();
    }

    void CreateDraftUI() {
        int ypos = 0;
        // Items get draftID 0, 1 and 2 and are stacked 240 units apart, at y 0, -240 and -480
        // under draftUI.
        for (int i = 0; i < 3; i++) {
            GameObject draftItem = Instantiate(Resources.Load("draftItem")) as GameObject;
            draftItem.transform.parent = draftUI.transform;
            draftItem.transform.localPosition = new Vector3(0, ypos, 0);
            draftItem.GetComponent<draftItemController>().draftID = i;
            draftItem.GetComponent<draftItemController>().Setup();

            ypos -= 240;
        }
    }

    void Close() {
        StartCoroutine(CoClose());
    }

    IEnumerator CoClose() {
        DungeonSelectionController selectionController = GameObject.Find("DungeonSelectionController").GetComponent<DungeonSelectionController>();
        StartCoroutine(selectionController.CoRollInCarpet());
        // The 0.6-second wait lets the roll-in run before DraftUI is hidden and BrowseUI shown,
        // with the close buttons swapped to match.
        yield return new WaitForSeconds(0.6f);

        DraftUI.SetActive(false);
        BrowseUI.SetActive(true);
        closeBtnDraft.SetActive(false);
        closeBtnSelection.SetActive(true);

        StartCoroutine(selectionController.CoRollOutCarpet());
    }
}
