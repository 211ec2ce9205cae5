/*
 * Keeps a horizontal row of floating card objects under this object, one per deck card, and
 * animates them. CreateCardsDelayed builds the whole row from the game controller's deck, scatters
 * it, gathers it back into a row, and then starts each card bobbing. UpdateCards then trims or
 * extends the row from its end to match a new deck size. Cards sit 8 local units apart, and this
 * container shifts left as the row grows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class floatingCardController : MonoBehaviour {
	
	public List<GameObject> cards = new List<GameObject>();
	/// <summary>
	/// Found by name in Awake; only its deck count is read here.
	/// </summary>
	private gameController GC;
	private bool isRight = true;
	private bool firstDeal = true;

	void Awake(){
		GC = GameObject.Find("GameController").GetComponent<gameController>();
	}
	
	public void RemoveCards(){
		if(cards.Count > 0){
			foreach(GameObject card in cards){
				Destroy(card);
			}
		}
		cards.Clear();
	}
	
	/// <summary>
	/// Cards are removed from and added at the end, so earlier cards keep their positions and their
	/// bobbing coroutines.
	/// </summary>
	public void UpdateCards(int deckSize)
	{
		if (deckSize < cards.Count) {
			int cardsToRemove = cards.Count - deckSize;
			for (int j = 0; j < cardsToRemove; j++) {

					Destroy (cards [cards.Count - 1]);
					cards.RemoveAt (cards.Count - 1);
			}
			// Re-centres the container for the remaining count; for example, 10 cards gives x =
			// -38.4.
			gameObject.transform.localPosition = new Vector3(cards.Count* -3.84f, - 530f, 0);
		}
		else if (deckSize > cards.Count) {
			// The difference comes out negative and is then flipped: 3 cards and a deck of 5 give
			// -2, so 2 cards are added.
			int cardsToAdd = cards.Count - deckSize;
			cardsToAdd *= -1;
			for(int i = 0; i < cardsToAdd; i ++){
				GameObject card = Instantiate(Resources.Load("floatingCard")) as GameObject;
				card.transform.parent = gameObject.transform;
				card.transform.localScale =  new Vector3(1, 1, 1);
				// Each new card gets a lower sorting order than the one before it: the first gets
				// 57 and the sixth gets 52.
				card.GetComponent<tk2dSprite>().SortingOrder = 57 - cards.Count;
				card.transform.localPosition = new Vector3(cards.Count*8, 0, 0);
				gameObject.transform.localPosition = new Vector3((cards.Count + 1)* -3.84f, - 530f, 0);
				cards.Add(card);
				// After the first deal, each new card starts bobbing on its own after a one-second
				// wait.
				if(!firstDeal){
					StartCoroutine(CoMoveCards(card));
				}
			}
			// On the first deal, all cards are started together in one coroutine, 0.01 s apart.
			if(firstDeal){
				StartCoroutine(CoStartToMoveCards());
			}
		}
	}
	
	IEnumerator CoStartToMoveCards(){
		firstDeal = false;
		for(int i = 0; i < cards.Count; i ++){
			// Skips entries whose object has been destroyed.
			if(cards[i]){
				cards[i].GetComponent<moveFloatingCard>().Move();
			}
			yield return new WaitForSeconds(0.01f);
		}
	}
	
	public void CreateCardsDelayed(){
		StartCoroutine(CoCreateCardsDelayed());
	}
	
	IEnumerator CoCreateCardsDelayed(){
		GameObject.Find ("floatingCards").transform.localPosition = new Vector3(0, - 530f, 0);
		int order = 57;
		List<int> cardXPositions = new List<int>();
		for(int i = 0; i < GC.deck.Count; i ++){
			GameObject card = Instantiate(Resources.Load("floatingCard")) as GameObject;
			card.transform.parent = gameObject.transform;
			card.transform.localScale =  new Vector3(1, 1, 1);
			card.GetComponent<tk2dSprite>().SortingOrder = order;
			order -= 1;
			// Each card's final slot is stored by index, because every card starts at the origin
			// and is scattered first.
			cardXPositions.Add(i*8);
			card.transform.localPosition = new Vector3(0, 0, 0);
			cards.Add(card);
		}
		yield return new WaitForSeconds(1f);
		foreach(GameObject card in cards){
			int x = Random.Range(-400, 400);
			int y = Random.Range(-150, 150);
			iTween.MoveTo(card, iTween.Hash("x", x, "y", y, "z", 0, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.5f));
			
			int z = 0;
			// A card leans against its side: cards on the right get a z angle from -45 to -1, and
			// the others from 0 to 44, since the integer Random.Range excludes its maximum.
			if(x>0){
				z = Random.Range(-45, 0);
			}else{
				z = Random.Range(0, 45);
			}
			iTween.RotateTo(card, iTween.Hash("z",z, "islocal", true, "easeType", iTween.EaseType.easeOutSine,  "time", 1f));
		}
		
		GameObject.Find ("Sound").GetComponent<audioController> ().PlaySound ("cardShuffle");
		yield return new WaitForSeconds(1.5f);
		for(int i = 0; i < cards.Count; i++){
			iTween.RotateTo(cards[i], iTween.Hash("z",0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine, "time", 0.3f));
			iTween.MoveTo(cards[i], iTween.Hash("x", cardXPositions[i], "y", 0, "z", 0, "islocal", true, "easeType", iTween.EaseType.easeInOutSine,  "time", 0.3f));
			// The container slides left 3.5 units for each card as the row forms.
			gameObject.transform.localPosition = new Vector3(i * -3.5f, - 530f, 0);
			yield return new WaitForSeconds(0.01f);
			// The flip sound plays on cards 0, 4, 8 and so on.
			if(i % 4 == 0)
			{
				GameObject.Find ("Sound").GetComponent<audioController>().PlaySounds( new string[]{"cardFlip1","cardFlip2"});
			}
			StartCoroutine(CoMoveCards(cards[i]));

		}
		
	}
	
	IEnumerator CoMoveCards(GameObject card){
		yield return new WaitForSeconds(1f);
		// By the time the one-second wait ends, the 0.3 s gather tween is done; the check skips
		// cards destroyed in the meantime.
		if(card){
			card.GetComponent<moveFloatingCard>().Move();			
		}
	}
} //EOS
