/*
 * Tests the game's core state, each starting from the fresh engine and empty save that the base
 * class sets up. The cloud snapshot classes are built from the local save and round-tripped
 * through JSON. Reward tokens are run until they pay coins or lives. The online cup follows the
 * chosen mode, and a save is written and then read back after a full engine reset. Each test loads
 * a scene first, because the singletons it checks are set up by the loaded scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Cloud snapshots, rewards, cups and the local save: the game's own core.</summary>
public class CoreTests : GameTest
{
    [Fact]
    public void CloudSnapshotsAreBuiltFromTheLocalSaveAndReadBack()
    {
        StartGame();
        DataSaveManager.UnlockUniform(2);
        // The repeated unlock of uniform 2 must not add a second entry; otherwise the gear total
        // of 4 asserted below would not hold.
        DataSaveManager.UnlockUniform(2);
        // Two of these four best scores are non-zero, which matches the level total of 2 read back
        // below.
        DataSaveManager.BestPerLevel = new List<int>() { 0, 3, 0, 1 };
        DataSaveManager.AdsOff = true;
        MultiplayerParams.Instance.ModifyUserCoins(250);

        PlayFabGear gear = new PlayFabGear();
        gear.SetUniforms(ref DataSaveManager.uniformsUnlocked);
        gear.SetBoots(ref DataSaveManager.bootsUnlocked);
        gear.SetBalls(ref DataSaveManager.ballsUnlocked);
        Assert.Equal(4, gear.FromJson(gear.ToJson()).GetTotalGearUnlocked());
        Assert.Equal(2, JsonUtility.FromJson<PlayFabLevels>(new PlayFabLevels().ToJson()).GetTotalLevels());
        PlayFabData data = new PlayFabData(MultiplayerParams.Instance.localUser);
        PlayFabData back = data.FromJson(data.ToJson());
        Assert.Equal(250, back.coin);
        Assert.Equal(1, back.adsOff);
        Assert.Equal(250, new UserData(back).coin);
        // Energy is untouched since the start, so it must come back as 5 through the snapshot, its
        // manager and the rebuilt energy manager.
        Assert.Equal(5, JsonUtility.FromJson<PlayFabEnergy>(new PlayFabEnergy(DataSaveManager.energy).ToJson()).GetManager().ToEnergyManager().energy);
    }

    [Fact]
    public void RewardTokensBurstFlyAndPayCoins()
    {
        StartGame();
        SceneFile.Named("RewardWindow").SetActive(true);
        // Three seconds is long enough for the tokens to burst, fly and pay. By then the counter
        // shows 100 coins, and the first token is hidden again under MatchReward.
        Engine.Run(3);
        Assert.Equal(100, MultiplayerParams.Instance.GetCoins());
        Assert.Equal("100", Find<Text>("CoinsText").text);
        Assert.False(SceneFile.Named("Reward0").activeSelf);
        Assert.Equal("MatchReward", SceneFile.Named("Reward0").transform.parent.name);
    }

    [Fact]
    public void LifeTokensAddLivesAndSaveThem()
    {
        StartGame();
        foreach (CoinRewIngame token in SceneFile.Named("MatchReward").GetComponentsInChildren<CoinRewIngame>(true))
        {
            token.IsLife = true;
            token.FinalPos = SceneFile.Named("LivesIcon").transform;
        }
        // Every token now pays one life and no coins, so the lives go from the starting 5 to 10.
        Find<CoinStartAnim>("MatchReward").RewPerCoin = 1;
        SceneFile.Named("RewardWindow").SetActive(true);
        Engine.Run(3);
        Assert.Equal(10, (int)DataSaveManager.lives);
        Assert.Equal(10, DataSaveManager.energy.energy);
        Assert.Equal("10", Find<Text>("LivesText").text);
        Assert.Equal(0, MultiplayerParams.Instance.GetCoins());
        Assert.Contains("\"lives\":10", PlayerPrefs.GetString("SaveData"));
    }

    [Fact]
    public void CupOfTheSelectedMode()
    {
        Load(Scenes.First);
        MultiplayerParams.Instance.onlineMode = 2;
        Engine.Run(0.1f);
        Assert.Equal("cup2", Find<Image>("OnlineCup").sprite.name);
    }

    [Fact]
    public void SaveIsReadBackAtTheNextStart()
    {
        StartGame();
        MultiplayerParams.Instance.ModifyUserCoins(700);
        DataSaveManager.lives += 2;
        DataSaveManager.UnlockBall(1);
        DataSaveManager.SaveData();

        // The engine reset and the PlayerPrefs reload drop all in-memory state. The checks below
        // pass only if SaveData held 700 coins, lives of 5 + 2 = 7 and balls {0, 1}.
        Engine.Reset();
        PlayerPrefs.Reload();
        Scenes.RegisterAll();
        StartGame();
        Assert.Equal(700, MultiplayerParams.Instance.GetCoins());
        Assert.Equal(7, (int)DataSaveManager.lives);
        Assert.Equal(new List<int>() { 0, 1 }, DataSaveManager.ballsUnlocked);
        Assert.Equal("700", Find<Text>("CoinsText").text);
    }
}
