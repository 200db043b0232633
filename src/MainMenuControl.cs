/*
 * Runs the main menu scene, with nearly all state held on the GameManager singleton and its
 * AdsManager and IAPManager components. Start sets up ads and purchases, tints the camera with the
 * saved background colour, fades the menu in and subscribes to events that credit diamonds, unlock
 * missions or react to a No Ads purchase. Button handlers open and close the settings, knife
 * skins, missions and privacy panels, save sound and vibration choices to PlayerPrefs, and pass ad
 * and purchase requests on to the managers. Play fades the menu out and loads the "Game" scene.
 * PlayAudio plays each click and stays silent while sound is off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using App;

/// <summary>
/// PlayAudio looks up an AudioSource on this same GameObject, so one must be attached.
/// </summary>
public class MainMenuControl : MonoBehaviour
{
    private bool bestScoreDisplayed;
    [SerializeField]
    private Image soundIcon;
    [SerializeField]
    private GameObject soundOff;
    /// <summary>
    /// Shown and restarted by SliceItLogo; sliceLogoButton is hidden once it is tapped.
    /// </summary>
    [SerializeField]
    private GameObject sliceAnim1, sliceAnim2, sliceLogoButton;
    [SerializeField]
    private ParticleSystem sliceParticles;
    [SerializeField]
    private Text maxScoreText;
    [SerializeField]
    private Text diamondsText;
    /// <summary>
    /// Needs children named "SoundButton" and "VibrationButton" that carry Image components,
    /// because SetSettingsPanel finds them by name.
    /// </summary>
    [SerializeField]
    private GameObject settingsPanel;
    /// <summary>
    /// Must contain "ScrollView/Viewport/Content", and every child of that node must carry a
    /// KnifeButton, or OpenKnifeSkinsPanel fails on the missing component.
    /// </summary>
    public GameObject knifeSkinsPanel;
    [SerializeField]
    private GameObject missionsPanel;
    [SerializeField]
    private Sprite soundOnSprite;
    [SerializeField]
    private Sprite soundOffSprite;
    [SerializeField]
    private Sprite vibrationOnSprite;
    [SerializeField]
    private Sprite vibrationOffSprite;
    public AudioClip buttonSfx, diamondSfx;
    /// <summary>
    /// These Images and the Graphics below are faded between alpha 0 and 1 by the intro and play
    /// animations.
    /// </summary>
    public Image settingsButton, missionsButton, noAdsButton, knifeSkinsButton;
    public GameObject missionsButtonActionIndicator, knifeSkinsButtonActionIndicator;
    /// <summary>
    /// The logo also needs an Outline component, which PlayIntroAnimation pulses.
    /// </summary>
    public Graphic highScoreText, highScoreIcon, logo;
    public GameObject playButton;
    /// <summary>
    /// A full-screen overlay tinted with the camera background colour; only its alpha is animated,
    /// to cover the scene change.
    /// </summary>
    public Image loadingBg;
    public GameObject privacyPolicyPanel;
    /// <summary>
    /// Each mission button needs children named Lock, MissionText, TimeText, CompletedText,
    /// CollectButton and UnlockButton, which OpenMissionsPanel and MissionsTimer find by name.
    /// </summary>
    public GameObject sizeUpMissionButton;
    public GameObject perfectMissionButton;
    public GameObject scoreMissionButton;
    public GotDiamondsPanel gotDiamondsPanel;
    /// <summary>
    /// The Button on this text's parent is disabled during both fade animations, so the play button
    /// cannot be pressed mid-fade.
    /// </summary>
    public Image playButtonText;
    /// <summary>
    /// Tells which way the next ToggleSettingsPanel call slides the panel; it starts false,
    /// matching the panel's hidden position.
    /// </summary>
    bool settingsPanelVisible;

    /// <summary>
    /// Runs before Start, so the settings sprites and the player's knife are set before the first
    /// frame is drawn.
    /// </summary>
    void Awake()
    {
      SetSettingsPanel();
      Knife.instance.SetActivePlayerKnife();
    }

    void Start()
    {
        GameManager.instance.inGameplay = true;
        GameManager.instance.GetComponent<AdsManager>().InitAds();
        GameManager.instance.GetComponent<IAPManager>().Init();
        // The colour is stored as a hex string; Trim removes any '#' at either end, so "#1A2B3C"
        // reaches HexToColor as "1A2B3C".
        Camera.main.backgroundColor = AppHelper.HexToColor(GameManager.instance.lastBgColor.Trim(new[]{'#'}));
        // The coroutine is started by its method name as a string, so renaming PlayIntroAnimation
        // stops it from running without any compile error.
        StartCoroutine("PlayIntroAnimation");
        UIParticles.instance.StartUIParticles();
        RefreshUI();

        // A No Ads purchase hides the banner at once and refreshes the counters.
        EventManager.StartListening("NoAdsPurchased", delegate ()
        {
          RefreshUI();
          GameManager.instance.GetComponent<AdsManager>().HideBanner();
        });

        // Only a finished Diamonds ad pays out here, adding 20 to the GameManager total (35
        // becomes 55); other ad types just refresh the counters.
        EventManager.StartListening("RewardedAdFinished", delegate ()
        {
          if(GameManager.instance.GetComponent<AdsManager>().GetAdType() == AdType.Diamonds)
          {
            GameManager.instance.SetDiamonds(GameManager.instance.diamonds + 20);
            gotDiamondsPanel.Show("+20");
            PlayAudio(diamondSfx);
          }
          RefreshUI();
        });

        // The ad type of the last rewarded ad decides which mission unlocks. Its available time is
        // stamped ten minutes before now, so the countdown that MissionsTimer shows has already
        // passed.
        EventManager.StartListening("MissionUnlocked", delegate ()
        {
          if(GameManager.instance.GetComponent<AdsManager>().GetAdType() == AdType.PerfectTargetMission)
          {
            // Stored in the same "yyyy-MM-dd HH:mm:ss" form that MissionsTimer reads back with
            // Convert.ToDateTime, and saved under a PlayerPrefs key named after the field.
            GameManager.instance.missionPerfectAvailableTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
            PlayerPrefs.SetString("missionPerfectAvailableTime", GameManager.instance.missionPerfectAvailableTime);
          }
          
          if(GameManager.instance.GetComponent<AdsManager>().GetAdType() == AdType.SizeUpMission)
          {
            GameManager.instance.missionSizeUpAvailableTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
            PlayerPrefs.SetString("missionSizeUpAvailableTime", GameManager.instance.missionSizeUpAvailableTime);
          }
          
          if(GameManager.instance.GetComponent<AdsManager>().GetAdType() == AdType.GameScoreCountMission)
          {
            GameManager.instance.missionGameScoreAvailableTime = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
            PlayerPrefs.SetString("missionGameScoreAvailableTime", GameManager.instance.missionGameScoreAvailableTime);
          }

          // Reopening the panel redraws all three mission buttons with the new state.
          OpenMissionsPanel();
        });

        // A noads value of 0 means No Ads has not been bought. The banner is requested now and
        // made visible only after the BannerLoaded event fires.
        if(GameManager.instance.noads == 0)
        {
          GameManager.instance.GetComponent<AdsManager>().ShowBanner();
          EventManager.StartListening("BannerLoaded", delegate ()
          {
            GameManager.instance.GetComponent<AdsManager>().ShowBannerVisible();
          });
        }

        // The privacy panel stays open over the menu until AcceptPrivacyPolicy closes it.
        if(!GameManager.instance.privacyPolicyAccepted)
        {
          OpenPrivacyPolicyPanel();
        }
        
        // The indicators stay hidden for one second. The intro's overlay fade (0.5 s) and button
        // fade (0.15 s) finish after about 0.65 s, so the dots appear only once the buttons are
        // visible.
        missionsButtonActionIndicator.SetActive(false);
        knifeSkinsButtonActionIndicator.SetActive(false);
        Invoke("ActionIndicators", 1f);
    }

    /// <summary>
    /// Shows the missions dot when at least one mission's completed flag is 1, meaning a reward is
    /// waiting to be collected. Shows the knife dot while gotKnife is 1, a flag that
    /// OpenKnifeSkinsPanel resets to 0.
    /// </summary>
    private void ActionIndicators()
    {
      if(GameManager.instance.missionGameScoreCompleted == 1 || GameManager.instance.missionSizeUpCompleted == 1 || GameManager.instance.missionPerfectCompleted == 1)
      {
        missionsButtonActionIndicator.SetActive(true);
      }
      else
      {
        missionsButtonActionIndicator.SetActive(false);
      }

      if(GameManager.instance.gotKnife == 1)
      {
        knifeSkinsButtonActionIndicator.SetActive(true);
      }
      else
      {
        knifeSkinsButtonActionIndicator.SetActive(false);
      }
    }

    void Update()
    {
        // hardware back button for Android
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape quits the app at once, even when a panel is open.
            Application.Quit();
        }
    }

    /// <summary>
    /// The banner is hidden before the fade-out so it does not stay on screen while the game scene
    /// loads.
    /// </summary>
    public void Play()
    {
      GameManager.instance.GetComponent<AdsManager>().HideBanner();
      StartCoroutine("PlayAnimation");
      PlayAudio(buttonSfx);
    }

    /// <summary>
    /// Fades the menu out over 0.15 s, then raises the overlay to full opacity over 0.5 s, then
    /// loads "Game".
    /// </summary>
    private IEnumerator PlayAnimation()
    {
      // Disabling the play button first stops a second tap from starting a second fade and load.
      playButtonText.transform.parent.GetComponent<Button>().enabled = false;
      // The overlay takes the camera's colour at alpha 0, so the scene ends on a screen of that
      // colour.
      loadingBg.color = new Color(Camera.main.backgroundColor.r, Camera.main.backgroundColor.g, Camera.main.backgroundColor.b, 0f);
      missionsButtonActionIndicator.SetActive(false);
      knifeSkinsButtonActionIndicator.SetActive(false);

      float startedLerpingTime = Time.time;
      float percentageComplete = 0f;
      // The loop ends on the first frame where elapsed/duration reaches 1. Color.Lerp clamps t, so
      // overshooting still gives the exact end colour; at 0.075 s, t is 0.5 and each alpha is 0.5.
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.15f;
          settingsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          missionsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          noAdsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          knifeSkinsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          highScoreText.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          highScoreIcon.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          playButtonText.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          logo.color = Color.Lerp(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          yield return null;
      }

      startedLerpingTime = Time.time;
      percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.5f;
          // The RGB is read back from the overlay on every frame, so only the alpha changes and
          // the camera tint set above is kept.
          loadingBg.color = Color.Lerp(new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 0f), new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 1f), percentageComplete);
          yield return null;
      }

      SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Lifts the overlay over 0.5 s, fades the buttons, logo and texts in over 0.15 s, enables the
    /// play button, then pulses the logo outline up to 0.4 alpha and back, 0.25 s each way.
    /// </summary>
    private IEnumerator PlayIntroAnimation()
    {
      // menuLoaded is already true when the menu is reached again after a game. The overlay then
      // takes the camera colour, and the loop below uses only that colour, since it sets alpha
      // itself. On the very first load the overlay keeps the colour it was given in the scene.
      if(GameManager.instance.menuLoaded)
      {
        loadingBg.color = new Color(Camera.main.backgroundColor.r, Camera.main.backgroundColor.g, Camera.main.backgroundColor.b, 0f);
      }

      GameManager.instance.menuLoaded = true;

      // The play button stays disabled until the fade-in ends.
      playButtonText.transform.parent.GetComponent<Button>().enabled = false;
      settingsButton.color = new Color(1f, 1f, 1f, 0f);
      missionsButton.color = new Color(1f, 1f, 1f, 0f);
      noAdsButton.color = new Color(1f, 1f, 1f, 0f);
      knifeSkinsButton.color = new Color(1f, 1f, 1f, 0f);
      highScoreText.color = new Color(1f, 1f, 1f, 0f);
      highScoreIcon.color = new Color(1f, 1f, 1f, 0f);
      logo.color = new Color(1f, 1f, 1f, 0f);
      playButtonText.color = new Color(1f, 1f, 1f, 0f);

      float startedLerpingTime = Time.time;
      float percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.5f;
          loadingBg.color = Color.Lerp(new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 1f), new Color(loadingBg.color.r, loadingBg.color.g, loadingBg.color.b, 0f), percentageComplete);
          yield return null;
      }

      startedLerpingTime = Time.time;
      percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.15f;
          settingsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          missionsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          noAdsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          knifeSkinsButton.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          highScoreText.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          highScoreIcon.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          playButtonText.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          logo.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), percentageComplete);
          yield return null;
      }

      playButtonText.transform.parent.GetComponent<Button>().enabled = true;

      // GetComponent returns null when no Outline is attached, and the effectColor writes below
      // would then throw.
      Outline logoOutline = logo.GetComponent<Outline>();
      
      startedLerpingTime = Time.time;
      percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.25f;
          logoOutline.effectColor = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0.4f), percentageComplete);
          yield return null;
      }

      startedLerpingTime = Time.time;
      percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.25f;
          logoOutline.effectColor = Color.Lerp(new Color(1f, 1f, 1f, 0.4f), new Color(1f, 1f, 1f, 0f), percentageComplete);
          yield return null;
      }
    }

    /// <summary>
    /// Rebind resets each Animator before Play, so the two slice animations restart from their
    /// first frame even if they ran before.
    /// </summary>
    public void SliceItLogo()
    {
        sliceParticles.Play();
        sliceLogoButton.SetActive(false);
        sliceAnim1.SetActive(true);
        sliceAnim2.SetActive(true);
        sliceAnim1.GetComponent<Animator>().Rebind();
        sliceAnim2.GetComponent<Animator>().Rebind();
        sliceAnim1.GetComponent<Animator>().Play("SliceIt_Anim_1");
        sliceAnim2.GetComponent<Animator>().Play("SliceIt_Anim_2");
    }

    /// <summary>
    /// The slide direction is chosen from the old flag value before it is flipped. The sprites are
    /// refreshed so they match the current sound and vibration settings.
    /// </summary>
    public void ToggleSettingsPanel()
    {
      PlayAudio(buttonSfx);
      if(!settingsPanelVisible)
      {
        StartCoroutine("ShowSettingsPanel");
      }
      else
      {
        StartCoroutine("HideSettingsPanel");
      }
      settingsPanelVisible = !settingsPanelVisible;
      SetSettingsPanel();
    }

    /// <summary>
    /// Slides the panel in local space from y -1900 to -950 over 0.25 s; at 0.125 s it is at -1425.
    /// HideSettingsPanel runs the same path in reverse.
    /// </summary>
    private IEnumerator ShowSettingsPanel()
    {
      float startedLerpingTime = Time.time;
      float percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.25f;
          settingsPanel.transform.localPosition = Vector3.Lerp(new Vector3(0f, -1900f, 0f), new Vector3(0f, -950f, 0f), percentageComplete);
          yield return null;
      }
    }

    private IEnumerator HideSettingsPanel()
    {
      float startedLerpingTime = Time.time;
      float percentageComplete = 0f;
      while (percentageComplete < 1.0)
      {
          float timeSinceStarted = Time.time - startedLerpingTime;
          percentageComplete = timeSinceStarted / 0.25f;
          settingsPanel.transform.localPosition = Vector3.Lerp(new Vector3(0f, -950f, 0f), new Vector3(0f, -1900f, 0f), percentageComplete);
          yield return null;
      }
    }

    /// <summary>
    /// The click plays before the flag flips, so it is heard when sound is switched off but not
    /// when it is switched on.
    /// </summary>
    public void ToggleSound()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.soundOn = !GameManager.instance.soundOn;
      // Convert.ToInt32 saves the bool as 1 or 0.
      PlayerPrefs.SetInt("SoundOn", Convert.ToInt32(GameManager.instance.soundOn));
      SetSettingsPanel();
      // Music is muted exactly when sound is now off.
      GameManager.instance.MuteMusic(!GameManager.instance.soundOn);
    }

    public void ToggleVibration()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.vibrationOn = !GameManager.instance.vibrationOn;
      PlayerPrefs.SetInt("VibrationOn", Convert.ToInt32(GameManager.instance.vibrationOn));
      SetSettingsPanel();
    }

    /// <summary>
    /// Child lookups are by name, so renaming either button in the scene breaks this method, and it
    /// is also called from Awake.
    /// </summary>
    public void SetSettingsPanel()
    {
      settingsPanel.transform.Find("SoundButton").GetComponent<Image>().sprite = GameManager.instance.soundOn ? soundOnSprite : soundOffSprite;
      settingsPanel.transform.Find("VibrationButton").GetComponent<Image>().sprite = GameManager.instance.vibrationOn ? vibrationOnSprite : vibrationOffSprite;
    }

    /// <summary>
    /// Owned knives are drawn unselected and the others locked. The active-knife check comes after
    /// that choice so it can override it and mark the equipped knife. Opening the panel clears the
    /// new-knife flag and hides the banner.
    /// </summary>
    public void OpenKnifeSkinsPanel()
    {
      logo.gameObject.SetActive(false);
      PlayAudio(buttonSfx);
      knifeSkinsPanel.SetActive(true);
      var knifeSkinsList = knifeSkinsPanel.transform.Find("ScrollView/Viewport/Content");
      for(int i=0; i<knifeSkinsList.childCount; i++)
      {
        KnifeButton kb = knifeSkinsList.GetChild(i).GetComponent<KnifeButton>();

        if(GameManager.instance.PlayerOwnsKnife(kb.id))
        {
          kb.SetActive(false);
        }
        else
        {
          kb.SetLocked();
        }

        if(GameManager.instance.activeKnife == kb.id)
        {
          kb.SetActive(true);
        }
      }
      GameManager.instance.SetGotKnife(0);
      GameManager.instance.GetComponent<AdsManager>().HideBannerVisible();
    }

    public void CloseKnifeSkinsPanel()
    {
      logo.gameObject.SetActive(true);
      PlayAudio(buttonSfx);
      knifeSkinsPanel.SetActive(false);
      GameManager.instance.GetComponent<AdsManager>().ShowBannerVisible();
      ActionIndicators();
    }

    /// <summary>
    /// Called every second while the missions panel is open. It shows each mission's remaining time
    /// as minutes:seconds. TimeSpan.Minutes leaves out hours, so 1 h 5 min 3 s appears as "05:03".
    /// </summary>
    void MissionsTimer()
    {
      var sizeUpTime = Convert.ToDateTime(GameManager.instance.missionSizeUpAvailableTime);
      var span = sizeUpTime.Subtract(DateTime.Now);
      sizeUpMissionButton.transform.Find("TimeText").GetComponent<Text>().text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);

      var perfectTime = Convert.ToDateTime(GameManager.instance.missionPerfectAvailableTime);
      span = perfectTime.Subtract(DateTime.Now);
      perfectMissionButton.transform.Find("TimeText").GetComponent<Text>().text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);

      var gameScoreTime = Convert.ToDateTime(GameManager.instance.missionGameScoreAvailableTime);
      span = gameScoreTime.Subtract(DateTime.Now);
      scoreMissionButton.transform.Find("TimeText").GetComponent<Text>().text = string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds);
    }

    /// <summary>
    /// Cancelling before InvokeRepeating keeps reopening the panel, for example from
    /// MissionUnlocked or a Complete handler, from stacking timers; the timer then runs at once and
    /// every second after.
    /// </summary>
    public void OpenMissionsPanel()
    {
      logo.gameObject.SetActive(false);
      PlayAudio(buttonSfx);
      missionsPanel.SetActive(true);
      GameManager.instance.missionCompletedFlag = false;
      CancelInvoke("MissionsTimer");
      InvokeRepeating("MissionsTimer", 0, 1);

      // Each mission shows one of three states, checked in order: completed, with a Collect
      // button; available, showing its target; or locked, with a countdown and an Unlock button.
      // Completed is checked first, so a finished mission shows Collect even if it is also
      // available.
      if(GameManager.instance.missionSizeUpCompleted == 1)
      {
        sizeUpMissionButton.transform.Find("Lock").gameObject.SetActive(false);
        sizeUpMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
        sizeUpMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
        sizeUpMissionButton.transform.Find("CompletedText").gameObject.SetActive(true);
        sizeUpMissionButton.transform.Find("CompletedText").GetComponent<Text>().text = "GET " + GameManager.instance.missionSizeUpTarget + " SIZE UPS COMPLETED";
        sizeUpMissionButton.transform.Find("CollectButton").gameObject.SetActive(true);
        sizeUpMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
      }
      else if(GameManager.instance.SizeUpMissionAvailable())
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

      if(GameManager.instance.missionGameScoreCompleted == 1)
      {
        scoreMissionButton.transform.Find("Lock").gameObject.SetActive(false);
        scoreMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
        scoreMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
        scoreMissionButton.transform.Find("CompletedText").gameObject.SetActive(true);
        scoreMissionButton.transform.Find("CompletedText").GetComponent<Text>().text = "SCORE " + GameManager.instance.missionGameScoreTarget + " COMPLETED";
        scoreMissionButton.transform.Find("CollectButton").gameObject.SetActive(true);
        scoreMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
      }
      else if(GameManager.instance.GameScoreCountMissionAvailable())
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

      if(GameManager.instance.missionPerfectCompleted == 1)
      {
        perfectMissionButton.transform.Find("Lock").gameObject.SetActive(false);
        perfectMissionButton.transform.Find("MissionText").gameObject.SetActive(false);
        perfectMissionButton.transform.Find("TimeText").gameObject.SetActive(false);
        perfectMissionButton.transform.Find("CompletedText").gameObject.SetActive(true);
        perfectMissionButton.transform.Find("CompletedText").GetComponent<Text>().text = "GET " + GameManager.instance.missionPerfectTarget + " PERFECTS COMPLETED";
        perfectMissionButton.transform.Find("CollectButton").gameObject.SetActive(true);
        perfectMissionButton.transform.Find("UnlockButton").gameObject.SetActive(false);
      }
      else if(GameManager.instance.PerfectTargetMissionAvailable())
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

      // The banner is hidden while the panel is open; CloseMissionsPanel shows it again.
      GameManager.instance.GetComponent<AdsManager>().HideBannerVisible();
    }

    /// <summary>
    /// The reward itself is granted inside GameManager.CompleteSizeUpMission; the "+20" text here
    /// is a fixed label. Reopening the panel redraws the button, and RefreshUI shows the new
    /// diamond total. The other two Complete handlers follow the same order.
    /// </summary>
    public void CompleteSizeUpMission()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.CompleteSizeUpMission();
      OpenMissionsPanel();
      gotDiamondsPanel.Show("+20");
      PlayAudio(diamondSfx);
      RefreshUI();
    }

    /// <summary>
    /// Starts a rewarded ad tagged SizeUpMission. If it succeeds, the MissionUnlocked listener in
    /// Start reads this tag to decide which mission to unlock.
    /// </summary>
    public void UnlockSizeUpMission()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.SizeUpMission);
    }

    public void CompletePerfectTargetMission()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.CompletePerfectTargetMission();
      OpenMissionsPanel();
      gotDiamondsPanel.Show("+20");
      PlayAudio(diamondSfx);
      RefreshUI();
    }

    public void UnlockPerfectTargetMission()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.PerfectTargetMission);
    }

    public void CompleteGameScoreCountMission()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.CompleteGameScoreCountMission();
      OpenMissionsPanel();
      gotDiamondsPanel.Show("+20");
      PlayAudio(diamondSfx);
      RefreshUI();
    }

    public void UnlockGameScoreCountMission()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.GameScoreCountMission);
    }

    /// <summary>
    /// Stops the once-a-second MissionsTimer, brings back the logo and the banner, and recomputes
    /// the indicator dots, since a reward may just have been collected.
    /// </summary>
    public void CloseMissionsPanel()
    {
      logo.gameObject.SetActive(true);
      PlayAudio(buttonSfx);
      missionsPanel.SetActive(false);
      RefreshUI();
      CancelInvoke("MissionsTimer");
      GameManager.instance.GetComponent<AdsManager>().ShowBannerVisible();
      ActionIndicators();
    }

    /// <summary>
    /// AudioSource.PlayOneShot lets clicks overlap instead of cutting each other off.
    /// </summary>
    public void PlayAudio(AudioClip _audioToPlay)
    {
        if (GameManager.instance.soundOn)
            GetComponent<AudioSource>().PlayOneShot(_audioToPlay);
    }

    /// <summary>
    /// The purchase result arrives later through the NoAdsPurchased event handled in Start.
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
    /// Copies the best score and diamond total from GameManager into the two labels; call it after
    /// anything that changes them.
    /// </summary>
    public void RefreshUI()
    {
      maxScoreText.text = GameManager.instance.maxScore.ToString();
      diamondsText.text = GameManager.instance.diamonds.ToString();
    }

    /// <summary>
    /// Starts a rewarded ad tagged Diamonds; the 20-diamond credit comes from the
    /// RewardedAdFinished listener, not from here.
    /// </summary>
    public void ShowDiamonsAd()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.GetComponent<AdsManager>().ShowRewardedAd(AdType.Diamonds);
    }

    /// <summary>
    /// Opens the privacy policy page outside the app.
    /// </summary>
    public void OpenPrivacyPolicy()
    {
      PlayAudio(buttonSfx);
      Application.OpenURL("https://www.games-studio.example/slicey");
    }

    public void OpenPrivacyPolicyPanel()
    {
      privacyPolicyPanel.SetActive(true);
    }

    /// <summary>
    /// GameManager records the acceptance, and Start skips the privacy panel whenever
    /// privacyPolicyAccepted is true.
    /// </summary>
    public void AcceptPrivacyPolicy()
    {
      PlayAudio(buttonSfx);
      GameManager.instance.SetPrivacyPolicyAccepted();
      privacyPolicyPanel.SetActive(false);
    }
}
