/*
 * Pins the game's number rules with ChopAt, which stops the camera at a given x before tapping, so
 * that each cut lands at a known distance from Line, the previous cut plus the width left. A tap
 * at Line - 0.5 is perfect, and a tap at Line + 1 misses. Second starts within one test keep the
 * prefs file, so saved state carries over unless it is passed again.
 */
using System;
using App;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.PostProcessing;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and branches that the jobs rest on, grouped.</summary>
public class RuleTests : GameTest
{
    static PlaySceneManager Play => PlaySceneManager.instance;

    [Fact]
    public void PerfectWindowIsShortOfTheLineByMoreThanZeroAndAtMostOnePointThree()
    {
        StartInGame();
        // A cut exactly on the line scores but is not perfect and narrows nothing. At 1.29 short
        // the cut is perfect. At 1.31 short it is not, and the width becomes 10 - 1.31 = 8.69.
        ChopAt(Line);
        Assert.Equal(1, Play.currScore);
        Assert.Equal(0, Play.perfectCutCount);
        Assert.Equal(10f, Knife.widthLeft);

        ChopAt(Line - 1.29f);
        Assert.Equal(1, Play.perfectCutCount);
        Assert.Equal(10f, Knife.widthLeft);

        ChopAt(Line - 1.31f);
        Assert.Equal(0, Play.perfectCutCount);
        Assert.Equal(8.69f, Knife.widthLeft, 3);

        // A cut 0.05 past the line still scores, making 3, but the miss message shows.
        ChopAt(Line + 0.05f);
        Assert.Equal(3, Play.currScore);
        Assert.True(Active("Canvas/YouMissedTheLine"));
    }

    [Fact]
    public void ShortCutNeverNarrowsBelowOnePointFive()
    {
        StartInGame();
        // After a perfect cut, a cut only 0.5 past the previous cut would leave a width of 0.5.
        // The width is held at 1.5 instead, both in the field and in the platform's scale.
        ChopAt(Line - 1f);
        ChopAt(Knife.previousCutPos + 0.5f);
        Assert.Equal(1.5f, Knife.widthLeft);
        Assert.Equal(1.5f, Knife.platforms[Knife.currPlatformIdx].transform.localScale.x);
        // At a width of 1.5, a cut 0.2 before the max line still counts as perfect, and play
        // continues.
        ChopAt(Find("CutLineMax").transform.position.x - 0.2f);
        Assert.Equal(1, Play.perfectCutCount);
        Assert.False(Play.gameOver);
    }

    [Fact]
    public void SizeUpOnFifthPerfectInARowBySevenPercentCappedAtTenAndNotCountedAtFullWidth()
    {
        StartInGame();
        // Perfects at the full width of 10 are not counted as size-ups.
        for (int i = 0; i < 5; i++) ChopAt(Line - 0.5f);
        Assert.Equal(10f, Knife.widthLeft);
        Assert.Equal(0, Game.sizeUpCount);

        // The cut 2 short leaves a width of 8 and breaks the run. Perfects 1 to 4 keep 8
        // (widths[3]), and from the fifth on each perfect multiplies by 1.07: 8.56, then about
        // 9.159 and 9.80, then 10.49 capped at 10. The last perfect, already at 10, adds no
        // size-up, so the count is 4.
        ChopAt(Line - 2f);
        var widths = new float[9];
        for (int i = 0; i < 9; i++)
        {
            ChopAt(Line - 0.5f);
            widths[i] = Knife.widthLeft;
        }
        Assert.Equal(8f, widths[3], 3);
        Assert.Equal(new[] { 8.56f, 9.159f, 9.8f, 10f, 10f }, Array.ConvertAll(widths[4..], w => (float)Math.Round(w, 3)));
        Assert.Equal(4, Game.sizeUpCount);
    }

    [Fact]
    public void EveryTenthPointPaysADiamondAndTwoWithNoAds()
    {
        StartInGame();
        // Ten points pay 1 diamond, which is shown in play and saved. With noads the same ten
        // points pay 2.
        for (int i = 0; i < 10; i++) ChopAt(Line - 0.5f);
        Assert.Equal(1, Play.diamonds);
        Assert.Equal("1", TextOf("Canvas/GameplayScreen/DiamondsText"));
        Do("key Escape");
        Assert.Equal(1, SavedInt("Diamonds"));

        StartInGame(("noads", 1));
        for (int i = 0; i < 10; i++) ChopAt(Line - 0.5f);
        Assert.Equal(2, Play.diamonds);
    }

    [Fact]
    public void KnivesUnlockAtTheirExactCountsInAGame()
    {
        StartInGame();
        // Each knife is checked after every point, so it must unlock exactly at 10, 25, 60 and 120
        // points and not one point earlier.
        for (int score = 1; score <= 120; score++)
        {
            ChopAt(Line - 0.5f);
            Assert.Equal(score >= 10, Game.PlayerOwnsKnife("6"));
            Assert.Equal(score >= 25, Game.PlayerOwnsKnife("14"));
            Assert.Equal(score >= 60, Game.PlayerOwnsKnife("2"));
            Assert.Equal(score >= 120, Game.PlayerOwnsKnife("10"));
        }
    }

