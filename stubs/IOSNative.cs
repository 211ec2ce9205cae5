// Stands in for Stan's iOS Native plugin: Game Center (GameCenterManager, GK_*), its results
// (ISN_Result), Twitter posting (IOSSocialManager) and the native pop-ups (IOSNativePopUpManager).
// Only the members the scripts use. Nothing in the scripts asks Game Center to sign the player in
// (the game runs as its Android build), so the player stays signed out: Player is null, and Game
// Center refuses scores and leaderboard requests. Achievement progress is kept for the run.
// Answers arrive on a later frame, as the plugin's callbacks do. The plugin's enums are the ones
// in src/AN__EnumDecs.cs, compiled into this library.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Result {
	public bool IsSucceeded;
	public bool IsFailed { get { return !IsSucceeded; } }
}

public class GK_Player {
	public string Id;
	public string Alias;
	public Texture2D SmallPhoto;
}

public class GK_Score {
	public long LongScore;
	public int Rank;
	public string PlayerId;
	public GK_Player Player;
}

public class GK_Leaderboard {
	// The scores loaded for this leaderboard, ranked from 1.
	public List<GK_Score> scores = new List<GK_Score>();

	public GK_Score GetScore(int rank, GK_TimeSpan timeSpan, GK_CollectionType collection) {
		return scores.Find(s => s.Rank == rank);
	}

	public GK_Score GetCurrentPlayerScore(GK_TimeSpan timeSpan, GK_CollectionType collection) {
		return scores.Find(s => s.Player == GameCenterManager.Player);
	}
}

public class GK_LeaderboardResult : ISN_Result {
	public GK_Leaderboard Leaderboard;
}

public enum IOSDialogResult {
	RATED,
	REMIND,
	DECLINED
}

public static class IOSSocialManager {
	public static event Action<ISN_Result> OnTwitterPostResult;
}

public static class IOSNativePopUpManager {
	public static void dismissCurrentAlert() {
		Debug.Log("iOS alert dismissed");
	}
}

public static class GameCenterManager {
	public static event Action<ISN_Result> OnAuthFinished;
	public static event Action<ISN_Result> OnScoresListLoaded;
	public static event Action<ISN_Result> OnScoreSubmitted;
	public static event Action<GK_LeaderboardResult> OnLeadrboardInfoLoaded;

	// The signed-in player: none, as no script signs in.
	public static GK_Player Player { get; private set; }
	public static bool IsPlayerAuthenticated { get { return Player != null; } }

	static readonly Dictionary<string, float> achievementProgress = new Dictionary<string, float>();

	public static float GetAchievementProgress(string achievementId) {
		float progress;
		achievementProgress.TryGetValue(achievementId, out progress);
		return progress;
	}

	public static void SubmitAchievement(float percent, string achievementId, bool showNotification) {
		achievementProgress[achievementId] = percent;
	}

	// Refused: the player is signed out.
	public static void ReportScore(long score, string leaderboardId) {
		Engine.Later(() => { if (OnScoreSubmitted != null) OnScoreSubmitted(new ISN_Result { IsSucceeded = false }); });
	}

	// A signed-out player has no leaderboard and no other player loaded.
	public static GK_Leaderboard GetLeaderboard(string leaderboardId) {
		return null;
	}

	public static GK_Player GetPlayerById(string playerId) {
		return null;
	}

	public static void LoadLeaderboardInfo(string leaderboardId) {
		Engine.Later(() => { if (OnLeadrboardInfoLoaded != null) OnLeadrboardInfoLoaded(new GK_LeaderboardResult { IsSucceeded = false }); });
	}

	public static void IssueLeaderboardChallenge(string leaderboardId, string message, string playerId) {
		Debug.Log("Game Center challenge to " + playerId + " on " + leaderboardId + ": " + message);
	}
}
