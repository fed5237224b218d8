/*
 * Plain serializable carriers for PlayFab results. LeaderboardInfo copies the id, display name,
 * statistic value and position from a PlayFab leaderboard entry, and PlayerStatistics holds a
 * statistic's name, version and value.
 */
using UnityEngine;
using PlayFab.ClientModels;
namespace PlayFabStructs {
    [System.Serializable]
    public struct LeaderboardInfo
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;

        public LeaderboardInfo(PlayerLeaderboardEntry entry)
        {
            PlayFabId = entry.PlayFabId;
            DisplayName = entry.DisplayName;
            StatValue = entry.StatValue;
            Position = entry.Position;
        }
        public override string ToString()
        {
            // Builds one labelled line per field, so each entry prints as four lines.
            string message = string.Empty;
            message += "PlayFabId: " + PlayFabId;
            message += "\nName: " + DisplayName;
            message += "\nValue: " + StatValue.ToString();
            message += "\nPosition: " + Position.ToString();

            return message;
        }
    }

    [System.Serializable]    
    public class PlayerStatistics
    {
        public string StatisticName;
        public uint Version;
        public int Value;

        public PlayerStatistics()
        {

        }
    }
}
