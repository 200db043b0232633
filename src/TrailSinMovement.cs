/*
 * Swings this object's x rotation as a sine of elapsed time. It also colours the knife, its aim
 * and its wire by where the knife stands against the edge of the remaining width. Start finds
 * KnifeControl and ShiftPlatforms by tag and resets the swing. Each moving frame, Update advances
 * time and, if frequency was changed from outside, calls CalcNewFreq to rebase the phase before
 * the angle is written. UpdateColorIndicators runs every moving frame but swaps materials only
 * when the colour zone changes.
 */
using UnityEngine;

public class TrailSinMovement : MonoBehaviour {
    [SerializeField] public float amplitude = 2f;
    [SerializeField] public float frequency = 0.5f;

    /// <summary>
    /// The frequency in use. frequency is the requested value, and Update compares the two each
    /// frame.
    /// </summary>
    private float _frequency;
    private float phase;

    private Transform trans;
    private GameObject knife;
    [SerializeField] GameObject knifeAim;
    [SerializeField] GameObject knifeWire;
    [SerializeField] Material red;
    [SerializeField] Material yellow;
    [SerializeField] Material green;

    private bool justWokeUp = false;
    private GameObject playSceneManager;
    ShiftPlatforms s_sp;
    KnifeControl s_kc;

    private float timeSinceStart;
    public bool allowMovement = false;
    public float colorDiff = 0;
    public bool knifegreen;
    /// <summary>
    /// 0 means no colour yet, 1 red, 2 yellow, 3 green. It keeps materials from being reassigned
    /// while the zone stays the same.
    /// </summary>
    private int colorIndex = 0;

    void Start()
    {
        knife = GameObject.FindGameObjectWithTag("Knife");
        s_kc = knife.GetComponent<KnifeControl>();

        playSceneManager = GameObject.FindGameObjectWithTag("PlaySceneManager");
        s_sp = playSceneManager.GetComponent<ShiftPlatforms>();
        trans = transform;

        StartMovement();
    }

    public void StartMovement()
    {
        ResetMovement();
    }

    public void ResetMovement()
    {
        // Update overwrites this angle on the next moving frame.
        trans.eulerAngles = new Vector3(-8.552f, trans.eulerAngles.y, trans.eulerAngles.z);
        allowMovement = true;
        justWokeUp = true;
        frequency = 0.85f;
        // With time starting at 1 and frequency 0.85, the first angle is sin(0.85)*2, about 1.5
        // degrees.
        timeSinceStart = 1;
        _frequency = frequency;
        phase = 0;
    }

    void Update()
    {
        if (allowMovement)
        {
            timeSinceStart += Time.deltaTime;

            if (frequency != _frequency)
            {
                CalcNewFreq();
            }

            Vector3 pos = trans.eulerAngles;
            // With amplitude 2 the angle stays within -2 to 2 degrees.
            pos.x = Mathf.Sin(timeSinceStart * _frequency + phase) * amplitude;

            UpdateColorIndicators();

            trans.eulerAngles = pos;
        }
    }

    public void CalcNewFreq()
    {
        // Rebases the phase so that t*newFrequency + phase matches the old angle modulo 2π, which
        // keeps the swing continuous. For t=2, old frequency 1, phase 0 and new frequency 0.5,
        // phase becomes 2-1 = 1, and 2*0.5+1 = 2.
        float phaseWithNewFreq = (timeSinceStart * _frequency + phase) % (Mathf.PI * 2);
        float oldPhase = (timeSinceStart * frequency) % (Mathf.PI * 2);

        phase = phaseWithNewFreq - oldPhase;
        _frequency = frequency;
    }

    public void InvertPhase()
    {
        // The new argument is π minus the old one, so the sine is the same at this instant but its
        // slope flips. The swing turns back from where it is.
        phase = Mathf.PI - (2 * _frequency * timeSinceStart) - phase;
    }

    public void UpdateColorIndicators()
    {
        // Room left between the knife and the far edge. A cut at 10, width 6 and knife at 14 give
        // 2. Below 0 is red, above 3.5 is yellow, and 0 to 3.5 inclusive is green.
        colorDiff = s_kc.previousCutPos + s_kc.widthLeft - s_kc.transform.position.x;

        if (colorIndex != 1 && colorDiff < 0)
        {
            colorIndex = 1;
            knifegreen = false;

            // A knife with children gets every renderer beneath it recoloured; a knife without
            // children must have its own MeshRenderer.
            if (knife.transform.childCount > 0)
            {
                foreach (MeshRenderer mesh in knife.GetComponentsInChildren<MeshRenderer>())
                {
                    mesh.sharedMaterial = red;
                }
            }
            else
                knife.GetComponent<MeshRenderer>().sharedMaterial = red;

            knifeAim.GetComponent<MeshRenderer>().sharedMaterial = red;
            knifeWire.GetComponent<MeshRenderer>().sharedMaterial = red;
        }

        else if (colorIndex != 2 && colorDiff > 3.5f)
        {
            colorIndex = 2;
            knifegreen = false;

            if (knife.transform.childCount > 0)
            {
                foreach (MeshRenderer mesh in knife.GetComponentsInChildren<MeshRenderer>())
                {
                    mesh.sharedMaterial = yellow;
                }
            }
            else
                knife.GetComponent<MeshRenderer>().sharedMaterial = yellow;

            knifeAim.GetComponent<MeshRenderer>().sharedMaterial = yellow;
            knifeWire.GetComponent<MeshRenderer>().sharedMaterial = yellow;
        }

        else if(colorIndex != 3 && colorDiff <= 3.5f && colorDiff >= 0f)
        {
            colorIndex = 3;
            // This is true only in the green zone.
            knifegreen = true;

            if (knife.transform.childCount > 0)
            {
                foreach (MeshRenderer mesh in knife.GetComponentsInChildren<MeshRenderer>())
                {
                    mesh.sharedMaterial = green;
                }
            }
            else
                knife.GetComponent<MeshRenderer>().sharedMaterial = green;

            knifeAim.GetComponent<MeshRenderer>().sharedMaterial = green;
            knifeWire.GetComponent<MeshRenderer>().sharedMaterial = green;
        }
    }
}
