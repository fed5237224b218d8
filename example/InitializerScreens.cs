using System;
using UnityEngine;
using UnityEngine.Purchasing;
using static SceneFile;

public static partial class Scenes
{
    static PromoServer promoServer;

    /// <summary>
    /// The first scene's ads manager, kept across scenes. Outside the scene: the products the
    /// store lists with their prices, the promo host when PROMO_PORT asks for it, and the host
    /// action "pause" (the app goes to the background and comes back).
    /// </summary>
    static partial void InitializerScreens()
    {
        Add<MacroAdsManager>(Make("MacroAdsManager"));

        Store.prices["special_offer"] = "1,99 €";
        Store.prices["premium_spin"] = "0,99 €";

        Program.Actions["pause"] = rest =>
        {
            Engine.Broadcast("OnApplicationPause", true);
            Engine.Broadcast("OnApplicationPause", false);
        };

        string port = Environment.GetEnvironmentVariable("PROMO_PORT");
        if (!string.IsNullOrEmpty(port) && promoServer == null)
        {
            promoServer = new PromoServer(int.Parse(port));
        }
    }
}
