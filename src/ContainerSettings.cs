/*
 * Resets GuiGlobals' random slots each time a drag on the Difficulty slider ends.
 */
using UnityEngine;

public class ContainerSettings : MonoBehaviour 
{
    private UISlider _difficulty;

	// Use this for initialization
	void Awake ()
    {
        _difficulty = this.transform.FindChild("Difficulty").GetComponent<UISlider>();
        _difficulty.onDragFinished += delegate { _OnDifficultyDragFinished(); };
	}
	
	void Start () { }

    void _OnDifficultyDragFinished()
    {
        // The slider value is scaled by 15 and truncated, so 0.5 gives 7.
        int handicap = (int)(_difficulty.value * 15);
        ResetLevel();
    }

	void Update () { }

    public void ResetLevel()
    {
        GuiGlobals.Instance.ResetRandomSlots();
    }
}
