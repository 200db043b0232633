/*
 * Drives start-up and the main menu the way a player would, with clicks, key presses and waits,
 * and then checks scenes, UI texts and alphas, the engine log, and the values read back from the
 * prefs file. A second Start within one test keeps the same prefs file, so this is how the tests
 * check what carries over from one launch to the next.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the start and the main menu (jobs 1 to 12).</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Path prefix of the skin slots: adding a knife id gives one slot, as in KnifeButton3.
    /// </summary>
    const string Skins = "Canvas/KnifeSkinsPanel/ScrollView/Viewport/Content/KnifeButton";

    /// <summary>
    /// The slot's actionText sprite name shows its state, "active" for the equipped knife and
    /// "select" for an owned one.
    /// </summary>
    static KnifeButton Slot(int id) => Find(Skins + id).GetComponent<KnifeButton>();

    [Fact]
    public void SplashFadesTheLogoThenTheMenuLoadsWithTheSavedState()
    {
        Start(("Diamonds", 7), ("MaxScore", 42));
        // After 1 s the splash logo is only partly faded. It is fully transparent by 2.5 s, and by
        // 4 s the menu has loaded the saved diamonds and best score.
        Do("wait 1");
        Assert.Equal("Splash", Scene);
        Assert.InRange(Find("Canvas/SplashLogo").GetComponent<Image>().color.a, 0.5f, 0.99f);
        Do("wait 1.5");
        Assert.Equal(0f, Find("Canvas/SplashLogo").GetComponent<Image>().color.a);
        Do("wait 1.5");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(7, Game.diamonds);
        Assert.Equal(42, Game.maxScore);

        // Actions queued from other threads while the main thread drains are all run, once.
        int ran = 0;
        // Two threads enqueue 1,000,000 actions each while frames keep draining the queue, so
        // adding and draining overlap. Any lost or repeated action would move ran away from
        // 2,000,000.
        var workers = Enumerable.Range(0, 2).Select(_ => new System.Threading.Thread(() =>
        {
            for (int i = 0; i < 1000000; i++) DoOnMainThread.ExecuteOnMainThread.Enqueue(() => ran++);
        })).ToList();
        workers.ForEach(worker => worker.Start());
        while (workers.Any(worker => worker.IsAlive)) EngineLoop.Frame();
        // This wait drains whatever the threads queued after the last frame of the loop.
        Do("wait 0.1");
        Assert.Equal(2000000, ran);
    }

    [Fact]
    public void MenuShowsBestScoreAndDiamondsAndEnablesPlayAfterItsIntro()
    {
        // Because the policy is saved as accepted, the menu opens directly. A Play click during
        // the intro is ignored, so the scene is still MainMenu 1.5 s later.
        Start(("privacyPolicyAccepted", 1), ("Diamonds", 7), ("MaxScore", 42));
        Until(() => Scene == "MainMenu");
        Do("click PlayButton", "wait 1.5");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal("42", TextOf("Canvas/BestScoreText"));
        Assert.Equal("7", TextOf("Canvas/DiamondsText"));
        Assert.Equal(1f, Find("Canvas/SettingsButton").GetComponent<Image>().color.a);

        // A new swing speed picks up where the knife stands.
        Transform swing = Find("MenuKnife").transform;
        float before = swing.eulerAngles.x;
        swing.GetComponent<KnifeSinMovement>().frequency = 2.5f;
        Do("wait 0.0166667");
        // Adding 540, taking the remainder by 360 and subtracting 180 maps the change in angle
        // into -180..180. For example, 359 to 1 reads as 2, not -358. A new frequency may move the
        // knife less than 0.2 degrees in one 1/60 s frame, so there is no jump.
        Assert.InRange((swing.eulerAngles.x - before + 540f) % 360f - 180f, -0.2f, 0.2f);
        Do("click PlayButton", "wait 1");
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void PrivacyPolicyShowsUntilAccepted()
    {
        // With nothing saved, the panel shows after the intro. The second Start reads the saved
        // acceptance and shows no panel.
        Start();
        Do("wait 5");
        Assert.True(Active("Canvas/PrivacyPolicyPanel"));
        Do("click PolicyButton");
        Assert.Equal(1, Logged("OpenURL: https://www.games-studio.example/slicey"));
        Do("click AcceptButton");
        Assert.False(Active("Canvas/PrivacyPolicyPanel"));
        Do("key Escape");
        Start();
        Do("wait 5");
        Assert.False(Active("Canvas/PrivacyPolicyPanel"));
    }

    [Fact]
    public void SettingsSlideAndToggleSoundAndVibration()
    {
        StartInMenu();
        Do("click SettingsButton", "wait 0.5");
        // Opening slides the panel to y -950, and closing slides it back to -1900.
        Assert.Equal(-950f, Find("Canvas/SettingsPanel").transform.localPosition.y);
        Do("click SoundButton");
        Assert.True(Game.GetComponent<AudioSource>().mute);
        // Sound is now muted, so clicking the vibration and settings buttons must not add to this
        // count.
        int sounds = EngineLoop.log.Count(l => l.StartsWith("Sound:"));
        Do("click VibrationButton", "click SettingsButton", "wait 0.5");
        Assert.Equal(-1900f, Find("Canvas/SettingsPanel").transform.localPosition.y);
        Assert.Equal(sounds, EngineLoop.log.Count(l => l.StartsWith("Sound:")));
        Do("key Escape");

        // The next game reads both switches as off, so a perfect chop logs neither a haptic line
        // nor a sound line.
        StartInGame();
        Assert.False(Game.soundOn);
        Assert.False(Game.vibrationOn);
        int logged = EngineLoop.log.Count;
        Chop();
        Assert.Equal(1, PlaySceneManager.instance.currScore);
        Assert.Equal(0, EngineLoop.log.Skip(logged).Count(l => l.StartsWith("Haptic:") || l.StartsWith("Sound:")));
    }

    [Fact]
    public void KnifeSkinsShowTheirStateAndAreEquippedAndBought()
    {
        // With 150 diamonds, knife 3 at a price of 100 leaves 50. Slot 2 shows the saved best of
        // 33 as the progress of its score mission.
        StartInMenu(("Diamonds", 150), ("MaxScore", 33));
        Do("click KnifeSkinsButton");
        Assert.Equal("active", Slot(1).actionText.sprite.name);
        Assert.Equal("100", TextOf(Skins + "3/PriceText"));
        Assert.Equal("SCORE 60 IN A SINGLE GAME", TextOf(Skins + "2/MissionText"));
        Assert.Equal("BEST 33", TextOf(Skins + "2/MissionProgress"));

        // Buying also equips: the panel closes and the menu knife switches from Knife1 to Knife3.
        Do("click KnifeButton3");
        Assert.False(Active("Canvas/KnifeSkinsPanel"));
        Assert.Equal("3", Game.activeKnife);
        Assert.Equal(50, Game.diamonds);
        Assert.True(Active("MenuKnife/Knife3"));
        Assert.False(Active("MenuKnife/Knife1"));

        Do("click KnifeSkinsButton");
        Assert.Equal("select", Slot(1).actionText.sprite.name);
        Assert.Equal("active", Slot(3).actionText.sprite.name);
        Do("click KnifeButton1");
        Assert.Equal("1", Game.activeKnife);
        // Escape comes before the read-back, because SavedString and SavedInt reset the engine
        // before reading.
        Do("key Escape");
        Assert.Equal("1", SavedString("ActiveKnife"));
        Assert.Equal(50, SavedInt("Diamonds"));
        Assert.Contains("3", SavedString("AvailableKnifes").Split(','));
    }

    [Fact]
    public void MissionsAreCollectedThenLockedAndAnAdUnlocksThem()
    {
        // The saved flag marks the score mission as completed at its target of 15.
        StartInMenu(("missionGameScoreCompleted", 1));
        Do("click MissionsButton");
        Assert.Equal("GET 1 SIZE UPS IN A SINGLE GAME", TextOf("Canvas/MissionsPanel/SizeUpMission/MissionText"));
        Assert.Equal("GET 7 PERFECTS IN A SINGLE GAME", TextOf("Canvas/MissionsPanel/PerfectMission/MissionText"));
        Assert.Equal("SCORE 15 COMPLETED", TextOf("Canvas/MissionsPanel/ScoreMission/CompletedText"));

        // Collecting pays 20 diamonds and locks the mission for 30 minutes, so after 1.1 s the
        // timer reads 29 minutes and some seconds.
        Do("click ScoreMission/CollectButton", "wait 1.1");
        Assert.Equal(20, Game.diamonds);
        Assert.True(Active("Canvas/MissionsPanel/ScoreMission/Lock"));
        Assert.StartsWith("29:", TextOf("Canvas/MissionsPanel/ScoreMission/TimeText"));

        // The rewarded video lifts the lock at once, and the score target rises by 5, from 15 to
        // 20.
        Do("click ScoreMission/UnlockButton");
        Assert.Equal(1, Logged("Unity Ads: rewardedVideo shown"));
        Assert.False(Active("Canvas/MissionsPanel/ScoreMission/Lock"));
        Assert.Equal("SCORE 20 IN A SINGLE GAME", TextOf("Canvas/MissionsPanel/ScoreMission/MissionText"));
    }

    [Fact]
    public void RewardedAdPaysTwentyDiamondsInTheMenuAndOnTheGameOverScreen()
    {
        // Each rewarded video pays 20: from 0 to 20 in the menu, then to 40 on the game-over
        // screen, and 40 is saved.
        StartInMenu();
        Do("click KnifeSkinsButton", "click AdForDiamondsButton");
        Assert.Equal(20, Game.diamonds);
        Assert.Equal("+20", TextOf("Canvas/GotDiamondsPanel/Text"));
        Do("click CloseKnifeSkinsButton");
        Assert.Equal("20", TextOf("Canvas/DiamondsText"));

        Do("click PlayButton", "wait 1");
        MissAndSkip();
        Do("click AdForDiamondsButton");
        Assert.Equal("40", TextOf("Canvas/GameOverScreen/Diamonds/Text"));
        Assert.Equal(40, SavedInt("Diamonds"));
    }

    [Fact]
    public void NoAdsGoesToTheStoreWhichAnswersUnpaidUntilItDelivers()
    {
        StartInMenu();
        Do("click NoAdsButton");
        Assert.Equal(1, Logged("Store: purchase of noads not paid"));
        Assert.Equal(0, Game.noads);

        // Once the product is paid, buying hides the banner. Closing a panel no longer shows it
        // again, so the only "banner shown" line is the one from the start.
        StoreStandIn.MarkPaid("noads");
        Do("click NoAdsButton");
        Assert.Equal(1, Game.noads);
        Assert.Equal(1, Logged("AdMob: banner hidden"));
        Do("click MissionsButton", "click CloseMissionsButton");
        Assert.Equal(1, Logged("AdMob: banner shown"));
        Assert.Equal(1, SavedInt("noads"));

        // A fresh start with noads saved shows no banner at all.
        StartInMenu();
        Assert.Equal(0, Logged("AdMob: banner shown"));
    }

    [Fact]
    public void BannerShowsInTheMenuAndHidesBehindPanelsAndOnPlay()
    {
        StartInMenu();
        // Counts add up from the start: opening a panel hides the banner, closing the panel shows
        // it again, and Play hides it.
        Assert.Equal(1, Logged("AdMob: banner shown"));
        Do("click MissionsButton");
        Assert.Equal(1, Logged("AdMob: banner hidden"));
        Do("click CloseMissionsButton");
        Assert.Equal(2, Logged("AdMob: banner shown"));
        Do("click PlayButton");
        Assert.Equal(2, Logged("AdMob: banner hidden"));
    }

    [Fact]
    public void PlayFadesOutOnceAndLoadsTheGame()
    {
        StartInMenu();
        // The second Play click during the fade-out is ignored, so there is one scene load and one
        // button sound. After 0.2 s the settings button has faded, and the game loads within the
        // next second.
        Do("click PlayButton", "click PlayButton", "wait 0.2");
        Assert.Equal(0f, Find("Canvas/SettingsButton").GetComponent<Image>().color.a);
        Assert.Equal("MainMenu", Scene);
        Do("wait 1");
        Assert.Equal("Game", Scene);
        Assert.Equal(1, Logged("Scene: Game"));
        Assert.Equal(1, Logged("Sound: button"));
    }

    [Fact]
    public void TappingTheLogoPlaysTheSliceAnimationAndParticles()
    {
        StartInMenu();
        Do("click SliceLogoButton");
        Assert.Equal("SliceIt_Anim_1", Find("Canvas/Logo/SliceAnim1").GetComponent<Animator>().state);
        Assert.Equal("SliceIt_Anim_2", Find("Canvas/Logo/SliceAnim2").GetComponent<Animator>().state);
        Assert.True(Find("Canvas/SliceParticles").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void BackInTheMenuQuits()
    {
        StartInMenu();
        // Escape in the menu quits the application.
        Do("key Escape");
        Assert.True(EngineLoop.quit);
    }
}
