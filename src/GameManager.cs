/*
 * Holds the player's saved progress and settings in a singleton that survives scene loads. Awake
 * keeps the first instance, takes the ads and main-thread helper components from the same
 * GameObject and calls InitGame, which reads the values from PlayerPrefs once. The Set, Increase,
 * Reset and Complete methods change a field and write it back to PlayerPrefs straight away, and
 * the Complete methods also call PlayerPrefs.Save. Other scripts read and change the public fields
 * through GameManager.instance. The color list and background map pair a foreground color with a
 * background color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run, and other classes reach the saved state through it.
    /// </summary>
    public static GameManager instance = null;

    public App.AdsManager adsManager;
    public DoOnMainThread doOnMainThread;

    public bool soundOn;
    public bool vibrationOn;
    public bool privacyPolicyAccepted;

    /// <summary>
    /// Defaults to the background paired with colors[0], the kind of value GetColorIndexFromBgColor
    /// looks up.
    /// </summary>
    public string lastBgColor;
    public int maxScore;
    public int diamonds;
    public int noads;
    /// <summary>
    /// Guards InitGame so PlayerPrefs are read into the fields once per instance.
    /// </summary>
    public bool maxScoreLoaded = false;

    /// <summary>
    /// Owned knife ids as strings. After loading it always starts with "1", which is never saved,
    /// so knife 1 counts as owned from the start.
    /// </summary>
    public string[] availableKnifes;
    /// <summary>
    /// A one-based id string that Knife converts to an array index, so it must be numeric.
    /// </summary>
    public string activeKnife;

    public int playCount;
    public bool menuLoaded;

    public int weakGamesCounter; 

    /// <summary>
    /// Holds 0 or 1: SetGameScoreCountMissionCompleted stores 1 and CompleteGameScoreCountMission
    /// resets it to 0, and the other two missions use the same pattern.
    /// </summary>
    public int missionGameScoreCompleted;
    /// <summary>
    /// Starting target, which InitGame replaces with the saved value. CompleteGameScoreCountMission
    /// raises it by 5, while the other two targets rise by 1.
    /// </summary>
    public int missionGameScoreTarget = 15;

    public int missionSizeUpCompleted;
    public int missionSizeUpTarget = 1;

    public int missionPerfectCompleted;
    public int missionPerfectTarget = 7;


    /// <summary>
    /// Local times in yyyy-MM-dd HH:mm:ss form before which each mission stays locked. The defaults
    /// in InitGame lie in the past, so the missions start available.
    /// </summary>
    public string missionGameScoreAvailableTime;
    public string missionSizeUpAvailableTime;
    public string missionPerfectAvailableTime;

    public bool missionCompletedFlag;

    public int sizeUpCount;
    public int totalScore;
    public int bestPerfectsInARow;
    public int gotKnife = 0;

    public bool inGameplay = false;

    public int lowfps;

    /// <summary>
    /// Candidate colors in a fixed order. GetBackground looks up the background paired with one of
    /// them in backgrounds.
    /// </summary>
    public List<String> colors = new List<string>
        {
            "#507C80FF",
            "#458A90FF",
            "#7CB5BAFF",
            "#9BC1BCFF",
            "#9ABCA4FF",
            "#AFE3D0FF",
            "#94BF8EFF",
            "#66A791FF",
            "#5EA774FF",
            "#3F7052FF",
            "#325640FF",
            "#1D3C29FF",
            "#1A2B20FF",
            "#473D45FF",
            "#583A51FF",
            "#5D365EFF",
            "#723166FF",
            "#A3318EFF",
            "#AC42B8FF",
            "#DF38DBFF",
            "#C700C1FF",
            "#FF006FFF",
            "#FF002FFF",
            "#FF5336FF",
            "#FF5111FF",
            "#FF7900FF",
            "#FFB900FF",
            "#FFE23EFF",
            "#DAB963FF",
            "#BC9D4DFF",
            "#9E7F31FF",
            "#81622BFF",
            "#6F3E3EFF",
            "#542727FF",
            "#582F1DFF",
            "#2F180DFF",
            "#1E0B02FF",
            "#726F3DFF",
            "#7A7429FF",
            "#828724FF",
            "#698724FF",
            "#51671EFF",
            "#253307FF",
            "#204B1BFF",
            "#31A328FF",
            "#46A306FF",
            "#5CE100FF",
            "#8FE156FF",
            "#56E174FF",
            "#51DD98FF",
            "#35C187FF",
            "#35C1BBFF",
            "#35A4C1FF",
            "#3570C1FF",
            "#28466FFF",
            "#213252FF",
            "#3A2A63FF",
            "#28213AFF",
            "#704063FF",
            "#AC6298FF",
            "#C1474FFF",
            "#89232AFF",
            "#D22B36FF",
            "#F85D66FF",
            "#FF7E86FF",
            "#DB989CFF",
            "#D8A956FF",
            "#DAD666FF",
            "#C9CA80FF",
            "#D6F44FFF",
            "#D5FF13FF",
            "#92FF00FF",
            "#96FB76FF",
            "#55AB6BFF",
            "#229075FF",
            "#3A9C9CFF",
            "#51525AFF",
            "#2E283EFF",
            "#1E133CFF",
            "#390D40FF",
            "#4C0058FF",
            "#770589FF",
            "#9734A7FF",
            "#C76BD6FF",
            "#A86BD6FF",
            "#806BD6FF",
            "#5E69D2FF",
            "#434EBDFF",
            "#2D38A9FF",
            "#1A2487FF",
            "#171E63FF",
            "#070D4BFF",
            "#0A0D2DFF",
            "#1F2560FF",
            "#40489AFF",
            "#696FACFF",
            "#789CC7FF",
            "#509DF8FF",
            "#50CEF8FF",
            "#0095FFFF"
        };

    /// <summary>
    /// Maps a color to its background. GetBackground reads from key to value, and
    /// GetColorIndexFromBgColor goes from a value back to a position.
    /// </summary>
    public IDictionary<string, string> backgrounds = new Dictionary<string, string>()
    {
        {"#507C80FF", "#9EEFFF00"},
        {"#458A90FF", "#91E8F900"},
        {"#7CB5BAFF", "#76E8FF00"},
        {"#9BC1BCFF", "#A3FFF400"},
        {"#9ABCA4FF", "#A3FFD500"},
        {"#AFE3D0FF", "#8BFBC800"},
        {"#94BF8EFF", "#7BECB900"},
        {"#66A791FF", "#64EAAD00"},
        {"#5EA774FF", "#5EA774FF"},
        {"#3F7052FF", "#6CA582FF"},
        {"#325640FF", "#578D6CFF"},
        {"#1D3C29FF", "#3F7052FF"},
        {"#1A2B20FF", "#436350FF"},
        {"#473D45FF", "#656B5EFF"},
        {"#583A51FF", "#896A82FF"},
        {"#5D365EFF", "#A17B98FF"},
        {"#723166FF", "#7E5B75FF"},
        {"#A3318EFF", "#694F63FF"},
        {"#AC42B8FF", "#544A52FF"},
        {"#DF38DBFF", "#3E393DFF"},
        {"#C700C1FF", "#2D2B2DFF"},
        {"#FF006FFF", "#262525FF"},
        {"#FF002FFF", "#0D0D0DFF"},
        {"#FF5336FF", "#352A2AFF"},
        {"#FF5111FF", "#4D3939FF"},
        {"#FF7900FF", "#4D4139FF"},
        {"#FFB900FF", "#87664FFF"},
        {"#FFE23EFF", "#ECCF6DFF"},
        {"#DAB963FF", "#FF9A52FF"},
        {"#BC9D4DFF", "#FFAA6FFF"},
        {"#9E7F31FF", "#FFB785FF"},
        {"#81622BFF", "#FFBE90FF"},
        {"#6F3E3EFF", "#FFD0AEFF"},
        {"#542727FF", "#FFE1CCFF"},
        {"#582F1DFF", "#E4FFC5FF"},
        {"#2F180DFF", "#D6ECBDFF"},
        {"#1E0B02FF", "#BED2A7FF"},
        {"#726F3DFF", "#AECA8DFF"},
        {"#7A7429FF", "#A9BF76FF"},
        {"#828724FF", "#D1EA98FF"},
        {"#698724FF", "#E1F6B1FF"},
        {"#51671EFF", "#E8F8C5FF"},
        {"#253307FF", "#EDFFC5FF"},
        {"#204B1BFF", "#DFFFC5FF"},
        {"#31A328FF", "#CEFFC5FF"},
        {"#46A306FF", "#C5FFD6FF"},
        {"#5CE100FF", "#95EEAFFF"},
        {"#8FE156FF", "#88B295FF"},
        {"#56E174FF", "#719A7DFF"},
        {"#51DD98FF", "#5E856AFF"},
        {"#35C187FF", "#67A5A2FF"},
        {"#35C1BBFF", "#56B8B4FF"},
        {"#35A4C1FF", "#6DD4CFFF"},
        {"#3570C1FF", "#6DBAD4FF"},
        {"#28466FFF", "#6DAED4FF"},
        {"#213252FF", "#6DA1D4FF"},
        {"#3A2A63FF", "#6D7FD4FF"},
        {"#28213AFF", "#788EF8FF"},
        {"#704063FF", "#DCBAFFFF"},
        {"#AC6298FF", "#CDA9F2FF"},
        {"#C1474FFF", "#F2A9E7FF"},
        {"#89232AFF", "#F2A9BAFF"},
        {"#D22B36FF", "#FFBFCEFF"},
        {"#F85D66FF", "#FFC6C5FF"},
        {"#FF7E86FF", "#FFC4A9FF"},
        {"#DB989CFF", "#FFBC9EFF"},
        {"#D8A956FF", "#FFA37AFF"},
        {"#DAD666FF", "#FF9262FF"},
        {"#C9CA80FF", "#FFDA62FF"},
        {"#D6F44FFF", "#D6FF62FF"},
        {"#D5FF13FF", "#A2FF62FF"},
        {"#92FF00FF", "#ACFFADFF"},
        {"#96FB76FF", "#9EFFD7FF"},
        {"#55AB6BFF", "#9EFFEFFF"},
        {"#229075FF", "#9EE3FFFF"},
        {"#3A9C9CFF", "#B6DBFFFF"},
        {"#51525AFF", "#CEE7FFFF"},
        {"#2E283EFF", "#D3C1FFFF"},
        {"#1E133CFF", "#E2C1FFFF"},
        {"#390D40FF", "#F0BCFFFF"},
        {"#4C0058FF", "#FFC2BCFF"},
        {"#770589FF", "#FFDCBCFF"},
        {"#9734A7FF", "#FFF2BCFF"},
        {"#C76BD6FF", "#AEC8CAFF"},
        {"#A86BD6FF", "#9ED3FFFF"},
        {"#806BD6FF", "#D1DCFBFF"},
        {"#5E69D2FF", "#D2DDFFFF"},
        {"#434EBDFF", "#B6FCFFFF"},
        {"#2D38A9FF", "#B6E1FFFF"},
        {"#1A2487FF", "#B6C9FFFF"},
        {"#171E63FF", "#BBB6FFFF"},
        {"#070D4BFF", "#A59EFDFF"},
        {"#0A0D2DFF", "#B6CFFFFF"},
        {"#1F2560FF", "#D2E1FFFF"},
        {"#40489AFF", "#A3B8BCFF"},
        {"#696FACFF", "#D9CAFFFF"},
        {"#789CC7FF", "#CACDFFFF"},
        {"#509DF8FF", "#C5DBFFFF"},
        {"#50CEF8FF", "#7C9CD2FF"},
        {"#0095FFFF", "#5273ABFF"}
    };

    /// <summary>
    /// Keeps a single instance and marks it to survive scene loads before loading saved data, so
    /// later scenes find the same state through instance.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        // AdsManager and DoOnMainThread must sit on the same GameObject, because GetComponent
        // yields null otherwise.
        adsManager =
            this.GetComponent<App.AdsManager>();

        doOnMainThread =
            this.GetComponent<DoOnMainThread>();

        InitGame();
    }

    /// <summary>
    /// Copies each saved value into its field. When a key was never written, as on a first launch,
    /// it uses the second argument of PlayerPrefs.GetInt or GetString.
    /// </summary>
    void InitGame()
    {
        if (!maxScoreLoaded)
        {
            playCount = 0;
            lastBgColor = PlayerPrefs.GetString("LastBgColor", GetBackground(colors[0]));
            maxScore = PlayerPrefs.GetInt("MaxScore", 0);
            diamonds = PlayerPrefs.GetInt("Diamonds", 0);
            // Flags are saved as ints, and Convert.ToBoolean gives true for any nonzero value. So
            // sound and vibration default to on and the privacy policy to not accepted.
            soundOn = Convert.ToBoolean(PlayerPrefs.GetInt("SoundOn", 1));
            vibrationOn = Convert.ToBoolean(PlayerPrefs.GetInt("VibrationOn", 1));
            privacyPolicyAccepted = Convert.ToBoolean(PlayerPrefs.GetInt("privacyPolicyAccepted", 0));
            maxScoreLoaded = true;

            // The saved string lists bought ids only, e.g. "3,5". Prefixing "1," yields
            // ["1","3","5"], and an empty string yields ["1"].
            availableKnifes = ((PlayerPrefs.GetString("AvailableKnifes").Length > 0) ? ("1," + PlayerPrefs.GetString("AvailableKnifes")) : "1").Split(',');
            activeKnife = PlayerPrefs.GetString("ActiveKnife", "1");

            noads = PlayerPrefs.GetInt("noads", 0);

            weakGamesCounter = PlayerPrefs.GetInt("weakGamesCounter", 0);
            sizeUpCount = PlayerPrefs.GetInt("sizeUpCount", 0);
            totalScore = PlayerPrefs.GetInt("totalScore", 0);
            bestPerfectsInARow = PlayerPrefs.GetInt("bestPerfectsInARow", 0);
            gotKnife = PlayerPrefs.GetInt("gotKnife", 0);

            missionGameScoreTarget = PlayerPrefs.GetInt("missionGameScoreTarget", 15);
            missionGameScoreCompleted = PlayerPrefs.GetInt("missionGameScoreCompleted", 0);

            missionSizeUpTarget = PlayerPrefs.GetInt("missionSizeUpTarget", 1);
            missionSizeUpCompleted = PlayerPrefs.GetInt("missionSizeUpCompleted", 0);

            missionPerfectTarget = PlayerPrefs.GetInt("missionPerfectTarget", 7);
            missionPerfectCompleted = PlayerPrefs.GetInt("missionPerfectCompleted", 0);

            missionGameScoreAvailableTime = PlayerPrefs.GetString("missionGameScoreAvailableTime", "2000-01-01 00:00:00");
            missionSizeUpAvailableTime = PlayerPrefs.GetString("missionSizeUpAvailableTime", "2000-01-01 00:00:00");
            missionPerfectAvailableTime = PlayerPrefs.GetString("missionPerfectAvailableTime", "2000-01-01 00:00:00");

            // Applies the loaded sound setting to the AudioSource on this GameObject.
            instance.MuteMusic(!instance.soundOn);

            lowfps = 0;
        }
    }

    /// <summary>
    /// Scans every owned id with ordinal string equality, so "03" does not match "3".
    /// </summary>
    public bool PlayerOwnsKnife(string id)
    {
        var res = false;
        for (int i = 0; i < this.availableKnifes.Length; i++)
        {
            if (availableKnifes[i] == id)
            {
                res = true;
            }
        }
        return res;
    }

    /// <summary>
    /// The id is appended to the saved string, which never holds the "1" that the reload
    /// prepends. For example, owning ["1","3"] and adding "5" saves "3,5" and reloads as
    /// ["1","3","5"].
    /// </summary>
    public void AddKnife(string id)
    {
        if (!instance.PlayerOwnsKnife(id))
        {
            // gotKnife is set only when a new id is actually added.
            instance.SetGotKnife(1);
            string savedKnifes = PlayerPrefs.GetString("AvailableKnifes");
            // With nothing saved, the id is written alone without a leading comma.
            PlayerPrefs.SetString("AvailableKnifes", ((savedKnifes.Length > 0) ? (savedKnifes + ",") : "") + id);
            // Rebuilt the same way as in InitGame, so the array matches what was just saved.
            availableKnifes = ((PlayerPrefs.GetString("AvailableKnifes").Length > 0) ? ("1," + PlayerPrefs.GetString("AvailableKnifes")) : "1").Split(',');
        }
    }

    /// <summary>
    /// Replaces the balance rather than adding to it, so callers pass the new total.
    /// </summary>
    public void SetDiamonds(int count)
    {
        diamonds = count;
        PlayerPrefs.SetInt("Diamonds", diamonds);
    }

    public void SetActiveKnife(string id)
    {
        activeKnife = id;
        PlayerPrefs.SetString("ActiveKnife", activeKnife);
    }

    /// <summary>
    /// Needs an AudioSource on this GameObject. It changes mute only and writes nothing to
    /// PlayerPrefs.
    /// </summary>
    public void MuteMusic(bool muteOn)
    {
        this.GetComponent<AudioSource>().mute = muteOn;
    }

    /// <summary>
    /// Linear search over backgrounds by key; an unknown color returns null.
    /// </summary>
    public string GetBackground(string color)
    {
        foreach (KeyValuePair<string, string> item in backgrounds)
        {
            if (item.Key == color)
            {
                return (string)item.Value;
            }
        }
        return null;
    }

    public void SetLastBgColor(string color)
    {
        lastBgColor = color;
        PlayerPrefs.SetString("LastBgColor", color);
    }

    /// <summary>
    /// Counts entries in the dictionary's enumeration order until a value equals bgColor and
    /// returns that count. No match also returns 0, the same result as a match on the first entry.
    /// </summary>
    public int GetColorIndexFromBgColor(string bgColor)
    {
        var index = 0;
        foreach (KeyValuePair<string, string> item in instance.backgrounds)
        {
            if (item.Value == bgColor)
            {
                return index;
            }
            index++;
        }
        return 0;
    }

    public void SetPrivacyPolicyAccepted()
    {
        privacyPolicyAccepted = true;
        PlayerPrefs.SetInt("privacyPolicyAccepted", 1);
    }

    public void SetNoAds(int state)
    {
        noads = state;
        PlayerPrefs.SetInt("noads", state);
    }

    /// <summary>
    /// Adds to the running total and saves it. KnifeButton measures some mission knives against
    /// this total.
    /// </summary>
    public void IncreaseTotalScore(int add)
    {
        totalScore += add;
        PlayerPrefs.SetInt("totalScore", totalScore);
    }

    public void IncreaseSizeUpCounter()
    {
        sizeUpCount++;
        PlayerPrefs.SetInt("sizeUpCount", sizeUpCount);
    }

    public void IncreaseWeakGamesCounter()
    {
        weakGamesCounter++;
        PlayerPrefs.SetInt("weakGamesCounter", weakGamesCounter);
    }

    public void ResetWeakGamesCounter()
    {
        weakGamesCounter = 0;
        PlayerPrefs.SetInt("weakGamesCounter", weakGamesCounter);
    }

    /// <summary>
    /// Parses the saved time with Convert.ToDateTime and compares it with DateTime.Now. A saved
    /// 12:30 checked at 12:10 gives +1200 seconds, so the mission is still locked; at 12:30 or
    /// later the difference is zero or negative, so the mission is available.
    /// </summary>
    public bool PerfectTargetMissionAvailable()
    {
        var endDate = Convert.ToDateTime(missionPerfectAvailableTime);;
        var diff = endDate.Subtract(DateTime.Now);

        return diff.TotalSeconds <= 0;
    }

    /// <summary>
    /// Same check as PerfectTargetMissionAvailable, applied to the size-up time.
    /// </summary>
    public bool SizeUpMissionAvailable()
    {
        var endDate = Convert.ToDateTime(missionSizeUpAvailableTime);
        var diff = endDate.Subtract(DateTime.Now);

        return diff.TotalSeconds <= 0;
    }

    public bool GameScoreCountMissionAvailable()
    {
        var endDate = Convert.ToDateTime(missionGameScoreAvailableTime);;
        var diff = endDate.Subtract(DateTime.Now);

        return diff.TotalSeconds <= 0;
    }

    /// <summary>
    /// Marks the mission done but not yet rewarded. The value is written to PlayerPrefs without
    /// Save.
    /// </summary>
    public void SetPerfectTargetMissionCompleted()
    {
        missionPerfectCompleted = 1;
        PlayerPrefs.SetInt("missionPerfectCompleted", missionPerfectCompleted);
    }

    /// <summary>
    /// Claims the reward: raises the target by one (7 to 8), locks the mission for 30 minutes,
    /// clears the done marker and adds 20 diamonds, then flushes PlayerPrefs to disk.
    /// </summary>
    public void CompletePerfectTargetMission()
    {
        missionPerfectTarget++;
        PlayerPrefs.SetInt("missionPerfectTarget", missionPerfectTarget);
        // A yyyy-MM-dd HH:mm:ss string, e.g. completing at 12:00 stores 12:30 of the same day.
        missionPerfectAvailableTime = DateTime.Now.AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss");
        PlayerPrefs.SetString("missionPerfectAvailableTime", missionPerfectAvailableTime);
        missionCompletedFlag = true;
        missionPerfectCompleted = 0;
        PlayerPrefs.SetInt("missionPerfectCompleted", missionPerfectCompleted);
        // SetDiamonds persists the new balance, e.g. 35 becomes 55.
        SetDiamonds(diamonds + 20);
        PlayerPrefs.Save();
    }

    public void SetSizeUpMissionCompleted()
    {
        missionSizeUpCompleted = 1;
        PlayerPrefs.SetInt("missionSizeUpCompleted", missionSizeUpCompleted);
    }

    /// <summary>
    /// Same sequence as CompletePerfectTargetMission for the size-up mission, with its target
    /// rising by one.
    /// </summary>
    public void CompleteSizeUpMission()
    {
        missionSizeUpTarget++;
        PlayerPrefs.SetInt("missionSizeUpTarget", missionSizeUpTarget);
        missionSizeUpAvailableTime = DateTime.Now.AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss");
        PlayerPrefs.SetString("missionSizeUpAvailableTime", missionSizeUpAvailableTime);
        missionCompletedFlag = true;
        missionSizeUpCompleted = 0;
        PlayerPrefs.SetInt("missionSizeUpCompleted", missionSizeUpCompleted);
        SetDiamonds(diamonds + 20);
        PlayerPrefs.Save();
    }


    public void SetGameScoreCountMissionCompleted()
    {
        missionGameScoreCompleted = 1;
        PlayerPrefs.SetInt("missionGameScoreCompleted", missionGameScoreCompleted);
    }


    /// <summary>
    /// Same sequence, but the target rises by five, e.g. 15 to 20.
    /// </summary>
    public void CompleteGameScoreCountMission()
    {
        Debug.Log("CompleteGameScoreCountMission");
        missionGameScoreTarget = missionGameScoreTarget + 5;
        PlayerPrefs.SetInt("missionGameScoreTarget", missionGameScoreTarget);
        missionGameScoreAvailableTime = DateTime.Now.AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss");
        PlayerPrefs.SetString("missionGameScoreAvailableTime", missionGameScoreAvailableTime);
        missionCompletedFlag = true;
        missionGameScoreCompleted = 0;
        PlayerPrefs.SetInt("missionGameScoreCompleted", missionGameScoreCompleted);
        SetDiamonds(diamonds + 20);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// AddKnife sets this to 1 whenever a new knife is added.
    /// </summary>
    public void SetGotKnife(int val)
    {
        gotKnife = val;
        PlayerPrefs.SetInt("gotKnife", gotKnife);
    }

    /// <summary>
    /// Overwrites the stored value without comparing it with the previous best.
    /// </summary>
    public void SetBestPerfectsInARow(int val)
    {
        bestPerfectsInARow = val;
        PlayerPrefs.SetInt("bestPerfectsInARow", bestPerfectsInARow);
    }
}
