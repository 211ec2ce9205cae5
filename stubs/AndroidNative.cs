// Stands in for Stan's Android Native plugin: Google Play billing (AndroidInAppPurchaseManager),
// Google Play Games sign-in, leaderboards and achievements (GooglePlayConnection, GooglePlayManager),
// the native message dialog, the rate-us pop-up and the share intent. Only the members the scripts
// use. The device's answers arrive on a later frame, as the plugin's callbacks do. Billing answers
// unpaid: the store has no purchase of the player's, and a purchase does not go through. The
// plugin's enums are the ones in src/AN__EnumDecs.cs, compiled into this library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	public static T Instance { get { return instance; } }
}

// ---- Billing ----

public class GoogleProductTemplate {
	public string SKU;
	public string price;
	public string priceCurrencyCode;
}

public class GooglePurchaseTemplate {
	public string SKU;
}

public class BillingResult {
	public bool isSuccess;
	public GooglePurchaseTemplate purchase;
}

public class AndroidInventory {
	internal readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();

	public GoogleProductTemplate GetProductDetails(string sku) {
		GoogleProductTemplate product;
		products.TryGetValue(sku, out product);
		return product;
	}

	public bool IsProductPurchased(string sku) {
		return AndroidInAppPurchaseManager.owned.Contains(sku);
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	// The products the player owns on this Google account: none, unless a test says otherwise.
	internal static readonly HashSet<string> owned = new HashSet<string>();

	// a new world is a fresh install on a fresh account, whose scripts subscribe afresh
	static AndroidInAppPurchaseManager() {
		Engine.WorldReset += () => { owned.Clear(); ActionBillingSetupFinished = null; ActionRetrieveProducsFinished = null; ActionProductPurchased = null; };
	}

	public AndroidInventory inventory = new AndroidInventory();
	readonly List<string> registered = new List<string>();

	// For tests only: the Google account owns this product from now on (until the world is reset).
	public static void SetOwnedForTest(string sku) {
		owned.Add(sku);
	}

	public void AddProduct(string sku) {
		if (!registered.Contains(sku)) registered.Add(sku);
	}

	public void LoadStore() {
		Engine.Later(() => { if (ActionBillingSetupFinished != null) ActionBillingSetupFinished(new BillingResult { isSuccess = true }); });
	}

	// The Play Store lists each registered product at its price.
	public void RetrieveProducDetails() {
		Engine.Later(() => {
			foreach (string sku in registered) {
				inventory.products[sku] = new GoogleProductTemplate { SKU = sku, price = "$1.99", priceCurrencyCode = "USD" };
			}
			if (ActionRetrieveProducsFinished != null) ActionRetrieveProducsFinished(new BillingResult { isSuccess = true });
		});
	}

	public void Purchase(string sku) {
		Debug.Log("Google Play purchase: " + sku + " - the payment did not go through");
		Engine.Later(() => { if (ActionProductPurchased != null) ActionProductPurchased(new BillingResult { isSuccess = false, purchase = new GooglePurchaseTemplate { SKU = sku } }); });
	}
}

// ---- Google Play Games ----

public enum GP_ConnectionResultCode {
	SUCCESS = 0,
	SIGN_IN_REQUIRED = 4
}

public class GooglePlayConnectionResult {
	public GP_ConnectionResultCode code;
	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayResult {
	public bool isSuccess;
}

public class GP_LeaderboardResult : GooglePlayResult {
}

public class GooglePlayerTemplate {
	public string playerId;
	public string name;
	public Texture2D icon;
}

public class GPScore {
	public long LongScore;
	public int Rank;
	public string PlayerId;
	public long score { get { return LongScore; } }
}

public class GPAchievement {
	public string id;
	public GPAchievementState state;
}

public class GPLeaderBoard {
	// Each player's best score submitted in this run, by player id.
	internal readonly Dictionary<string, long> best = new Dictionary<string, long>();

	// Rank 1 is the best score. Every score of the run is an all-time one, and the local player is
	// in both the global and the friends collection.
	public GPScore GetScore(int rank, GPBoardTimeSpan timeSpan, GPCollectionType collection) {
		var ranked = best.OrderByDescending(s => s.Value).ToList();
		if (rank < 1 || rank > ranked.Count) return null;
		return new GPScore { LongScore = ranked[rank - 1].Value, Rank = rank, PlayerId = ranked[rank - 1].Key };
	}
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
	// The device's Google account is signed in to Play Games when the game starts.
	public static GPConnectionState State = GPConnectionState.STATE_CONNECTED;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	static GooglePlayConnection() {
		Engine.WorldReset += () => { State = GPConnectionState.STATE_CONNECTED; ActionConnectionResultReceived = null; };
	}

