// Stand-in for the Firebase Analytics SDK: it prints the screens it would report.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("[Firebase] screen " + screenName + (screenClass == null ? "" : " (" + screenClass + ")"));
        }
    }
}
