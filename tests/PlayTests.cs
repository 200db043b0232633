/*
 * Plays whole games with taps and the Chop and MissAndSkip helpers. Each test then checks cut
 * widths and the score, logged sounds, ads and analytics, screen fades, and the values saved to
 * prefs. Values are read back only after Escape or a game over. Waits are counted in engine
 * seconds, so a change in timing shifts the results.
 */
using System.Linq;
using App;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of play (jobs 13 to 23).</summary>
public class PlayTests : GameTest
{
    /// <summary>
    /// Scene manager of the running game, which holds the score, the perfect-cut count and the
    /// game-over state.
    /// </summary>
    static PlaySceneManager Play => PlaySceneManager.instance;

    /// <summary>
    /// Alpha of any UI Graphic at a path, used to check fades of texts and screens.
    /// </summary>
    static float Alpha(string path) => Find(path).GetComponent<Graphic>().color.a;

    [Fact]
    public void GameStartGrowsPlatformsInSavedColoursThenWallsThenLines()
    {
        // The saved background colour decides the first platforms' colours. 0.2 s after loading,
        // 27 platforms exist, index 11 is still below its resting height of -71.5, and there is no
        // cut line yet, so a tap is ignored.
        StartInMenu(("LastBgColor", "#A17B98FF"));
        Do("click PlayButton");
        Until(() => Scene == "Game");
        Do("wait 0.2");
        Assert.Equal(27, Knife.platforms.Count);
        Assert.Equal(new[] { "#5D365EFF", "#5D365EFF", "#723166FF" }, Knife.platforms.Take(3).Select(p => p.GetComponent<Base>().color));
        Assert.True(Knife.platforms[11].transform.position.y < -71.5f);
        Assert.False(Active("CutLine"));
        Do("tap");
        Assert.False(Knife.addedSpeed);

        // 1.5 s later the walls stand at x 0, every platform rests at -71.5 and the cut line
        // shows. A tap now speeds the knife up and turns the camera's trail.
        Do("wait 1.5");
        Assert.Equal(0f, Find("Walls").transform.position.x);
        Assert.True(Active("CutLine"));
        Assert.True(Knife.platforms.All(p => p.transform.position.y == -71.5f));
        float angle = Find("Main Camera/Trail").transform.eulerAngles.x;
        Do("tap");
        Assert.True(Knife.addedSpeed);
        Assert.NotEqual(angle, Find("Main Camera/Trail").transform.eulerAngles.x);
    }

    [Fact]
    public void ChopsCutPerfectAndShortSlicesAndTheBackgroundFollows()
    {
        StartInGame();
        // The default Chop taps 1.25 short of the line, which is inside the perfect window, so the
        // width stays 10 and the perfect sound and text follow.
        Chop();
        Assert.Equal(1, Play.currScore);
        Assert.Equal(10f, Knife.widthLeft);
        Assert.Equal(1, Logged("Sound: perfect1"));
        Do("wait 0.1");
        Assert.True(Alpha("Canvas/GameplayScreen/PerfectText") > 0f);

        // Tapping 5 short cuts the slice down. The range 5 to 6.2 allows for the knife moving on
        // before the tap lands, and the last platform takes the new width as its scale.
        Chop(5f);
        Assert.Equal(2, Play.currScore);
        Assert.InRange(Knife.widthLeft, 5f, 6.2f);
        Assert.Equal(1, Logged("Sound: decreasePlatform"));
        Assert.Equal(Knife.widthLeft, Knife.platforms.Last().transform.localScale.x);

        // A second later the background has taken the colour mapped from the cut platform's
        // colour, and the camera shows it.
        Do("wait 1");
        string cut = Knife.platforms[5].GetComponent<Base>().color;
        Assert.Equal(Game.GetBackground(cut), Game.lastBgColor);
        Assert.Equal(AppHelper.HexToColor(Game.lastBgColor.Trim('#')), Camera.main.backgroundColor);
    }

    [Fact]
    public void FifthPerfectInARowSizesThePlatformsUp()
    {
        StartInGame();
        // The short Chop(5f) breaks the perfect run. The five perfects after it then give one
        // size-up of 7% on the width the short cut left.
        Chop();
        Chop(5f);
        float width = Knife.widthLeft;
        for (int i = 0; i < 5; i++) Chop();
        Assert.Equal(width * 1.07f, Knife.widthLeft, 3);
        Assert.Equal(1, Logged("Sound: increasePlatform"));
        Do("wait 0.1");
        Assert.True(Alpha("Canvas/GameplayScreen/SizeUpText") > 0f);
        Do("key Escape");
        Assert.Equal(1, SavedInt("sizeUpCount"));
    }

