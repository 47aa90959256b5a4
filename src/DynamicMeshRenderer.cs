/*
 * Merges the triangle strips that other components submit with AddMeshInfo into one set of lists,
 * then in LateUpdate writes them into this object's MeshFilter mesh and empties the lists. Since
 * Unity runs LateUpdate after every Update, each frame's mesh shows what was submitted during that
 * frame's Updates.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicMeshRenderer : MonoBehaviour
{
    List<Vector3>        m_Verts;
    List<Vector3>        m_Norms;
    List<Vector2>        m_UVs;
    List<Color>         m_Color;
    List<int>            m_Tris;

    MeshFilter thisMeshFilter;
    Mesh       thisMesh;
    int        m_triangleOffset;
    public static DynamicMeshRenderer Instance;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            m_Verts  = new List<Vector3>();
            m_Norms  = new List<Vector3>();
            m_UVs    = new List<Vector2>();
            m_Color  = new List<Color>();
            m_Tris   = new List<int>();

            thisMeshFilter = GetComponent<MeshFilter>();
            thisMesh       = thisMeshFilter.mesh;
        }
    }

    // Use this for initialization
    void Start()
    {
        
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddMeshInfo(ref List<Vector3> verts, ref List<Vector3> norms, ref List<Vector2> uvs, ref List<Color> color, ref List<int> tris)
    {
        m_Verts.AddRange(verts);
        m_Norms.AddRange(norms);
        m_UVs.AddRange(uvs);
        m_Color.AddRange(color);
        for(int i = 0; i < tris.Count; ++i)
        {
            // Each caller numbers its vertices from zero, so indices are shifted past earlier
            // submissions: after a first strip of 4 vertices the offset is 4, and a second strip's
            // index 0 becomes 4.
            m_Tris.Add(tris[i] + m_triangleOffset);
        }

        m_triangleOffset += verts.Count;
    }

    void LateUpdate()
    {
        // A duplicate has no lists; only the instance builds the mesh.
        if (Instance != this) return;
        // Build the actual mesh.
        Vector3[] vertArray = m_Verts.ToArray();
        Vector3[] normArray = m_Norms.ToArray();
        Vector2[] uvArray   = m_UVs.ToArray();
        int[]     trisArray = m_Tris.ToArray();
        Color[]   colorArray = m_Color.ToArray();
        m_triangleOffset = 0;

        // Clearing first drops the old triangles, so assigning a vertex array shorter than last
        // frame's does not leave indices out of range.
        thisMesh.Clear();
        thisMesh.vertices  = vertArray;
        thisMesh.normals   = normArray;
        thisMesh.uv        = uvArray;
        thisMesh.triangles = trisArray;
        thisMesh.colors    = colorArray;

        m_Verts.Clear();
        m_Norms.Clear();
        m_UVs.Clear();
        m_Tris.Clear();
        m_Color.Clear();
    }
}
