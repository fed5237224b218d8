/*
 * Describes one ranked game offered for matchmaking: its lobby, its master, its rank and how long
 * it has been running. The matchmaker sorts these by rank and running time.
 */
using UnityEngine;

public class RankedGameInfo    {
    //Lobby to join
    public string lobbyId;
    //Master of the lobby
    public string masterId;
    ELO_RANK gameRank;
    /// <summary>
    /// Seconds the game has been active, as ToString reports; smaller values sort first.
    /// </summary>
    uint runningTime;

    public RankedGameInfo(string lobbyid, string masterId, string rank, uint time)
    {
        this.lobbyId = lobbyid;
        this.masterId = masterId;
        this.runningTime = time;
        // The rank string must match an ELO_RANK name exactly; any other text, null included,
        // becomes DIAMOND.
        if (rank == ELO_RANK.BRONZE.ToString())
        {
            gameRank = ELO_RANK.BRONZE;
        }
        else if (rank == ELO_RANK.SILVER.ToString())
        {
            gameRank = ELO_RANK.SILVER;
        }
        else if (rank == ELO_RANK.GOLD.ToString())
        {
            gameRank = ELO_RANK.GOLD;
        }
        else if (rank == ELO_RANK.PLATINUM.ToString())
        {
            gameRank = ELO_RANK.PLATINUM;
        }
        else
        {
            gameRank = ELO_RANK.DIAMOND;
        }
        
    }

    public ELO_RANK GetRank()
    {
        return gameRank;
    }

    public uint GetRunningTime()
    {
        return runningTime;
    }

    public void SetTime(uint time)
    {
        runningTime = time;
    }

    public override string ToString()
    {
        return "Game " + lobbyId + " with rank: " + gameRank + " has been active " + runningTime + " seconds";
    }
}
