/// <summary>
/// The player's lives as the menus read them. DataSaveManager.lives and maxLives are the source;
/// UpdateEnergyFromManager copies them in after a change.
/// </summary>
public class EnergyManager
{
    public int energy;
    public int maxEnergy;

    public void UpdateEnergyFromManager()
    {
        energy = DataSaveManager.lives;
        maxEnergy = DataSaveManager.maxLives;
    }
}
