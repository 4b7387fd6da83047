/*
 * Checks the native-platform glue by reading the Android calls that EngineHost records: banner and
 * full-screen ads, purchases, tournaments, settings assets and the low-memory message. Count and
 * Last filter that record by class and method name. Native callbacks are driven with SendMessage
 * on the receiving GameObject or through the static delegates the managers use. Tests that change
 * static state, such as event handlers, delegates, settings singletons or Console.Out, reset it
 * before finishing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RalroRo.Advertise;
using RalroRo.Settings.Component;
using RalroRo.Settings.Platform;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>
    /// Java class names that recorded calls are matched against: the banner ad plugin and the
    /// current activity.
    /// </summary>
    private const string Admob = "com.google.unity.GoogleMobileAdsPlugin";
    private const string Activity = "com.unity3d.player.UnityPlayer.currentActivity";

    private static int Count(string className, string method)
    {
        return EngineHost.AndroidCalls.Count(c => c.ClassName == className && c.Method == method);
    }

    private static AndroidCall Last(string method)
    {
        // Last throws if no matching call was recorded, so a missing call fails the test here.
        return EngineHost.AndroidCalls.Last(c => c.ClassName == Activity && c.Method == method);
    }

    [Fact]
    public void Ads()
    {
        World.Scene();
        GameObject ad = GameObject.Find("AD");
        AndroidCall create = EngineHost.AndroidCalls.Single(c => c.ClassName == Admob && c.Method == "createBannerView");
        // Arguments after the first: publisher ID, banner size and a False flag.
        Assert.Equal("admob-publisher-id,SMART_BANNER,False", string.Join(",", create.Args.Skip(1)));
        Assert.Equal(1, Count(Admob, "requestBannerAd"));
        // The banner stays hidden until an ad is received.
        Assert.Equal(0, Count(Admob, "showBannerView"));
        ad.SendMessage("OnReceiveAd", "");
        Assert.Equal(1, Count(Admob, "showBannerView"));
        ad.SendMessage("OnFailedToReceiveAd", "no fill");
        // After a failure, a new request follows between 140 and 160 frames later and reuses the
        // created view.
        World.Frames(140);
        Assert.Equal(1, Count(Admob, "requestBannerAd"));
        World.Frames(20);
        Assert.Equal(2, Count(Admob, "requestBannerAd"));
        Assert.Equal(1, Count(Admob, "createBannerView"));
        AD.Hide();
        // An ad received while hidden is not shown: hide is called once and show stays at one.
        ad.SendMessage("OnReceiveAd", "");
        Assert.Equal(1, Count(Admob, "hideBannerView"));
        Assert.Equal(1, Count(Admob, "showBannerView"));

        string reward = null;
        Action<string> onReward = v => reward = v;
        AdColony.OnRewardReceived += onReward;
        AdColony.Instance.gameObject.SendMessage("RewardReceived", "5");
        // The static handler is removed right after use, so it does not stay attached for later
        // tests.
        AdColony.OnRewardReceived -= onReward;
        Assert.Equal("5", reward);
        AdColony.Show();
        Chartboost.Show();
        Chartboost.MoreGames();
        Flurry.Log("run");
        Flurry.Show();
        Vungle.Show();
        // Each show or more-games call maps to one activity method, called exactly once.
        foreach (string method in new[] { "ShowAdColony", "ShowChartboost", "ChartboostMoreGames", "ShowFlurry", "ShowVungle" })
        {
            Assert.Equal(1, Count(Activity, method));
        }
        Assert.Equal("run", Last("LogEvent").Args.Single());
        // The answer set for IsChartboostAvailable is what IsAvailable returns.
        EngineHost.SetAndroidAnswer("IsChartboostAvailable", true);
        Assert.True(Chartboost.IsAvailable());
    }

    [Fact]
    public void Ads_AdFreeShowsNothing()
    {
        World.Reset();
        // AdFree is set before the scene is built.
        StorageManager.Data<UserData>().AdFree = true;
        Scene.Build();
        World.Frames(1);
        GameObject.Find("AD").SendMessage("OnReceiveAd", "");
        AD.Show();
        Chartboost.Show();
        // With AdFree, no banner is created, requested or shown, even after OnReceiveAd. The
        // full-screen show is skipped too, and only one hide is sent.
        Assert.Equal(0, Count(Admob, "createBannerView") + Count(Admob, "requestBannerAd") + Count(Admob, "showBannerView"));
        Assert.Equal(1, Count(Admob, "hideBannerView"));
        Assert.Equal(0, Count(Activity, "ShowChartboost"));
    }

    [Fact]
    public void Purchases()
    {
        World.Reset();
        IAPHelper.IAPBuy("potion1");
        IAPHelper.IAPRestore();
        // The product ID is the only argument; restore takes none.
        Assert.Equal("potion1", Last("IAPBuy").Args.Single());
        Assert.Empty(Last("IAPRestore").Args);
    }

    [Fact]
    public void Tournaments()
    {
        World.Scene();
        string begun = null, exited = null;
        // The begin hook receives the JSON string given to OnStartGame, and the exit hook receives
        // the score as text.
        SkillzManager.SkillzTournamentWillBegin(m => begun = m);
        SkillzManager.SkillzWillExit(s => exited = s);
        SkillzDelegate.OnStartGame("{\"id\":1}");
        SkillzManager.DisplayResult(42);
        Assert.Equal("{\"id\":1}", begun);
        Assert.Equal("42", exited);
        Assert.Equal(4, SkillzManager.Random(4, 5));
        // The static delegates are reset so later tests do not run these lambdas.
        SkillzDelegate.OnStartGame = null;
        AndroidSkillzClient.SkillzWillExit = s => { };
    }

    [Fact]
    public void Settings()
    {
        World.Reset();
        Assert.Equal("com.example.flyer", ComponentSettings.Instance.Target.ReleaseBundleIdentifier);
        Assert.Equal("Flyer", ComponentSettings.Instance.Target.AppName);
        Assert.True(ComponentSettings.Instance.Target.LeaderBoard);
        Assert.Equal(8, ComponentSettings.Instance.Target.CryptoBaseKey.Length);
        Assert.Equal("admob-publisher-id", PlatformSettings.Instance.Target.AdMobId);
        Assert.Equal("skillz-game-id", PlatformSettings.Instance.Target.SkillzID);

        string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
        string[] assets = { ComponentSettings.ComponentSettingsAssetName, PlatformSettings.PlatformSettingsAssetNameAndroid };
        Type[] types = { typeof(ComponentSettings), typeof(PlatformSettings) };
        try
        {
            for (int i = 0; i < 2; i++)
            {
                // With both assets moved aside, the next load finds none, so defaults apply: null
                // strings and false flags.
                File.Move(Path.Combine(resources, assets[i] + ".asset"), Path.Combine(resources, assets[i] + ".moved"));
            }
            World.Reset();
            Assert.Null(ComponentSettings.Instance.Target.SharedBundleIdentifier);
            Assert.False(ComponentSettings.Instance.Target.LeaderBoard);
            Assert.Null(PlatformSettings.Instance.Target.AdMobId);
            Assert.False(PlatformSettings.Instance.Target.Skillz);
        }
        finally
        {
            for (int i = 0; i < 2; i++)
            {
                // Only files that were moved are put back, so a failure partway still restores
                // what was moved.
                if (File.Exists(Path.Combine(resources, assets[i] + ".moved")))
                {
                    File.Move(Path.Combine(resources, assets[i] + ".moved"), Path.Combine(resources, assets[i] + ".asset"));
                }
                // Clearing the private static instance field makes the next Instance access load
                // the restored asset; the final assert depends on that.
                types[i].GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
        }
        Assert.Equal("com.example.flyer", ComponentSettings.Instance.Target.SharedBundleIdentifier);
    }

    [Fact]
    public void LowMemoryAndLogging()
    {
        World.Scene();
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured here and restored in finally, even if SendMessage throws.
        Console.SetOut(output);
        try
        {
            GameObject.Find("LowMemoryManager").SendMessage("ReceivedMemoryWarning", "low");
        }
        finally
        {
            Console.SetOut(console);
        }
        // The memory warning writes exactly one line.
        Assert.Equal("Low memory warning received" + Environment.NewLine, output.ToString());
    }
}
