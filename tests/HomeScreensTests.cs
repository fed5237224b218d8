using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J22 to J26: the home screens, and the rules they rest on.</summary>
public class HomeScreensTests : GameTest
{
    static int promoPort;

    /// <summary>Every HTTP request of the test run goes to the promo host's port on this machine.</summary>
    [ModuleInitializer]
    internal static void PointPromoHostHere()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        promoPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + promoPort);
    }

    [Fact]
    public void J26_CrossPromotionShowsThePromoAndPlayOpensItsLink()
    {
        typeof(CrossPromoScript).GetField("salio", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        using (new PromoServer(promoPort))
        {
            StartGame();
            RawImage image = Find<RawImage>("PromoImage");
            FieldInfo link = typeof(CrossPromoScript).GetField("texts", BindingFlags.NonPublic | BindingFlags.Instance);
            CrossPromoScript promo = Find<CrossPromoScript>("CrossPromo");
            for (int i = 0; i < 250 && (image.texture == null || SceneFile.Named("PromoLoading").activeSelf || (string)link.GetValue(promo) == ""); i++)
            {
                Thread.Sleep(20);
                Engine.Frame();
            }
            Assert.Equal(312, image.texture.width);
            Assert.Equal(new Vector2(936, 1920), ((RectTransform)image.transform).sizeDelta);
            Engine.Click("PromoPlay");
            Assert.False(SceneFile.Named("CrossPromoPanel").activeSelf);
        }
    }
}
