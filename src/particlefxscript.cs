/*
 * On each right mouse press, instantiates thisfx at the origin and, if it has a LineScriptManager,
 * gives it an eight-point zigzag path; Instance points at the last instance whose Awake ran.
 */
using UnityEngine;

public class particlefxscript : MonoBehaviour 
{
    public static particlefxscript Instance;

    public GameObject thisfx;
    public float      xoffset;
    public float      xsize = 1.0f;
    
	// Use this for initialization
	void Start () 
    {
	
	}
	
    void Awake()
    {
        Instance = this;
    }

	// Update is called once per frame
	void Update () 
    {
        if(Input.GetMouseButtonDown(1))
        {

            GameObject newobj = Instantiate(thisfx, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            EnemyAttackFX enattfx = newobj.GetComponent<EnemyAttackFX>();
            LineScriptManager newlinescript = newobj.GetComponent<LineScriptManager>();
            if(newlinescript != null)
            {
                newlinescript.AddPoint(new Vector3(0.0f, 0.0f, 0.0f));
                newlinescript.AddPoint(new Vector3(10, 20, 0));
                newlinescript.AddPoint(new Vector3(20, -20, 0));
                newlinescript.AddPoint(new Vector3(30, 20, 0));
                newlinescript.AddPoint(new Vector3(40, 30, 0));
                newlinescript.AddPoint(new Vector3(50, 60, 0));
                newlinescript.AddPoint(new Vector3(60, 0, 0));
                newlinescript.AddPoint(new Vector3(70, 60, 0));
                // Set after the points so all seven steps are rebuilt for three frames each, 21
                // frames of motion in all.
                newlinescript.SetDivision(3);
            }
        }
	}
}
