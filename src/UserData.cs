using System;

/// <summary>
/// The local player's profile and online record, saved locally and copied into PlayFabData for
/// the cloud.
/// </summary>
[Serializable]
public class UserData
{
    public string name;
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

    /// <summary>
    /// A new player: level 1 with nothing else earned yet.
    /// </summary>
    public UserData()
    {
        name = "Player";
        level = 1;
    }

    /// <summary>
    /// Takes the progress of a cloud snapshot. The snapshot holds no name, so the caller sets it.
    /// </summary>
    public UserData(PlayFabData data)
    {
        level = data.level;
        currentexp = data.currentexp;
        coin = data.coin;
        wongames = data.wongames;
        losegames = data.losegames;
        totalgames = data.totalgames;
        totalshots = data.totalshots;
        goals = data.goals;
        sidegoals = data.sidegoals;
        cornergoals = data.cornergoals;
        goalstreak = data.goalstreak;
        winstreak = data.winstreak;
        flag = data.flag;
        cup0 = data.cup0;
        cup1 = data.cup1;
        cup2 = data.cup2;
    }

    public int GetTotalGames()
    {
        return totalgames;
    }

    public string GetName()
    {
        return name;
    }
}
