using UnityEngine;

/// <summary>
/// Spins about local Y at rotatespeed degrees per second and moves by m_Velocity each frame.
/// </summary>
public class RotationScript_Shield : MonoBehaviour {
    public Vector3 m_Velocity = new Vector3(0, 0, 0);
    public float rotatespeed = 6.0f;

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        gameObject.transform.RotateAroundLocal(new Vector3(0, 1, 0), rotatespeed * Time.deltaTime);
        // The position step is per frame, not per second.
        gameObject.transform.position += m_Velocity;
    }
}
