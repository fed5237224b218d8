using System;

/// <summary>
/// The EnergyManager values in a form JsonUtility can write.
/// </summary>
[Serializable]
public class SerializableEnergyManager
{
    public int energy;
    public int maxEnergy;

    public SerializableEnergyManager(EnergyManager manager)
    {
        energy = manager.energy;
        maxEnergy = manager.maxEnergy;
    }

    public EnergyManager ToEnergyManager()
    {
        EnergyManager manager = new EnergyManager();
        manager.energy = energy;
        manager.maxEnergy = maxEnergy;
        return manager;
    }
}
