/*
 * Builds Home's core: the coin and life counters with their icons, a hidden reward window with
 * five coin tokens that fly to the coin icon, the online cup and the three gear lists held by
 * GearManager. Customization and Roulette later look up "GearManager", "CoinsIcon" and "LivesIcon"
 * by name, and Customization sizes its texture lists from the gear list lengths. So this must run
 * before them.
 */
using UnityEngine;
using UnityEngine.UI;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>The Home scene's top panel, match reward tokens, mode cup and gear lists.</summary>
    static void HomeCore(GameObject canvas)
    {
        GameObject top = Make("TopPanel", canvas);
        GameObject coinsIcon = Image("CoinsIcon", top, "coin").gameObject;
        coinsIcon.transform.position = new Vector3(-300, 900, 0);
        GameObject livesIcon = Image("LivesIcon", top, "heart").gameObject;
        livesIcon.transform.position = new Vector3(300, 900, 0);
        Add<TopPannelInfo>(top, "coinsText", Label("CoinsText", top), "livesText", Label("LivesText", top));

        GameObject window = Make("RewardWindow", canvas, false);
        GameObject reward = Make("MatchReward", Make("RewardPanel", window));
        Add<Image>(reward);
        // All five tokens share the coin icon's transform as their target, so they end at the top
        // panel's coin counter.
        for (int i = 0; i < 5; i++) RewardToken("Reward" + i, reward, coinsIcon.transform);
        Add<CoinStartAnim>(reward, "RewPerCoin", 20);

        Add<ChangeCupFastScript>(Image("OnlineCup", canvas).gameObject, "Cups", new[] { new Sprite("cup0"), new Sprite("cup1"), new Sprite("cup2") });

        // The arguments are power, effect, accuracy and price. Each list's first item costs 0, and
        // the lists hold 4, 3 and 3 items, which set how many uniform, boots and ball textures
        // Customization makes.
        Gear[] uniforms = { MakeGear(10, 5, 10, 0), MakeGear(20, 10, 15, 500), MakeGear(25, 20, 20, 1200), MakeGear(35, 25, 30, 2500) };
        Gear[] boots = { MakeGear(5, 10, 5, 0), MakeGear(15, 10, 10, 400), MakeGear(20, 25, 15, 900) };
        Gear[] balls = { MakeGear(5, 5, 10, 0), MakeGear(10, 15, 10, 300), MakeGear(20, 20, 20, 800) };
        Add<GearManager>(Make("GearManager"), "uniforms", uniforms, "boots", boots, "balls", balls);
    }

    /// <summary>A reward token that flies to its counter; it starts hidden.</summary>
    public static CoinRewIngame RewardToken(string name, GameObject parent, Transform counter)
    {
        GameObject token = Make(name, parent, false);
        Add<Image>(token, "sprite", new Sprite("coin"));
        return Add<CoinRewIngame>(token, "FinalPos", counter, "FinalPosSpeed", 10f, "ExplosionDistance", 100f, "ExplosionSpeed", 5f, "TimeAfterExplosion", 0.3f);
    }

    static Gear MakeGear(int power, int effect, int accuracy, int price)
    {
        Gear gear = new Gear(power, effect, accuracy);
        // Price is set after construction because the constructor takes only power, effect and
        // accuracy.
        Set(gear, "price", price);
        return gear;
    }
}
