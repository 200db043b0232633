/*
 * Drives the knife's cutting loop. Input speeds up the swing of the parent TrailSinMovement. When
 * the knife's trigger meets a collider tagged "CANDY!!!", it measures the cut from previousCutPos
 * and judges it as an overshoot, a short cut or a perfect cut, then updates widthLeft, the wall,
 * the slices and the platforms to match. It shares state with the PlaySceneManager and
 * ShiftPlatforms components found in Awake, and with GameManager for missions, records and knife
 * unlocks. The cutting flag gates hits: a hit clears it, and Update sets it again on input or once
 * the knife passes the current ideal line. Accepted cuts move currPlatformIdx on through
 * SetNextTarget, which also scores.
 */
using UnityEngine;
using App;
using MoreMountains.NiceVibrations;

public class KnifeControl : MonoBehaviour {
    /// <summary>
    /// InstantiateSlice alternates between this prefab and sliceObj90 through sliceFlipped, so
    /// consecutive kept slices switch prefab.
    /// </summary>
    [SerializeField] private GameObject sliceObj270 = null;
    [SerializeField] private GameObject sliceObj90 = null;
    /// <summary>
    /// Prefab for the slice shown after an overshoot; that copy goes into tempSliceInstance, not
    /// into slices, and is linked to no base.
    /// </summary>
    [SerializeField] private GameObject slice = null;
    [SerializeField] private GameObject wallForSlice = null;
    /// <summary>
    /// World x where the next cut starts; it begins at 20 and moves on by each accepted cutLength,
    /// so a cut's length is the knife's x minus this value.
    /// </summary>
    public float previousCutPos;
    public GameObject currentPlatform;

    /// <summary>
    /// Index into platforms of the base being cut; Start sets it to 4 and SetNextTarget raises it
    /// by one per accepted cut, so platforms must hold more entries than this index.
    /// </summary>
    public int currPlatformIdx;

    [System.NonSerialized]
    public ShiftPlatforms s_sp;

    [SerializeField] float knifeSpeedUpMult = 3f;
    /// <summary>
    /// Set when input speeds up the swing and cleared on a hit, so a second press before the hit
    /// cannot multiply the frequency again.
    /// </summary>
    public bool addedSpeed;
    public bool cutting;
    /// <summary>
    /// Ideal length of the next cut: short cuts lower it to their own length, no less than 1.5, and
    /// a run of perfect cuts raises it by 7% at a time, no more than 10.
    /// </summary>
    public float widthLeft;
    public float cutLength;
    public bool sliceFlipped;
    #pragma warning disable
    public GameObject tempSliceInstance;
    #pragma warning restore
    public float previousCutLength;
    /// <summary>
    /// Set only by an overshoot: the excess past the ideal line, and how far the wall is pushed
    /// (the cut length plus 0.5).
    /// </summary>
    public float mistakeLength;
    public float moveWallBy;
    public bool allowInput;
    public int score;
    public int maxScore;
    /// <summary>
    /// Counts consecutive perfect cuts with no cap, unlike s_psm.perfectCutCount, which is held at
    /// 5.
    /// </summary>
    private int perfectCounter;
    /// <summary>
    /// Mission progress for this run; they are zeroed in Start and again when a mission completes.
    /// </summary>
    private int missionGameScoreCount;
    private int missionSizeUpCount;
    private int missionPerfectCount;
    [SerializeField] float percAllowErr = 0f;
    [System.NonSerialized]
    public System.Collections.Generic.List<GameObject> slices = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<GameObject> platforms = new System.Collections.Generic.List<GameObject>();
    private GameObject playSceneManager;
    private PlaySceneManager s_psm;

    /// <summary>
    /// Both managers must be on the object tagged PlaySceneManager; if no object has that tag, the
    /// GetComponent calls fail with a null reference.
    /// </summary>
    void Awake () {
        playSceneManager = GameObject.FindGameObjectWithTag("PlaySceneManager");
        s_psm = playSceneManager.GetComponent<PlaySceneManager>();
        s_sp = playSceneManager.GetComponent<ShiftPlatforms>();
    }

