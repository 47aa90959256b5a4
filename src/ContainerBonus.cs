/*
 * Runs a double-or-nothing chest round on a stake given by SetGambleMoney. ShowBonus deals the two
 * chests. A chest click locks the other controls and starts _WaitAndReset, which after a pause
 * either raises the multiplier and re-deals or drops the winnings to zero and exits. _currentMoney
 * holds the payout, the stake times two to the power of the multiplier minus one. _OnExit hands it
 * to the callback, or credits it as tokens and moves to the next screen. SetGambleMoney should run
 * before any pick, since it resets both the multiplier and the payout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContainerBonus : MonoBehaviour {
#region Private Members
  private ContainerChests _bonusScript;
  private ChestObject _leftScript;
  private ChestObject _rightScript;
  private UILabel _tokenTotal;
  private UILabel _multiplier;
  private UIButton _exitButton;
  private int _gambleMoney;
  private int _currentMoney;
  /// <summary>
  /// Starts at 1, so the doubling exponent _multQty - 1 is zero and the payout equals the stake
  /// until a jackpot is picked.
  /// </summary>
  private int _multQty = 1;
  /// <summary>
  /// Set by ShowBonus; when non-null, _OnExit passes the payout here instead of crediting tokens
  /// and changing screens itself.
  /// </summary>
  private ReturnIntCallback _callback;
#endregion Private Members

  void Awake() {
    _bonusScript = this.transform.FindChild("Container_Chests").GetComponent<ContainerChests>();
    _leftScript = this.transform.FindChild("Chests/LeftChest").GetComponent<ChestObject>();
    _rightScript = this.transform.FindChild("Chests/RightChest").GetComponent<ChestObject>();
    _leftScript.AddCallback(this._OnClickLeftChest);
    _rightScript.AddCallback(this._OnClickRightChest);
    _exitButton = this.transform.FindChild("ExitButton").GetComponent<UIButton>();
    EventDelegate.Add(_exitButton.onClick, new EventDelegate.Callback(this._OnExit));
    _tokenTotal = this.transform.FindChild("MoneyLabel").GetComponent<UILabel>();
    _multiplier = this.transform.FindChild("MultiplierLabel").GetComponent<UILabel>();
  }

  void Update() {
  }

  public void SetGambleMoney(int n) {
    _multQty = 1;
    _gambleMoney = n;
    _bonusScript.SetGambleMoney(_gambleMoney);
    _tokenTotal.text = _gambleMoney.ToString();
    _multiplier.text = "x" + _multQty;
    // The payout starts equal to the stake, so leaving before any pick returns the stake
    // unchanged.
    _currentMoney = _gambleMoney;
  }

  private void _UpdateMultiplier(int n) {
    _multQty += n;
    _multiplier.text = "x" + _multQty.ToString();
  }

  private void _UpdateMoney() {
    // Example: a stake of 10 with _multQty 3 gives 10 * 2^2 = 40. After a loss _multQty is 0, Pow
    // gives 0.5, and RoundToInt rounds that half to the even 0, so the payout becomes zero.
    _currentMoney = _gambleMoney*Mathf.RoundToInt(Mathf.Pow(2, _multQty - 1));
    if (_currentMoney > 0) {
      // NGUI colour markup shows the stake, the gain above the stake and the total; the else
      // branch covers the zero payout after a loss.
      _tokenTotal.text = "[33ccff]" + _gambleMoney.ToString() +
                         "[-] [ffffff]+[-][00ff00] " +
                         (_currentMoney - _gambleMoney) +
                         "[-] = [ff9933]" + _currentMoney.ToString() + "[-]";
    } else {
      _tokenTotal.text = "[33ccff]0[-]";
    }
  }

  private void _UpdateTotals(int n = 1) {
    // The multiplier must change first, because _UpdateMoney reads _multQty to compute the new
    // payout.
    _UpdateMultiplier(n);
    _UpdateMoney();
  }

  public void HideBonus() {
    _bonusScript.gameObject.SetActive(false);
    this.gameObject.SetActive(false);
  }

  public void ShowBonus(bool b, ReturnIntCallback cb) {
    // The nested chest container is hidden on every show; only HideBonus otherwise touches it.
    _bonusScript.gameObject.SetActive(false);
    _callback = cb;
    _exitButton.isEnabled = true;
    this._RefreshChests();
    this.gameObject.SetActive(b);

    // The tutorial appears only when the round is being shown, progress is at or below zero and
    // plus mode is off.
    if (b && GuiGlobals.Instance.GetProgressPercent() <= 0 && 
        !DataGlobals.Instance.IsPlusMode()) {
      GuiGlobals.Instance.ShowTutorial(Vector3.zero, Constants.TUTORIAL_03, null);
    }
  }

  private void _RefreshChests() {
    // Random.Range with ints excludes the maximum, so n is 0 to 4. Values 0 and 1 put the jackpot
    // on the left, 2 and 3 on the right, and 4 on both, so every deal has at least one jackpot.
    int n = Random.Range(0, 5);
    _leftScript.gameObject.SetActive(true);
    _leftScript.ShowCover(true);
    _rightScript.gameObject.SetActive(true);
    _rightScript.ShowCover(true);
    if (n < 2) {
      _leftScript.SetItem(Constants.jackpotIcon, true, false, 1);
      _rightScript.SetItem(Constants.moneyIcon, false, false, 1);
    } else if (n < 4) {
      _rightScript.SetItem(Constants.jackpotIcon, true, false, 1);
      _leftScript.SetItem(Constants.moneyIcon, false, false, 1);
    } else {
      _rightScript.SetItem(Constants.jackpotIcon, true, false, 1);
      _leftScript.SetItem(Constants.jackpotIcon, true, false, 1);
    }
    _exitButton.isEnabled = true;
  }

  private IEnumerator _WaitAndReset(bool success) {
    yield return new WaitForSeconds(0.65f);
    HelperGlobals.Instance.PlayEffect("Prefabs/Particles/NumberRaise", _multiplier.transform);
    SoundGlobal.instance.PlaySingle(Constants.SOUND_EFFECTS.MATCH_MADE);
    if (success) {
      _rightScript.ShowCover(true);
      _leftScript.ShowCover(true);
      // A jackpot raises the multiplier by one, which doubles the payout.
      this._UpdateTotals(1);
      // At a multiplier of 15 the chests are locked and the round ends by itself after a pause
      // instead of re-dealing.
      if (_multQty < 15) {
        this._RefreshChests();
      } else {
        _leftScript.EnableButton(false);
        _rightScript.EnableButton(false);
        yield return new WaitForSeconds(1.15f);
        this._OnExit();
      }
    } else {
      // Adding -_multQty brings the multiplier to 0, which makes _UpdateMoney compute a zero
      // payout.
      this._UpdateTotals(-_multQty);
      yield return new WaitForSeconds(1.15f);
      this._OnExit();
    }
  }

  private void _OnClickLeftChest() {
    // Locking the exit and the other chest keeps a second pick or an early exit from running while
    // the coroutine waits.
    _exitButton.isEnabled = false;
    _rightScript.EnableButton(false);
    StartCoroutine(_WaitAndReset(_leftScript.IsJackpot()));
  }

  private void _OnClickRightChest() {
    _exitButton.isEnabled = false;
    _leftScript.EnableButton(false);
    StartCoroutine(_WaitAndReset(_rightScript.IsJackpot()));
  }

  private void _OnExit() {
    _exitButton.isEnabled = false;
    if (_callback != null) {
      _callback(_currentMoney);
    } else {
      // Both branches credit the same amount; the cast to ulong expects a non-negative payout.
      if (!DataGlobals.Instance.IsPlusMode()) {
        DataGlobals.Instance.IncreaseTokens((ulong)_currentMoney);
      } else {
        DataGlobals.Instance.IncreaseTokens((ulong)_currentMoney);
      }
      GuiGlobals.Instance.HideBonus();
      if (GuiGlobals.Instance.GetProgressPercent() >= 100 && 
          GuiGlobals.Instance.IsLastStage()) {
        GuiGlobals.Instance.ShowGameOverArcade();
      } else {
        GuiGlobals.Instance.ShowMap(true, true);
        GuiGlobals.Instance.HideAttackPhase();
      }
    }
    // The chests stay locked after exit; OnEnable unlocks them when the round is shown again.
    _leftScript.EnableButton(false);
    _rightScript.EnableButton(false);
  }

  public int GetTotalTokensEarned() {
    return _currentMoney;
  }

  void OnEnable() {
    _exitButton.isEnabled = true;
    _leftScript.EnableButton(true);
    _rightScript.EnableButton(true);
  }
}
