using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local save. SaveData writes every field and the local user to PlayerPrefs as JSON;
/// LoadData reads them back at the start. A new player owns item 0 of each gear list.
/// </summary>
public static class DataSaveManager
{
    /// <summary>
    /// Null until LoadData runs, so the Unlock methods and SaveData must come after it.
    /// </summary>
    public static List<int> uniformsUnlocked;
    public static List<int> bootsUnlocked;
    public static List<int> ballsUnlocked;
    public static List<int> BestPerLevel;
    public static bool AdsOff;
    public static ProtectedInt lives;
    public static int maxLives;
    public static EnergyManager energy;
    public static int lastDay;
    public static int daysToShowRate;
    public static int completedlevels;

    /// <summary>
    /// Its initial values are a new player's.
    /// </summary>
    [Serializable]
    class SaveFile
    {
        /// <summary>
        /// Item 0 of each list is owned from the start. Lives and energy start at 5 of 5.
        /// </summary>
        public List<int> uniformsUnlocked = new List<int>() { 0 };
        public List<int> bootsUnlocked = new List<int>() { 0 };
        public List<int> ballsUnlocked = new List<int>() { 0 };
        public List<int> BestPerLevel = new List<int>() { 0 };
        public bool AdsOff;
        public int lives = 5, maxLives = 5, lastDay, daysToShowRate, completedlevels;
        public SerializableEnergyManager energy = new SerializableEnergyManager(new EnergyManager() { energy = 5, maxEnergy = 5 });
    }

    public static void SaveData()
    {
        // The lists go in by reference; only the JSON string holds a copy.
        SaveFile save = new SaveFile()
        {
            uniformsUnlocked = uniformsUnlocked,
            bootsUnlocked = bootsUnlocked,
            ballsUnlocked = ballsUnlocked,
            BestPerLevel = BestPerLevel,
            AdsOff = AdsOff,
            lives = lives,
            maxLives = maxLives,
            energy = new SerializableEnergyManager(energy),
            lastDay = lastDay,
            daysToShowRate = daysToShowRate,
            completedlevels = completedlevels
        };
        PlayerPrefs.SetString("SaveData", JsonUtility.ToJson(save));
        // The local user is written with every save, so LoadData reads LocalUser whenever SaveData
        // exists.
        PlayerPrefs.SetString("LocalUser", JsonUtility.ToJson(MultiplayerParams.Instance.localUser));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Without a save, a new player starts.
    /// </summary>
    public static void LoadData()
    {
        SaveFile save = new SaveFile();
        UserData user = new UserData();
        if (PlayerPrefs.HasKey("SaveData"))
        {
            save = JsonUtility.FromJson<SaveFile>(PlayerPrefs.GetString("SaveData"));
            user = JsonUtility.FromJson<UserData>(PlayerPrefs.GetString("LocalUser"));
        }
        // These fields now share the loaded save's lists, and the unlocks change them in place.
        uniformsUnlocked = save.uniformsUnlocked;
        bootsUnlocked = save.bootsUnlocked;
        ballsUnlocked = save.ballsUnlocked;
        BestPerLevel = save.BestPerLevel;
        AdsOff = save.AdsOff;
        lives = save.lives;
        maxLives = save.maxLives;
        energy = save.energy.ToEnergyManager();
        lastDay = save.lastDay;
        daysToShowRate = save.daysToShowRate;
        completedlevels = save.completedlevels;
        MultiplayerParams.Instance.SetUser(user);
    }

    public static void UnlockUniform(int index)
    {
        Unlock(uniformsUnlocked, index);
    }

    public static void UnlockBoots(int index)
    {
        Unlock(bootsUnlocked, index);
    }

    public static void UnlockBall(int index)
    {
        Unlock(ballsUnlocked, index);
    }

    /// <summary>
    /// An index already owned is ignored, so each appears once. Nothing is written here; SaveData
    /// must follow.
    /// </summary>
    static void Unlock(List<int> unlocked, int index)
    {
        if (!unlocked.Contains(index))
        {
            unlocked.Add(index);
        }
    }
}
