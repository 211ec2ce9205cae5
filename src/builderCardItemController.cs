using UnityEngine;

/// <summary>
/// One deck-builder row: shows a card's value and type icon and wires up its remove button.
/// </summary>
public class builderCardItemController : MonoBehaviour {

	public GameObject valueText;
	public GameObject icon;
	public GameObject removeButton;
	
	public int value;
	public string type;
	
	public void Setup() {
		string iconSprite = string.Empty;
		// iconBlack is the chosen tint: white for monster, sword and shield, red for potion and
		// coin, black for any other type.
		Color32 iconBlack = new Color32(0, 0, 0, 255);
		Color32 iconWhite = new Color32(255, 255, 255, 255);
		Color32 iconRed = new Color32(184, 71, 67, 255);
		switch(type) {
			case "monster":
				iconSprite = "M";
				iconBlack = iconWhite;
				break;
			case "sword":
				iconSprite = "S";
				iconBlack = iconWhite;
				break;
			case "shield":
				iconSprite = "C";
				iconBlack = iconWhite;
				break;
			case "potion":
				iconSprite = "H";
				iconBlack = iconRed;
				break;
			case "coin":
				iconSprite = "D";
				iconBlack = iconRed;
				break;
		}
		valueText.GetComponent<tk2dTextMesh>().text = value.ToString();
		valueText.GetComponent<tk2dTextMesh>().Commit();
		valueText.GetComponent<tk2dTextMesh>().color = iconBlack;
		icon.GetComponent<tk2dSprite>().SetSprite(iconSprite);
		icon.GetComponent<tk2dSprite>().color = iconBlack;
		
		// The button sends "Remove" to this object by message, which reaches the private Remove
		// method.
		removeButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		removeButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Remove";
	}
	
	private void Remove() {
		GameObject.Find("BuilderController").GetComponent<builderController>().RemoveCard(gameObject, type);
	}
}
