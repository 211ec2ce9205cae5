/*
 * Fills one leaderboard row with the name, the score shown as "$" plus the number, the rank with a
 * trailing dot (3 becomes "3.") and five card icons.
 */
using UnityEngine;

public class customScoreItemController : MonoBehaviour {

	public GameObject playerText;
	public GameObject scoreText;
	public GameObject rankText;
	public GameObject[] cardIcons;
	public GameObject divider;
	
	public string playerName;
	public int score;
    public int rank;
	public string cards;

	public void Setup() {
		playerText.GetComponent<tk2dTextMesh>().text = playerName;
		playerText.GetComponent<tk2dTextMesh>().Commit();

        scoreText.GetComponent<tk2dTextMesh>().text = "$" + score.ToString();
		scoreText.GetComponent<tk2dTextMesh>().Commit();

        rankText.GetComponent<tk2dTextMesh>().text = rank.ToString()+".";
        rankText.GetComponent<tk2dTextMesh>().Commit();

        // cards must hold at least five comma-separated integers. Extras are ignored and fewer
        // throw. Each id indexes specialCardTypes.cardTypes to pick the sprite for cardIcons 0 to
        // 4.
        string[] cardParts = cards.Split(',');
		int[] cardIds = new int[5];
		for (int i = 0; i < 5; i++) {
			cardIds[i] = int.Parse(cardParts[i]);
		}

		for (int j = 0; j < 5; j++) {
			cardIcons[j].GetComponent<tk2dSprite>().SetSprite(specialCardTypes.cardTypes[cardIds[j]]);
		}
	}


}
