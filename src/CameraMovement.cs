using UnityEngine;

/// <summary>
/// Carries the main camera along +x, and with it the knife's trail that rides on it. The speed rises
/// with the score up to maxSpeed.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public float speed = 0.4f;
    public float speedPerPoint = 0.001f;
    public float maxSpeed = 0.45f;

    private float startSpeed;
    private bool moving = true;

    void Awake()
    {
        startSpeed = speed;
    }

    void Update()
    {
        if (moving)
        {
            transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
        }
    }

    public void SetSpeed(int score)
    {
        speed = Mathf.Min(startSpeed + score * speedPerPoint, maxSpeed);
    }

    /// <summary>
    /// Halts the travel and the knife's swing; SkipRewind and UseRewind let the swing go on again.
    /// </summary>
    public void StopCamera()
    {
        moving = false;
        GetComponentInChildren<TrailSinMovement>().allowMovement = false;
    }

    public void ResumeCamera()
    {
        moving = true;
    }

    public void RewindCamera(float distance)
    {
        transform.position = new Vector3(transform.position.x - distance, transform.position.y, transform.position.z);
    }
}
