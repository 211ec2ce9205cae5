using UnityEngine;

/// <summary>
/// A value card of the dungeon builder: the hero card (builderController.playerCard, its value is
/// the hero's health) and the five template cards whose value a newly added card copies. Its minus
/// and plus buttons change the value within minValue and maxValue; on the hero card every change
/// is reported to builderController (UpdatePlayer, or UpdatePlayerLoad while a draft loads).
/// </summary>
public class cardValueController : MonoBehaviour
{
	public int cardValue = 1;
	public int minValue = 1;
	public int maxValue = 10;
	
	public GameObject valueText;
	public GameObject minusButton;
	public GameObject plusButton;
	
	void Awake()
	{
		// The buttons send "Minus" and "Plus" to this object by name.
		minusButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		minusButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Minus";
		
		plusButton.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		plusButton.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Plus";
		
		DisplayValue();
	}
	
	/// <summary>
	/// Shows a value set from outside (the default, or the health read from a draft). The hero card
	/// reports it through UpdatePlayerLoad, which leaves the completed flag and the button alone.
	/// </summary>
	public void UpdateValueLoad()
	{
		DisplayValue();
		
		if(IsPlayerCard())
		{
			GameObject.Find("BuilderController").GetComponent<builderController>().UpdatePlayerLoad();
		}
	}
	
	private void Minus()
	{
		if(cardValue > minValue)
		{
			cardValue--;
			ChangeValue();
		}
	}
	
	private void Plus()
	{
		if(cardValue < maxValue)
		{
			cardValue++;
			ChangeValue();
		}
	}
	
	/// <summary>
	/// A change made by the player. On the hero card it goes through UpdatePlayer, which clears the
	/// completed flag, sets the button and saves the draft.
	/// </summary>
	private void ChangeValue()
	{
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("button1");
		
		DisplayValue();
		
		if(IsPlayerCard())
		{
			GameObject.Find("BuilderController").GetComponent<builderController>().UpdatePlayer();
		}
	}
	
	private void DisplayValue()
	{
		valueText.GetComponent<tk2dTextMesh>().text = cardValue.ToString();
		valueText.GetComponent<tk2dTextMesh>().Commit();
	}
	
	private bool IsPlayerCard()
	{
		return GameObject.Find("BuilderController").GetComponent<builderController>().playerCard == gameObject;
	}
}