	// The player signs in with the device's Google account.
	public void Connect() {
		State = GPConnectionState.STATE_CONNECTING;
		Engine.Later(() => {
			State = GPConnectionState.STATE_CONNECTED;
			if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
		});
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
	public static event Action<GooglePlayResult> ActionScoresListLoaded;
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;

	// The device's Google account, and what the Play Games service keeps for the run: the
	// leaderboards, and the achievements the game's Play Games configuration defines.
	static readonly GooglePlayerTemplate localPlayer = new GooglePlayerTemplate { playerId = "local-player", name = "Player", icon = new Texture2D(96, 96) };
	static readonly Dictionary<string, GPLeaderBoard> leaderBoards = new Dictionary<string, GPLeaderBoard>();
	static readonly Dictionary<string, GPAchievement> achievementList = new[] {
		"ACHIEVEMENT_ID_VICTORY", "ACHIEVEMENT_ID_WIN80", "ACHIEVEMENT_ID_WIN100", "ACHIEVEMENT_ID_EASY", "ACHIEVEMENT_ID_CLOSE", "ACHIEVEMENT_ID_PURE"
	}.ToDictionary(id => id, id => new GPAchievement { id = id, state = GPAchievementState.STATE_REVEALED });

	// A new world starts with empty leaderboards, no achievement unlocked and no listeners.
	static GooglePlayManager() {
		Engine.WorldReset += () => {
			leaderBoards.Clear();
			foreach (GPAchievement a in achievementList.Values) a.state = GPAchievementState.STATE_REVEALED;
			ActionScoresListLoaded = null; ActionAchievementsLoaded = null; ActionScoreSubmited = null;
		};
	}

	public GooglePlayerTemplate player { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED ? localPlayer : null; } }

	public Dictionary<string, GPAchievement> achievements { get { return achievementList; } }

	static GPLeaderBoard Board(string leaderboardId) {
		if (!leaderBoards.ContainsKey(leaderboardId)) leaderBoards[leaderboardId] = new GPLeaderBoard();
		return leaderBoards[leaderboardId];
	}

	public void SubmitScoreById(string leaderboardId, long score) {
		GPLeaderBoard board = Board(leaderboardId);
		long best;
		if (!board.best.TryGetValue(localPlayer.playerId, out best) || score > best) board.best[localPlayer.playerId] = score;
		Engine.Later(() => { if (ActionScoreSubmited != null) ActionScoreSubmited(new GP_LeaderboardResult { isSuccess = true }); });
	}

	public void LoadTopScores(string leaderboardId, GPBoardTimeSpan timeSpan, GPCollectionType collection, int maxResults) {
		Board(leaderboardId);
		Engine.Later(() => { if (ActionScoresListLoaded != null) ActionScoresListLoaded(new GooglePlayResult { isSuccess = true }); });
	}

	public GPLeaderBoard GetLeaderBoard(string leaderboardId) {
		GPLeaderBoard board;
		leaderBoards.TryGetValue(leaderboardId, out board);
		return board;
	}

	public GooglePlayerTemplate GetPlayerById(string playerId) {
		return playerId == localPlayer.playerId ? localPlayer : null;
	}

	public void LoadAchievements() {
		Engine.Later(() => { if (ActionAchievementsLoaded != null) ActionAchievementsLoaded(new GooglePlayResult { isSuccess = true }); });
	}

	public GPAchievement GetAchievement(string achievementId) {
		GPAchievement achievement;
		achievementList.TryGetValue(achievementId, out achievement);
		return achievement;
	}

	public void UnlockAchievementById(string achievementId) {
		GPAchievement achievement = GetAchievement(achievementId);
		if (achievement != null) achievement.state = GPAchievementState.STATE_UNLOCKED;
	}

	public void ShowAchievementsUI() {
		Debug.Log("Google Play achievements: " + string.Join(", ", achievementList.Values.Select(a => a.id + " " + a.state).ToArray()));
	}
}

// ---- Native dialogs and sharing ----

public class AndroidMessage {
	public static void Create(string title, string message) {
		Debug.Log("Android dialog: " + title + " - " + message + " [OK]");
	}
}

public class AndroidRateUsPopUp {
	// The player's answer to the rate pop-ups, set by the host; by default "remind me later".
	public static AndroidDialogResult answer = AndroidDialogResult.REMIND;

	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no) {
		Debug.Log("Android rate pop-up: " + title + " - " + message + " [" + yes + "] [" + later + "] [" + no + "]");
		AndroidRateUsPopUp popup = new AndroidRateUsPopUp();
		Engine.Later(() => {
			AndroidDialogResult result = answer;
			if (result == AndroidDialogResult.RATED) Application.OpenURL(url);
			if (popup.ActionComplete != null) popup.ActionComplete(result);
		});
		return popup;
	}
}

public class AndroidSocialGate {
	public static void StartShareIntent(string caption, string message, string subject) {
		Debug.Log("Android share: " + caption + " - " + message);
	}

	public static void StartShareIntent(string caption, string message, Texture2D texture, string subject) {
		Debug.Log("Android share: " + caption + " - " + message + " (image " + texture.width + "x" + texture.height + ")");
	}
}
