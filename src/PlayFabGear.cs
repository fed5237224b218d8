/*
 * Holds the unlocked item ids for three gear kinds as a list of three GearList entries indexed by
 * the Gear.TYPE value. Each setter replaces one slot, and the nesting lets JsonUtility serialize
 * the lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayFabGear {
    public List<GearList> unlockedGear;    

    public PlayFabGear()
    {
        unlockedGear = new List<GearList>();
        unlockedGear.Add(new GearList());
        unlockedGear.Add(new GearList());
        unlockedGear.Add(new GearList());
    }
    public void SetUniforms(ref List<int> uniformsUnlocked)
    {
        // Copies the caller's list, so later edits to it do not reach this object.
        unlockedGear[(int)Gear.TYPE.UNIFORM].unlockedGear = new List<int>(uniformsUnlocked);
    }

    public void SetBoots(ref List<int> bootsUnlocked)
    {
        unlockedGear[(int)Gear.TYPE.BOOTS].unlockedGear = new List<int>(bootsUnlocked);
    }

    public void SetBalls(ref List<int> ballsUnlocked)
    {
        unlockedGear[(int)Gear.TYPE.BALL].unlockedGear = new List<int>(ballsUnlocked);
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Needs all three inner lists set, by the setters or by FromJson, because a new GearList
    /// leaves its list null.
    /// </summary>
    public int GetTotalGearUnlocked()
    {
        return unlockedGear[(int)Gear.TYPE.UNIFORM].unlockedGear.Count + unlockedGear[(int)Gear.TYPE.BOOTS].unlockedGear.Count + unlockedGear[(int)Gear.TYPE.BALL].unlockedGear.Count;
    }
    public PlayFabGear FromJson(string json)
    {
        return JsonUtility.FromJson<PlayFabGear>(json);
    }
}

[System.Serializable]
public class GearList
{
    public List<int> unlockedGear;
}
