/*
 * Wraps a serializable copy of an EnergyManager so JsonUtility can write it; GetManager returns
 * that copy.
 */
using UnityEngine;

[System.Serializable]
public class PlayFabEnergy {
    public SerializableEnergyManager energy;

    public PlayFabEnergy(EnergyManager energy)
    {
        this.energy = new SerializableEnergyManager(energy);
    }

    public SerializableEnergyManager GetManager()
    {
        return energy;
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
