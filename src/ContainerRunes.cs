/*
 * Fills four rune slot panels, found as named children, once global data has loaded, and refreshes
 * them on request. Awake caches the panels. Start then launches a coroutine that waits a frame at
 * a time until the data is ready, then builds the slots: heal is merged with defense, resource
 * with buff, and attack and special stand alone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContainerRunes : MonoBehaviour {
    private PanelRuneSlots _attackRunes;
    private PanelRuneSlots _healRunes;
    private PanelRuneSlots _resourceRunes;
    private PanelRuneSlots _specialRunes;

    void Awake () {
        _Init();
    }

    /// <summary>
    /// If a named child is missing, FindChild returns null and the GetComponent call on it throws.
    /// </summary>
    private void _Init() {
        _attackRunes = transform.FindChild("AttackRunes").GetComponent<PanelRuneSlots>();
        _healRunes = transform.FindChild("HealRunes").GetComponent<PanelRuneSlots>();
        _resourceRunes = transform.FindChild("ResourceRunes").GetComponent<PanelRuneSlots>();
        _specialRunes = transform.FindChild("SpecialRunes").GetComponent<PanelRuneSlots>();
    }

    // Use this for initialization
	void Start () {
        StartCoroutine("WaitForDataLoaded");
	}
	
	private IEnumerator WaitForDataLoaded() {
        // Yielding null resumes next frame, so the loop checks once per frame without blocking.
        while (!DataGlobals.Instance.IsDataLoaded()) {
            yield return null;
        }

        // Attack container
        _attackRunes.CreateRuneSlots(DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.ATTACK)));
        // Heal container
        List<string> healList = new List<string>();
        // Heal entries are added first and defense entries after them, so the slots follow that
        // order.
        healList.AddRange(DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.HEAL)));
        healList.AddRange(DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.DEFENSE)));
        _healRunes.CreateRuneSlots(healList);
        // Resource container
        List<string> resourceList = new List<string>();
        resourceList.AddRange(DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.RESOURCE)));
        resourceList.AddRange(DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.BUFF)));
        _resourceRunes.CreateRuneSlots(resourceList);
        // Special container
        _specialRunes.CreateRuneSlots(DataGlobals.Instance.GetListByCategory(Constants.GetStringFromCategory(Constants.SlotCategory.SPECIAL)));
    }

    /// <summary>
    /// Forwards the refresh to all four panels. It relies on Awake having already filled these
    /// fields.
    /// </summary>
    public void UpdateRunes() {
        _attackRunes.UpdateRunes();
        _healRunes.UpdateRunes();
        _resourceRunes.UpdateRunes();
        _specialRunes.UpdateRunes();
    }

    // Update is called once per frame
	void Update () {
	
	}
}
