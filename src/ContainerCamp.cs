/*
 * Shows the camp screen and returns to the map through its map button. Each time the camp is
 * enabled it moves the shared hero transform under itself at a fixed local position. The camp
 * tutorial is shown at most once per instance, only on a fresh game outside plus mode.
 */
using UnityEngine;

public class ContainerCamp : MonoBehaviour {
#region Public Members
#endregion Public Members

#region Private Members
  private Vector3 _heroStartLocation = new Vector3(-49f, -9f, 0f);
  private UIButton _mapButton;
  private Transform _hero;
  private bool _tutorialShown;
#endregion Private Members

  void Awake() {
    _hero = GuiGlobals.Instance.GetHero();
    _mapButton = this.transform.FindChild("MapButton").GetComponent<UIButton>();
    EventDelegate.Add(_mapButton.onClick, this._OnMapClick);
  }

  void Update() {
  }

  private void _UpdateHero() {
    _hero.parent = this.transform;
    _hero.localPosition = _heroStartLocation;
  }

  private void _OnMapClick() {
    GuiGlobals.Instance.EnableMapButtons();
    ShowCamp(false);
  }

  public void ShowCamp(bool b = true) {
    this.gameObject.SetActive(b);
    if (b && !_tutorialShown && GuiGlobals.Instance.GetProgressPercent() <= 0 && 
        !DataGlobals.Instance.IsPlusMode()) {
      // The flag is set before the tutorial opens, so later ShowCamp calls never repeat it.
      _tutorialShown = true;
      GuiGlobals.Instance.ShowTutorial(Vector3.zero,
        Constants.TUTORIAL_02, this.OnCampTutorialCallback);
    }
  }

  protected void OnCampTutorialCallback() {
    StartCoroutine(WaitToRemove());
    // When the tutorial is closed, a defense slot is added to the inventory.
    GuiGlobals.Instance.AddSlotToInventory(Constants.defenseIcon, false);
  }

  System.Collections.IEnumerator WaitToRemove() {
    yield return new WaitForSeconds(2.0f);
  }

  private void _DoAllCampStuff() {
    _UpdateHero();
  }

  void OnEnable() {
    _DoAllCampStuff();
  }
}
