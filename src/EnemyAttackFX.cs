/*
 * Draws a three-line claw mark: SpawnFX moves this object to the given point, spawns three lines
 * from m_LineSpawner, each moved by its LineScriptManager from a start to an end corner, and
 * schedules this object and its current children for removal after 1.5 seconds.
 */
using UnityEngine;

public class EnemyAttackFX : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public GameObject m_LineSpawner;
    public float      m_SlashSize = 1.0f;
    public float      m_Thickness = 1.0f;
    void Awake()
    {
    }

    public void SpawnFX(Vector3 m_Offset)
    {
        transform.position = m_Offset;
        SpawnClaw(new Vector3(m_SlashSize,  m_SlashSize, 0.0f), new Vector3(-m_SlashSize, -m_SlashSize, 0.0f), 4, m_Thickness);

        // second claw.
        float m_FactorScale = m_SlashSize * 0.6f;
        // With m_SlashSize 1 this line runs from (0.4,1) to (-1,-0.4); after the sign flip the
        // next runs from (1,0.4) to (-0.4,-1), parallels either side of the main diagonal.
        SpawnClaw(new Vector3(m_SlashSize - m_FactorScale,   m_SlashSize,                    0.0f), new Vector3(-m_SlashSize, -m_SlashSize +m_FactorScale, 0.0f), 4, m_Thickness*0.6f);
        m_FactorScale = -m_FactorScale;
        SpawnClaw(new Vector3(m_SlashSize,   m_SlashSize + m_FactorScale,    0.0f), new Vector3(-m_SlashSize - m_FactorScale, -m_SlashSize, 0.0f), 4, m_Thickness*0.6f);
	
	    Destroy(gameObject, 1.5f);
	    foreach(Transform child in transform)
	    {
	        Destroy(child.gameObject, 1.5f);
	    }
    }

    private void SpawnClaw(Vector3 startLoc, Vector3 endLoc, int division, float size)
    {
        Vector3    vectorpos = transform.position;
        GameObject slashobj  = Instantiate(m_LineSpawner, vectorpos+startLoc, Quaternion.identity) as GameObject;
        LineScriptManager slashscript = slashobj.GetComponent<LineScriptManager>();
        slashscript.AddPoint(startLoc+vectorpos);
        slashscript.AddPoint(endLoc+vectorpos);
        // Called after both points so the steps are recomputed for a division of 4, replacing
        // those AddPoint derived from the default division.
        slashscript.SetDivision(division);
        slashscript.SetLineSize(size);
        slashscript.SetAlphaDec(0.005f);
        slashscript.SetTextureOffsets(0.25f, 0.25f, 0.75f, 0.25f);
    }    
    // Update is called once per frame
	void Update ()
	{   

	}
}
