/*
 * Drives the home screens the way a player does, by clicking named objects, pressing Escape and
 * stepping the engine. The checks then read the scene, the coins and lives, the PlayerPrefs save
 * string, the cloud user data and the console output. A module initializer sends every HTTP
 * request to one free local port, where the cross-promotion test serves its promo. Most tests
 * start on a day whose wheel was already spun, so the menu opens without the daily spin in the
 * way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Ads;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The home screens, and the rules they rest on.</summary>
public class HomeScreensTests : GameTest
{
    /// <summary>
    /// Set once, before any test runs, and shared by the proxy setting and the promo server.
    /// </summary>
    static int promoPort;

    /// <summary>Every HTTP request of the test run goes to the promo host's port on this machine.</summary>
    [ModuleInitializer]
    internal static void PointPromoHostHere()
    {
        // Port 0 makes the operating system pick a free port. The listener is stopped right away,
        // so that only the port number is kept.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        promoPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // Setting HTTP_PROXY routes the run's HTTP requests to that port.
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + promoPort);
    }

    /// <summary>
    /// This uses activeInHierarchy, so an object counts as shown only when its parents are active
    /// too.
    /// </summary>
    static bool Shown(string name) { return SceneFile.Named(name).activeInHierarchy; }
    static int Coins { get { return MultiplayerParams.Instance.GetCoins(); } }

    static void Click(string name)
    {
        // The button name is passed as the failure message, so a click that did not land names its
        // target. The extra frame lets the click's effects run.
        Assert.True(Engine.Click(name), name);
        Engine.Frame();
    }

    static void Back()
    {
        Engine.Key(KeyCode.Escape);
        Engine.Frame();
    }

    /// <summary>The game on a day whose wheel was already spun, so the menu opens alone.</summary>
    static void StartSpunDay()
    {
        StartGame();
        // Today's day number is the ticks divided by the ticks per day. Storing it as lastDay
        // marks today's wheel as already spun.
        DataSaveManager.lastDay = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
        Engine.Run(0.5f);
    }

    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        // The console is restored in finally, so a failing action does not leave later output
        // captured.
        try { action(); } finally { Console.SetOut(console); }
        return printed.ToString();
    }

    static string Cloud(string key)
    {
        string value = null;
        // The value is filled in only by the success callback, which runs on the next frame. If
        // the call fails, the method returns null.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = PlayFabHandler.Instance.GetUserId(), Keys = new List<string> { key } },
            r => value = r.Data[key].Value, e => { });
        Engine.Frame();
        return value;
    }

    [Fact]
    public void CustomizationPreviewsGearBuysItAndLeavingResetsThePreview()
    {
        StartSpunDay();
        // With 600 coins, buying uniform 1 at a price of 500 leaves 100.
        MultiplayerParams.Instance.ModifyUserCoins(600);
        Click("CustomizeButton");
        Click("BootsTab");
        Engine.Run(1.1f);
        Assert.Equal(new Vector3(0, 0.3f, 2), SceneFile.Named("CustomizationCamera").transform.position);
        Click("UniformTab");
        Click("NextArrow");
        Engine.Run(0.6f);
        Material shirt = Find<Renderer>("futbolista").materials[1];
        Assert.Equal("uniform1", shirt.mainTexture.name);
        Assert.Equal("500", Find<Text>("TotalPrice").text);
        Assert.Equal(0.3f, Find<Image>("PowerAdd").fillAmount, 1);

        Click("BuyButton");
        Assert.Equal(100, Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentUniform"));
        Assert.Contains("\"uniformsUnlocked\":[0,1]", PlayerPrefs.GetString("SaveData"));
        Assert.Equal("0", Find<Text>("TotalPrice").text);
        // One more frame lets the cloud save carry the new coin total.
        Engine.Frame();
        Assert.Contains("\"coin\":100", Cloud("Data"));

        Click("UniformTab");
        Click("NextArrow");
        // Clearing the preview goes back to the owned uniform 1. Leaving with another uniform
        // previewed also resets the shirt to uniform 1 and hides the 3D objects.
        Click("ClearUniform");
        Assert.Equal("uniform1", shirt.mainTexture.name);
        Click("NextArrow");
        Back();
        Assert.False(Shown("CustomizationWindow"));
        Assert.False(SceneFile.Named("Custom3DObjects").activeSelf);
        Assert.Equal("uniform1", shirt.mainTexture.name);
    }

    [Fact]
    public void OwnedItemsCostNothingAndSavedGearNotOwnedFallsBackToItemZero()
    {
        StartSpunDay();
        DataSaveManager.UnlockBoots(2);
        PlayerPrefs.SetInt("CurrentBoots", 2);
        // Uniform 3 is saved as current but is not owned, so Home falls back to item 0. Boots 2
        // are owned, so they keep a price of 0.
        PlayerPrefs.SetInt("CurrentUniform", 3);
        Load("Home");
        Engine.Run(0.5f);
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentUniform"));
        Click("CustomizeButton");
        Click("BootsTab");
        Click("NextArrow");
        Assert.Equal("0", Find<Text>("BootsPrice").text);
        Click("NextArrow");
        Assert.Equal("400", Find<Text>("BootsPrice").text);
        Click("UniformTab");
        Click("NextArrow");
        // The total adds up the boots at 400 and uniform 1 at 500, giving 900.
        Assert.Equal("900", Find<Text>("TotalPrice").text);
    }

    [Fact]
    public void BuyingWithoutEnoughCoinsChargesNothingButTheSkinIsEquipped()
    {
        StartSpunDay();
        Click("CustomizeButton");
        Click("NextArrow");
        Click("UniformTab");
        Click("NextArrow");
        // With no coins, the purchase only opens the popup. Coins stay at 0 and uniform 1 is not
        // unlocked, but the skin chosen earlier is already saved as 1.
        Click("BuyButton");
        Assert.True(Shown("NoCoinsPopUp"));
        Assert.Equal(0, Coins);
        Assert.DoesNotContain(1, DataSaveManager.uniformsUnlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentSkin"));
    }

    [Fact]
    public void NewDayWheelSpinsStopsAndPaysTheFreeCollectOnly()
    {
        StartGame();
        Engine.Run(0.5f);
        Assert.True(Shown("DailySpin"));
        Click("SpinButton");
        // Ten seconds lets the wheel stop. Its prize index selects both the amount, shown with
        // thousands separators, and the type, where 1 means lives and anything else means coins.
        Engine.Run(10);
        RouletteScript wheel = RouletteScript.Instance;
        Assert.True(wheel.parado);
        int prize = wheel.Rewards[wheel.rew];
        bool lives = wheel.RewardsTypes[wheel.rew] == 1;
        Assert.Equal(prize.ToString("n0"), Find<Text>("RewardText").text);

        // An unpaid premium purchase is logged as not paid and pays nothing, so lives stay at the
        // starting 5 and coins stay at 0.
        string store = Printed(() => Click("PremiumButton"));
        Engine.Run(2.5f);
        Assert.Contains("not paid", store);
        Assert.Equal(5, (int)DataSaveManager.lives);
        Assert.Equal(0, Coins);

        Click("CollectButton");
        Engine.Run(2.5f);
        // A free collect pays the prize once, as lives on top of 5 or as coins. After the wheel
        // closes, today's day number is saved and the coins are in the cloud.
        Assert.Equal(lives ? 5 + prize : 5, (int)DataSaveManager.lives);
        Assert.Equal(lives ? 0 : prize, Coins);
        Assert.True(Shown("NextSpinPanel"));
        Click("CloseRoulette");
        Engine.Run(0.5f);
        Assert.False(Shown("RouletteWindow"));
        Assert.Contains("\"lastDay\":" + DateTime.Now.Ticks / TimeSpan.TicksPerDay, PlayerPrefs.GetString("SaveData"));
        Assert.Contains("\"coin\":" + Coins, Cloud("Data"));
    }

    [Fact]
    public void APaidPremiumSpinPaysAndLetsTheWheelSpinAgain()
    {
        StartGame();
        Engine.Run(0.5f);
        Click("SpinButton");
        Engine.Run(10);
        RouletteScript wheel = RouletteScript.Instance;
        int prize = wheel.Rewards[wheel.rew];
        Store.PayNextPurchase();
        Click("PremiumButton");
        Engine.Run(2.5f);
        // A paid premium spin pays the prize either as coins or as lives. Their sum is therefore 5
        // + prize in both cases, and the wheel is reset for another spin.
        Assert.Equal(5 + prize, Coins + (int)DataSaveManager.lives);
        Assert.True(Shown("SpinButton"));
        Assert.False(Shown("RewardBox"));
        Assert.True(Shown("DailySpin"));
    }

    [Fact]
    public void MenuSwitchesModesOpensTheShopAsksBeforeExitAndGivesALifeForAVideo()
    {
        StartSpunDay();
        // The mode button switches between the online and campaign windows and shows the sprite
        // for the way back. The Facebook button appears only in online mode, and the lives button
        // only in campaign mode.
        Click("GameModeButton");
        Assert.True(Shown("OnlineWindow"));
        Assert.True(Shown("FacebookButton"));
        Assert.False(Shown("LivesButton"));
        Assert.Equal("ToCampaign", Find<Image>("GameModeButton").sprite.name);
        Click("GameModeButton");
        Assert.True(Shown("CampaignWindow"));

        Click("ShopIcon");
        Assert.False(Shown("RestorePurchase"));
        Assert.True(Find<Image>("ShopIconGlow").enabled);
        // The first Back closes the shop. The second Back, on the bare menu, asks before exit.
        Back();
        Engine.Run(0.5f);
        Assert.False(Shown("ShopWindow"));
        Back();
        Assert.True(Shown("ExitWindow"));
        Click("ExitNo");
        Assert.False(Shown("ExitWindow"));

        // A video for a life raises the lives from 5 to 6 and updates the text.
        Click("LivesButton");
        Assert.Equal(6, (int)DataSaveManager.lives);
        Assert.Equal("6", Find<Text>("LivesText").text);
        Assert.False(Shown("LivesAdFeedback"));
    }

    [Fact]
    public void BackKeyClosesTheWindowOnTop()
    {
        StartGame();
        Engine.Run(0.5f);
        // While the daily spin is open, Back does not ask to exit.
        Back();
        Assert.True(Shown("DailySpin"));
        Assert.False(Shown("ExitWindow"));
        Click("CloseRoulette");
        Engine.Run(0.5f);
        Click("SettingsButton");
        Back();
        Assert.False(Shown("SettingsWindow"));

        Click("GameModeButton");
        foreach (string opener in new[] { "StatisticsButton", "FriendsButton", "FriendProfileButton", "ChallengeButton" }) Click(opener);
        // The four windows were opened in order, so each Back closes the most recent one still
        // open.
        foreach (string window in new[] { "ChallengeWindow", "FriendProfileWindow", "FriendListWindow", "StatisticsWindow" })
        {
            Back();
            Engine.Run(0.5f);
            Assert.False(Shown(window), window);
        }
        Click("SearchButton");
        Engine.Run(1);
        Assert.True(PhotonNetwork.inRoom);
        // Back on the search window also leaves the Photon room it joined. The last Back returns
        // to the campaign window.
        Back();
        Engine.Run(0.5f);
        Assert.False(Shown("SearchWindow"));
        Assert.False(PhotonNetwork.inRoom);
        Back();
        Assert.True(Shown("CampaignWindow"));
    }

    [Fact]
    public void RemoveAdsOfferComesEveryThirdOnlineGameAndAfterTheFirstOrEveryFourthLevel()
    {
        StartSpunDay();
        // Three online games is a multiple of three, so the offer shows after the game is left,
        // unless ads are already off.
        MultiplayerParams.Instance.localUser.totalgames = 3;
        foreach (bool adsOff in new[] { false, true })
        {
            DataSaveManager.AdsOff = adsOff;
            PlayerPrefs.SetInt("JustLeftGame", 1);
            Load("Home");
            Engine.Run(0.6f);
            Assert.True(Shown("OnlineWindow"));
            Assert.Equal(!adsOff, Shown("RemoveAdsPanel"));
        }
        DataSaveManager.AdsOff = false;
        LevelScriptMenu.LastLevelPassed = 1;
        // With the last level passed set, the offer shows after the first level and after 4
        // completed levels, but not after 5.
        foreach (int levels in new[] { 1, 4, 5 })
        {
            DataSaveManager.completedlevels = levels;
            Load("Home");
            Engine.Run(0.6f);
            Assert.Equal(levels != 5, Shown("RemoveAdsPanel"));
        }
    }

    [Fact]
    public void RatePromptWaitsForItsCountdownAndTheRateLinkSkipsOneReturnAd()
    {
        StartGame();
        DataSaveManager.daysToShowRate = 1;
        LevelScriptMenu.LastLevelPassed = 3;
        Engine.Run(0.5f);
        // Starting the game counts the rate delay down from 1 to 0, so the check that follows
        // opens the prompt.
        Assert.Equal(0, DataSaveManager.daysToShowRate);
        Program.Do("call Menu CheckShowRate");
        Assert.True(Shown("RateWindow"));
        // Rating opens the store link, sets the delay to 2 and suppresses the interstitial on the
        // next pause only. The following pause shows one again, and the prompt stays closed.
        string rated = Printed(() => { Click("RateButton"); Program.Do("pause"); });
        Assert.Contains("OpenURL market://", rated);
        Assert.DoesNotContain("interstitial", rated);
        Assert.Equal(2, DataSaveManager.daysToShowRate);
        Assert.Contains("[Ads] interstitial shown", Printed(() => Program.Do("pause")));
        Program.Do("call Menu CheckShowRate");
        Assert.False(Shown("RateWindow"));
    }

    [Fact]
    public void VideosPayCoinsAndALifeInterstitialsNeedAdsOnAndTheOfferShowsItsPrice()
    {
        StartSpunDay();
        Click("ShopIcon");
        Click("VideoCoinsButton");
        // A watched video pays 500 coins. Interstitials are shown only while ads are on.
        Assert.Equal(500, Coins);
        Assert.False(Shown("VideoCoinsFeedback"));
        Assert.Contains("[Ads] interstitial shown", Printed(() => Program.Do("call FreeCoins ShowInterstitial")));
        DataSaveManager.AdsOff = true;
        Assert.DoesNotContain("[Ads]", Printed(() => Program.Do("call FreeCoins ShowInterstitial")));

        Click("OfferButton");
        // The offer shows its price string as given. Its life video adds one life, from 5 to 6,
        // and closes the popup.
        Assert.Equal("1,99 €", Find<Text>("OfferPrice").text);
        Click("OfferLifeVideo");
        Assert.Equal(6, (int)DataSaveManager.lives);
        Assert.False(Shown("OfferPopup"));
    }

    [Fact]
    public void RewardedVideoTapsAreLockedUntilTheAnswerOrFifteenSeconds()
    {
        StartSpunDay();
        Click("ShopIcon");
        AdsShower shower = Find<AdsShower>("FreeCoins");
        shower.ShowVideo();
        // Two taps before the answer pay only once, giving 500 coins.
        shower.ShowVideo();
        Engine.Frame();
        Assert.Equal(500, Coins);

        Find<AnimatorControler>("Menu").RewardedVideo();
        shower.ShowVideo();
        // While no answer comes, the feedback stays shown at 14.9 seconds and is gone by 15.1
        // seconds.
        Engine.Run(14.9f);
        Assert.True(Shown("VideoCoinsFeedback"));
        Engine.Run(0.2f);
        Assert.False(Shown("VideoCoinsFeedback"));

        // With no ad available, the tap pays nothing and shows no feedback. The flag is restored
        // in finally for the tests that follow.
        AdNetwork.available = false;
        try { Click("VideoCoinsButton"); }
        finally { AdNetwork.available = true; }
        Assert.Equal(500, Coins);
        Assert.False(Shown("VideoCoinsFeedback"));
    }

    [Fact]
    public void CrossPromotionShowsThePromoAndPlayOpensItsLink()
    {
        using (new PromoServer(promoPort))
        {
            StartGame();
            RawImage image = Find<RawImage>("PromoImage");
            FieldInfo link = typeof(CrossPromoScript).GetField("texts", BindingFlags.NonPublic | BindingFlags.Instance);
            CrossPromoScript promo = Find<CrossPromoScript>("CrossPromo");
            // This waits up to 250 frames of 20 ms, about five seconds, until the image has a
            // texture, the loading marker is hidden and the private link text is set.
            for (int i = 0; i < 250 && (image.texture == null || SceneFile.Named("PromoLoading").activeSelf || (string)link.GetValue(promo) == ""); i++)
            {
                Thread.Sleep(20);
                Engine.Frame();
            }
            Assert.Equal(312, image.texture.width);
            // The 312-wide texture is shown 936 wide, three times its width, and 1920 high.
            Assert.Equal(new Vector2(936, 1920), ((RectTransform)image.transform).sizeDelta);
            Assert.Contains("OpenURL market://details?id=com.example.othergame", Printed(() => Click("PromoPlay")));
            Assert.False(Shown("CrossPromoPanel"));
        }
    }
}
