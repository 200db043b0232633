/*
 * Builds the row of colored platforms that the knife moves over. Start caches the tagged knife's
 * KnifeControl, sets the first x position and width, copies the last background color to the
 * camera and fog, and picks the matching palette index. Once the PlaySceneManager on this object
 * reports the level set up, and only while the game is not over, Update spawns the initial row a
 * single time. Each spawned platform goes into KnifeControl's platforms list, which
 * TearDownPlatforms later shrinks in a staggered order.
 */
using System;
using UnityEngine;
using App;

public class PlatformControl : MonoBehaviour
{
    public static PlatformControl instance;
    public float currplatformWidth;
    [SerializeField]
    private float currDist;
    public float currPlatformXPos;
    private bool leftSide = false;
    private GameObject knife;
    [NonSerialized]
    public KnifeControl s_kc;
    private bool initialPlatformsSpawned = false;
    private int pairCount;
    private int colorIndex;
 
    private void Awake() {
        if (instance == null) { instance = this; }
    }

    private void Start() {
        knife = GameObject.FindGameObjectWithTag("Knife");
        s_kc = knife.GetComponent<KnifeControl>();
        currPlatformXPos = -15;
        currplatformWidth = 10;
        Camera.main.backgroundColor = AppHelper.HexToColor(GameManager.instance.lastBgColor.Trim('#'));
        PlaySceneManager.instance.fogBg.color = Camera.main.backgroundColor;
        
        colorIndex = GameManager.instance.GetColorIndexFromBgColor(GameManager.instance.lastBgColor);
    
    }
  
    private void SetupInitialPlatforms()
    {
        GameObject lastPlat = null;
        float multi = 0.01f;
        // Runs 26 times, for i from 0 to 25, each platform 10 units further along x. Grow gets
        // 0.01, 0.11, and so on up to 1.11 at i = 11, then 0 from i = 12. The extra platform below
        // brings the total to 27.
        for (int i=0;i<=25;i++)
        {
            lastPlat = SpawnNewPlatform();
            lastPlat.GetComponent<Base>().Grow(i > 11 ? 0f : multi);
            multi += 0.1f;
            currPlatformXPos += 10;
        }
        lastPlat = SpawnNewPlatform();
        lastPlat.GetComponent<Base>().Grow(0);
        currPlatformXPos += 10;
        initialPlatformsSpawned = true;
    }

    public void TearDownPlatforms()
    {
        float timer = 0;
        // With 27 platforms the step is about 0.056, so the final platform gets a timer of about
        // 1.44.
        float multi = 1.5f / s_kc.platforms.Count;

        // Reverse changes the shared list in place, so the newest platform shrinks first and the
        // list stays reversed afterward.
        s_kc.platforms.Reverse();
        foreach(GameObject plat in s_kc.platforms)
        {
            plat.GetComponent<Base>().Shrink(timer);
            timer += multi;
        }
    }

    private void Update()
    {
        if (!PlaySceneManager.instance.gameOver)
        {
            if (GetComponent<PlaySceneManager>().levelHasBeenSetUp)
            {
                if (!initialPlatformsSpawned)
                {
                    SetupInitialPlatforms();
                }
            }
        }
    }

    public GameObject SpawnNewPlatform()
    {
        pairCount++;
        GameObject thisPlatform = Instantiate(GetComponent<PlaySceneManager>().currentPlatformToSpawn) as GameObject;
        // The count is read before the Add below, so the name matches the platform's index in the
        // list.
        thisPlatform.name = "Platform_" + s_kc.platforms.Count;
        thisPlatform.transform.localScale = new Vector3(currplatformWidth, 150f, 10.5f);
        // leftSide flips on every call, so consecutive platforms alternate between z -5.2 and z
        // 4.3.
        if (leftSide)
        {
            thisPlatform.transform.position = new Vector3(currPlatformXPos, -71.5f, -5.2f);
            leftSide = false;
        }
        else
        {
            thisPlatform.transform.position = new Vector3(currPlatformXPos, -71.5f, 4.3f);
            leftSide = true;
        }

        s_kc.platforms.Add(thisPlatform);

        thisPlatform.GetComponent<MeshRenderer>().materials[0].SetColor("_Color", AppHelper.HexToColor(GameManager.instance.colors[colorIndex].Trim('#')));
        thisPlatform.GetComponent<Base>().color = GameManager.instance.colors[colorIndex];

        // The color advances after every second platform, so each pair of platforms shares one
        // palette color. The index wraps to 0 at the end of the palette.
        if (pairCount >= 2)
        {
            pairCount = 0;
            colorIndex++;
            if (colorIndex == GameManager.instance.colors.Count)
            {
                colorIndex = 0;
            }
        }
        return thisPlatform;
    }
}
