/*
 * Finds the UIToggle on child "BackgroundBox", subscribes an empty change handler in Start, and
 * returns the toggle's checked value from IsAutoChecked.
 */
using UnityEngine;

public class ToggleAuto: MonoBehaviour {
	private UIToggle _checkToggle;

	private void Awake() {
		this._checkToggle = transform.FindChild("BackgroundBox").GetComponent<UIToggle>();
	}

	// Use this for initialization
	void Start () {
		EventDelegate.Add(this._checkToggle.onChange, OnToggleChange);
	}
	
	private void Update () {}

	public void OnToggleChange() {
	}

	public bool IsAutoChecked() {
		return this._checkToggle.value;
	}
}
