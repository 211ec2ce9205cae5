/*
 * Reports whether any locked special card can be unlocked now, from saved wins, gold and a
 * comma-separated unlock list read through ObscuredPrefs.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class checkCardUnlockAvailable {

	public static bool CheckIfCardUnlockAvailable(){
		int[] unlockCosts = specialCardTypes.specialCardCost;
		int totalGold = ObscuredPrefs.GetInt ("totalGold");
		string[] cardUnlocked = ObscuredPrefs.GetString ("specialCardUnlocked").Split(',');
		int totalWins = ObscuredPrefs.GetInt ("totalWins");
		bool hasNotUnlocked = false;

		// A "0" entry marks a locked card; if there is none, the method returns false.
		foreach(string item in cardUnlocked){
			if(item == "0"){
				hasNotUnlocked = true;
			}
		}
		if (hasNotUnlocked) {
			bool canUnlockFreeCard = false;
			bool canUnlockGoldCard = false;
			// Slots 5, 6 and 7 unlock by wins, needing more than 0, 1 and 2 wins, so the list
			// needs at least eight entries.
			if (cardUnlocked [5] == "0" && totalWins > 0) {
				canUnlockFreeCard = true;
			}
			if (cardUnlocked [6] == "0" && totalWins > 1) {
				canUnlockFreeCard = true;
			}
			if (cardUnlocked [7] == "0" && totalWins > 2) {
				canUnlockFreeCard = true;
			}
			if(canUnlockFreeCard){
				return true;
			}

			// From slot 8 on, a locked card counts once gold reaches its cost; for example, slot 8
			// needs 125 gold.
			for (int i = 8; i < cardUnlocked.Length; i++) {
				if (cardUnlocked [i] == "0" && totalGold>=unlockCosts[i]) {
					canUnlockGoldCard = true;
				}
			}

			if (canUnlockGoldCard) {
				return true;
			}
			return false;
		} else {
			return false;
		}
	}
}
