/*
 * Tests the rating prompt at the start of the scene, then the rules in
 * RateHelper.ShouldPromptForRating. It also checks how the helper takes its stored values and its
 * language. Each test either builds the scene through World or resets World and reaches
 * RateHelper.Instance directly. The tests then change the public counters and dates, or private
 * flags through reflection, and check the decision after each change.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RateTests
{
    /// <summary>
    /// Writes a non-public instance bool by name. A misspelt name makes GetField return null, so
    /// the test fails with a NullReferenceException instead of silently leaving the flag unchanged.
    /// </summary>
    private static void Set(RateHelper h, string field, bool value)
    {
        typeof(RateHelper).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(h, value);
    }

    /// <summary>
    /// The scene with the rating prompt up, past the half second in which InputManager ignores
    /// buttons (it counts from the process's start).
    /// </summary>
    private static void Scene()
    {
        World.Scene();
        // World.Scene has already run 16 frames. These 16 frames of 1/30 s add about 0.53 s more
        // of game time.
        World.Frames(16);
    }

    private static CyriTiaGUIBase Popup(string name)
    {
        // Popup parts are found by child name under the panel's "Background" element, so renaming
        // them in the scene breaks these lookups.
        return PopUpWindow.instance.panel["Background"][name];
    }

    [Fact]
    public void RatingPrompt()
    {
        Scene();
        Assert.True(PopUpWindow.instance.gameObject.activeSelf);
        Assert.Equal("Rate this game", ((CyriTiaGUILabel)Popup("Title")).Text);
        Assert.StartsWith("If you enjoy playing Flyer, would", ((CyriTiaGUILabel)Popup("Message")).Text);
        World.Click(Popup("OK"));
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);
        // Joining the list with commas checks that it holds exactly one entry, "1.0", and not that
        // "1.0" merely appears in it.
        Assert.Equal("1.0", string.Join(",", StorageManager.Data<RateHelper>().RatedVersions));
        Assert.Equal("market://details?id=com.example.flyer", EngineHost.OpenedURL);
    }

    [Fact]
    public void Rate_DeclineAndRules()
    {
        Scene();
        World.Click(Popup("Cancel"));
        RateHelper h = RateHelper.Instance;
        Assert.Equal("1.0", string.Join(",", StorageManager.Data<RateHelper>().DeclinedVersions));
        Assert.Empty(h.RatedVersions);
        Assert.Null(EngineHost.OpenedURL);
        // Just after the decline the prompt is still wanted, because previewMode is set in the
        // scene. Clearing it at the next step brings in the normal rules.
        Assert.True(h.ShouldPromptForRating());
        Set(h, "previewMode", false);
        Assert.False(h.ShouldPromptForRating());
        h.DeclinedVersions.Clear();
        h.UsesCount = 10;
        Assert.False(h.ShouldPromptForRating());
        // With 10 uses the first use must be older than some point between 9 and 11 days. The
        // 9-day value is refused and the 11-day value is accepted.
        h.FirstUsedTime = DateTime.Now.AddDays(-9).ToOADate();
        Assert.False(h.ShouldPromptForRating());
        h.FirstUsedTime = DateTime.Now.AddDays(-11).ToOADate();
        Assert.True(h.ShouldPromptForRating());
        h.UsesCount = 9;
        Assert.False(h.ShouldPromptForRating());
        // Ten events qualify on their own, even though 9 uses fall below the use threshold.
        h.EventCount = 10;
        Assert.True(h.ShouldPromptForRating());
        // After the reminder choice the prompt stays off until LastReminedDate lies at least two
        // days back.
        h.RatePanelCancelled(true);
        Assert.False(h.ShouldPromptForRating());
        h.LastReminedDate = DateTime.Now.AddDays(-2).ToOADate();
        Assert.True(h.ShouldPromptForRating());
        // Rating any earlier version blocks the prompt, unless promptForNewVersionIfUserRated is
        // set. Rating the current version blocks it either way.
        h.RatedVersions.Add("0.9");
        Assert.False(h.ShouldPromptForRating());
        Set(h, "promptForNewVersionIfUserRated", true);
        Assert.True(h.ShouldPromptForRating());
        h.RatePanelRated();
        Assert.False(h.ShouldPromptForRating());
    }

    [Fact]
    public void Rate_InitCompleteTakesStoredValuesOnce()
    {
        World.Reset();
        RateHelper stored = StorageManager.Data<RateHelper>();
        stored.UsesCount = 5;
        stored.FirstUsedTime = 41000;
        stored.DeclinedVersions.Add("0.9");
        StorageManager.Save<RateHelper>();
        ((IDictionary)World.Get(typeof(StorageManager), "data")).Clear();
        RateHelper h = RateHelper.Instance;
        Assert.Equal(5, h.UsesCount);
        Assert.Equal(41000, h.FirstUsedTime);
        Assert.Equal("English", h.currentLocalization);
        Assert.Same(StorageManager.Data<RateHelper>().DeclinedVersions, h.DeclinedVersions);
        Assert.Equal("0.9", h.DeclinedVersions[0]);
        h.IncrementUseCount();
        World.Frames(1);
        // The 6 survives a frame, so the stored 5 is not applied again over the incremented count.
        Assert.Equal(6, RateHelper.Instance.UsesCount);
    }

    [Fact]
    public void Rate_SystemLanguageWithoutTextsFallsBackToEnglish()
    {
        World.Reset();
        // The language is set before Instance is first used, so German is what the helper sees
        // when it chooses its texts.
        EngineHost.Language = SystemLanguage.German;
        Assert.Equal("English", RateHelper.Instance.currentLocalization);
        Assert.Equal("Rate this game", RateHelper.Instance.Title);
    }

    [Fact]
    public void Rate_ReleaseBuildAppliesTheRules()
    {
        World.Reset();
        EngineHost.DebugBuild = false;
        global::Scene.Build();
        World.Frames(16);
        // In a release build a fresh install opens no window at the start. Ten uses over more than
        // ten days then meet the rules.
        Assert.Empty((IList)World.Get(typeof(PopUpWindow), "Windows"));
        RateHelper h = RateHelper.Instance;
        h.UsesCount = 10;
        h.FirstUsedTime = DateTime.Now.AddDays(-11).ToOADate();
        Assert.True(h.ShouldPromptForRating());
    }
}
