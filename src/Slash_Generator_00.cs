using UnityEngine;

/// <summary>
/// Removes this object and its children after m_DeathTimer seconds.
/// </summary>
public class Slash_Generator_00 : MonoBehaviour 
{
    public float m_DeathTimer = 1.0f;
	// Use this for initialization
	void Start () 
    {
        
	}

    void Awake() 
    {
        // The timer is read in Awake, so only the prefab value counts.
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject, m_DeathTimer);
        }


        Destroy(gameObject, m_DeathTimer);
		
	}

	// Update is called once per frame
	void Update () 
    {
		
	}
}
