using UnityEngine;

public class GenericFX : MonoBehaviour 
{
    public float m_DestroyTimer = 1.5f;

	// Use this for initialization
	void Start () 
    {
	
	}
	
    void Awake() 
    {
        // The timer is read in Awake, so it must be set on the prefab; changing it after spawning
        // has no effect.
        Destroy(gameObject, m_DestroyTimer);
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject, m_DestroyTimer);
        }
	}

	// Update is called once per frame
	void Update () 
    {
		
	}
}
