/*
 * Builds Home's menu: an Animator with AnimatorControler and MenuStates, ten windows kept in one
 * array, the bottom tab bar, and the settings, exit, rate and remove-ads panels. The buttons and
 * AnimatorControler's fields use that array's indices. Most buttons either open a window and then
 * tell the menu, or call the menu or MultiplayerManagerV2 directly. Components are added first so
 * buttons can bind their methods, and a later Add fills their fields once the objects exist.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>Home's screens: the menu and its windows, roulette, customization, ads, offer and cross promotion.</summary>
    static partial void HomeScreens(GameObject canvas)
    {
        Program.EventTargets.UnionWith(new[] { typeof(AnimatorControler), typeof(AdsShower) });
        GameObject menuObject = Make("Menu", canvas);
        Add<Animator>(menuObject);
        ShopScript shopScript = Add<ShopScript>(menuObject);
        AnimatorControler menu = Add<AnimatorControler>(menuObject, "previousWindow", "", "lastGameMode", "");
        Add<MenuStates>(menuObject);
        MultiplayerManagerV2 mp = Add<MultiplayerManagerV2>(Make("MultiplayerManager", canvas), "animatorControler", menu);

        // The indices are 0 campaign, 1 online, 2 customization, 3 roulette, 4 shop, 5 statistics,
        // 6 details, 7 checkpoint, 8 friend list and 9 friend profile, and the lines below depend
        // on this order. Entry 8 reuses the existing "FriendListWindow" found by name instead of
        // making one. Array initializers run left to right, so Customization is built before
        // Roulette.
        GameObject[] windows =
        {
            Make("CampaignWindow", canvas), Make("OnlineWindow", canvas, false), Customization(canvas), Roulette(canvas, menu, shopScript),
            Window("ShopWindow", canvas), Window("StatisticsWindow", canvas), Window("DetailsWindow", canvas), Window("CheckpointWindow", canvas),
            Window("FriendListWindow", null, "LevelWindowAnim", Named("FriendListWindow")), Window("FriendProfileWindow", canvas)
        };
        Opener("StatisticsButton", windows[1], windows[5], menu.OpenStatistics);
        Button("CloseStatistics", windows[5], () => menu.CloseWindow(windows[5]));
        GameObject search = Window("SearchWindow", windows[1]);
        // Shows the search window, switches the menu to matchmaking, then asks PlayFab for current
        // "Ranked2Goals" games, in that order.
        Opener("SearchButton", windows[1], search, () => { menu.OpenMatchmaking(); PlayFabHandler.Instance.GetCurrentGames("Ranked2Goals"); });
        Button("CancelSearch", search, mp.CancelSearchOpponent);
        Opener("FriendsButton", windows[1], windows[8], menu.OpenFacebook);
        Opener("FriendProfileButton", windows[8], windows[9], menu.OpenFriendProfile);
        Button("CloseFriendList", windows[8], mp.ExitFriendList);
        GameObject challenge = Window("ChallengeWindow", windows[9]);
        Opener("ChallengeButton", windows[9], challenge, menu.OpenChallenge);
        Button("CloseFriendProfile", windows[9], mp.ExitFriendProfileView);
        Button("CancelChallenge", challenge, mp.CancelChallenge);
        // A second Add on the manager's object fills its window fields now that search and
        // challenge exist.
        Add<MultiplayerManagerV2>(mp.gameObject, "searchWindow", search, "friendListWindow", windows[8], "friendProfileWindow", windows[9], "challengeWindow", challenge);

        // No click action is bound; the button is only handed to AnimatorControler as
        // restorePurchase.
        GameObject restore = Button("RestorePurchase", windows[4], null).gameObject;
        Button("CloseShop", windows[4], () => menu.CloseWindow(windows[4]));
        GameObject freeCoins = Make("FreeCoins", windows[4]);
        AdsShower ads = Add<AdsShower>(freeCoins, "rewardedButtonFeedback", Make("VideoCoinsFeedback", freeCoins, false));
        Button("VideoCoinsButton", freeCoins, ads.ShowVideo);

        GameObject offer = Make("OfferPopup", canvas, false);
        GameObject page = Make("OfferPage", offer);
        Carrusel carrusel = Add<Carrusel>(offer, "precioOferta", Label("OfferPrice", page), "_adFeedback", Make("OfferAdFeedback", offer, false));
        Button("OfferLifeVideo", page, carrusel.RewardedVideo);
        Button("OfferClose", page, carrusel.Hide);
        Button("OfferButton", windows[0], carrusel.Show);

        GameObject bar = Make("BottomBar", canvas);
        string[] tabs = { "ShopIcon", "RouletteIcon", "GameModeButton" };
        RectTransform[] icons = new RectTransform[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            GameObject tab = Make(tabs[i] + "Tab", bar);
            Image(tabs[i] + "Glow", tab);
            // The copy is needed because a C# for loop has one variable for all passes. Without it
            // both lambdas would see the value after the loop ends, 3, and call ChangeIconSize(3).
            int icon = i;
            // Shop (0) and roulette (1) resize their icon on click, while the game mode button (2)
            // gets no action here. The cast gives the conditional a type, since neither a lambda
            // nor a bare null has one.
            icons[i] = (RectTransform)Button(tabs[i], tab, i < 2 ? () => menu.ChangeIconSize(icon) : (Action)null).transform;
        }
        Add<Animation>(icons[2].gameObject);
        // Customize switches the menu state, then marks icon 2, the game mode tab.
        Button("CustomizeButton", bar, () => { menu.ChangeState("Customization"); menu.ChangeIconSize(2); }, true, "UIZoomable");

        GameObject settings = Make("SettingsWindow", canvas, false);
        Button("CloseSettings", settings, () => settings.SetActive(false));
        Opener("SettingsButton", canvas, settings, menu.OpenSettings);
        GameObject exit = Make("ExitWindow", canvas, false);
        Button("ExitYes", exit, () => menu.ExitAnswer(true));
        Button("ExitNo", exit, () => menu.ExitAnswer(false));
        GameObject rate = Make("RateWindow", canvas, false);
        Button("RateButton", rate, menu.RateWindow);
        Button("RateLater", rate, () => rate.SetActive(false));
        GameObject removeAds = Make("RemoveAdsPanel", canvas, false);
        Button("CloseRemoveAds", removeAds, () => removeAds.SetActive(false));

        // GameModeButton is the Button on icon 2, and its three sprites go in the order campaign,
        // online, back. LivesButton runs the menu's rewarded video, and the Facebook button starts
        // hidden and logs in.
        Add<AnimatorControler>(menuObject, "AllWindows", windows, "ButtonIcons", icons, "GameModeButton", icons[2].GetComponent<Button>(),
            "LivsButton", Button("LivesButton", canvas, menu.RewardedVideo).gameObject, "FacebookButton", Button("FacebookButton", canvas, () => FacebookManager.Instance.Login(), false).gameObject,
            "GameModeButtonSprites", new[] { new Sprite("ToCampaign"), new Sprite("ToOnline"), new Sprite("Back") },
            "shop", windows[4], "ruletaWindow", windows[3], "customization", windows[2], "settingsWindow", settings, "exitWindow", exit,
            "RateWwindow", rate, "mpManager", mp, "panelRemoveAds", removeAds, "restorePurchase", restore, "_adFeedback", Make("LivesAdFeedback", canvas, false));

        CrossPromo(canvas);
    }

    /// <summary>A window closed through AnimatorControler: it holds the open, close and switch clips.</summary>
    static GameObject Window(string name, GameObject parent, string clip = "LevelWindowAnim", GameObject window = null)
    {
        // When an existing window is given, name and parent are ignored and that object gets the
        // clips; otherwise a hidden window is made under parent.
        window = window ?? Make(name, parent, false);
        Animation animation = Add<Animation>(window);
        // All three clips are added under their own names so any of them can be played by name.
        // The one named by clip becomes the default, for example "RuletaSwitch" for the roulette.
        foreach (string c in new[] { "LevelWindowClose", "LevelWindowAnim", "RuletaSwitch" }) animation.AddClip(new AnimationClip(c), c);
        animation.clip = animation.GetClip(clip);
        return window;
    }

    /// <summary>A button that opens a window and tells the menu, as its OnClick list does.</summary>
    static void Opener(string name, GameObject parent, GameObject window, Action tell)
    {
        // The window is shown before the menu is told, so the menu's handler already sees it
        // active.
        Button(name, parent, () => { window.SetActive(true); tell(); });
    }

    /// <summary>The daily roulette (AllWindows[3]): child 0 the new-day wheel, child 1 the panel after it.</summary>
    static GameObject Roulette(GameObject canvas, AnimatorControler menu, ShopScript shop)
    {
        GameObject window = Window("RouletteWindow", canvas, "RuletaSwitch");
        Add<CanvasGroup>(window);
        GameObject daily = Make("DailySpin", window, false);
        GameObject next = Make("NextSpinPanel", window);
        Label("NextSpinText", next, "Next free spin tomorrow");
        Button("CloseRoulette", window, () => menu.CloseRuleta(window));
        // When RuletaSwitch plays, the next-spin panel shows and the daily wheel hides, leaving
        // the roulette in its after-spin pose.
        Add<ClipPose>(window, "clip", "RuletaSwitch", "on", new[] { next }, "off", new[] { daily });

        GameObject wheel = Make("Wheel", daily);
        GameObject rouletteObject = Make("Roulette", wheel);
        RouletteScript roulette = Add<RouletteScript>(rouletteObject);
        Image disc = Image("WheelDisc", rouletteObject);
        // Rewards and types are parallel arrays, with type 0 for coins and type 1 for lives. So
        // segment 1 pays 1 with a heart sprite and segment 4 pays 250 with a coin sprite. Both
        // arrays hold seven entries, and the segment, text and sprite arrays are sized from them.
        int[] rewards = { 50, 1, 100, 2, 250, 3, 500 };
        int[] types = { 0, 1, 0, 1, 0, 1, 0 };
        Image[] segments = rewards.Select((r, i) => Image("Segment" + i, disc.gameObject)).ToArray();
        Text[] texts = segments.Select((s, i) => Label("SegmentText" + i, s.gameObject)).ToArray();
        Sprite[] sprites = types.Select(t => new Sprite(t == 0 ? "coin" : "heart")).ToArray();

        GameObject show = Make("RewardShow", wheel);
        Add<Animation>(show, "clip", new AnimationClip("RewardShow"));
        GameObject box = Make("RewardBox", show, false);
        Button spin = Button("SpinButton", wheel, roulette.StartGirar);
        Button collect = Button("CollectButton", box, () => roulette.GiveReward(false));
        Button("PremiumButton", box, () => roulette.GiveReward(true));
        // After RewardShow plays, the reward box and collect button appear and the spin button
        // hides.
        Add<ClipPose>(show, "clip", "RewardShow", "on", new[] { box, collect.gameObject }, "off", new[] { spin.gameObject });

        GameObject tokens = Make("Tokens", wheel);
        Transform coins = Named("CoinsIcon").transform;
        // Ten tokens fly to the coin icon made by HomeCore, and their parent goes to
        // RouletteScript as SmallDiamond.
        for (int i = 0; i < 10; i++) RewardToken("RouletteToken" + i, tokens, coins);
        // A second Add fills RouletteScript's fields now that the wheel parts exist. CoinTrans and
        // HeartTrans are the top panel icons found by name.
        Add<RouletteScript>(rouletteObject, "Girador", disc, "Rewards", rewards, "RewardsTypes", types, "RewardText", Label("RewardText", box),
            "RewardImage", Image("RewardImage", box), "RewardsTexts", texts, "RewardsImages", segments, "ItemsSprites", sprites,
            "SmallDiamond", tokens.transform, "CollectButton", collect, "SpinButton", spin, "DotsL", Image("DotsL", wheel), "DotsR", Image("DotsR", wheel),
            "Coin", new Sprite("coin"), "Heart", new Sprite("heart"), "CoinTrans", coins, "HeartTrans", Named("LivesIcon").transform,
            "AnimatorController", menu, "ScriptShop", shop, "premium", true);
        return window;
    }

    /// <summary>The customization (AllWindows[2]) on the gear lists of "GearManager" and the player model.</summary>
    static GameObject Customization(GameObject canvas)
    {
        GameObject window = Make("CustomizationWindow", canvas, false);
        PlayerCustomization custom = Add<PlayerCustomization>(window);
        GearManager gear = Named("GearManager").GetComponent<GearManager>();
        GameObject model = Named("PlayerModel");
        // Index 0 is the skin material and index 1 the shirt, as set on the model's renderer.
        Material[] body = Named("futbolista").GetComponent<Renderer>().materials;

        GameObject stage = Make("Custom3DObjects", null, false);
        GameObject cameraObject = Make("CustomizationCamera", stage);
        CustomizationCamera cam = Add<CustomizationCamera>(cameraObject, "camera", Add<Camera>(cameraObject), "PlayerCustomization", custom,
            "skinViewPosition", new Vector3(0, 1.6f, 3), "equipViewPosition", new Vector3(0, 1, 4), "bootViewPosition", new Vector3(0, 0.3f, 2),
            "ballViewPosition", new Vector3(0.5f, 0.2f, 1.5f), "backViewPosition", new Vector3(0, 1.2f, -3), "backViewRotation", new Vector3(0, 180, 0));

        // For example, blanks("boots", 3) gives textures named boots0, boots1 and boots2. Pants
        // and socks take the uniform count, so each uniform index has a matching pants and socks
        // texture.
        Func<string, int, Texture[]> blanks = (kind, n) => Enumerable.Range(0, n).Select(i => Blank(kind + i)).ToArray();
        TextureHolder textures = Add<TextureHolder>(Make("TextureHolder"), "skins", blanks("skin", 3), "uniforms", blanks("uniform", gear.uniforms.Length),
            "pants", blanks("pants", gear.uniforms.Length), "socks", blanks("socks", gear.uniforms.Length), "boots", blanks("boots", gear.boots.Length),
            "balls", blanks("ball", gear.balls.Length));

        foreach (string stat in new[] { "Power", "Effect", "Acc" })
        {
            GameObject bar = Make(stat + "Stat", window);
            // Field names are built from the stat, such as "currentPowerFill" or "lessAccFill", so
            // PlayerCustomization needs current, add and less fill fields under those exact names.
            Set(custom, "current" + stat + "Fill", Image(stat + "Bar", bar));
            Set(custom, "add" + stat + "Fill", Image(stat + "Add", bar));
            Set(custom, "less" + stat + "Fill", Image(stat + "Less", bar));
        }
        string[] tabNames = { "SkinTab", "UniformTab", "BootsTab", "BallTab", "NameTab" };
        Button[] tabs = new Button[tabNames.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            int tab = i;
            // ClickedButton gets the tab's index, 0 for skin through 4 for name, through the
            // per-pass copy above.
            tabs[i] = Button(tabNames[i], window, () => custom.ClickedButton(tab));
            Image(tabNames[i] + "Icon", tabs[i].gameObject);
        }
        Button("PrevArrow", window, () => custom.ChangeElementTexture(false));
        Button("NextArrow", window, () => custom.ChangeElementTexture(true));
        Button("ClearUniform", window, custom.ClearEquip);
        Button("ClearBoots", window, custom.ClearBoots);
        Button("ClearBall", window, custom.ClearBall);
        Button("BuyButton", window, custom.BuySelected);
        GameObject noCoins = Make("NoCoinsPopUp", window, false);
        Button("NoCoinsOk", noCoins, () => noCoins.SetActive(false));

        // Only piel and camiseta are the model's own materials; pants, socks, boots and ball get
        // new ones. PlayerEquipment and the Animator are added to the model itself.
        Add<PlayerCustomization>(window, "playerEquipment", Add<PlayerEquipment>(model, "gearManager", gear), "piel", body[0], "camiseta", body[1],
            "pantalones", new Material("Pants"), "calcetines", new Material("Socks"), "botas", new Material("Boots"), "pelota", new Material("Ball"),
            "textureHolder", textures, "ballPriceText", Label("BallPrice", window), "bootsPriceText", Label("BootsPrice", window),
            "equipPriceText", Label("UniformPrice", window), "totalPriceText", Label("TotalPrice", window), "gearManager", gear,
            "barsAnimation", AnimationCurve.Linear(0, 0, 1, 1), "animDuration", 0.5f, "Buttonez", tabs, "NoCoinsPopUp", noCoins,
            "NameAndNumber", Make("NameAndNumber", window, false), "Custom3DObjects", stage, "customCam", cam, "customAnimator", Add<Animator>(model));
        return window;
    }

    /// <summary>The cross promotion: a full-screen panel (child 0) with the promo image, Play and Close.</summary>
    static void CrossPromo(GameObject canvas)
    {
        GameObject promo = Make("CrossPromo", canvas);
        GameObject panel = Make("CrossPromoPanel", promo, false);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(1080, 1920);
        // PromoLoading is active inside the hidden panel, so it shows whenever the panel does.
        CrossPromoScript script = Add<CrossPromoScript>(promo, "img", Add<RawImage>(Make("PromoImage", panel)), "loadingAnim", Make("PromoLoading", panel));
        Button("PromoPlay", panel, script.OnClickPlay);
        Button("PromoClose", panel, script.OnClickQuit);
    }
}

/// <summary>
/// Unity's part for the menu's Animator: entering a state runs its clip's events, which show the
/// state's window and set the mode button. The default state is Campaign; a played state (the
/// game plays only CampaingWindow) is entered again.
/// </summary>
class MenuStates : MonoBehaviour
{
    /// <summary>
    /// A state's position here is the index given to ChangeStateEvent: Campaign 0, Online 1,
    /// Customization 2.
    /// </summary>
    static readonly string[] States = { "Campaign", "Online", "Customization" };
    /// <summary>
    /// The last state entered; it keeps Update from entering the same state every frame.
    /// </summary>
    string entered;

    void Start() { Enter("Campaign"); }

    void Update()
    {
        Animator animator = GetComponent<Animator>();
        // A state is entered when its Animator bool is set and it is not the current one. If
        // several are set, they are entered in array order within one frame.
        foreach (string state in States) if (animator.GetBool(state) && state != entered) Enter(state);
        // Clearing playing first means one play of CampaingWindow enters Campaign once.
        if (animator.playing == "CampaingWindow") { animator.playing = null; Enter("Campaign"); }
    }

    void Enter(string state)
    {
        entered = state;
        AnimatorControler menu = GetComponent<AnimatorControler>();
        menu.ChangeStateEvent(Array.IndexOf(States, state));
        // Customization swaps the mode button to back, and any other state sets the button for its
        // own name.
        if (state == "Customization") menu.ChangeToBackButton();
        else menu.ChangeOnlineButton(state);
    }
}

/// <summary>Unity's part for an Animation: once its clip plays, what the clip animates stands in its last pose.</summary>
class ClipPose : MonoBehaviour
{
    public string clip;
    public GameObject[] on, off;
    /// <summary>
    /// The playCount last seen, so each new play is handled once.
    /// </summary>
    int played;

    void Update()
    {
        Animation animation = GetComponent<Animation>();
        if (animation.playCount == played) return;
        // The count is recorded before the name check, so a play of another clip is dropped, not
        // kept for later. For example, when playCount goes from 0 to 1 with RuletaSwitch, on shows
        // and off hides; later frames at 1 do nothing.
        played = animation.playCount;
        if (animation.clip == null || animation.clip.name != clip) return;
        foreach (GameObject go in on) go.SetActive(true);
        foreach (GameObject go in off) go.SetActive(false);
    }
}
