/*
 * Shows one chosen card in a slot and animates the slot between its empty and filled layouts. A
 * card is placed by setting cardId and calling Setup, which tweens into place, or Set, which snaps
 * there. Both fill the text and icon from specialCardTypes.cardTypes[cardId] and arm the close
 * button. Tapping close runs Remove, which passes cardId back to the ConstructedController object
 * and tweens to the empty layout.
 */
using UnityEngine;

public class constructedSlotController : MonoBehaviour {

	public GameObject closeIcon;
	public GameObject icon;
	public GameObject slotBg;
	public GameObject slotText;
	public GameObject closeButton;

    public int cardId;
    /// <summary>
    /// Remove sets this back to true; Setup and Set do not change it.
    /// </summary>
    public bool slotFree = true;

    void Awake() {
		closeButton.GetComponent<tk2dUIItem>().sendMessageTarget = this.gameObject;
		closeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Remove";
        // The close collider stays off until a card is placed, so an empty slot cannot send
        // Remove.
        closeButton.GetComponent<BoxCollider>().enabled = false;
    }
    void Remove() {
        GameObject.Find("ConstructedController").GetComponent<constructedController>().RemoveCard(cardId);
        closeButton.GetComponent<BoxCollider>().enabled = false;
        slotFree = true;
        // Empty layout: icon at y -104, close icon at x -218 and background at y -104. Setup and
        // Set use y 0, x -279 and y -1 instead.
        iTween.MoveTo(icon, iTween.Hash("x", -196, "y", -104, "islocal",  true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
        iTween.MoveTo(closeIcon, iTween.Hash("x", -218, "y", -10, "islocal",  true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
        iTween.MoveTo(slotBg, iTween.Hash("x", 54, "y",  -104, "islocal",  true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
    }
    public void Setup() {
        string text = LanguageManager.GetText("cardtype." + specialCardTypes.cardTypes[cardId]);
        // Line breaks in the localized name become spaces, so it shows on one line.
        text = text.Replace(System.Environment.NewLine, " ");
        slotText.GetComponent<tk2dTextMesh>().text = text;
        slotText.GetComponent<tk2dTextMesh>().Commit();
        icon.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId]);

        closeButton.GetComponent<BoxCollider>().enabled = true;
        iTween.MoveTo(icon, iTween.Hash("x", -196, "y", 0, "islocal",  true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
        iTween.MoveTo(closeIcon, iTween.Hash("x", -279, "y", -10,  "islocal",  true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
        iTween.MoveTo(slotBg, iTween.Hash("x", 54, "y", -1, "islocal",  true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.5f));
    }

    public void Set() {
        string text = LanguageManager.GetText("cardtype." + specialCardTypes.cardTypes[cardId]);
        text = text.Replace(System.Environment.NewLine, " ");
        slotText.GetComponent<tk2dTextMesh>().text = text;
        slotText.GetComponent<tk2dTextMesh>().Commit();
        icon.GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardId]);
        
        closeButton.GetComponent<BoxCollider>().enabled = true;
        icon.transform.localPosition = new Vector3(-196, 0, icon.transform.localPosition.z);
        closeIcon.transform.localPosition = new Vector3(-279, -10, closeIcon.transform.localPosition.z);
        slotBg.transform.localPosition = new Vector3(54, -1, slotBg.transform.localPosition.z);
    }
}