    [Fact]
    public void MissionsCompleteInPlay()
    {
        // Lowered targets let two perfects complete the perfect mission and the third point
        // complete the score mission. The size-up mission completes on the fifth perfect after the
        // short cut.
        StartInGame(("missionPerfectTarget", 2), ("missionGameScoreTarget", 3));
        Chop();
        Chop();
        Assert.Equal(1, Game.missionPerfectCompleted);
        Assert.Equal("Hit 2 perfect targets. Mission completed!", TextOf("Canvas/GameplayScreen/MissionCompletedPanel/MissionCompletedText"));
        Chop(5f);
        Assert.Equal(1, Game.missionGameScoreCompleted);
        for (int i = 0; i < 5; i++) Chop();
        Assert.Equal(1, Game.missionSizeUpCompleted);
        Assert.Equal("Get 1 size ups. Mission completed!", TextOf("Canvas/GameplayScreen/MissionCompletedPanel/MissionCompletedText"));
        Do("key Escape");
        Assert.Equal(1, SavedInt("missionPerfectCompleted"));
        Assert.Equal(1, SavedInt("missionGameScoreCompleted"));
        Assert.Equal(1, SavedInt("missionSizeUpCompleted"));
    }

    [Fact]
    public void NewKnifeLightsTheSkinsIndicatorInTheMenu()
    {
        // 499 saved points plus the 2 scored here reach knife 4, which lights the indicator on the
        // menu's skins button.
        StartInGame(("totalScore", 499));
        Chop();
        Chop();
        Do("key Escape", "wait 2");
        Assert.Equal("MainMenu", Scene);
        Assert.True(Game.PlayerOwnsKnife("4"));
        Assert.True(Active("Canvas/KnifeSkinsButton/KnifeSkinsIndicator"));
    }

    [Fact]
    public void OvershootOffersARewindThatAnAdPays()
    {
        StartInGame();
        // The test stops tapping, so the knife runs past the line. A rewind is offered and the max
        // line turns red, and after 1 s the timer's fill is about 0.8.
        Chop();
        Until(() => Active("Canvas/RewindScreen"));
        Assert.True(Active("Canvas/YouMissedTheLine"));
        Assert.Equal(new Color(1f, 0f, 0f, 1f), Find("CutLineMax").GetComponent<MeshRenderer>().materials[0].GetColor("_Color"));
        Do("wait 1");
        Assert.InRange(Find("Canvas/RewindScreen/RewindTimer").GetComponent<Image>().fillAmount, 0.75f, 0.85f);

        // Using the rewind returns the knife to its last cut with the full width of 10, and play
        // goes on to a second point.
        Do("click UseRewindButton");
        Assert.False(Active("Canvas/RewindScreen"));
        Assert.False(Active("Canvas/YouMissedTheLine"));
        Assert.Equal(10f, Knife.widthLeft);
        Assert.InRange(Knife.transform.position.x - Knife.previousCutPos, 0f, 0.05f);
        Until(() => Play.currScore == 2, 10f);
        Assert.False(Play.gameOver);
    }

    [Fact]
    public void GameOverSavesAndShowsTheResults()
    {
        // A saved best of 1 and total of 5, plus two points, give a best of 2 and a total of 7.
        // Two points earn no diamonds, and a target of 2 completes the score mission, whose
        // indicator lights 1.1 s later.
        StartInGame(("MaxScore", 1), ("totalScore", 5), ("missionGameScoreTarget", 2));
        Chop();
        Chop();
        MissAndSkip();
        Assert.Equal("2", TextOf("Canvas/GameOverScreen/GameOverScoreText"));
        Assert.Equal("2", TextOf("Canvas/GameOverScreen/TopScoreText"));
        Assert.Equal("0", TextOf("Canvas/GameOverScreen/Diamonds/Text"));
        // seconds_played is above 30 because MissAndSkip waits for the knife to miss on its own.
        Assert.Equal("level_complete", AnalyticsEvent.lastEvent);
        Assert.Equal(2, AnalyticsEvent.lastParameters["points"]);
        Assert.Equal("short", AnalyticsEvent.lastParameters["gameLengthStr"]);
        Assert.True((float)AnalyticsEvent.lastParameters["seconds_played"] > 30f);
        Do("wait 1.1");
        Assert.True(Active("Canvas/GameOverScreen/MissionsButton/MissionsIndicator"));
        Assert.Equal(2, SavedInt("MaxScore"));
        Assert.Equal(7, SavedInt("totalScore"));
        Assert.Equal(1, SavedInt("weakGamesCounter"));
    }

