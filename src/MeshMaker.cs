/*
 * Builds a ribbon from pairs of points: each accepted pair appends two vertices, and from the
 * second pair on AddVectors adds a quad of two triangles joining it to the previous pair. Each
 * Update, UpdateVectors lowers every vertex alpha by m_alphaDecrementer (per frame, not per
 * second), drops faded vertices from the front, spreads the texture region along the strip and
 * submits it to DynamicMeshRenderer.Instance, which must exist in the scene and draws all strips
 * together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MeshMaker : MonoBehaviour {
    List<Vector3>   m_Verts;
    List<Vector3>   m_Norms;
    List<Vector2>   m_UVs;
    List<Vector3>   m_VertPerpendicular;
    List<float>     m_Scale;
    List<Color>     m_Color;
    List<Vector3>   m_AdjustedVerts;
    List<int>       m_Tris;

    public int   m_Counter            = 60;
    public float m_alphaDecrementer   = 0.85f;
    public float m_LineSize           = 1.0f;
    public bool  m_clockwise          = true;

    public float x_startOffset        = 0.0f;
    public float x_size               = 0.25f;
    public float y_startOffset        = 0.875f;
    public float y_size               = 0.125f;

    /// <summary>
    /// Last point accepted; it starts at the zero vector, so a first point within 0.01 of the
    /// origin is skipped.
    /// </summary>
    Vector3 m_PreviousVector;
    Vector3 m_CurrentPerpVector;
    public Color m_Tintcolor;
    public bool m_activeOnce = false;

    void Awake()
    {
        m_Verts = new List<Vector3>();
        m_Norms = new List<Vector3>();
        m_UVs   = new List<Vector2>();
        m_VertPerpendicular = new List<Vector3>();
        m_AdjustedVerts = new List<Vector3>();
        m_Scale = new List<float>();
        m_Tris  = new List<int>();
        m_Color = new List<Color>();

        m_Tintcolor = new Color(1, 1, 1, 1);
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        UpdateVectors();
	}

    public void AddPoint(Vector3 middle)
    {
        // in Unity, distance is inaccurate, so ensure that there IS a real distance between
        // the endpoints. Otherwise you get NaN errors from the normalization.
        if (m_PreviousVector != middle && Vector3.Distance(middle, m_PreviousVector) > 1e-2)
        {
            int vertcount = m_Verts.Count;
            // The direction is only measured from the second point on; the first point reuses the
            // current perpendicular, which is zero at the start, so its two vertices coincide.
            if (vertcount >= 2)
            {
                Vector3 upvec;
                upvec       = new Vector3();
                upvec       = (middle - m_PreviousVector);
                upvec.Normalize();

                // Turns the direction 90 degrees in the XY plane: moving along +x, (1,0,0) gives
                // (0,1,0), so the edges sit above and below the point.
                m_CurrentPerpVector = new Vector3(-upvec.y, upvec.x, upvec.z);
            }

            m_PreviousVector = middle;
            // The edges lie the line size to each side of the point.
            AddVectors(middle + m_CurrentPerpVector * m_LineSize, middle - m_CurrentPerpVector * m_LineSize);
        }
    }

    public void AddPoints(Vector3 origin, Vector3 endPoint)
    {
        // in Unity, distance is inaccurate, so ensure that there IS a real distance between
        // the endpoints. Otherwise you get NaN errors from the normalization.
        if (m_PreviousVector != endPoint && Vector3.Distance(endPoint, m_PreviousVector) > 1e-2f)
        {
            // The test above checks only the end point, so a pair is skipped until the end point
            // moves more than 0.01; the perpendicular computed below is stored, but the two points
            // are used as given.
            int vertcount = m_Verts.Count;
            if (vertcount >= 2)
            {
                Vector3 upvec;
                upvec       = new Vector3();
                upvec       = (endPoint - m_PreviousVector);
                upvec.Normalize();
                
                m_CurrentPerpVector = new Vector3(-upvec.y, upvec.x, upvec.z);
            }
            
            m_PreviousVector = endPoint;
            AddVectors(origin, endPoint);
        }
    }

    public void UpdateVectors()
    {
        int vertcount = m_Scale.Count-m_Counter;
        int colorcount = m_Color.Count;
        int specialcount = 0;
        // Every vertex loses the same alpha each frame and new ones arrive with the tint alpha, so
        // while that alpha stays fixed the faded ones are the oldest, at the front of the lists.
        // Pairs fade together, so the count is even.
        for (int i = 0; i < colorcount; ++i)
        {
            if (m_Color[i].a <= 0.3f) {
                specialcount++;
            }
        }
        vertcount = specialcount;

        if (vertcount > 0)
        {
            // Per-pair lists lose half the count, per-vertex lists all of it.
            m_Scale.RemoveRange(0, vertcount / 2);
            m_Color.RemoveRange(0, vertcount);
            m_VertPerpendicular.RemoveRange(0, vertcount / 2);
            m_AdjustedVerts.RemoveRange(0, vertcount);
            m_Verts.RemoveRange(0, vertcount);
            m_UVs.RemoveRange(0, vertcount);
            m_Norms.RemoveRange(0, vertcount);
            // Whole quads are removed from the end of the triangle list, all of it once fewer
            // than two pairs are left.
            m_Tris.RemoveRange(Math.Max(0, m_Tris.Count - vertcount*3), Math.Min(vertcount*3, m_Tris.Count));

        }

        int vert_nums = m_Verts.Count;
        // Divides the texture width by the gaps between pairs: x_size 0.25 over 5 pairs gives
        // steps of 0.0625. It is only used with at least two pairs, where the divisor is nonzero.
        float texturecood_x_offset = x_size / (m_Scale.Count-1);
        float texturecood_x_start   = x_startOffset;

        colorcount = m_Color.Count;
        // Every vertex takes the tint colour while its alpha drops by the decrementer each frame.
        for (int i = 0; i < colorcount; ++i) m_Color[i] = new Color(m_Tintcolor.r, m_Tintcolor.g, m_Tintcolor.b, m_Color[i].a - m_alphaDecrementer);

        if(vert_nums >= 1)
        {
            if(vert_nums >= 4)
            {
                // adjust the mesh's vectors accordingly.
                for (int i = 0; i < vert_nums; i += 2)
                {
                    int scaleindex = i / 2;
                    m_AdjustedVerts[i]     = m_Verts[i];
                    m_AdjustedVerts[i + 1] = m_Verts[i + 1];
                    m_UVs[i]               = new Vector2(texturecood_x_start,  y_startOffset + y_size);
                    m_UVs[i+1]             = new Vector2(texturecood_x_start,  y_startOffset);
                    texturecood_x_start    += texturecood_x_offset;
                }
                // Submits a strip only once it has at least one quad; the renderer copies the
                // elements into its own lists, so these lists can keep changing.
                DynamicMeshRenderer.Instance.AddMeshInfo(ref m_AdjustedVerts, ref m_Norms, ref m_UVs, ref m_Color, ref m_Tris);
            }
        }
        else
        {
            // Reached when every vertex has faded out; the object only destroys itself if
            // m_activeOnce has been set.
            if (m_activeOnce)
            {
                Destroy(gameObject);
            }
        }
    }

    public void AddVectors(Vector3 upper, Vector3 lower)
    {
        m_Verts.Add(lower);
        m_Verts.Add(upper);

        m_Norms.Add(new Vector3(0, 1, 1));
        m_Norms.Add(new Vector3(0, 1, 1));

        m_UVs.Add(new Vector2(0, 0));
        m_UVs.Add(new Vector2(0, 0));

        m_VertPerpendicular.Add(m_CurrentPerpVector);
        m_Scale.Add(m_LineSize);
        m_AdjustedVerts.Add(new Vector3(0, 0, 0));
        m_AdjustedVerts.Add(new Vector3(0, 0, 0));

        m_Color.Add(m_Tintcolor);
        m_Color.Add(m_Tintcolor);

        int vertcount = m_Verts.Count;
        // Quads join the previous pair (lower, then upper) to the new one: at 6 vertices the
        // triangles are 2,3,4 and 4,3,5.
        if(vertcount == 4)
        {
            m_Tris.Add(0);
            m_Tris.Add(1);
            m_Tris.Add(2);
            m_Tris.Add(2);
            m_Tris.Add(1);
            m_Tris.Add(3);
        }
        else if(vertcount > 4)
        {
            m_Tris.Add(vertcount - 4);
            m_Tris.Add(vertcount - 3);
            m_Tris.Add(vertcount - 2);
            m_Tris.Add(vertcount - 2);
            m_Tris.Add(vertcount - 3);
            m_Tris.Add(vertcount - 1);
        }
    }
}