    [Fact]
    public void KnivesUnlockAtExactSizeUpCountsAndOnceTheTotalScoreReachesItsMark()
    {
        // 299 saved size-ups plus the one from the fifth perfect make 300, which unlocks knife 12.
        // Seven points raise the total from 4992 to 4999, so after Escape knife 8 is still locked.
        StartInGame(("sizeUpCount", 299), ("totalScore", 4992));
        ChopAt(Line - 0.5f);
        ChopAt(Line - 2f);
        for (int i = 0; i < 5; i++) ChopAt(Line - 0.5f);
        Assert.True(Game.PlayerOwnsKnife("12"));
        Assert.False(Game.PlayerOwnsKnife("18"));
        Do("key Escape");
        Assert.False(Game.PlayerOwnsKnife("8"));
        Assert.True(Game.PlayerOwnsKnife("4"));

        // 599 + 1 = 600 size-ups unlock knife 18. 4998 + 7 = 5005 points mean knife 8 is owned
        // after Escape.
        StartInGame(("sizeUpCount", 599), ("totalScore", 4998));
        ChopAt(Line - 0.5f);
        ChopAt(Line - 2f);
        for (int i = 0; i < 5; i++) ChopAt(Line - 0.5f);
        Assert.True(Game.PlayerOwnsKnife("18"));
        Do("key Escape");
        Assert.True(Game.PlayerOwnsKnife("8"));
    }

    [Fact]
    public void RewindIsOfferedOnceAGameAndOnlyWithARewardedAd()
    {
        StartInGame();
        // After one rewind has been used, a second miss in the same game ends it with no offer.
        ChopAt(Line + 1f);
        Assert.True(Active("Canvas/RewindScreen"));
        Do("click UseRewindButton");
        ChopAt(Line + 1f);
        Assert.False(Active("Canvas/RewindScreen"));
        Assert.True(Play.gameOver);

        // With neither ad network able to fill, a miss ends the game with no offer.
        MobileAds.noFill = true;
        Monetization.noFill = true;
        StartInGame();
        ChopAt(Line + 1f);
        Assert.False(Active("Canvas/RewindScreen"));
        Assert.True(Play.gameOver);
    }

    [Fact]
    public void RewindOfferEndsTheGameWhenSkippedOrWhenItsTimerRunsOut()
    {
        StartInGame();
        ChopAt(Line + 1f);
        Do("click SkipRewindButton");
        Assert.True(Play.gameOver);
        Assert.True(Active("Canvas/GameOverScreen"));

        StartInGame();
        ChopAt(Line + 1f);
        // An offer that is left unused ends the game between 4.9 s and 5.1 s and then closes.
        Do("wait 4.9");
        Assert.False(Play.gameOver);
        Do("wait 0.2");
        Assert.True(Play.gameOver);
        Assert.False(Active("Canvas/RewindScreen"));
    }

    [Fact]
    public void MissionCompletesAtItsTargetAndCollectingRaisesTheTargetAndLocksIt()
    {
        StartInGame(("missionGameScoreTarget", 3), ("missionPerfectTarget", 3), ("missionSizeUpTarget", 2));
        // With a target of 3, the score mission completes on the third point and not the second,
        // and the perfect mission completes on the same chop.
        ChopAt(Line - 0.5f);
        ChopAt(Line - 0.5f);
        Assert.Equal(0, Game.missionGameScoreCompleted);
        ChopAt(Line - 0.5f);
        Assert.Equal(1, Game.missionGameScoreCompleted);
        Assert.Equal(1, Game.missionPerfectCompleted);
        Do("key Escape");

        // Collecting pays 20 for each mission, 40 in all. The score target rises by 5 to 8 and the
        // perfect target by 1 to 4, while the size-up target stays at 2 because it was not
        // collected.
        StartInGame();
        MissAndSkip();
        Do("click MissionsButton", "click ScoreMission/CollectButton", "click PerfectMission/CollectButton");
        Assert.Equal(40, Game.diamonds);
        Assert.Equal("40", TextOf("Canvas/GameOverScreen/Diamonds/Text"));
        Assert.Equal(8, Game.missionGameScoreTarget);
        Assert.Equal(4, Game.missionPerfectTarget);
        Assert.Equal(2, Game.missionSizeUpTarget);
        Assert.False(Game.GameScoreCountMissionAvailable());
        // The lock runs 30 minutes from the collect, give or take a tenth of a minute. The unlock
        // button then clears it, and the panel shows the new target.
        Assert.InRange((Convert.ToDateTime(Game.missionGameScoreAvailableTime) - DateTime.Now).TotalMinutes, 29.9, 30.1);
        Assert.True(Active("Canvas/MissionsPanel/ScoreMission/UnlockButton"));

        Do("click ScoreMission/UnlockButton");
        Assert.True(Game.GameScoreCountMissionAvailable());
        Assert.Equal("SCORE 8 IN A SINGLE GAME", TextOf("Canvas/MissionsPanel/ScoreMission/MissionText"));
        Do("click CloseMissionsButton");
        Assert.Equal(40, SavedInt("Diamonds"));
    }

