using UnityEngine;
using UnityEngine.UI;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>Home's screens: menu windows, roulette, customization, ads, offer and cross promotion.</summary>
    static partial void HomeScreens(GameObject canvas)
    {
        CrossPromo(canvas);
    }

    /// <summary>The cross promotion: a full-screen panel (child 0) with the promo image, Play and Close.</summary>
    static void CrossPromo(GameObject canvas)
    {
        GameObject promo = Make("CrossPromo", canvas);
        GameObject panel = Make("CrossPromoPanel", promo, false);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(1080, 1920);
        CrossPromoScript script = Add<CrossPromoScript>(promo, "img", Add<RawImage>(Make("PromoImage", panel)), "loadingAnim", Make("PromoLoading", panel));
        Button("PromoPlay", panel, script.OnClickPlay);
        Button("PromoClose", panel, script.OnClickQuit);
    }
}
