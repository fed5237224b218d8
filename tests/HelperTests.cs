/*
 * Tests the Home scene helpers that lean only on the engine. These cover the smoothed curve, the
 * zoom of a held button, the page strip width and its delayed layout, and a container that moves
 * each new child to the front. They also cover the sound effects and the flying coin, the
 * notification popup and the digit textures on the shirt. Most tests start the game and then step
 * the engine by frames or seconds before checking what happened.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The engine-only helpers of the Home scene.</summary>
public class HelperTests : GameTest
{
    [Fact]
    public void SmoothCurveRunsFromFirstToLastPoint()
    {
        // Three points with a smoothness of 2 give 3 × 2 = 6 curve points. The first and last
        // points stay on the input ends, while the inner points are rounded off, so index 2 has a
        // y of 0.96 rather than 2.
        Vector3[] curve = Curver.MakeSmoothCurve(new[] { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(2, 0, 0) }, 2);
        Assert.Equal(6, curve.Length);
        Assert.Equal(new Vector3(0, 0, 0), curve[0]);
        Assert.Equal(new Vector3(2, 0, 0), curve[5]);
        Assert.Equal(0.96f, curve[2].y, 3);
    }

    [Fact]
    public void HeldZoomableButtonGrowsAndShrinksOnRelease()
    {
        StartGame();
        GameObject button = SceneFile.Named("CustomizeButton");
        // The click holds the button, so it grows past 1.05 at once. One second after the release,
        // it has eased back to a scale of 1 within two decimals.
        Engine.Click("CustomizeButton");
        Assert.True(button.transform.localScale.x > 1.05f);
        Engine.Run(1);
        Assert.Equal(1f, button.transform.localScale.x, 2);
    }

    [Fact]
    public void PagesSpanOneCanvasWidthEachAndLayoutComesBack()
    {
        StartGame();
        RectTransform pages = Find<RectTransform>("Pages");
        // Three pages at a canvas width of 1080 each give a strip 3240 wide. The layout group is
        // disabled at the start and is turned back on by 0.12 seconds.
        Assert.Equal(3 * 1080f, pages.sizeDelta.x);
        Assert.False(pages.GetComponent<HorizontalLayoutGroup>().enabled);
        Engine.Run(0.12f);
        Assert.True(pages.GetComponent<HorizontalLayoutGroup>().enabled);
    }

    [Fact]
    public void NewChildBecomesFirst()
    {
        StartGame();
        SceneFile.Make("Goal", SceneFile.Named("News"));
        Engine.Frame();
        Assert.Equal("Goal", Find<Transform>("News").GetChild(0).name);

        // Destroying the first child and adding another checks that the next new child is also
        // moved to index 0, and not only the first one.
        Object.Destroy(SceneFile.Named("Goal"));
        Engine.Frame();
        SceneFile.Make("Save", SceneFile.Named("News"));
        Engine.Frame();
        Assert.Equal("Save", Find<Transform>("News").GetChild(0).name);
    }

    [Fact]
    public void SoundsAndFlyingCoin()
    {
        StartGame();
        SFX sfx = Find<SFX>("SFX");
        sfx.PlaySound((int)SFX.SFXHOMESOUND.COINS);
        AudioSource source = sfx.GetComponent<AudioSource>();
        Assert.Equal("COINS", source.lastPlayed.name);
        // The COINS sound plays at a volume of 0.6.
        Assert.Equal(0.6f, source.volume);

        // Clearing the last clip shows that the COINS sound heard after one second comes from the
        // flying coin landing, which also hides the coin.
        source.lastPlayed = null;
        GameObject coin = SceneFile.Named("FlyingCoin");
        Engine.Run(1);
        Assert.Equal("COINS", source.lastPlayed.name);
        Assert.False(coin.activeSelf);
    }

    [Fact]
    public void NotificationShowsText()
    {
        StartGame();
        Notification.Instance.ShowNotification("Goal!");
        Assert.True(SceneFile.Named("NotificationPopup").activeSelf);
        Assert.Equal("Goal!", Find<Text>("NotificationText").text);
        // Calling PrintPosition on PlayerModel through Program.Call returns "done".
        Assert.Equal("done", Program.Call("PlayerModel PrintPosition"));
    }

    [Fact]
    public void ShirtGetsDigitTextures()
    {
        StartGame();
        Material shirt = Find<Renderer>("futbolista").materials[1];
        // Slot 1 of the player's materials is the shirt. Its two detail slots get the digit
        // textures 0 and 1, each 8 pixels wide, with a fixed offset and a scale of 6.
        Assert.Equal("DORSALES/0", shirt.GetTexture("_Detail").name);
        Assert.Equal(8, shirt.GetTexture("_Detail").width);
        Assert.Equal("DORSALES/1", shirt.GetTexture("_Detail2").name);
        Assert.Equal(new Vector2(-3.93f, -3.51f), shirt.GetTextureOffset("_Detail"));
        Assert.Equal(new Vector2(6, 6), shirt.GetTextureScale("_Detail2"));
    }
}
