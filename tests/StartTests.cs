/*
 * Tests the game's start and the conflict met when linking Facebook to a device account. The first
 * test seeds PlayerPrefs and checks that the saved values reach the Home scene. The rest build a
 * conflict on a fake Backend through ConflictWithCloudProgress: another device's account owns the
 * Facebook id and may hold cloud data. Then this device starts with 50 coins and tries to log in.
 * The tests walk the compare popup and check local state, PlayerPrefs and what the backend holds
 * afterwards.
 */
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The start and the account conflict.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void StartReadsTheSaveLogsInAndLoadsHome()
    {
        // Seeded save: uniforms 0 and 3 and lives 4; the local user has 120 coins, which the Home
        // texts must show.
        PlayerPrefs.SetString("SaveData", "{\"uniformsUnlocked\":[0,3],\"bootsUnlocked\":[0],\"ballsUnlocked\":[0],\"BestPerLevel\":[0],\"lives\":4,\"maxLives\":5,\"energy\":{\"energy\":4,\"maxEnergy\":5}}");
        PlayerPrefs.SetString("LocalUser", "{\"name\":\"Ana\",\"level\":3,\"coin\":120}");
        StartGame();
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.True(PlayFabHandler.Instance.IsUserLogged());
        Assert.Equal("120", Find<Text>("CoinsText").text);
        Assert.Equal("4", Find<Text>("LivesText").text);
        Assert.Equal(new List<int>() { 0, 3 }, DataSaveManager.uniformsUnlocked);
    }

    /// <summary>Another phone's account, linked to Facebook, holds progress; this device starts with 50 coins and links.</summary>
    static string ConflictWithCloudProgress(bool cloudData = true)
    {
        // Returns the other account's id; the id "fb-ana" ties that account to the FB.User set
        // below.
        string other = Backend.LoginDevice("old-phone");
        Backend.LinkFacebook(other, "fb-ana");
        if (cloudData)
        {
            Backend.SetUserData(other, "Data", "{\"level\":7,\"coin\":900,\"adsOff\":1}");
            Backend.SetUserData(other, "Gear", "{\"unlockedGear\":[{\"unlockedGear\":[0,1]},{\"unlockedGear\":[0]},{\"unlockedGear\":[0,2]}]}");
            Backend.SetUserData(other, "Levels", "{\"BestPerLevel\":[0,3,2]}");
            Backend.SetUserData(other, "Energy", "{\"energy\":{\"energy\":3,\"maxEnergy\":5}}");
        }
        FB.User = "fb-ana:Ana:";
        StartGame();
        // Puts the local coins at 50 so they differ from the cloud's 900 and the winning side can
        // be told apart.
        MultiplayerParams.Instance.ModifyUserCoins(50);
        Program.Do("click FacebookLogin");
        Engine.Run(0.2f);
        return other;
    }

    static string FacebookOwnerData()
    {
        string data = null;
        // The result arrives through the callback, so Engine.Frame has to run before returning; on
        // error data stays null.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest() { Keys = new List<string>() { "Data" } }, r => data = r.Data["Data"].Value, e => { });
        Engine.Frame();
        return data;
    }

    [Fact]
    public void ChoosingCloudOverwritesAndSavesTheLocalDataThenLinksAndLoadsHome()
    {
        ConflictWithCloudProgress();
        // The cloud column reflects the seeded data: 900 coins, 5 gear items across the three
        // lists (2 + 1 + 2), level 7, and the no-ads mark from adsOff 1.
        Program.Do("click ContinueCompare");
        Assert.Equal("50", Find<Text>("LocalCoins").text);
        Assert.Equal("900", Find<Text>("CloudCoins").text);
        Assert.Equal("5", Find<Text>("CloudGear").text);
        Assert.Equal("3", Find<Text>("CloudProgress").text);
        Assert.Equal("Level 7", Find<Text>("CloudLevel").text);
        Assert.True(SceneFile.Named("NoAdsCloud").activeSelf);

        Program.Do("click SelectCloud");
        Program.Do("click ApplyChanges");
        Engine.Run(0.3f);
        // The cloud data is applied and saved: coins 900, lives 3 from the cloud energy of 3,
        // balls 0 and 2 from the third gear list. The popup closes and Home loads.
        Assert.Equal(900, MultiplayerParams.Instance.GetCoins());
        Assert.Equal(3, (int)DataSaveManager.lives);
        Assert.Equal(new List<int>() { 0, 2 }, DataSaveManager.ballsUnlocked);
        Assert.Contains("\"coin\":900", PlayerPrefs.GetString("LocalUser"));
        Assert.False(SceneFile.Named("ComparePopup").activeSelf);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal("900", Find<Text>("CoinsText").text);
        // The user stays on this device's own account, which the backend returns again when
        // device-1 logs in.
        Assert.Equal(PlayFabHandler.Instance.GetUserId(), Backend.LoginDevice("device-1"));
    }

    [Fact]
    public void AFailedLinkWhileTheComparerIsOpenKeepsItOpen()
    {
        ConflictWithCloudProgress();
        // A second login click while the comparison is pending shows the conflict warning. The
        // compare flow can still finish and apply the cloud coins.
        Program.Do("click FacebookLogin");
        Engine.Run(0.2f);
        Assert.True(SceneFile.Named("ConflictWarning").activeSelf);
        Program.Do("click ContinueCompare");
        Program.Do("click SelectCloud");
        Program.Do("click ApplyChanges");
        Engine.Run(0.3f);
        Assert.Equal("900", Find<Text>("CoinsText").text);
    }

    [Fact]
    public void ChoosingLocalUploadsItAndTakesTheFacebookAccount()
    {
        ConflictWithCloudProgress();
        Program.Do("click ContinueCompare");
        Program.Do("click SelectLocal");
        Program.Do("click ApplyChanges");
        Engine.Run(0.3f);
        Assert.Equal(50, MultiplayerParams.Instance.GetCoins());
        // Choosing local uploads the 50 coins, and the Facebook id now resolves to the current
        // user's account.
        Assert.Contains("\"coin\":50", FacebookOwnerData());
        string owner = null;
        PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(new GetPlayFabIDsFromFacebookIDsRequest() { FacebookIDs = new List<string>() { "fb-ana" } }, r => owner = r.Data[0].PlayFabId, e => { });
        Engine.Frame();
        Assert.Equal(PlayFabHandler.Instance.GetUserId(), owner);
    }

    [Fact]
    public void WithoutCloudDataTheLinkIsForcedAtOnce()
    {
        // With no cloud data there is nothing to compare, so no popup opens and the local 50 coins
        // are uploaded at once.
        ConflictWithCloudProgress(false);
        Engine.Run(0.3f);
        Assert.False(SceneFile.Named("ComparePopup").activeSelf);
        Assert.Equal(50, MultiplayerParams.Instance.GetCoins());
        Assert.Contains("\"coin\":50", FacebookOwnerData());
    }
}
