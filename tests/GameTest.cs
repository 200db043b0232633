using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using Host;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the host joins it, from a reset, with its own PlayerPrefs file and a fixed seed.
/// The engine is one static world, so the tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "slice-prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
        MobileAds.noFill = false;
        Monetization.noFill = false;
        StoreStandIn.ClearPaid();
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
        Assert.Empty(EngineLoop.exceptions);
    }

    /// <summary>Starts the game, as a player does, with these values saved from earlier runs.</summary>
    protected void Start(params (string key, object value)[] saved)
    {
        EngineLoop.Reset();
        foreach (var (key, value) in saved)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, (string)value);
        }
        if (saved.Length > 0) PlayerPrefs.Save();
        UnityEngine.Random.InitState(7);
        Player.Start();
    }

    /// <summary>Starts with the privacy policy accepted and waits until the menu's intro has ended.</summary>
    protected void StartInMenu(params (string key, object value)[] saved)
    {
        Start(saved.Append(("privacyPolicyAccepted", (object)1)).ToArray());
        Do("wait 5");
    }

    protected void StartInGame(params (string key, object value)[] saved)
    {
        StartInMenu(saved);
        Do("click PlayButton", "wait 1");
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Player.Command(command);
    }

    protected string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected static GameObject Find(string path) => GameObject.Find(path);

    protected static string TextOf(string path) => Find(path).GetComponent<Text>().text;

    protected static bool Active(string path) => Find(path) != null;

    protected static int Logged(string line) => EngineLoop.log.Count(l => l == line);

    protected static GameManager Game => GameManager.instance;

    protected static int SavedInt(string key)
    {
        EngineLoop.Reset();
        return PlayerPrefs.GetInt(key);
    }

    protected static string SavedString(string key)
    {
        EngineLoop.Reset();
        return PlayerPrefs.GetString(key);
    }

    protected static KnifeControl Knife => App.Knife.instance.knifes[int.Parse(Game.activeKnife) - 1].GetComponent<KnifeControl>();

    protected static float Line => Knife.previousCutPos + Knife.widthLeft;

    protected static void Until(Func<bool> done, float seconds = 60f)
    {
        for (float t = 0f; !done(); t += EngineLoop.frameTime)
        {
            Assert.True(t < seconds, "timed out");
            EngineLoop.Frame();
        }
    }

    /// <summary>As a player: taps once the knife is that far short of the line, then waits for its cut.</summary>
    protected void Chop(float shortOfLine = 1.25f)
    {
        KnifeControl knife = Knife;
        Until(() => knife.allowInput && !knife.addedSpeed && knife.transform.position.x >= Line - shortOfLine);
        Do("tap");
        Until(() => !knife.addedSpeed, 5f);
    }

    /// <summary>Lets the knife miss the line and skips the rewind, if offered: the game-over screen.</summary>
    protected void MissAndSkip()
    {
        Until(() => Active("Canvas/RewindScreen") || Active("Canvas/GameOverScreen"), 90f);
        if (Active("Canvas/RewindScreen")) Do("click SkipRewindButton");
    }

    /// <summary>Holds the camera so that the knife stands at x, taps, and waits for the cut there.</summary>
    protected void ChopAt(float x)
    {
        KnifeControl knife = Knife;
        CameraMovement camera = Camera.main.GetComponent<CameraMovement>();
        camera.speed = 0f;
        camera.transform.position = new Vector3(x, camera.transform.position.y, camera.transform.position.z);
        Until(() => knife.allowInput && !knife.addedSpeed);
        Do("tap");
        Until(() => !knife.addedSpeed, 5f);
    }
}
