/*
 * Spawns its own MeshMaker at Awake and every frame feeds it a vertical pair of points m_LineSize
 * above and below this object's position, so a moving object leaves a ribbon trail;
 * LineScriptManager reaches it through m_sls to set size, fade and texture region. Destroying this
 * object also schedules the MeshMaker object for removal after 0.1 seconds.
 */
using UnityEngine;

public class Slash_LocationScript : MonoBehaviour {
    public GameObject m_meshMakerPrefab;
    public MeshMaker   m_MeshMakerScript;
    private GameObject m_mmaker;
    private Transform  m_thistransform;
    public  Color      m_Tintcolor;

    public int   m_Counter            = 60;
    public float m_alphaDecrementer   = 0.85f;
    public float m_LineSize           = 1.0f;
    public bool  m_clockwise          = true;

	// Use this for initialization
	void Start () {
	}

	void Awake () {
        if (m_meshMakerPrefab != null)
        {
            // Settings are copied after Instantiate so they override the white tint that
            // MeshMaker's Awake sets.
            m_mmaker = Instantiate(m_meshMakerPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            m_MeshMakerScript = m_mmaker.GetComponent<MeshMaker>();
            m_MeshMakerScript.m_Counter = m_Counter;
            m_MeshMakerScript.m_alphaDecrementer = m_alphaDecrementer;
            m_MeshMakerScript.m_LineSize = m_LineSize;
            m_MeshMakerScript.m_Tintcolor = m_Tintcolor;
            m_MeshMakerScript.m_clockwise = m_clockwise;
        }
        
        m_thistransform = transform;
	}

    public void SetAlpha(float alpha)
    {
        m_MeshMakerScript.m_alphaDecrementer = alpha;
    }

    void Update()
    {
        // At (2,0,0) with size 1 the pair is (2,1,0) and (2,-1,0); while the object stands still,
        // MeshMaker skips the repeats.
        Vector3 offset = new Vector3(0.0f, m_LineSize, 0.0f);
		m_MeshMakerScript.AddPoints(transform.position + offset, transform.position - offset );
    }

    public void AddPoint(Vector3 offset)
    {
        m_MeshMakerScript.AddPoint(transform.position + offset);
    }

    public void AddPoints(Vector3 origin, Vector3 offset)
    {
        m_MeshMakerScript.AddPoints(origin , transform.position + offset);
    }
    public void DestroySelf(float time)
    {
        Destroy(m_mmaker, time);
        Destroy(gameObject, time);
    }

    public void OnDestroy()
    {
        DestroySelf(0.1f);
    }
}
