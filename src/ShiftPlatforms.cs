/*
 * After a cut, shrinks the last 23 platforms in the KnifeControl list to the remaining length and
 * lays them edge to edge again. It also puts the max cut line near the right edge of the current
 * platform. Start must run before either method, because both read the KnifeControl on the object
 * tagged Knife.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShiftPlatforms : MonoBehaviour {
    /// <summary>
    /// Only SetNextMaxCutLinePos moves this line.
    /// </summary>
    [SerializeField] GameObject maxCutLine;

    GameObject knife;
    KnifeControl s_kc;

    /// <summary>
    /// Scratch list, filled and then emptied inside each ShiftAllPlatforms call.
    /// </summary>
    public List<GameObject> affectedPlatforms = new List<GameObject>();

	void Start () {
        knife = GameObject.FindGameObjectWithTag("Knife");
        s_kc = knife.GetComponent<KnifeControl>();
    }
	
    public void ShiftAllPlatforms(float _lengthBefore, float _lengthLeft)
    {
        // Half of the removed length, e.g. before 10 and left 6 gives 2.
        float widthTravelled = (_lengthBefore - _lengthLeft) / 2;

        // These are added newest first; platforms needs at least 23 entries, or the indexing
        // throws.
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 1]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 2]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 3]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 4]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 5]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 6]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 7]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 8]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 9]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 10]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 11]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 12]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 13]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 14]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 15]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 16]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 17]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 18]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 19]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 20]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 21]);

        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 22]);
        affectedPlatforms.Add(s_kc.platforms[s_kc.platforms.Count - 23]);

        foreach (GameObject platform in affectedPlatforms)
        {
            // Only the x scale changes, which is treated as the platform's length.
            platform.transform.localScale = new Vector3(_lengthLeft, platform.transform.localScale.y, platform.transform.localScale.z);
        }

        // Reversing puts the oldest of the 23 at index 0, so the layout runs from oldest to
        // newest.
        affectedPlatforms.Reverse();

        // Only the first platform moves left by widthTravelled; every later one is placed from it.
        // With x=5, before 10 and left 6, it moves to 3, and the next ones go to 9, 15 and so on.
        affectedPlatforms[0].transform.position = new Vector3(affectedPlatforms[0].transform.position.x - widthTravelled,
                                                            affectedPlatforms[0].transform.position.y,
                                                            affectedPlatforms[0].transform.position.z);
        // The first platform is skipped because it is already placed; index starts at 1, so the
        // n-th one after it sits n times _lengthLeft to the right.
        bool fst = true;
        int index = 1;
        foreach (GameObject platform in affectedPlatforms)
        {
            if (fst)
            {
                fst = false;
                continue;
            }

            platform.transform.position = new Vector3(affectedPlatforms[0].transform.position.x + _lengthLeft * index,
                                                            platform.transform.position.y,
                                                            platform.transform.position.z);

            index++;
        }

        // Emptied so the next call starts from nothing.
        affectedPlatforms.Clear();
    }

    public void SetNextMaxCutLinePos()
    {
        GameObject _platform = s_kc.currentPlatform;

        // Right edge of the platform (centre plus half its x scale), pulled left by a seventh of
        // the line's x scale and 0.4. Platform at x=2 with scale 6 and line scale 1.4 gives
        // 2+3-0.2-0.4 = 4.4.
        maxCutLine.transform.position = new Vector3(_platform.transform.position.x + _platform.transform.localScale.x/2 - maxCutLine.transform.localScale.x / 7 - 0.4f, 
                                                    maxCutLine.transform.position.y, 
                                                    maxCutLine.transform.position.z);
    }
}
