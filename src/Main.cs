/*
 * Static helpers for the gold balance, reward-day counters and difficulty setting, persisted
 * through DataSystem or PlayerPrefs, plus timestamp and hash utilities.
 */
using UnityEngine;

public class Main : MonoBehaviour 
{

	//global fixed time scale
	public static float FixedTimeScale = 1;

    /// <summary>
    /// Every threshold the new total has reached is reported again on each call, so a total of 150
    /// reports both the 10 and 100 gold achievements. The leaderboard receives the full balance,
    /// not the amount.
    /// </summary>
    public static void GiveGold(int amount)
    {
        if (amount == 0)
            return;

        //save gold
        DataSystem.API_SetGold(DataSystem.API_GetGold() + amount);
        int gold = DataSystem.API_GetGold();

        //report gold
        ScoreSystem.ReportIntScoreToLeaderboard(GameLeaderboard.Richests, gold);

        if (gold >= 10)
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get10Gold);
        if (gold >= 100)
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get100Gold);
        if (gold >=  1000)
            ScoreSystem.ReportFinishedAchievment(GameAchievment.Get1000Gold);

        //make sound
        SoundSystem.Singleton.CollectPointSound();
    }

    /// <summary>
    /// Taking exactly the whole balance is allowed and leaves zero. A shortfall shows a
    /// notification and changes nothing.
    /// </summary>
    public static bool TryTakeGold(int amount)
    {
        int gold = DataSystem.API_GetGold();
        int newGold = gold - amount;
        if (newGold < 0)
        {
            UIGamePlayMain.Singleton.API_ShowNotification("Not enough gold!");
            return false;
        }

        DataSystem.API_SetGold(newGold);
        return true;
    }

	

    //converts date to unix timestamp
    public static long UnixTimestampFromDateTime(System.DateTime date)
    {
        // Integer division drops partial seconds, so an input 90.5 seconds after the epoch gives
        // 90.
        long unixTimestamp = date.Ticks - new System.DateTime(1970, 1, 1).Ticks;
        unixTimestamp /= System.TimeSpan.TicksPerSecond;
        return unixTimestamp;
    }

    //standard md5 hash utility
    public static string GetMD5Hash(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        using (var md5 = System.Security.Cryptography.MD5.Create())
        {
            byte[] result = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text));
            // The result is 32 lowercase hex characters; null or empty input returns an empty
            // string instead.
            return System.BitConverter.ToString(result).Replace("-", string.Empty).ToLower();
        }
    }

	public static int GetLastRewardDayNum()
	{
		return PlayerPrefs.GetInt ("last_reward_day");
	}
	public static int GetLastRewardMonthDay()
	{
		return PlayerPrefs.GetInt ("last_reward_day_month");
	}

	public static void SetRewardMonthDay(int day)
	{
		PlayerPrefs.SetInt ("last_reward_day_month", day);
	}

	public static void SetRewardDayNum()
	{
		PlayerPrefs.SetInt ("last_reward_day", GetLastRewardDayNum () + 1);
	}

	public static float GetDifficulityInterpreted() {
		// Stored difficulty plus one, so a missing key (read as 0) gives a multiplier of 1 and a
		// stored 2 gives 3.
		float value = PlayerPrefs.GetInt ("difficulity") + 1f;
		if (value == 0) {
			value = 1;
		}

		if (float.IsNaN (value)) {
			value = 1;
		}

		return value;
	}

	public static int GetDifficulityRaw() {
		return PlayerPrefs.GetInt ("difficulity");
	}
}
