/*
 * Adds Home's helper components and their objects: button scaling, three pages for AutoScaler, a
 * welcome note, one sound per home sound name, a coin that moves from CoinStart to CoinTarget, a
 * hidden notification popup and the player model. Customization later finds "PlayerModel" and
 * "futbolista" by name and reads the materials set here by index, so this must run before it and
 * the material order matters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>The Home scene's engine-only helpers: button zoom, paged layout, sounds, coins, notification, shirt.</summary>
    static void HomeHelpers(GameObject canvas)
    {
        Program.EventTargets.UnionWith(new[] { typeof(Curver), typeof(SFX), typeof(Notification), typeof(DebugAnimationEvent) });
        Add<ButtonScaler>(canvas, "DesiredScale", new Vector3(1.2f, 1.2f, 1.2f));
        Add<Curver>(Make("Curver"));

        GameObject pages = Make("Pages", canvas);
        for (int i = 0; i < 3; i++) Make("Page" + i, pages);
        Add<AutoScaler>(pages, "ParentCanvas", canvas.GetComponent<Canvas>());

        GameObject news = Make("News", canvas);
        Label("Welcome", news, "Welcome back!");
        Add<Reordenator>(news);

        GameObject sfxObject = Make("SFX");
        string[] sounds = Enum.GetNames(typeof(SFX.SFXHOMESOUND));
        SFX.SoundSettings[] settings = new SFX.SoundSettings[sounds.Length];
        AudioClip[] clips = new AudioClip[sounds.Length];
        for (int i = 0; i < sounds.Length; i++)
        {
            clips[i] = new AudioClip(sounds[i]);
            // Clips and settings share index i with the enum names, so COINS gets volume 0.6 only
            // if its numeric value equals its position. For names A, COINS, B valued 0, 1, 2,
            // index 1 plays at 0.6 and the others play at 1.
            settings[i] = new SFX.SoundSettings { Volumee = i == (int)SFX.SFXHOMESOUND.COINS ? 0.6f : 1f, Pitchi = 1f };
        }
        SFX sfx = Add<SFX>(sfxObject, "audios", clips, "SettingsSounds", settings);

        GameObject coinStart = Make("CoinStart", canvas);
        GameObject coinTarget = Make("CoinTarget", canvas);
        coinTarget.transform.position = new Vector3(0, 800, 0);
        GameObject coin = Make("FlyingCoin", canvas);
        Add<Image>(coin, "sprite", new Sprite("coin"));
        // The coin plays its sound through the SFX component built above, so that object must
        // exist before this line.
        Add<CoinMovingScript>(coin, "StartObject", coinStart.transform, "Target", coinTarget.transform, "speed", 40f, "sfx", sfx, "cantReset", true);

        GameObject popup = Make("NotificationPopup", canvas, false);
        Add<Notification>(Make("Notification", canvas), "notification", popup, "notificationText", Label("NotificationText", popup));

        GameObject body = Make("PlayerModel");
        body.transform.position = new Vector3(0, 0, 5);
        GameObject mesh = Make("futbolista", body);
        // Skin is index 0 and shirt index 1; Customization binds them as piel and camiseta by
        // these positions.
        Add<Renderer>(mesh, "materials", new[] { new Material("Skin"), new Material("Shirt") });
        Add<DebugAnimationEvent>(body);
        Add<ScriptDorsalElmero>(Make("Elmero"), "cuerpo", body);
    }
}