    /// <summary>
    /// The collider stays off for 0.4 s and input for 1.5 s, so contacts and presses right after
    /// start are ignored; cutting starts true so the first candy contact counts.
    /// </summary>
    void Start () {
        currPlatformIdx = 4;
        GetComponent<BoxCollider>().enabled = false;
        Invoke("EnableCollider", 0.4f);
        previousCutPos = 20f;
        widthLeft = 10f;
        allowInput = false;
        cutting = true;
        missionGameScoreCount = 0;
        missionSizeUpCount = 0;
        missionPerfectCount = 0;
        Invoke("SetAllowInput", 1.5f);
        Debug.Log("sliceFlipped: "+ sliceFlipped);
    }

    void SetAllowInput() {
        allowInput = true;
    }

    void EnableCollider() {
        GetComponent<BoxCollider>().enabled = true;
    }

    void Update () {
        // Picks up the current platform lazily, on the first frame after platforms has been
        // filled, and has ShiftPlatforms set its next max cut line.
        if(!currentPlatform && platforms.Count > 0) {
            currentPlatform = platforms[currPlatformIdx];
            s_sp.SetNextMaxCutLinePos();
        } 
        if(allowInput) {
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space)) {
				// Presses over UI are skipped, as is any press while the swing is already sped up.
				if (!addedSpeed && !AppHelper.IsPointerOverUIObject() ) {
                    s_psm.PlayAudio(s_psm.sliceSfx);
                    transform.parent.GetComponent<TrailSinMovement>().frequency *= knifeSpeedUpMult;
                    addedSpeed = true;
                    cutting = true;
                    if (GameManager.instance.vibrationOn && transform.parent.GetComponent<TrailSinMovement>().knifegreen == true) {
                        MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact,false);
                    }
                }
            }
        }  

        // After a hit, cutting stays off until the knife's x passes previousCutPos + widthLeft;
        // with 20 and 10 it turns back on past x = 30.
        if(!cutting) {
            if(transform.position.x - (previousCutPos + widthLeft) > 0f) {
                cutting = true;
            }
        }
	}

    /// <summary>
    /// True only when the cut lands short of the ideal line by more than 0 and at most 1.3: with
    /// the line at 30, a cut at 29 passes and one at 28.5 fails. Exactly 30 gives 0 and also fails,
    /// so it is handled as a short cut that leaves widthLeft unchanged.
    /// </summary>
    bool WithinErrorRange(float _maxCutLineXPos, float _cutPos) {
        var  dif = _maxCutLineXPos - _cutPos;
        return (dif > 0f && dif <= 1.3f) ? true : false;
    }

    /// <summary>
    /// Judges one cut, and is ignored while a rewind is in progress or when cutting is off.
    /// </summary>
    void OnTriggerEnter (Collider other) {
        if (cutting && !s_psm.inRewind && other.CompareTag("CANDY!!!")) {
            cutting = false;
            // Puts the swing back to its base frequency and allows the next speed-up.
            transform.parent.GetComponent<TrailSinMovement>().frequency = 0.85f;
            addedSpeed = false;
            cutLength = transform.position.x - previousCutPos;
            bool belowMaxLine = WithinErrorRange(previousCutPos + widthLeft, transform.position.x);
            transform.parent.GetComponent<TrailSinMovement>().UpdateColorIndicators();
            // Overshoot: the temporary slice is shown, the wall is pushed past it, and both
            // perfect streaks are cleared. One rewind is offered if none has been used yet and a
            // rewarded ad is ready; otherwise it is skipped. The early return means no kept slice,
            // no next target and no score.
            if(cutLength > widthLeft) {
                mistakeLength = cutLength - widthLeft;
                InstantiateTempSlice(previousCutPos, transform.position.x, cutLength, s_psm.perfectCutCount, platforms[currPlatformIdx]);
                moveWallBy = (cutLength + 0.5f);
                #pragma warning disable
                Vector3 newPos = new Vector3(s_psm.currentWallForSlice.transform.position.x + moveWallBy, s_psm.currentWallForSlice.transform.position.y, s_psm.currentWallForSlice.transform.position.z);
                #pragma warning restore
                s_psm.currentWallForSlice.transform.position = newPos;
                perfectCounter = 0;
                s_psm.perfectCutCount = 0;
                s_psm.youMissedTheLine.SetActive(true);
                s_psm.cutLine.SetActive(false);
                s_psm.cutLineMax.GetComponent<Flash>().StartFlash();
                if (s_psm.rewindCount < 1 && GameManager.instance.GetComponent<AdsManager>().IsRewardedAdAvailable()) {
                    s_psm.ShowRewind();
                } else {
                    s_psm.SkipRewind();
                }
                return;
            } else if(belowMaxLine == false) {
                cutLength = (cutLength < 1.5f) ? 1.5f : cutLength;
                s_sp.ShiftAllPlatforms(widthLeft, cutLength);
                s_psm.PlayAudio(s_psm.decresePlatform);
                s_psm.perfectCutCount = 0;
                perfectCounter = 0;
                widthLeft = cutLength;
                if(GameManager.instance.PerfectTargetMissionAvailable() && GameManager.instance.missionPerfectCompleted == 0) {
                    missionPerfectCount = 0;
                }
            } else {
                s_psm.perfectCutCount++;
                perfectCounter++;
                if(perfectCounter > GameManager.instance.bestPerfectsInARow) {
                    GameManager.instance.SetBestPerfectsInARow(perfectCounter);
                }
                if(perfectCounter == 10) {
                    GameManager.instance.AddKnife("6");
                }

                if(perfectCounter == 25) {
                    GameManager.instance.AddKnife("14");
                }
                // Held at 5 so that it indexes perfectSfx at 0 to 4. Because every later perfect
                // brings it back to 5, the size-up below fires on the fifth perfect in a row and
                // on each one after it.
                if(s_psm.perfectCutCount > 5) {
                    s_psm.perfectCutCount= 5;
                }
                if(GameManager.instance.PerfectTargetMissionAvailable() && GameManager.instance.missionPerfectCompleted == 0) {
                    missionPerfectCount++;
                    if(missionPerfectCount >= GameManager.instance.missionPerfectTarget) {
                        missionPerfectCount = 0;
                        PlaySceneManager.instance.SetMissionText("Hit " + GameManager.instance.missionPerfectTarget + " perfect targets. Mission completed!");
                        GameManager.instance.SetPerfectTargetMissionCompleted();
                    }    
                }
                
                s_psm.ShowPerfectText();
                s_psm.PlayAudio(s_psm.perfectSfx[s_psm.perfectCutCount - 1]);
                if(s_psm.perfectCutCount == 5) {
                    float tempWidthLeft = widthLeft;
                    // A width of 8 grows to 8.56; 9.5 would give 10.165 and is capped at 10. The
                    // size-up sound, text, mission and counters run only if the width was below 10
                    // beforehand.
                    widthLeft = widthLeft + widthLeft * 0.07f;
                    widthLeft = (widthLeft > 10f) ? 10f : widthLeft;
                    s_sp.ShiftAllPlatforms(tempWidthLeft, widthLeft);
                    if(tempWidthLeft < 10f) {
                        s_psm.PlayAudio(s_psm.increasePlatform);
                        s_psm.ShowSizeUpText();
                        if (GameManager.instance.SizeUpMissionAvailable()) {
                            missionSizeUpCount++;
                            if(missionSizeUpCount >= GameManager.instance.missionSizeUpTarget && GameManager.instance.missionSizeUpCompleted == 0) {
                                missionSizeUpCount = 0;
                                PlaySceneManager.instance.SetMissionText("Get " + GameManager.instance.missionSizeUpTarget + " size ups. Mission completed!");
                                GameManager.instance.SetSizeUpMissionCompleted();
                            }
                        }
                        GameManager.instance.IncreaseSizeUpCounter();
                        if(GameManager.instance.sizeUpCount == 300) {
                            GameManager.instance.AddKnife("12");
                        }   
                        if(GameManager.instance.sizeUpCount == 600) {
                            GameManager.instance.AddKnife("18");
                        }    
                    }
                }
                // A perfect cut is credited as the full ideal width, so the slice and the wall
                // line up with the line rather than with the knife's real position.
                cutLength = widthLeft;
            }
            // Shared by short and perfect cuts: the slice spans the credited cutLength from
            // previousCutPos, and the wall moves the same distance.
            InstantiateSlice(previousCutPos, transform.position.x, cutLength, s_psm.perfectCutCount, platforms[currPlatformIdx]);
            #pragma warning disable
            Vector3 newPos2 = new Vector3(s_psm.currentWallForSlice.transform.position.x + cutLength, s_psm.currentWallForSlice.transform.position.y, s_psm.currentWallForSlice.transform.position.z);
            #pragma warning restore
            s_psm.currentWallForSlice.transform.position = newPos2;
            // The next start is where the wall now stands: the ideal line after a perfect cut, which
            // hides the small shortfall, and at least 1.5 on after a short one.
            previousCutPos = previousCutPos + cutLength;    
            SetNextTarget();
            // After the move to the next target, a new platform is spawned and PlatformControl's x
            // moves on by the new widthLeft.
            PlatformControl.instance.SpawnNewPlatform();
            PlatformControl.instance.currPlatformXPos = PlatformControl.instance.currPlatformXPos + widthLeft;
            s_sp.ShiftAllPlatforms(widthLeft, widthLeft);
        }
    }


    /// <summary>
    /// Moves to the next base in platforms and scores one point. A currScore of 60 or 120 unlocks a
    /// knife, every tenth point adds one diamond (two when noads is 1), and the camera speed
    /// follows the score. The text shows the running diamond total after a "+".
    /// </summary>
    public void SetNextTarget() {
        currPlatformIdx++;
        currentPlatform = platforms[currPlatformIdx];
        s_sp.SetNextMaxCutLinePos();
        s_psm.currScore++;
        if(s_psm.currScore == 60) {
            GameManager.instance.AddKnife("2");
        }
        if(s_psm.currScore == 120) {
            GameManager.instance.AddKnife("10");
        }
        if(GameManager.instance.GameScoreCountMissionAvailable() && GameManager.instance.missionGameScoreCompleted == 0) {
            missionGameScoreCount++;
            if(missionGameScoreCount >= GameManager.instance.missionGameScoreTarget) {
                missionGameScoreCount = 0;
                PlaySceneManager.instance.SetMissionText("Collected " + GameManager.instance.missionGameScoreTarget + " points. Mission completed!");
                GameManager.instance.SetGameScoreCountMissionCompleted();
            }    
        }
        
	    if(s_psm.currScore % 10 == 0) {
            s_psm.diamonds = (GameManager.instance.noads == 1) ? s_psm.diamonds + 2 : s_psm.diamonds + 1;
            s_psm.IncreaseDiamondsText("+" + s_psm.diamonds);
        }    
        Camera.main.GetComponent<CameraMovement>().SetSpeed(s_psm.currScore);
    }


    /// <summary>
    /// Alternates the two slice prefabs, sets the slice's z scale to the cut length and centres it
    /// on the cut at x = start + length/2 + 0.03, so a cut from 20 with length 8 sits at 24.03. The
    /// slice is kept in slices and linked to its base, whose color becomes the background.
    /// </summary>
    void InstantiateSlice (float _startPos, float _endPos, float _length, int perfectCutCount, GameObject linkedBase) {   
        GameObject slice;
        if(sliceFlipped) {
            slice = Instantiate(sliceObj270) as GameObject;
            sliceFlipped = false;   
        } else {
            slice = Instantiate(sliceObj90) as GameObject;
            sliceFlipped = true;
        }
        slice.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = s_psm.sliceMaterial;
        slices.Add(slice);
        slice.transform.localScale = new Vector3(slice.transform.localScale.x, slice.transform.localScale.y, _length);
        slice.transform.position = new Vector3(_startPos - _length/2f + _length + 0.03f, 3.6f, -0.49f);
        slice.GetComponentInChildren<CutSliceControl>().SetPerfectCut(perfectCutCount);
        linkedBase.GetComponent<Base>().linkedCutSlice = slice;
        PlaySceneManager.instance.ChangeBgColor(linkedBase.GetComponent<Base>().color);
    }

    /// <summary>
    /// Places the slice prefab the same way as InstantiateSlice does, for an overshoot; this copy
    /// is not added to slices and not linked to a base.
    /// </summary>
    void InstantiateTempSlice (float _startPos, float _endPos, float _length, int perfectCutCount, GameObject linkedBase) {   
        tempSliceInstance =  Instantiate(slice) as GameObject;
        tempSliceInstance.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = s_psm.sliceMaterial;
        tempSliceInstance.transform.localScale = new Vector3(tempSliceInstance.transform.localScale.x, tempSliceInstance.transform.localScale.y, _length);
        tempSliceInstance.transform.position = new Vector3(_startPos - _length/2f + _length + 0.03f, 3.6f, -0.49f);
    }
}
