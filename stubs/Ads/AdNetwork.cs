// Stand-in for an ad network's SDK: it shows rewarded videos and interstitials. Nothing is shown;
// it prints what it would show and gives the rewarded result on the next frame, as the SDK does.
using System;
using UnityEngine;

namespace Ads
{
    public static class AdNetwork
    {
        /// <summary>Setting ADS_AVAILABLE: "0" means the network has no ad to show.</summary>
        public static bool available = Environment.GetEnvironmentVariable("ADS_AVAILABLE") != "0";

        /// <summary>Shows a rewarded video; finished(true) when it was watched to the end.</summary>
        public static void ShowRewarded(Action<bool> finished)
        {
            Console.WriteLine(available ? "[Ads] rewarded video shown, watched to the end" : "[Ads] no rewarded video available");
            bool watched = available;
            Engine.Post(() => finished(watched));
        }

        public static void ShowInterstitial()
        {
            Console.WriteLine(available ? "[Ads] interstitial shown" : "[Ads] no interstitial available");
        }
    }
}
