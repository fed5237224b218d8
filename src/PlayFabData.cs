/*
 * Takes a snapshot of a UserData's level, experience, coins, match and goal statistics, streaks,
 * flag and cups. It adds the ads-off setting and the UTC time of the snapshot, and turns the
 * result into JSON with Unity's JsonUtility, which writes the public fields.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayFabData
{
    public int level;
    public int currentexp;    
    public int coin;
    public int wongames;
    public int losegames;
    public int totalgames;
    public int totalshots;
    public int goals;
    public int sidegoals;
    public int cornergoals;
    public int goalstreak;
    public int winstreak;
    public int flag;
    public int cup0;
    public int cup1;
    public int cup2;
    public int adsOff;
    public SerializableDateTime lastSaveDate;

    public PlayFabData(UserData user)
    {
        level = user.level;
        currentexp = user.currentexp;        
        coin = user.coin;
        wongames = user.wongames;
        losegames = user.losegames;
        totalgames = user.totalgames;
        totalshots = user.totalshots;
        goals = user.goals;
        sidegoals = user.sidegoals;
        cornergoals = user.cornergoals;
        goalstreak = user.goalstreak;
        winstreak = user.winstreak;
        flag = user.flag;
        cup0 = user.cup0;
        cup1 = user.cup1;
        cup2 = user.cup2;
        // Stored as an int: 1 when ads are off, 0 otherwise.
        adsOff = DataSaveManager.AdsOff ? 1 : 0;
        lastSaveDate = new SerializableDateTime(DateTime.UtcNow);
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
    /// <summary>
    /// Leaves this object unchanged and builds and returns a new instance from the JSON.
    /// </summary>
    public PlayFabData FromJson(string json)
    {
        return JsonUtility.FromJson<PlayFabData>(json);
    }
}
