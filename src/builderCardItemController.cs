/*
 * Fills one builder card row from its value and type fields, showing the value, an icon sprite and
 * a tint picked by type. It also wires the remove button so a click reports the card to the
 * builderController on the BuilderController object. Setup must run after value and type are set.
 */
using UnityEngine;

public class builderCardItemController : MonoBehaviour {

	public GameObject valueText;
	public GameObject icon;
	public GameObject removeButton;
	
	public int value;
	public string type;
	
	public void Setup() {
		string iconSprite = string.Empty;
		// iconColor is the chosen tint: white for monster, sword and shield, red for potion and
		// coin, black for any other type.
		Color32 iconColor = new Color32(0, 0, 0, 255);
		Color32 iconWhite = new Color32(255, 255, 255, 255);
		Color32 iconRed = new Color32(184, 71, 67, 255);
		// An unlisted type leaves the sprite name empty and the tint black.
		switch(type) {
			case "monster":
				iconSprite = "M";
				iconColor = iconWhite;
				break;
			case "sword":
				iconSprite = "S";
				iconColor = iconWhite;
				break;
			case "shield":
				iconSprite = "C";
				iconColor = iconWhite;
				break;
			case "potion":
				iconSprite = "H";
				iconColor = iconRed;
				break;
			case "coin":
				iconSprite = "D";
				iconColor = iconRed;
				break;
		}
		valueText.GetComponent<tk2dTextMesh>().text = value.ToString();
		valueText.GetComponent<tk2dTextMesh>().Commit();
		valueText.GetComponent<tk2dTextMesh>().color = iconColor;
		icon.GetComponent<tk2dSprite>().SetSprite(iconSprite);
		icon.GetComponent<tk2dSprite>().color = iconColor;
		
		// The button calls Remove by name through SendMessage, which reaches this private method,
		// so renaming Remove silently breaks the click.
		removeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		removeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Remove";
	}
	
	private void Remove() {
		GameObject.Find("BuilderController").GetComponent<builderController>().RemoveCard(gameObject, type);
	}
}