    [Fact]
    public void GameOverScreenRestartsOrTearsDownToTheMenu()
    {
        StartInGame();
        MissAndSkip();
        // Both buttons open the same store page, which gives two log lines.
        Do("click RateUsButton", "click ShareButton");
        Assert.Equal(2, Logged("OpenURL: market://details?id=com.example.slicegame"));
        Do("click TapToRestart", "wait 0.1");
        Assert.Equal(2, Logged("Scene: Game"));
        Assert.False(Play.gameOver);

        MissAndSkip();
        string before = Game.lastBgColor;
        // Returning to the menu saves a new background taken from backgrounds, drops the platforms
        // and lets the walls fall. It then fades the buttons and loads the menu about 3.4 s after
        // the click.
        Do("click MainMenuButton", "wait 1.7");
        Assert.NotEqual(before, Game.lastBgColor);
        Assert.Contains(Game.lastBgColor, Game.backgrounds.Values);
        Assert.Equal(Game.lastBgColor, PlayerPrefs.GetString("LastBgColor"));
        Assert.True(Knife.platforms.All(p => p.transform.position.y < -71.5f));
        Assert.True(Find("Walls").GetComponent<Rigidbody>().useGravity);
        Assert.True(Find("Walls").GetComponent<ConstantForce>().enabled);
        Do("wait 0.2");
        Assert.Equal(0f, Alpha("Canvas/GameOverScreen/MissionsButton"));
        Do("wait 1.5");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void EscapeInPlayEndsTheGameAndLoadsTheMenu()
    {
        StartInGame();
        Chop();
        // Escape in play ends the game, so the single point becomes both the best and the total.
        Do("key Escape", "wait 0.1");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(1, SavedInt("MaxScore"));
        Assert.Equal(1, SavedInt("totalScore"));

        StartInGame();
        Chop();
        MissAndSkip();
        // After a game over, Escape sends no second level_complete and does not add the score
        // twice, so the total is 1 + 1 = 2.
        Do("key Escape", "wait 0.1");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(1, EngineLoop.log.Count(l => l.StartsWith("Analytics: level_complete")));
        Assert.Equal(2, SavedInt("totalScore"));
    }

    [Fact]
    public void LowFrameRateTurnsPostProcessingOffThenFadesTheFog()
    {
        StartInGame(("LastBgColor", "#A17B98FF"));
        // Frames of 0.05 s, that is 20 per second, for 6.5 s reach low level 1: post-processing
        // goes off, the sampler keeps running, and the fog shows fully. By 14 s, level 2 has faded
        // the fog out.
        Do("frame 0.05", "wait 6.5");
        Assert.False(Camera.main.GetComponent<PostProcessingBehaviour>().enabled);
        Assert.True(Camera.main.GetComponent<FPSSampler>().enabled);
        Assert.Equal(1, Game.lowfps);
        Assert.Equal(1f, Alpha("Canvas/FogBg"));
        Do("wait 7.5");
        Assert.Equal(2, Game.lowfps);
        Assert.Equal(0f, Alpha("Canvas/FogBg"));
    }

    [Fact]
    public void StarsTwinkleOnMenuAndGameScreensAndStopAtGameOver()
    {
        StartInMenu();
        Until(() => Stars().Any(s => s.color.a > 0f), 10f);
        Do("click PlayButton", "wait 1");
        Until(() => Stars().Any(s => s.color.a > 0f), 10f);
        MissAndSkip();
        // 300 checks taken 0.02 s apart cover 6 s, and every star stays at alpha 0 after the game
        // over.
        for (int i = 0; i < 300; i++)
        {
            Do("wait 0.02");
            Assert.All(Stars(), s => Assert.Equal(0f, s.color.a));
        }
    }

    /// <summary>
    /// Passing true also collects inactive stars.
    /// </summary>
    static Image[] Stars() => Find("Canvas/UIParticles").GetComponentsInChildren<StarParticle>(true).Select(s => s.GetComponent<Image>()).ToArray();
}
