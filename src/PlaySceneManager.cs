/*
 * Runs one round of the slicing game in its scene. It resolves the player's knife and the level,
 * tracks score, diamonds and time, and drives the gameplay, rewind, game-over, settings and
 * missions screens. Awake and Start prepare state and register listeners for ad, purchase, mission
 * and frame-rate events. Gameplay code elsewhere reaches the static instance to play sounds, show
 * texts and call ShowRewind or GameOver. On the rewind screen, an ad-paid UseRewind resumes the
 * round, while SkipRewind or the five-second timeout ends it through GameOver, which saves the
 * round's results into GameManager and may show an interstitial ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using App;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.PostProcessing;

using MoreMountains.NiceVibrations;

using UnityEngine.Analytics;

/// <summary>
/// Scene-level controller reached through the static instance. Most of its fields are Inspector
/// references to screens, texts, audio clips and buttons that its methods switch on and off or
/// update.
/// </summary>
public class PlaySceneManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored, so a later one leaves this pointing at the
    /// earlier object.
    /// </summary>
    public static PlaySceneManager instance;
    /// <summary>
    /// Set by GameOver and not reset anywhere in this class, so a new round comes from reloading
    /// the scene. NonSerialized keeps it out of the Inspector, so each load starts it at false.
    /// </summary>
    [System.NonSerialized]
    public bool gameOver;
    /// <summary>
    /// Round score, written by other code and copied into the score text every frame by Update.
    /// GameOver treats 12 as the line between short and long games.
    /// </summary>
    public int currScore;
    /// <summary>
    /// Diamonds picked up this round, kept apart from GameManager's bank until GameOver adds them.
    /// </summary>
    public int diamonds = 0;
    /// <summary>
    /// Zeroed in Start; counted by other code during the round.
    /// </summary>
    public int perfectCutCount = 0;
    //=============================================
    [SerializeField] private GameObject gameOverScreen;
    [SerializeField] private GameObject gameplayScreen;
    [SerializeField] private GameObject rewindScreen;
    [SerializeField] private Text scoreText;
    [SerializeField] private Text gameOverScoreText;
    [SerializeField] private Text gameOverTopScoreText;
    [SerializeField] private GameObject knifeBlade;
    [SerializeField] private GameObject knife;
    [SerializeField] private GameObject knifeWire;
    [SerializeField] private GameObject bgObj;
    public GameObject cutLine;
    public GameObject cutLineMax;
    public AudioClip[] slicesSFX;
    public AudioClip[] perfectSfx;
    public AudioClip perfectSlice;
    public AudioClip decresePlatform;
    public AudioClip increasePlatform;
    public AudioClip buttonSfx;
    public AudioClip sliceSfx;
    public AudioClip diamondSfx;
    //=============================================
    [SerializeField] private List<AudioSource> auso = new List<AudioSource>();
    [SerializeField] private List<Material> bgMats = new List<Material>();
    //=============================================
    [SerializeField] private Material redScheme;
    [SerializeField] private Material greenScheme;
    [SerializeField] private Material yellowScheme;
    public GameObject mainBg;
    [SerializeField] private GameObject wallForSlice1;
    [SerializeField] private GameObject wallForSlice2;
    [SerializeField] private GameObject slicedObject1;
    [SerializeField] private GameObject slicedObject2;
    [SerializeField] private GameObject sbGreen;
    [SerializeField] private GameObject sbRed;
    [SerializeField] private GameObject sbYellow;
    [SerializeField] private GameObject bg1;
    [SerializeField] private GameObject bg2;
    [SerializeField] private GameObject bg3;
    [SerializeField] private GameObject base1;
    [SerializeField] private GameObject base2;
    [SerializeField] private GameObject base3;
    [SerializeField] private GameObject aimGreen;
    [SerializeField] private GameObject aimRed;
    [SerializeField] private GameObject aimYellow;
    [SerializeField] private GameObject splitWall1;
    [SerializeField] private GameObject splitWall2;
    [SerializeField] private GameObject splitWall3;
    [SerializeField] private Transform presetWallTransform;
    [SerializeField] private Transform presetWallBaseTransform;
    public Material sliceMaterial;
    public GameObject currentPlatformToSpawn;
    public GameObject currentSlicesToSpawn;
    public GameObject currentWallForSlice;
    public Fade sizeUpText;
    public Fade perfectText;
    public Fade missionCompletedPanel;
    public Text diamondsText;
    public Fade plusOneText;
    public Fade plusOneTextDiamond;
    public Text gameOverDiamondsText;
    public Fade gameOverPlusOneText;
    public Fade gameOverPlusOneTextDiamond;
    //=============================================
    public bool levelHasBeenSetUp = false;
    /// <summary>
    /// KnifeControl of the knife picked in Awake; UseRewind and SkipRewind read and reset its
    /// state.
    /// </summary>
    private KnifeControl s_kc;
    public Image loadingBg;
    public Image fogBg;
    /// <summary>
    /// Seconds played, grown in Update while gameOver is false, which includes time on the rewind
    /// screen. GameOver sends it with the level-complete analytics.
    /// </summary>
    private float secondsElapsed;
    public GameObject privacyPolicyPanel;
    public GameObject sizeUpMissionButton;
    public GameObject perfectMissionButton;
    public GameObject scoreMissionButton;

    /// <summary>
    /// Counts the rewinds taken in this round and is zeroed in Start.
    /// </summary>
    public int rewindCount = 0;

    public GameObject youMissedTheLine;

    public GotDiamondsPanel gotDiamondsPanel;

    /// <summary>
    /// Once set by UseRewind, GameOver skips the interstitial ad for this round.
    /// </summary>
    public bool usedRewind = false;

    public PostProcessingBehaviour postProcessingBehaviour;

    public BgFog bgFog;



    /// <summary>
    /// Runs before Start, so the screens are in their gameplay state and s_kc is set before any
    /// Start code or gameplay code uses it.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        gameOverScreen.SetActive(false);
        gameplayScreen.SetActive(true);
        knifeBlade.SetActive(true);
        cutLine.SetActive(false);
        cutLineMax.SetActive(false);


        Knife.instance.SetActivePlayerKnife();
        // activeKnife is 1-based: a value of 3 picks knifes[2].
        knife = Knife.instance.knifes[Convert.ToInt32(GameManager.instance.activeKnife) - 1];
        s_kc = knife.GetComponent<KnifeControl>();
    }

    /// <summary>
    /// Order matters here. The AudioSources are gathered before anything can call PlayAudio, and
    /// the level is set up before the per-round counters are zeroed and the listeners go live.
    /// </summary>
    private void Start()
    {
        GameManager.instance.inGameplay = false;
        GameManager.instance.adsManager.InitAds();
        GetAudioSourceComponents();
        SetupLevel();

        diamonds = 0;
        perfectCutCount = 0;
        rewindCount = 0;
        secondsElapsed = 0;
        usedRewind = false;
        // Shows only the bank. The round's own count is added on screen later by
        // IncreaseDiamondsText.
        diamondsText.text = GameManager.instance.diamonds.ToString();

        UIParticles.instance.StartUIParticles();

        GameManager.instance.playCount++;

        Invoke("StartGameplay", 1.5f);

        // Started by name, so StopCoroutine would also have to use the name.
        StartCoroutine("GameplayIntroAnimation");

        RefreshUI();

        EventManager.StartListening("NoAdsPurchased", () =>
        {
            RefreshUI();
            return;
        });

        // The reward is chosen from the ad type stored in the ads manager. Rewind resumes the
        // round through UseRewind. Diamonds adds 20 to the bank and plays the +20 feedback on the
        // game-over screen.
        EventManager.StartListening("RewardedAdFinished", () =>
        {
            Debug.Log("RewardedAdFinished listener with type: " + GameManager.instance.adsManager.GetAdType());
            if (GameManager.instance.adsManager.GetAdType() == AdType.Rewind)
            {
                Debug.Log("RewardedAdFinished userewind");
                UseRewind();
            }

            if (GameManager.instance.adsManager.GetAdType() == AdType.Diamonds)
            {
                GameManager.instance.SetDiamonds(GameManager.instance.diamonds + 20);
                gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();
                gameOverPlusOneText.GetComponent<Text>().text = "+20";
                gameOverPlusOneText.FadeOnce();
                gameOverPlusOneTextDiamond.FadeOnce();

                gotDiamondsPanel.Show("+20");

                PlayAudio(diamondSfx);
            }
            return;
        });

        // Unlocking a mission by ad stores a time ten minutes in the past as its available time,
        // both in GameManager and in PlayerPrefs, in the same string format that MissionsTimer
        // parses. The panel is then reopened, so its buttons are rebuilt from the new state.
        EventManager.StartListening("MissionUnlocked", () =>
        {
            if (GameManager.instance.adsManager.GetAdType() == AdType.PerfectTargetMission)
            {
                GameManager.instance.missionPerfectAvailableTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
                PlayerPrefs.SetString("missionPerfectAvailableTime", GameManager.instance.missionPerfectAvailableTime);
            }

            if (GameManager.instance.adsManager.GetAdType() == AdType.SizeUpMission)
            {
                GameManager.instance.missionSizeUpAvailableTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
                PlayerPrefs.SetString("missionSizeUpAvailableTime", GameManager.instance.missionSizeUpAvailableTime);
            }

            if (GameManager.instance.adsManager.GetAdType() == AdType.GameScoreCountMission)
            {
                GameManager.instance.missionGameScoreAvailableTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
                PlayerPrefs.SetString("missionGameScoreAvailableTime", GameManager.instance.missionGameScoreAvailableTime);
            }

            OpenMissionsPanel();
            gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();
            gameOverPlusOneText.GetComponent<Text>().text = "+20";
            gameOverPlusOneText.FadeOnce();
            gameOverPlusOneTextDiamond.FadeOnce();
            return;
        });

        // Moves the quality level in one direction only. Going from 0 to 1 turns on the camera's
        // FPSSampler and drops post-processing. Going from 1 to 2 fades out the background fog. At
        // level 2, further events do nothing.
        EventManager.StartListening("LowFPS", () =>
        {
            if (GameManager.instance.lowfps == 0)
            {
                Camera.main.GetComponent<FPSSampler>().enabled = true;

                GameManager.instance.lowfps = 1;

                LowFPS();
            }
            else if (GameManager.instance.lowfps == 1)
            {
                GameManager.instance.lowfps = 2;

                LowFPS2();
            }

            return;
        });

        AnalyticsEvent.LevelStart(SceneManager.GetActiveScene().name);

        // Reapplies a level saved earlier. Level 2 needs both calls, since each one undoes only
        // its own effect.
        if (GameManager.instance.lowfps == 1)
        {
            LowFPS();
        }

        if (GameManager.instance.lowfps == 2)
        {
            LowFPS();

            LowFPS2();
        }

        // Prepares the vibration library's haptics on iOS.
        MMVibrationManager.iOSInitializeHaptics();
    }

    private void LowFPS()
    {
        postProcessingBehaviour.enabled = false;
    }

    private void LowFPS2()
    {
        bgFog.FadeOut();
    }

    /// <summary>
    /// Fades the loading overlay out over 0.5 seconds, tinted with the last background color. Each
    /// frame lerps from the overlay's RGB at alpha 1 to alpha 0. Color.Lerp clamps t, so at 0.25 s
    /// alpha is 0.5, and the frame where t passes 1 leaves it fully clear.
    /// </summary>
    private IEnumerator GameplayIntroAnimation()
    {
        // lastBgColor may carry a leading '#', which is trimmed before HexToColor.
        Color col = AppHelper.HexToColor(GameManager.instance.lastBgColor.Trim('#'));
        loadingBg.color = new Color(col.r, col.g, col.b, 0f);

        float startedLerpingTime = Time.time;
        float percentageComplete = 0f;

        while (percentageComplete < 1f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;

            percentageComplete = timeSinceStarted / 0.5f;

            loadingBg.color = Color.Lerp(new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 1f), new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 0f), percentageComplete);

            yield return null;
        }
    }

    private void StartGameplay()
    {
    }

    // Update is called once per frame  
    void Update()
    {
        // Refreshed every frame, so other code only has to change currScore.
        scoreText.text = currScore.ToString();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // GameOver runs before leaving, so the score, diamonds and analytics for the round are
            // still saved when Escape is pressed, once: not again when the game is already over.
            if (!gameOver)
            {
                GameOver();
            }
            SceneManager.LoadScene("MainMenu");
        }

        // Stops adding time from the frame in which GameOver sets gameOver.
        if (!gameOver)
        {
            secondsElapsed += Time.deltaTime;
        }
    }

    /// <summary>
    /// Copies the main camera's AudioSources into auso; PlayAudio fails with an empty list.
    /// </summary>
    private void GetAudioSourceComponents()
    {
        List<AudioSource> ls = new List<AudioSource>(Camera.main.GetComponents<AudioSource>());
        foreach (AudioSource a in ls)
        {
            auso.Add(a);
        }
    }

    /// <summary>
    /// Picks the slices to spawn and takes the slice material from the wall to be cut.
    /// currentWallForSlice must already be assigned, since its MeshRenderer is read here.
    /// </summary>
    private void SetupLevel()
    {
        // The int overload of Range excludes its upper bound, so sliceIndex is 0, 1 or 2, and all
        // three cases assign slicedObject1.
        int sliceIndex = UnityEngine.Random.Range(0, 3);
        GameObject platform = new GameObject();

        switch (sliceIndex)
        {
            case 0:
                currentSlicesToSpawn = slicedObject1;
                break;
            case 1:
                currentSlicesToSpawn = slicedObject1;
                break;
            case 2:
                currentSlicesToSpawn = slicedObject1;
                break;
        }

        //====================================
        sliceMaterial = currentWallForSlice.GetComponent<MeshRenderer>().sharedMaterial;

        // Marks the level as ready once the material has been read.
        levelHasBeenSetUp = true;
    }

    /// <summary>
    /// Ends the round. It saves a new best score, adds the round's score and diamonds to
    /// GameManager's totals, unlocks knives by total score, shows the game-over screen, reports
    /// analytics and may show an interstitial. Callers that can run after the round has ended check
    /// gameOver first, as Update does.
    /// </summary>
    public void GameOver()
    {
        RefreshUI();

        UIParticles.instance.StopUIParticles();

        // Set early, so Update stops counting time from this frame.
        gameOver = true;

        gameOverScoreText.text = currScore.ToString();

        //save max score to device
        if (currScore > GameManager.instance.maxScore)
        {
            Debug.Log("saving score");
            PlayerPrefs.SetInt("MaxScore", currScore);
            GameManager.instance.maxScore = currScore;
        }

        GameManager.instance.IncreaseTotalScore(currScore);

        // The thresholds are checked independently. A total of 16000 passes all three, so AddKnife
        // is called with "4", "8" and "16" on this and every later game over.
        if(GameManager.instance.totalScore >= 500)
        {
            GameManager.instance.AddKnife("4");
        }

        if (GameManager.instance.totalScore >= 5000)
        {
            GameManager.instance.AddKnife("8");
        }

        if (GameManager.instance.totalScore >= 15000)
        {
            GameManager.instance.AddKnife("16");
        }

        //save diamond count
        GameManager.instance.SetDiamonds(GameManager.instance.diamonds + diamonds);
        gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();

        gameOverTopScoreText.text = GameManager.instance.maxScore.ToString();
        gameOverScreen.transform.Find("Diamonds/Text").GetComponent<Text>().text = GameManager.instance.diamonds.ToString();
        //=======================================
        gameOverScreen.SetActive(true);
        gameplayScreen.SetActive(false);
        rewindScreen.SetActive(false);
        knifeBlade.SetActive(false);
        cutLine.SetActive(false);
        cutLineMax.SetActive(false);

        var parameters = new Dictionary<string, object>
        {
            { "seconds_played", secondsElapsed },
            { "points", currScore },
            { "gameLengthStr", currScore < 12 ? "short" : "long" }
        };

        AnalyticsEvent.LevelComplete(SceneManager.GetActiveScene().name, parameters);

        // A score under 12 counts as a weak game, and any game of 12 or more resets the streak.
        // The counter is updated before the ad check below, so the current game already counts.
        if (currScore < 12)
        {
            GameManager.instance.IncreaseWeakGamesCounter();
        }
        else
        {
            GameManager.instance.ResetWeakGamesCounter();
        }

        //check if interstitial ad needs to be shown
        if (!usedRewind && GameManager.instance.noads == 0 && GameManager.instance.GetComponent<AdsManager>().IsInterstitialAdAvailable())
        {
            if (currScore < 12)
            {
                if (GameManager.instance.weakGamesCounter >= 3)
                {
                    GameManager.instance.ResetWeakGamesCounter();
                    GameManager.instance.GetComponent<AdsManager>().ShowGameplayAd();
                }
            }
            else
            {
                GameManager.instance.GetComponent<AdsManager>().ShowGameplayAd();
            }
        }

        // Writes the PlayerPrefs changes made above to disk at once.
        PlayerPrefs.Save();

        // Updates the missions indicator one second after the game-over screen appears.
        Invoke("ActionIndicators", 1f);
    }

    /// <summary>
    /// Lights the missions button indicator when any of the three missions is marked completed
    /// (value 1). This is the same state in which OpenMissionsPanel shows a Collect button.
    /// </summary>
    private void ActionIndicators()
    {
        if (GameManager.instance.missionGameScoreCompleted == 1 || GameManager.instance.missionSizeUpCompleted == 1 || GameManager.instance.missionPerfectCompleted == 1)
        {
            missionsButtonActionIndicator.SetActive(true);
        }
        else
        {
            missionsButtonActionIndicator.SetActive(false);
        }
    }

    /// <summary>
    /// Pauses the round on the rewind offer by stopping the camera and starting the five-second
    /// countdown. gameOver stays false, so secondsElapsed keeps growing.
    /// </summary>
    public void ShowRewind()
    {
        inRewind = true;

        UIParticles.instance.StopUIParticles();

        gameOverScreen.SetActive(false);
        gameplayScreen.SetActive(false);
        rewindScreen.SetActive(true);

        Camera.main.GetComponent<CameraMovement>().StopCamera();

        // Started by name, so UseRewind and SkipRewind can stop it by the same name.
        StartCoroutine("RewindAutoClose");
    }

    /// <summary>
    /// Drains the RewindTimer image over five seconds; for example, at 2 s fillAmount is 0.6. If
    /// nothing stops it first, it then ends the round through SkipRewind.
    /// </summary>
    private IEnumerator RewindAutoClose()
    {
        float startedLerpingTime = Time.time;
        float percentageComplete = 0f;

        Image img = rewindScreen.transform.Find("RewindTimer").GetComponent<Image>();

        while (percentageComplete < 1f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;

            percentageComplete = timeSinceStarted / 5f;

            img.fillAmount = Mathf.Lerp(1, 0, percentageComplete);

            yield return null;
        }

        SkipRewind();
    }

    /// <summary>
    /// Only requests the rewarded ad. The rewind itself happens in UseRewind, once the
    /// RewardedAdFinished listener sees the Rewind ad type.
    /// </summary>
    public void UseRewindForAd()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.Rewind);
    }

    /// <summary>
    /// Resumes the round after a rewarded ad. RewindAutoClose is stopped first; otherwise its
    /// timeout would later run SkipRewind and end the resumed round.
    /// </summary>
    public void UseRewind()
    {
        StopCoroutine("RewindAutoClose");

        rewindCount++;

        inRewind = false;

        usedRewind = true;

        PlayAudio(buttonSfx);

        rewindScreen.SetActive(false);
        gameplayScreen.SetActive(true);

        Camera.main.GetComponent<CameraMovement>().ResumeCamera();

        // The camera moves back by the remaining width plus the length of the miss. Both are read
        // before widthLeft is reset below, so the reset has to stay after these calls.
        Camera.main.GetComponent<CameraMovement>().RewindCamera(s_kc.widthLeft + s_kc.mistakeLength);

        s_kc.transform.parent.GetComponent<TrailSinMovement>().ResetMovement();

        // The platforms are shifted from the old widthLeft to 10 before widthLeft takes that
        // value.
        s_kc.s_sp.ShiftAllPlatforms(s_kc.widthLeft, 10);

        s_kc.widthLeft = 10;

        // Returns the knife to its cutting state with input on and extra speed cleared, then
        // places the next max cut line.
        s_kc.cutting = true;
        s_kc.addedSpeed = false;
        s_kc.allowInput = true;
        s_kc.s_sp.SetNextMaxCutLinePos();

        // Moves the current wall left along x by moveWallBy; SkipRewind makes the same move.
        currentWallForSlice.transform.position = new Vector3(currentWallForSlice.transform.position.x - s_kc.moveWallBy, currentWallForSlice.transform.position.y, currentWallForSlice.transform.position.z);

        // Removes the knife's temporary slice instance.
        Destroy(s_kc.tempSliceInstance);

        UIParticles.instance.StartUIParticles();

        youMissedTheLine.SetActive(false);
        cutLine.SetActive(true);
        // Hides the miss message, shows the cut line again and stops the max line's flashing.
        cutLineMax.GetComponent<Flash>().StopFlash();
    }

    /// <summary>
    /// Handles a declined or timed-out rewind. It moves the wall back, removes the slice instance
    /// and re-enables the knife's movement, then ends the round. When RewindAutoClose is the
    /// caller, stopping it here has no effect on the rest of this method.
    /// </summary>
    public void SkipRewind()
    {
        currentWallForSlice.transform.position = new Vector3(currentWallForSlice.transform.position.x - s_kc.moveWallBy, currentWallForSlice.transform.position.y, currentWallForSlice.transform.position.z);
        Destroy(s_kc.tempSliceInstance);
        s_kc.transform.parent.GetComponent<TrailSinMovement>().allowMovement = true;

        inRewind = false;

        StopCoroutine("RewindAutoClose");

        Camera.main.GetComponent<CameraMovement>().ResumeCamera();

        PlayAudio(buttonSfx);
        // GameOver runs last, after the camera has resumed.
        GameOver();
    }

    public GameObject tapToRestartButton;
    public GameObject adForDiamondsButton;


    /// <summary>
    /// Reloading the Game scene creates a fresh manager. That is how gameOver and the round
    /// counters return to their starting values.
    /// </summary>
    public void Restart()
    {
        PlayAudio(buttonSfx);
        gameOverScreen.SetActive(false);
        rewindScreen.SetActive(false);
        gameplayScreen.SetActive(true);
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Picks a random entry of GameManager.colors and saves its background as the last color before
    /// the exit animation starts. EndGameAnimation therefore tints the overlay with this newly
    /// chosen color.
    /// </summary>
    public void MainMenu()
    {
        PlayAudio(buttonSfx);

        int index = UnityEngine.Random.Range(0, GameManager.instance.colors.Count);

        string colorStr = GameManager.instance.GetBackground(GameManager.instance.colors[index]);

        GameManager.instance.SetLastBgColor(colorStr);

        StartCoroutine("EndGameAnimation");
    }

    /// <summary>
    /// Exit sequence. It hides the buttons and tears down the platforms, waits 1.5 s, and lets the
    /// walls fall under physics. It then fades the menu graphics out over 0.15 s, waits 1 s, fades
    /// the loading overlay in over 0.5 s, and finally loads MainMenu.
    /// </summary>
    private IEnumerator EndGameAnimation()
    {
        Color col = AppHelper.HexToColor(GameManager.instance.lastBgColor.Trim('#'));
        loadingBg.color = new Color(col.r, col.g, col.b, 0f);

        tapToRestartButton.SetActive(false);
        adForDiamondsButton.SetActive(false);

        PlatformControl.instance.TearDownPlatforms();

        youMissedTheLine.SetActive(false);
        missionsButtonActionIndicator.SetActive(false);

        // The wait is count × (1.5 / count) seconds, which is 1.5 s for any nonzero platform
        // count; for example, 6 platforms give 6 × 0.25.
        yield return new WaitForSeconds(PlatformControl.instance.s_kc.platforms.Count * (1.5f / PlatformControl.instance.s_kc.platforms.Count));

        // Enabling ConstantForce and gravity and clearing isKinematic hands the walls to the
        // physics engine, so they drop.
        Walls.instance.GetComponent<ConstantForce>().enabled = true;
        Walls.instance.GetComponent<Rigidbody>().useGravity = true;
        Walls.instance.GetComponent<Rigidbody>().isKinematic = false;

        float startedLerpingTime = Time.time;
        float percentageComplete = 0f;
        while (percentageComplete < 1f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;

            percentageComplete = timeSinceStarted / 0.15f;

            // All eight graphics go from opaque white to transparent together.
            missionsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            noAdsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            shareButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            rateUsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            settingsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            currentScore.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            topScore.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
            topScoreIcon.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);

            yield return null;
        }

        yield return new WaitForSeconds(1f);

        startedLerpingTime = Time.time;
        percentageComplete = 0f;

        while (percentageComplete < 1f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;

            percentageComplete = timeSinceStarted / 0.5f;

            // Mirror of the intro fade: alpha runs from 0 to 1, so the overlay covers the screen
            // before the scene changes.
            loadingBg.color = Color.Lerp(new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 0f), new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 1f), percentageComplete);

            yield return null;
        }

        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Plays a clip once on the first collected AudioSource, only while sound is on. PlayOneShot
    /// lets clips overlap instead of cutting each other off.
    /// </summary>
    public void PlayAudio(AudioClip _audioToPlay)
    {
        if (GameManager.instance.soundOn)
        {
            auso[0].PlayOneShot(_audioToPlay);
        }
    }

    public void ShowSizeUpText()
    {
        sizeUpText.FadeOnce();
    }

    public void ShowPerfectText()
    {
        perfectText.FadeOnce();
    }

    /// <summary>
    /// Shows bank plus round diamonds; for example, 40 banked and 3 this round shows 43. It also
    /// flashes the gain label, which reads "+1" when no text is given.
    /// </summary>
    public void IncreaseDiamondsText(string addedStr = null)
    {
        diamondsText.text = (GameManager.instance.diamonds + instance.diamonds).ToString();
        plusOneText.GetComponent<Text>().text = addedStr == null ? "+1" : addedStr;
        plusOneText.FadeOnce();
        plusOneTextDiamond.FadeOnce();
    }

    /// <summary>
    /// Stops any running fade first, so two coroutines never write the camera color at once. The
    /// new fade starts from the camera's current color, so an interrupted fade carries on from
    /// where it stopped.
    /// </summary>
    public void ChangeBgColor(string toColor)
    {
        if(changeBgColorCoroutine != null)
        {
            StopCoroutine(changeBgColorCoroutine);
        }

        changeBgColorCoroutine = StartCoroutine(ChangeBgColorCoroutine(toColor));
    }

    private Coroutine changeBgColorCoroutine;
    private IEnumerator ChangeBgColorCoroutine(string toColorStr) {
        float startedLerpingTime = Time.time;
        float percentageComplete = 0f;
        Color fromColor = Camera.main.backgroundColor;
        // toColorStr is mapped through GetBackground and its '#' is trimmed before conversion.
        Color toColor = AppHelper.HexToColor(GameManager.instance.GetBackground(toColorStr).Trim('#'));
        while (percentageComplete < 1f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;

            percentageComplete = timeSinceStarted / 0.5f;

            Camera.main.backgroundColor = Color.Lerp(fromColor, toColor, percentageComplete);

            // Below level 2 the fog image follows the camera color; at level 2 the fog has already
            // been faded out.
            if(GameManager.instance.lowfps < 2)
            {
                instance.fogBg.color = Camera.main.backgroundColor;
            }
            

            yield return null;
        }

        // The new background is saved only after the fade finishes. A fade that is stopped partway
        // leaves the previous color saved.
        GameManager.instance.SetLastBgColor(GameManager.instance.GetBackground(toColorStr));
    }

    //settings panel..................................................................
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject missionsPanel;

    [SerializeField] private Sprite soundOnSprite;
    [SerializeField] private Sprite soundOffSprite;
    [SerializeField] private Sprite vibrationOnSprite;
    [SerializeField] private Sprite vibrationOffSprite;

    public void ToggleSettingsPanel()
    {
        PlayAudio(buttonSfx);
        // Toggles on activeInHierarchy, so a panel whose parent is inactive is treated as hidden
        // and gets activated.
        settingsPanel.SetActive(!settingsPanel.activeInHierarchy);
        SetSettingsPanel();
    }

    public void ToggleSound()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.soundOn = !GameManager.instance.soundOn;
        // Saved as 1 or 0 through Convert.ToInt32 on the bool.
        PlayerPrefs.SetInt("SoundOn", Convert.ToInt32(GameManager.instance.soundOn));
        SetSettingsPanel();
        // Music is muted whenever sound is off.
        GameManager.instance.MuteMusic(!GameManager.instance.soundOn);
    }

    public void ToggleVibration()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.vibrationOn = !GameManager.instance.vibrationOn;
        PlayerPrefs.SetInt("VibrationOn", System.Convert.ToInt32(GameManager.instance.vibrationOn));
        SetSettingsPanel();
    }
    
    /// <summary>
    /// Matches the two button sprites to GameManager's current sound and vibration flags.
    /// </summary>
    public void SetSettingsPanel()
    {
        settingsPanel.transform.Find("SoundButton").GetComponent<Image>().sprite = GameManager.instance.soundOn ? soundOnSprite : soundOffSprite;
        settingsPanel.transform.Find("VibrationButton").GetComponent<Image>().sprite = GameManager.instance.vibrationOn ? vibrationOnSprite : vibrationOffSprite;
    }

    /// <summary>
    /// Runs once a second while the missions panel is open and writes each mission's time left
    /// until its available time as mm:ss. Only the Minutes and Seconds parts of the span are shown,
    /// so 1 h 2 min 5 s reads 02:05. Once the time has passed, both parts are negative.
    /// </summary>
    private void MissionsTimer()
    {
        DateTime date = System.Convert.ToDateTime(GameManager.instance.missionSizeUpAvailableTime);
        var ts = date.Subtract(DateTime.Now);
        sizeUpMissionButton.transform.Find("TimeText").GetComponent<Text>().text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);

        DateTime date2 = System.Convert.ToDateTime(GameManager.instance.missionPerfectAvailableTime);
        var ts2 = date2.Subtract(DateTime.Now);
        perfectMissionButton.transform.Find("TimeText").GetComponent<Text>().text = string.Format("{0:00}:{1:00}", ts2.Minutes, ts2.Seconds);

        DateTime date3 = System.Convert.ToDateTime(GameManager.instance.missionGameScoreAvailableTime);
        var ts3 = date3.Subtract(DateTime.Now);
        scoreMissionButton.transform.Find("TimeText").GetComponent<Text>().text = string.Format("{0:00}:{1:00}", ts3.Minutes, ts3.Seconds);
    }

    /// <summary>
    /// Shows the panel and sets each mission button to one of three states. A completed mission
    /// gets a Collect button, an available one shows its target text, and a locked one shows the
    /// countdown and an ad Unlock button. Completion is checked first, so it wins over
    /// availability.
    /// </summary>
    public void OpenMissionsPanel()
    {
        PlayAudio(buttonSfx);
        missionsPanel.SetActive(true);

        // Cleared each time the panel opens.
        GameManager.instance.missionCompletedFlag = false;

        // Cancelling before InvokeRepeating means that reopening the panel, as the MissionUnlocked
        // listener and the Complete methods do, never stacks extra timers.
        CancelInvoke("MissionsTimer");

        // First tick runs at once, then every second.
        InvokeRepeating("MissionsTimer", 0.0f, 1.0f);

        //set visuals for size up mission
        if (GameManager.instance.missionSizeUpCompleted == 1)
        {
            sizeUpMissionButton.transform.Find("Lock").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("CompletedText").gameObject.SetActive(true);
            sizeUpMissionButton.transform.Find("CompletedText").GetComponent<Text>().text = "GET " + GameManager.instance.missionSizeUpTarget + " SIZE UPS COMPLETED";
            sizeUpMissionButton.transform.Find("CollectButton").gameObject.SetActive(true);
            sizeUpMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
        }
        else if (GameManager.instance.SizeUpMissionAvailable() == true)
        {
            sizeUpMissionButton.transform.Find("Lock").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("MissionText").gameObject.SetActive(true);
            sizeUpMissionButton.transform.Find("MissionText").GetComponent<Text>().text = "GET " + GameManager.instance.missionSizeUpTarget + " SIZE UPS IN A SINGLE GAME";
            sizeUpMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("CompletedText").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("CollectButton").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
        }
        else
        {
            sizeUpMissionButton.transform.Find("Lock").gameObject.SetActive(true);
            sizeUpMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("TimeText").gameObject.SetActive(true);
            sizeUpMissionButton.transform.Find("CompletedText").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("CollectButton").gameObject.SetActive(false);
            sizeUpMissionButton.transform.Find("UnlockButton").gameObject.SetActive(true);
        }            

        if (GameManager.instance.missionGameScoreCompleted == 1)
        {
            scoreMissionButton.transform.Find("Lock").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("CompletedText").gameObject.SetActive(true);
            scoreMissionButton.transform.Find("CompletedText").GetComponent<Text>().text = "SCORE " + GameManager.instance.missionGameScoreTarget + " COMPLETED";
            scoreMissionButton.transform.Find("CollectButton").gameObject.SetActive(true);
            scoreMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
        }
        else if (GameManager.instance.GameScoreCountMissionAvailable() == true)
        {
            scoreMissionButton.transform.Find("Lock").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("MissionText").gameObject.SetActive(true);
            scoreMissionButton.transform.Find("MissionText").GetComponent<Text>().text = "SCORE " + GameManager.instance.missionGameScoreTarget + " IN A SINGLE GAME";
            scoreMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("CompletedText").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("CollectButton").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
        }
        else
        {
            scoreMissionButton.transform.Find("Lock").gameObject.SetActive(true);
            scoreMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("TimeText").gameObject.SetActive(true);
            scoreMissionButton.transform.Find("CompletedText").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("CollectButton").gameObject.SetActive(false);
            scoreMissionButton.transform.Find("UnlockButton").gameObject.SetActive(true);
        }

        //=========================================
        //set visuals for perfect mission
        if (GameManager.instance.missionPerfectCompleted == 1)
        {
            perfectMissionButton.transform.Find("Lock").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("CompletedText").gameObject.SetActive(true);
            perfectMissionButton.transform.Find("CompletedText").GetComponent<Text>().text = "GET " + GameManager.instance.missionPerfectTarget + " PERFECTS COMPLETED";
            perfectMissionButton.transform.Find("CollectButton").gameObject.SetActive(true);
            perfectMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
        }
        else if (GameManager.instance.PerfectTargetMissionAvailable() == true)
        {
            perfectMissionButton.transform.Find("Lock").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("MissionText").gameObject.SetActive(true);
            perfectMissionButton.transform.Find("MissionText").GetComponent<Text>().text = "GET " + GameManager.instance.missionPerfectTarget + " PERFECTS IN A SINGLE GAME";
            perfectMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("CompletedText").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("CollectButton").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
        }
        else
        {
            perfectMissionButton.transform.Find("Lock").gameObject.SetActive(true);
            perfectMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("TimeText").gameObject.SetActive(true);
            perfectMissionButton.transform.Find("CompletedText").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("CollectButton").gameObject.SetActive(false);
            perfectMissionButton.transform.Find("UnlockButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// GameManager records the completion first. Reopening the panel then rebuilds the buttons from
    /// the new state before the +20 feedback plays.
    /// </summary>
    public void CompleteSizeUpMission()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.CompleteSizeUpMission();
        OpenMissionsPanel();

        gotDiamondsPanel.Show("+20");
        PlayAudio(diamondSfx);

        // Reads the bank after GameManager's update.
        gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();
        gameOverPlusOneText.GetComponent<Text>().text = "+20";
        gameOverPlusOneText.FadeOnce();
        gameOverPlusOneTextDiamond.FadeOnce();
    }

    /// <summary>
    /// The unlock takes effect in the MissionUnlocked listener, which checks for this ad type.
    /// </summary>
    public void UnlockSizeUpMission()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.SizeUpMission);
    }

    /// <summary>
    /// Same sequence as CompleteSizeUpMission, for the perfect-cut mission.
    /// </summary>
    public void CompletePerfectTargetMission()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.CompletePerfectTargetMission();
        OpenMissionsPanel();

        gotDiamondsPanel.Show("+20");
        PlayAudio(diamondSfx);

        gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();
        gameOverPlusOneText.GetComponent<Text>().text = "+20";
        gameOverPlusOneText.FadeOnce();
        gameOverPlusOneTextDiamond.FadeOnce();
    }

    /// <summary>
    /// Handled by the MissionUnlocked listener's PerfectTargetMission branch.
    /// </summary>
    public void UnlockPerfectTargetMission()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.PerfectTargetMission);
    }

    /// <summary>
    /// Same sequence as CompleteSizeUpMission, for the score mission.
    /// </summary>
    public void CompleteGameScoreCountMission()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.CompleteGameScoreCountMission();
        OpenMissionsPanel();

        gotDiamondsPanel.Show("+20");
        PlayAudio(diamondSfx);

        gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();
        gameOverPlusOneText.GetComponent<Text>().text = "+20";
        gameOverPlusOneText.FadeOnce();
        gameOverPlusOneTextDiamond.FadeOnce();
    }

    /// <summary>
    /// Handled by the MissionUnlocked listener's GameScoreCountMission branch.
    /// </summary>
    public void UnlockGameScoreCountMission()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.GameScoreCountMission);
    }

    /// <summary>
    /// Stops the countdown and updates the indicator at once, without waiting for the delayed call
    /// from GameOver.
    /// </summary>
    public void CloseMissionsPanel()
    {
        PlayAudio(buttonSfx);

        missionsPanel.SetActive(false);

        RefreshUI();

        CancelInvoke("MissionsTimer");

        ActionIndicators();
    }

    /// <summary>
    /// The purchase is handled by IAPManager. A NoAdsPurchased event reaches RefreshUI through the
    /// listener set up in Start.
    /// </summary>
    public void BuyNoAds()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<IAPManager>().BuyNoAds();
    }

    public void RestorePurchases()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<IAPManager>().RestorePurchases();
    }

    /// <summary>
    /// True from ShowRewind until UseRewind or SkipRewind clears it.
    /// </summary>
    public bool inRewind;

    /// <summary>
    /// Rewrites the best score and bank texts from GameManager.
    /// </summary>
    public void RefreshUI()
    {
        gameOverTopScoreText.text = GameManager.instance.maxScore.ToString();
        gameOverDiamondsText.text = GameManager.instance.diamonds.ToString();
    }

    public GameObject missionsButtonActionIndicator;

    /// <summary>
    /// These graphics are faded out by EndGameAnimation.
    /// </summary>
    public Graphic currentScore;
    public Graphic topScore;
    public Graphic topScoreIcon;
    public Graphic missionsButton;
    public Graphic noAdsButton;
    public Graphic shareButton;
    public Graphic rateUsButton;
    public Graphic settingsButton;

    /// <summary>
    /// The 20 diamonds are granted in the RewardedAdFinished listener when the ad type is Diamonds.
    /// </summary>
    public void ShowDiamonsAd()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.Diamonds);
    }

    /// <summary>
    /// Opens the privacy policy page in the system's handler for links.
    /// </summary>
    public void OpenPrivacyPolicy()
    {
        PlayAudio(buttonSfx);
        Application.OpenURL("https://www.gamestudio.example/privacy");
    }

    public void OpenPrivacyPolicyPanel()
    {
        privacyPolicyPanel.SetActive(true);
    }

    /// <summary>
    /// Records acceptance in GameManager before hiding the panel.
    /// </summary>
    public void AcceptPrivacyPolicy()
    {
        PlayAudio(buttonSfx);
        GameManager.instance.SetPrivacyPolicyAccepted();
        privacyPolicyPanel.SetActive(false);
    }

    /// <summary>
    /// Sets the message and then fades the text, its image and the panel itself.
    /// </summary>
    public void SetMissionText(string text)
    {
        missionCompletedPanel.transform.Find("MissionCompletedText").GetComponent<Text>().text = text;
        missionCompletedPanel.transform.Find("MissionCompletedText").GetComponent<Fade>().FadeOnce();
        missionCompletedPanel.transform.Find("Image").GetComponent<Fade>().FadeOnce();
        missionCompletedPanel.FadeOnce();
    }

    /// <summary>
    /// Opens the game's store page.
    /// </summary>
    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.example.slicegame");
    }

    /// <summary>
    /// Opens the same store page as RateUs.
    /// </summary>
    public void Share()
    {
        Application.OpenURL("market://details?id=com.example.slicegame");
    }
}
