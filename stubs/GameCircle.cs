// Stands in for Amazon's GameCircle plugin: the service start (AGSClient), the local player
// (AGSPlayerClient), leaderboards (AGSLeaderboardsClient) and achievements (AGSAchievementsClient)
// with their responses. Only the members the scripts use. The player signs in as the device's
// Amazon account; the service keeps the leaderboards and achievements for the run; its answers
// arrive on a later frame, as the plugin's callbacks do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum LeaderboardScope {
	GlobalAllTime,
	FriendsAllTime
}

public class AGSPlayer {
	public string playerId;
	public string alias;
	public string avatarUrl;
}

public class AGSScore {
	public long scoreValue;
	public int rank;
	public AGSPlayer player;
}

public class AGSAchievement {
	public string id;
	public bool isUnlocked;
}

public class AGSRequestResponse {
	public string error;
	public bool IsError() { return !string.IsNullOrEmpty(error); }
}

public class AGSRequestPlayerResponse : AGSRequestResponse {
	public AGSPlayer player;
}

public class AGSRequestScoresResponse : AGSRequestResponse {
	public List<AGSScore> scores;
}

public class AGSSubmitScoreResponse : AGSRequestResponse {
}

public class AGSRequestAchievementsForPlayerResponse : AGSRequestResponse {
	public List<AGSAchievement> achievements;
}

public static class AGSClient {
	static bool ready;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	public static bool IsServiceReady() { return ready; }

	// A new world starts before the service does; its listeners subscribe afresh.
	static AGSClient() {
		Engine.WorldReset += () => { ready = false; ServiceReadyEvent = null; ServiceNotReadyEvent = null; };
	}

	// The service starts and signs the player in.
	public static void Init() {
		Engine.Later(() => {
			ready = true;
			if (ServiceReadyEvent != null) ServiceReadyEvent();
		});
	}
}

public static class AGSPlayerClient {
	// The device's Amazon account; its avatar is a blank picture that the game server stand-in serves.
	internal static readonly AGSPlayer localPlayer = new AGSPlayer { playerId = "local-player", alias = "Player", avatarUrl = "http://avatars.example/local-player.png" };

	public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;

	static AGSPlayerClient() {
		Engine.WorldReset += () => { RequestLocalPlayerCompleted = null; };
	}

	public static void RequestLocalPlayer(int userData = 0) {
		Engine.Later(() => { if (RequestLocalPlayerCompleted != null) RequestLocalPlayerCompleted(new AGSRequestPlayerResponse { player = localPlayer }); });
	}
}

public static class AGSLeaderboardsClient {
	// Each leaderboard: every player's best score submitted in this run.
	static readonly Dictionary<string, Dictionary<AGSPlayer, long>> leaderboards = new Dictionary<string, Dictionary<AGSPlayer, long>>();

	public static event Action<AGSRequestScoresResponse> RequestScoresCompleted;
	public static event Action<AGSSubmitScoreResponse> SubmitScoreCompleted;

	// A new world starts with empty leaderboards.
	static AGSLeaderboardsClient() {
		Engine.WorldReset += () => { leaderboards.Clear(); RequestScoresCompleted = null; SubmitScoreCompleted = null; };
	}

	static Dictionary<AGSPlayer, long> Board(string leaderboardId) {
		if (!leaderboards.ContainsKey(leaderboardId)) leaderboards[leaderboardId] = new Dictionary<AGSPlayer, long>();
		return leaderboards[leaderboardId];
	}

	public static void SubmitScore(string leaderboardId, long score, int userData = 0) {
		Dictionary<AGSPlayer, long> board = Board(leaderboardId);
		long best;
		if (!board.TryGetValue(AGSPlayerClient.localPlayer, out best) || score > best) board[AGSPlayerClient.localPlayer] = score;
		Engine.Later(() => { if (SubmitScoreCompleted != null) SubmitScoreCompleted(new AGSSubmitScoreResponse()); });
	}

	// Best first, ranked from 1. Every score of the run is an all-time one, and the local player
	// is among the friends too.
	public static void RequestScores(string leaderboardId, LeaderboardScope scope, int userData = 0) {
		Engine.Later(() => {
			List<AGSScore> scores = Board(leaderboardId).OrderByDescending(s => s.Value)
				.Select((s, i) => new AGSScore { scoreValue = s.Value, rank = i + 1, player = s.Key }).ToList();
			if (RequestScoresCompleted != null) RequestScoresCompleted(new AGSRequestScoresResponse { scores = scores });
		});
	}
}

public static class AGSAchievementsClient {
	// The achievements the game's GameCircle configuration defines, and whether each is unlocked.
	static readonly Dictionary<string, bool> unlocked = new[] { "victory", "win80", "win100", "easy", "close", "pure" }.ToDictionary(id => id, id => false);

	public static event Action<AGSRequestAchievementsForPlayerResponse> RequestAchievementsForPlayerCompleted;

	// A new world starts with none unlocked.
	static AGSAchievementsClient() {
		Engine.WorldReset += () => {
			foreach (string id in unlocked.Keys.ToList()) unlocked[id] = false;
			RequestAchievementsForPlayerCompleted = null;
		};
	}

	public static void RequestAchievementsForPlayer(string playerId, int userData = 0) {
		Engine.Later(() => {
			List<AGSAchievement> achievements = unlocked.Select(a => new AGSAchievement { id = a.Key, isUnlocked = a.Value }).ToList();
			if (RequestAchievementsForPlayerCompleted != null) RequestAchievementsForPlayerCompleted(new AGSRequestAchievementsForPlayerResponse { achievements = achievements });
		});
	}

	// Full progress unlocks the achievement.
	public static void UpdateAchievementProgress(string achievementId, float progress, int userData = 0) {
		if (unlocked.ContainsKey(achievementId) && progress >= 100f) unlocked[achievementId] = true;
	}

	public static void ShowAchievementsOverlay() {
		Debug.Log("GameCircle achievements: " + string.Join(", ", unlocked.Select(a => a.Key + (a.Value ? " unlocked" : " locked")).ToArray()));
	}
}
