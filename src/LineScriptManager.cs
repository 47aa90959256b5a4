/*
 * Moves this object along the polyline in m_Positions, one segment per m_Division frames, adding a
 * fixed per-frame step (the segment divided by m_Division) to its position, so its speed depends
 * on frame rate. After the last segment it schedules itself and its children for removal after 1.5
 * seconds. The setters pass line size, fade rate, tint and texture region on to the
 * Slash_LocationScript on m_sls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LineScriptManager : MonoBehaviour {
    int        m_PositionIndex = 0;
    int        m_VelocityStage = 0;
    public int m_Division      = 10;
    public GameObject m_sls;

    public float m_SetLineSize = 1.0f;

    public List<Vector3> m_Positions = new List<Vector3>();
    public List<Vector3> m_Velocity  = new List<Vector3>();

    bool m_IsAtEnd = false;

    // Use this for initialization
    void Start()
    {
        
    }
	
    // Update is called once per frame
    void Update()
    {
        // With no positions the end flag is set at once and the removal branch below is never
        // reached.
        if (m_PositionIndex >= m_Positions.Count)
            m_IsAtEnd = true;
        
        if(m_IsAtEnd == false)
        {
            // N points give N-1 steps. Example: 3 points with division 4 add step 0 for frames
            // 1-4, step 1 for frames 5-8, and frame 9 lands here.
            if (m_PositionIndex >= m_Velocity.Count)
            {
                m_IsAtEnd = true;
                Destroy(gameObject, 1.5f);
                foreach(Transform child in transform)
                {
                    Destroy(child.gameObject, 1.5f);
                }
                return;
            }
            else
            {
                transform.position += m_Velocity[m_PositionIndex];
                if (m_VelocityStage == m_Division-1)
                {
                    m_PositionIndex++;
                    m_VelocityStage = 0;
                }
                else
                {
                    m_VelocityStage++;
                }
            }
        }
    }

    public void SetDivision(int division)
    {
        // Zero is ignored to avoid dividing by it; otherwise every step is rebuilt from the stored
        // points.
        if (division != 0)
        {
            m_Division = division;
            float UpdateValue = 1.0f / m_Division;
            m_Velocity.Clear();
            for (int i = 1; i < m_Positions.Count; ++i)
            {
                Vector3 newVelocity = (m_Positions[i] - m_Positions[i - 1]) * UpdateValue;
                m_Velocity.Add(newVelocity);
            }
        }
    }

    public void AddPoint(Vector3 newPos)
    {
        // Uses the current m_Division, so points added before SetDivision get steps that it later
        // replaces.
        float UpdateValue = 1.0f / m_Division;
        m_Positions.Add(newPos);
        if (m_Positions.Count > 1)
        {
            Vector3 newVelocity = (newPos - m_Positions[m_Positions.Count - 2]) * UpdateValue;
            m_Velocity.Add(newVelocity);
        }
    }

    public void SetLineSize(float size)
    {
        m_sls.GetComponent<Slash_LocationScript>().m_LineSize = size;
    }

    public void SetTextureOffsets(float xloc, float xsize, float yloc, float ysize)
    {
        Slash_LocationScript sls = m_sls.GetComponent<Slash_LocationScript>();

        sls.m_MeshMakerScript.x_startOffset = xloc;
        sls.m_MeshMakerScript.x_size        = xsize;
        sls.m_MeshMakerScript.y_startOffset = yloc;
        sls.m_MeshMakerScript.y_size        = ysize;
    }

    public void SetAlphaDec(float alpha)
    {
        m_sls.GetComponent<Slash_LocationScript>().SetAlpha(alpha);
    }

    public void SetColor(Vector4 newcolor)
    {
        m_sls.GetComponent<Slash_LocationScript>().m_Tintcolor = new Color(newcolor[0], newcolor[1], newcolor[2], newcolor[3]);
    }

}
