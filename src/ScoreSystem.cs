using UnityEngine;

/// <summary>
/// Reports leaderboard scores and achievements to the platform's service, one id per value.
/// </summary>
public static class ScoreSystem
{
	public static void ReportIntScoreToLeaderboard (GameLeaderboard board, int score)
	{
		string id = "rft.leaderboard." + board;
		Social.ReportScore (score, id, success => Debug.Log ("Score " + score + " to " + id + ": " + success));
	}

	public static void ReportFinishedAchievment (GameAchievment achievment)
	{
		string id = "rft.achievement." + achievment;
		Social.ReportProgress (id, 100.0, success => Debug.Log ("Achievement " + id + ": " + success));
	}
}
