using UnityEngine;

public class PaneMemoryItem : PaneSlotItem
{
    // Use this for initialization
	void Start () {}
	
    // Update is called once per frame
	void Update () {}

    /// <summary>
    /// Replaces the base press handling, so memory items never call the grid callback or drag.
    /// </summary>
    override public void _OnPress(bool isPressed)
    {
        if (!isPressed)
        {
            Debug.Log("release");
        }
    }
}
