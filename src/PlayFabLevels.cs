/*
 * Copies the saved best result per level from DataSaveManager, or uses a single 0 entry when none
 * exist. The result is used for JSON upload and for counting completed levels.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayFabLevels {
    public List<int> BestPerLevel;        

    public PlayFabLevels()
    {
        if(DataSaveManager.BestPerLevel != null)
        {
            BestPerLevel = new List<int>(DataSaveManager.BestPerLevel);
        }
        else
        {
            BestPerLevel = new List<int>() { 0 };
        }
    }
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    public int GetTotalLevels()
    {
        int completedLvls = 0;
        // Index 0 is skipped, so the default { 0 } list counts 0 levels.
        for (int i = 1; i < BestPerLevel.Count; i++)
        {
            if (BestPerLevel[i] > 0)
            {
                completedLvls++;
            }
        }
        return completedLvls;
    }
}
