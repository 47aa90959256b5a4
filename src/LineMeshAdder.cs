/*
 * Spawns its own MeshMaker at Awake and, for the first m_Timer seconds, feeds it one pair of
 * points per frame, m_Position1 and m_Position2 relative to this object's position, so the mesh
 * leaves a ribbon along the object's path. Other scripts can add points through AddPoint and
 * AddPoints, and destroying this object also schedules the spawned MeshMaker object for removal.
 */
using UnityEngine;

public class LineMeshAdder : MonoBehaviour {
    public GameObject  m_meshMakerPrefab;
    public MeshMaker   m_MeshMakerScript;
    private GameObject m_mmaker;
    private Transform  m_thistransform;
    public  Color      m_Tintcolor;

    public int   m_Counter            = 60;
    public float m_alphaDecrementer   = 0.85f;
    public float m_LineSize           = 1.0f;
    public bool  m_clockwise          = true;
    public Vector3 m_Position1        = new Vector3(-0.3f, 0.0f, 0.0f);
    public Vector3 m_Position2        = new Vector3( 0.3f, 0.0f, 0.0f);

    public float x_size        = 0.25f;
    public float x_startOffset = 0.0f;
    public float y_startOffset = 0.875f;
    public float y_size        = 0.125f;

    public float m_Timer = 1.0f;
    public float m_CurrentTimer = 0.0f;
    // Use this for initialization
    void Start () {
    }

    void Awake()
    {
        if (m_meshMakerPrefab != null)
        {
            // Instantiate runs MeshMaker's Awake, which sets a white tint, so the settings here
            // are copied afterwards and override it; if no prefab is set, m_MeshMakerScript keeps
            // whatever the inspector gave it.
            m_mmaker = Instantiate(m_meshMakerPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            m_MeshMakerScript = m_mmaker.GetComponent<MeshMaker>();
            m_MeshMakerScript.m_Counter = m_Counter;
            m_MeshMakerScript.m_alphaDecrementer = m_alphaDecrementer;
            m_MeshMakerScript.m_LineSize = m_LineSize;
            m_MeshMakerScript.m_Tintcolor = m_Tintcolor;
            m_MeshMakerScript.m_clockwise = m_clockwise;
            m_MeshMakerScript.x_size = x_size;
            m_MeshMakerScript.x_startOffset = x_startOffset;
            m_MeshMakerScript.y_size = y_size;
            m_MeshMakerScript.y_startOffset = y_startOffset;
        }
        
        m_thistransform = transform;
    }

    public void SetAlpha(float alpha)
    {
        m_MeshMakerScript.m_alphaDecrementer = alpha;
    }

    void Update()
    {
        // The timer is in seconds: with m_Timer 1 points are added for about one second of frames,
        // then the ribbon stops growing and fades.
        if (m_CurrentTimer <= m_Timer)
        {
            m_MeshMakerScript.AddPoints(transform.position + m_Position1, transform.position + m_Position2 );
            m_CurrentTimer += Time.deltaTime;
        }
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
