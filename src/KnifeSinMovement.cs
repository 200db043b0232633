/*
 * Rocks this object's x rotation on a sine wave of time, scaled by amplitude, with a frequency
 * that can change while it runs. Start and ResetMovement restart the clock at 1 with frequency
 * 0.85. When the public frequency changes, Update calls CalcNewFreq, which shifts the phase so the
 * angle carries on without a jump.
 */
using UnityEngine;

public class KnifeSinMovement : MonoBehaviour {
    private float _frequency;
	public float amplitude = 2f;
	public float frequency = 0.5f;
	private float phase;
	private Transform trans;
	private GameObject knife;
	[SerializeField] private GameObject knifeAim = null;
    [SerializeField] private GameObject knifeWire = null;
    private bool justWokeUp;

    private float timeSinceStart;
	public bool allowMovement;

	void Start () {
        knife = GameObject.FindGameObjectWithTag("Knife");
        trans = transform;
        StartMovement();
	}

    public void StartMovement() {
        ResetMovement();
    }


    /// <summary>
    /// The first frame after this sets the angle to -8.552 instead of the sine value.
    /// </summary>
    public void ResetMovement() {
        allowMovement = true;
        justWokeUp = true;
        frequency = 0.85f;
        timeSinceStart = 1f;
        _frequency = frequency;
    }

	void Update () {
        if(allowMovement) {
            timeSinceStart += Time.deltaTime;
            if(frequency !=_frequency) {
                CalcNewFreq();
            }
            Vector3 roll = trans.eulerAngles;
            roll.x = Mathf.Sin(timeSinceStart * _frequency + phase) * amplitude;
            if(justWokeUp) {
                justWokeUp = false;
                roll.x = -8.552f;
            }
            trans.eulerAngles = roll;
        } 
    }  

    /// <summary>
    /// Solves for the phase so that timeSinceStart * frequency + phase equals the old argument
    /// modulo 2π, keeping the sine continuous at the moment of the switch.
    /// </summary>
    public void CalcNewFreq() {
        // Phase is matched on timeSinceStart, the clock Update uses.
        float oldPos = (timeSinceStart * _frequency + phase) % (Mathf.PI * 2f);
        float newPos = timeSinceStart * frequency % (Mathf.PI * 2f);
        phase = oldPos - newPos;
        _frequency = frequency;
    }
}