    [Fact]
    public void InterstitialFollowsALongGameOrEveryThirdShortOneUnityAdsFirst()
    {
        StartInGame();
        // Twelve points followed by a skipped rewind make a long game, and the Unity Ads video is
        // shown rather than an AdMob interstitial.
        for (int i = 0; i < 12; i++) ChopAt(Line - 0.5f);
        ChopAt(Line + 1f);
        Do("click SkipRewindButton", "wait 0.1");
        Assert.Equal(1, Logged("Unity Ads: video shown"));
        Assert.Equal(0, Logged("AdMob: interstitial shown"));
        Assert.True(Game.adsManager.IsUnitySkippableAdAvailable());

        MobileAds.noFill = false;
        Monetization.noFill = true;
        // With only AdMob able to fill, a saved count of 1 makes this the second short game, with
        // no interstitial. The next game, the third short one, shows an interstitial and resets
        // the count to 0.
        StartInGame(("weakGamesCounter", 1));
        MissAndSkip();
        Assert.Equal(0, Logged("AdMob: interstitial shown"));
        StartInGame();
        MissAndSkip();
        Assert.Equal(1, Logged("AdMob: interstitial shown"));
        Assert.Equal(0, Game.weakGamesCounter);
        Assert.True(Game.adsManager.IsAdmobInterstitialAvailable());
    }

    [Fact]
    public void NoInterstitialAfterARewindOrWithNoAds()
    {
        // A game that used its rewind ends with no interstitial even when it was long. With noads
        // saved, none follows a skipped rewind either.
        Monetization.noFill = true;
        StartInGame();
        for (int i = 0; i < 12; i++) ChopAt(Line - 0.5f);
        ChopAt(Line + 1f);
        Do("click UseRewindButton");
        ChopAt(Line + 1f);
        Assert.True(Play.gameOver);
        Assert.Equal(0, Logged("AdMob: interstitial shown"));

        StartInGame(("noads", 1));
        for (int i = 0; i < 12; i++) ChopAt(Line - 0.5f);
        ChopAt(Line + 1f);
        Do("click SkipRewindButton");
        Assert.True(Play.gameOver);
        Assert.Equal(0, Logged("AdMob: interstitial shown"));
    }

    [Fact]
    public void BuyingAKnifeWithTooFewDiamondsChangesNothing()
    {
        // 50 diamonds are short of the price of 100, so nothing changes. The ad-for-diamonds
        // button flashes and returns to its normal sprite by 1.1 s.
        StartInMenu(("Diamonds", 50));
        Do("click KnifeSkinsButton", "click KnifeButton3");
        Assert.Equal("adForDiamondsFlash", Find("Canvas/KnifeSkinsPanel/AdForDiamondsButton").GetComponent<Image>().sprite.name);
        Assert.True(Active("Canvas/KnifeSkinsPanel"));
        Assert.Equal(50, Game.diamonds);
        Assert.Equal("1", Game.activeKnife);
        Assert.False(Game.PlayerOwnsKnife("3"));
        Do("wait 1.1");
        Assert.Equal("adForDiamonds", Find("Canvas/KnifeSkinsPanel/AdForDiamondsButton").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void RestoreDeliversNothingUnlessTheTestMarksTheProductPaid()
    {
        StartInMenu();
        // Restore delivers nothing until noads is marked paid, and then delivers it and sets
        // noads.
        Do("click SettingsButton", "wait 0.3", "click RestoreButton");
        Assert.Equal(1, Logged("Store: restore delivered 0 product(s)"));
        Assert.Equal(0, Game.noads);

        StoreStandIn.MarkPaid("noads");
        Do("click RestoreButton");
        Assert.Equal(1, Logged("Store: restore delivered 1 product(s)"));
        Assert.Equal(1, Game.noads);
    }

    [Fact]
    public void NormalFrameRateKeepsEffectsAndAStoredLowLevelAppliesAtTheNextGame()
    {
        StartInGame(("LastBgColor", "#A17B98FF"));
        // Seven seconds at the normal frame step keep level 0: the effects stay and the sampler
        // switches itself off.
        Do("wait 7");
        Assert.Equal(0, Game.lowfps);
        Assert.True(Camera.main.GetComponent<PostProcessingBehaviour>().enabled);
        Assert.False(Camera.main.GetComponent<FPSSampler>().enabled);

        StartInGame(("LastBgColor", "#A17B98FF"));
        // 14 s at 20 fps reach level 2, and the frame step is then set back to normal. The next
        // game still starts with post-processing off and no fog.
        Do("frame 0.05", "wait 14", "frame 0.0166667");
        Assert.Equal(2, Game.lowfps);
        Do("key Escape", "wait 1", "click PlayButton", "wait 2");
        Assert.Equal("Game", Scene);
        Assert.False(Camera.main.GetComponent<PostProcessingBehaviour>().enabled);
        Assert.Equal(0f, Find("Canvas/FogBg").GetComponent<Image>().color.a);
    }
}
