// The host's part of the engine: the three scenes (Splash, MainMenu, Game) built in code, with the
// objects, components, tags, names and serialized fields that the scripts read, each Button bound to
// the method the scene binds. The numbers of the Game scene are chosen so that the game plays: the
// knife enters the candy once on each downswing, a tap about a unit before the line cuts a perfect
// slice, an earlier tap a short one, and no tap overshoots.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using App;
using static Host.SceneKit;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            UnityEngine.EngineLoop.RegisterScene("Splash", Splash);
            UnityEngine.EngineLoop.RegisterScene("MainMenu", MainMenu);
            UnityEngine.EngineLoop.RegisterScene("Game", Game);
        }

        static void Splash()
        {
            GameObject canvas = Ui("Canvas", null);
            Image logo = Image("SplashLogo", canvas.transform);
            logo.color = new Color(1f, 1f, 1f, 0f);
            logo.gameObject.AddComponent<AudioSource>();
            SplashLogoAnimation splash = logo.gameObject.AddComponent<SplashLogoAnimation>();
            splash.sprites = new Sprite[0];
            splash.img1 = Image("SplashBackground", canvas.transform);
            splash.loadingBg = Image("LoadingBg", canvas.transform);
            splash.diamondSfx = Clip("diamond");

            GameObject manager = Obj("GameManager");
            manager.AddComponent<AudioSource>();
            manager.AddComponent<GameManager>();
            manager.AddComponent<AdsManager>();
            manager.AddComponent<IAPManager>();
            manager.AddComponent<DoOnMainThread>();
        }

        static void MainMenu()
        {
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("EventManager").AddComponent<EventManager>();

            // The menu's knife swings on its holder, which shows the equipped one of the 18.
            GameObject holder = Obj("MenuKnife");
            Knife knife = holder.AddComponent<Knife>();
            knife.knifes = new GameObject[18];
            for (int i = 0; i < 18; i++)
            {
                knife.knifes[i] = Obj("Knife" + (i + 1), holder.transform);
                knife.knifes[i].tag = "Knife";
                Mesh(knife.knifes[i], "knife" + (i + 1), Color.white);
            }
            KnifeSinMovement swing = holder.AddComponent<KnifeSinMovement>();
            Set(swing, "knifeAim", Obj("KnifeAim", holder.transform));
            Set(swing, "knifeWire", Obj("KnifeWire", holder.transform));

            GameObject menuObject = Obj("MainMenuControl");
            menuObject.AddComponent<AudioSource>();
            MainMenuControl menu = menuObject.AddComponent<MainMenuControl>();

            Transform canvas = Ui("Canvas", null).transform;
            Image logo = Image("Logo", canvas);
            logo.gameObject.AddComponent<Outline>();
            GameObject sliceLogoButton = Button("SliceLogoButton", logo.transform, menu.SliceItLogo).gameObject;
            GameObject sliceAnim1 = Ui("SliceAnim1", logo.transform, false);
            sliceAnim1.AddComponent<Animator>();
            GameObject sliceAnim2 = Ui("SliceAnim2", logo.transform, false);
            sliceAnim2.AddComponent<Animator>();
            GameObject particles = Obj("SliceParticles", canvas);
            ParticleSystem sliceParticles = particles.AddComponent<ParticleSystem>();
            Set(particles.AddComponent<ParticleEffectPosition>(), "gameLogo", logo.gameObject);

            Image highScoreIcon = Image("BestScoreIcon", canvas);
            Text maxScoreText = Text("BestScoreText", canvas);
            Image("DiamondIcon", canvas);
            Text diamondsText = Text("DiamondsText", canvas);

            Button play = Button("PlayButton", canvas, menu.Play);
            Image playText = Image("PlayText", play.transform);
            Image settingsButton = Button("SettingsButton", canvas, menu.ToggleSettingsPanel).GetComponent<Image>();
            Image missionsButton = Button("MissionsButton", canvas, menu.OpenMissionsPanel).GetComponent<Image>();
            GameObject missionsIndicator = Ui("MissionsIndicator", missionsButton.transform);
            Image noAdsButton = Button("NoAdsButton", canvas, menu.BuyNoAds).GetComponent<Image>();
            Image knifeSkinsButton = Button("KnifeSkinsButton", canvas, menu.OpenKnifeSkinsPanel).GetComponent<Image>();
            GameObject knifeSkinsIndicator = Ui("KnifeSkinsIndicator", knifeSkinsButton.transform);
            SwapImages hint = Image("TapHint", canvas).gameObject.AddComponent<SwapImages>();
            hint.sprite1 = Sprite("hint1");
            hint.sprite2 = Sprite("hint2");

            GameObject settingsPanel = Ui("SettingsPanel", canvas);
            settingsPanel.transform.localPosition = new Vector3(0f, -1900f, 0f);
            SettingsButtons(settingsPanel.transform, menu.ToggleSound, menu.ToggleVibration);
            Button("RestoreButton", settingsPanel.transform, menu.RestorePurchases);

            var (missionsPanel, sizeUpMission, perfectMission, scoreMission) = MissionsPanel(canvas, menu);

            GameObject skinsPanel = KnifeSkinsPanel(canvas, menu);

            GameObject privacyPanel = Ui("PrivacyPolicyPanel", canvas, false);
            Text("PrivacyText", privacyPanel.transform, "PLEASE READ AND ACCEPT OUR PRIVACY POLICY");
            Button("PolicyButton", privacyPanel.transform, menu.OpenPrivacyPolicy);
            Button("AcceptButton", privacyPanel.transform, menu.AcceptPrivacyPolicy);

            GotDiamondsPanel gotDiamonds = GotDiamonds(canvas);
            Stars(canvas);
            Image loadingBg = Image("LoadingBg", canvas);
            loadingBg.color = new Color(0f, 0f, 0f, 1f);

            SetAll(menu,
                ("sliceAnim1", sliceAnim1), ("sliceAnim2", sliceAnim2), ("sliceLogoButton", sliceLogoButton),
                ("sliceParticles", sliceParticles), ("maxScoreText", maxScoreText), ("diamondsText", diamondsText),
                ("settingsPanel", settingsPanel), ("knifeSkinsPanel", skinsPanel), ("missionsPanel", missionsPanel),
                ("soundOnSprite", Sprite("soundOn")), ("soundOffSprite", Sprite("soundOff")),
                ("vibrationOnSprite", Sprite("vibrationOn")), ("vibrationOffSprite", Sprite("vibrationOff")),
                ("buttonSfx", Clip("button")), ("diamondSfx", Clip("diamond")),
                ("settingsButton", settingsButton), ("missionsButton", missionsButton), ("noAdsButton", noAdsButton),
                ("knifeSkinsButton", knifeSkinsButton), ("missionsButtonActionIndicator", missionsIndicator),
                ("knifeSkinsButtonActionIndicator", knifeSkinsIndicator), ("highScoreText", maxScoreText),
                ("highScoreIcon", highScoreIcon), ("logo", logo), ("playButton", play.gameObject), ("loadingBg", loadingBg),
                ("privacyPolicyPanel", privacyPanel), ("sizeUpMissionButton", sizeUpMission),
                ("perfectMissionButton", perfectMission), ("scoreMissionButton", scoreMission),
                ("gotDiamondsPanel", gotDiamonds), ("playButtonText", playText));
        }

        static readonly Dictionary<int, string> knifeMissions = new Dictionary<int, string>
        {
            { 2, "SCORE 60 IN A SINGLE GAME" }, { 4, "TOTAL SCORE 500" }, { 6, "10 PERFECTS IN A ROW" },
            { 8, "TOTAL SCORE 5000" }, { 10, "SCORE 120 IN A SINGLE GAME" }, { 12, "300 SIZE UPS" },
            { 14, "25 PERFECTS IN A ROW" }, { 16, "TOTAL SCORE 15000" }, { 18, "600 SIZE UPS" },
        };

        static GameObject KnifeSkinsPanel(Transform canvas, MainMenuControl menu)
        {
            GameObject panel = Ui("KnifeSkinsPanel", canvas);
            Transform content = Ui("Content", Ui("Viewport", Ui("ScrollView", panel.transform).transform).transform).transform;
            for (int id = 1; id <= 18; id++)
            {
                GameObject slot = Ui("KnifeButton" + id, content);
                Image bg = slot.AddComponent<Image>();
                KnifeButton knifeButton = slot.AddComponent<KnifeButton>();
                slot.AddComponent<Button>().onClick.AddListener(knifeButton.Select);
                knifeButton.id = id.ToString();
                knifeButton.price = knifeMissions.ContainsKey(id) ? -1 : (id / 2) * 100;
                knifeButton.desc = knifeMissions.ContainsKey(id) ? knifeMissions[id] : "";
                knifeButton.bg = bg;
                knifeButton.inactiveBg = Sprite("slotInactive");
                knifeButton.activeBg = Sprite("slotActive");
                knifeButton.actionTextSelectSprite = Sprite("select");
                knifeButton.actionTextActiveSprite = Sprite("active");
                knifeButton.actionTextUnlockSprite = Sprite("unlock");
                knifeButton.actionText = Image("ActionText", slot.transform);
                knifeButton.buyImage = Ui("BuyImage", slot.transform);
                knifeButton.skinImage = Ui("SkinImage", slot.transform);
                Image("DiamondImage", slot.transform);
                Text("PriceText", slot.transform);
                Text("MissionText", slot.transform);
                Text("MissionProgress", slot.transform);
            }
            FlashImage flash = Button("AdForDiamondsButton", panel.transform, menu.ShowDiamonsAd).gameObject.AddComponent<FlashImage>();
            flash.sprite1 = Sprite("adForDiamonds");
            flash.sprite2 = Sprite("adForDiamondsFlash");
            Button("CloseKnifeSkinsButton", panel.transform, menu.CloseKnifeSkinsPanel);
            panel.SetActive(false);
            return panel;
        }

        static void Game()
        {
            // The camera travels along +x and carries the trail; the trail swings about x, and the knife
            // behind its pivot rises and falls: at the bottom of the swing it is in the candy.
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(29f, 8f, -20f);
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            camera.AddComponent<CameraMovement>();
            camera.AddComponent<FPSSampler>().averageFPSTreshold = 30f;
            PostProcessingBehaviour postProcessing = camera.AddComponent<PostProcessingBehaviour>();
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("EventManager").AddComponent<EventManager>();

            GameObject prefabs = Obj("Prefabs", null, false);
            GameObject platform = Obj("Platform", prefabs.transform);
            Mesh(platform, "platform", Color.white);
            platform.AddComponent<Base>();
            GameObject slice90 = Slice("Slice90", prefabs.transform);
            GameObject slice270 = Slice("Slice270", prefabs.transform);
            GameObject slice = Slice("Slice", prefabs.transform);

            GameObject candy = Obj("Candy");
            candy.tag = "CANDY!!!";
            candy.transform.position = new Vector3(270f, -21.5f, -4.5f);
            candy.transform.localScale = new Vector3(500f, 57f, 4f);
            Mesh(candy, "candy", Color.white);
            candy.AddComponent<BoxCollider>();

            Material red = new Material("red"), yellow = new Material("yellow"), green = new Material("green");
            GameObject trail = Obj("Trail", camera.transform);
            trail.transform.localPosition = new Vector3(0f, 0f, 20f);
            GameObject knifeAim = Obj("KnifeAim", trail.transform);
            knifeAim.AddComponent<MeshRenderer>();
            GameObject knifeWire = Obj("KnifeWire", trail.transform);
            knifeWire.AddComponent<MeshRenderer>();
            Knife knife = trail.AddComponent<Knife>();
            knife.knifes = new GameObject[18];
            for (int i = 0; i < 18; i++)
            {
                GameObject blade = Obj("Knife" + (i + 1), trail.transform);
                blade.tag = "Knife";
                blade.transform.localPosition = new Vector3(0f, 0f, -5f);
                blade.AddComponent<BoxCollider>().size = new Vector3(0.02f, 0.5f, 0.5f);
                Mesh(blade, "knife" + (i + 1), Color.white);
                KnifeControl control = blade.AddComponent<KnifeControl>();
                SetAll(control, ("sliceObj270", slice270), ("sliceObj90", slice90), ("slice", slice), ("wallForSlice", candy));
                knife.knifes[i] = blade;
            }
            TrailSinMovement swing = trail.AddComponent<TrailSinMovement>();
            swing.amplitude = 30f;
            SetAll(swing, ("knifeAim", knifeAim), ("knifeWire", knifeWire), ("red", red), ("yellow", yellow), ("green", green));

            GameObject walls = Obj("Walls");
            walls.AddComponent<Walls>();
            walls.AddComponent<ConstantForce>().enabled = false;
            walls.AddComponent<Rigidbody>();
            GameObject cutLine = Obj("CutLine");
            Mesh(cutLine, "cutLine", Color.white);
            cutLine.AddComponent<Flash>();
            GameObject cutLineMax = Obj("CutLineMax");
            cutLineMax.transform.localScale = new Vector3(0.7f, 20f, 1f);
            Mesh(cutLineMax, "cutLineMax", Color.white);
            cutLineMax.AddComponent<Flash>();

            Transform canvas = Ui("Canvas", null).transform;
            GameObject fog = Ui("FogBg", canvas);
            Image fogBg = fog.AddComponent<Image>();
            BgFog bgFog = fog.AddComponent<BgFog>();
            bgFog.bgimage = fogBg;

            GameObject manager = Obj("PlaySceneManager");
            manager.tag = "PlaySceneManager";
            PlaySceneManager play = manager.AddComponent<PlaySceneManager>();
            manager.AddComponent<PlatformControl>();
            Set(manager.AddComponent<ShiftPlatforms>(), "maxCutLine", cutLineMax);

            GameObject gameplay = Ui("GameplayScreen", canvas);
            Text scoreText = Text("ScoreText", gameplay.transform, "0");
            Image("DiamondIcon", gameplay.transform);
            Text diamondsText = Text("DiamondsText", gameplay.transform);
            Fade plusOneText = Fading(Text("PlusOneText", gameplay.transform, "+1")).GetComponent<Fade>();
            Fade plusOneDiamond = Fading(Image("PlusOneDiamond", gameplay.transform)).GetComponent<Fade>();
            Fade sizeUpText = Fading(Text("SizeUpText", gameplay.transform, "SIZE UP!")).GetComponent<Fade>();
            Fade perfectText = Fading(Text("PerfectText", gameplay.transform, "PERFECT!")).GetComponent<Fade>();
            Fade missionCompleted = Fading(Image("MissionCompletedPanel", gameplay.transform)).GetComponent<Fade>();
            Fading(Text("MissionCompletedText", missionCompleted.transform));
            Fading(Image("Image", missionCompleted.transform));

            GameObject rewind = Ui("RewindScreen", canvas, false);
            Text("RewindText", rewind.transform, "CONTINUE?");
            Image("RewindTimer", rewind.transform);
            Button("UseRewindButton", rewind.transform, play.UseRewindForAd);
            Button("SkipRewindButton", rewind.transform, play.SkipRewind);

            GameObject over = Ui("GameOverScreen", canvas);
            Text gameOverScore = Text("GameOverScoreText", over.transform);
            Image topScoreIcon = Image("TopScoreIcon", over.transform);
            Text topScore = Text("TopScoreText", over.transform);
            Text gameOverDiamonds = Text("Text", Ui("Diamonds", over.transform).transform);
            Fade gameOverPlusOne = Fading(Text("GameOverPlusOneText", over.transform, "+1")).GetComponent<Fade>();
            Fade gameOverPlusOneDiamond = Fading(Image("GameOverPlusOneDiamond", over.transform)).GetComponent<Fade>();
            GameObject tapToRestart = Button("TapToRestart", over.transform, play.Restart).gameObject;
            Image rateUs = Button("RateUsButton", over.transform, play.RateUs).GetComponent<Image>();
            Image share = Button("ShareButton", over.transform, play.Share).GetComponent<Image>();
            Button("MainMenuButton", over.transform, play.MainMenu);
            Image settingsButton = Button("SettingsButton", over.transform, play.ToggleSettingsPanel).GetComponent<Image>();
            Image missionsButton = Button("MissionsButton", over.transform, play.OpenMissionsPanel).GetComponent<Image>();
            GameObject missionsIndicator = Ui("MissionsIndicator", missionsButton.transform, false);
            Image noAdsButton = Button("NoAdsButton", over.transform, play.BuyNoAds).GetComponent<Image>();
            Button("RestoreButton", over.transform, play.RestorePurchases);
            GameObject adForDiamonds = Button("AdForDiamondsButton", over.transform, play.ShowDiamonsAd).gameObject;

            GameObject settingsPanel = Ui("SettingsPanel", canvas, false);
            SettingsButtons(settingsPanel.transform, play.ToggleSound, play.ToggleVibration);

            var (missionsPanel, sizeUpMission, perfectMission, scoreMission) = MissionsPanel(canvas, play);

            GameObject privacyPanel = Ui("PrivacyPolicyPanel", canvas, false);
            Button("PolicyButton", privacyPanel.transform, play.OpenPrivacyPolicy);
            Button("AcceptButton", privacyPanel.transform, play.AcceptPrivacyPolicy);

            GotDiamondsPanel gotDiamonds = GotDiamonds(canvas);
            GameObject missedTheLine = Text("YouMissedTheLine", canvas, "YOU MISSED THE LINE", false).gameObject;
            Stars(canvas);
            Image loadingBg = Image("LoadingBg", canvas);

            var perfectSfx = new AudioClip[5];
            for (int i = 0; i < 5; i++) perfectSfx[i] = Clip("perfect" + (i + 1));
            SetAll(play,
                ("gameOverScreen", over), ("gameplayScreen", gameplay), ("rewindScreen", rewind), ("scoreText", scoreText),
                ("gameOverScoreText", gameOverScore), ("gameOverTopScoreText", topScore), ("knifeBlade", trail),
                ("knifeWire", knifeWire), ("cutLine", cutLine), ("cutLineMax", cutLineMax),
                ("slicesSFX", new[] { Clip("slice1"), Clip("slice2") }), ("perfectSfx", perfectSfx),
                ("perfectSlice", Clip("perfectSlice")), ("decresePlatform", Clip("decreasePlatform")),
                ("increasePlatform", Clip("increasePlatform")), ("buttonSfx", Clip("button")), ("sliceSfx", Clip("slice")),
                ("diamondSfx", Clip("diamond")), ("slicedObject1", slice), ("currentPlatformToSpawn", platform),
                ("currentWallForSlice", candy), ("sizeUpText", sizeUpText), ("perfectText", perfectText),
                ("missionCompletedPanel", missionCompleted), ("diamondsText", diamondsText), ("plusOneText", plusOneText),
                ("plusOneTextDiamond", plusOneDiamond), ("gameOverDiamondsText", gameOverDiamonds),
                ("gameOverPlusOneText", gameOverPlusOne), ("gameOverPlusOneTextDiamond", gameOverPlusOneDiamond),
                ("loadingBg", loadingBg), ("fogBg", fogBg), ("privacyPolicyPanel", privacyPanel),
                ("sizeUpMissionButton", sizeUpMission), ("perfectMissionButton", perfectMission),
                ("scoreMissionButton", scoreMission), ("youMissedTheLine", missedTheLine), ("gotDiamondsPanel", gotDiamonds),
                ("postProcessingBehaviour", postProcessing), ("bgFog", bgFog), ("settingsPanel", settingsPanel),
                ("missionsPanel", missionsPanel), ("soundOnSprite", Sprite("soundOn")), ("soundOffSprite", Sprite("soundOff")),
                ("vibrationOnSprite", Sprite("vibrationOn")), ("vibrationOffSprite", Sprite("vibrationOff")),
                ("tapToRestartButton", tapToRestart), ("adForDiamondsButton", adForDiamonds),
                ("missionsButtonActionIndicator", missionsIndicator), ("currentScore", gameOverScore), ("topScore", topScore),
                ("topScoreIcon", topScoreIcon), ("missionsButton", missionsButton), ("noAdsButton", noAdsButton),
                ("shareButton", share), ("rateUsButton", rateUs), ("settingsButton", settingsButton));
        }

        /// <summary>A slice prefab: the root that is scaled and placed, and its mesh, which holds CutSliceControl.</summary>
        static GameObject Slice(string name, Transform prefabs)
        {
            GameObject root = Obj(name, prefabs);
            GameObject mesh = Obj("Mesh", root.transform);
            mesh.AddComponent<MeshRenderer>();
            mesh.AddComponent<ParticleSystem>();
            mesh.AddComponent<CutSliceControl>();
            return root;
        }
    }
}
