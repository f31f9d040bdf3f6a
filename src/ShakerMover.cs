using UnityEngine;

/// <summary>
/// Sits on "shaker" above the table: hands DiceManager the throw's spawn place (its own position)
/// and direction, turns a shake of the device into a roll and, once the device is still, throws the
/// shaken dice one by one until FinalizeDice calls ReadyShaker.
/// </summary>
public class ShakerMover : MonoBehaviour {
	public Vector3 ThrowDirection;
	// A phone at rest reads 1 g; a shake reads well past it.
	private float _shakeThreshold = 2f;
	private float _stillNeeded = 0.3f;
	private float _throwInterval = 0.1f;

	/// <summary>
	/// True while the dice are in the cup and the shaking goes on.
	/// </summary>
	public bool CanShake;

	private DiceManager _diceMgr;
	private GUIManager _guiMgr;
	private bool _diceCreated = false;
	private bool _throwing = false;
	private bool _wasShaken = false;
	private float _stillTime, _throwTime;

	void Update() {
		if (_diceMgr == null) {
			_diceMgr = GameObject.Find("DiceManager").GetComponent<DiceManager>();
			_guiMgr = GameObject.Find("GUIManager").GetComponent<GUIManager>();
		}
		if (!_diceCreated) {
			if (!_diceMgr.Ready)
				return;
			_diceMgr.Init(transform.position, ThrowDirection);
			_diceCreated = true;
		}

		bool shaken = Input.acceleration.magnitude > _shakeThreshold;
		if (CanShake) {
			_stillTime = shaken ? 0f : _stillTime + Time.deltaTime;
			if (_stillTime >= _stillNeeded) {
				CanShake = false;
				_throwing = true;
			}
		}
		else if (_throwing) {
			_throwTime -= Time.deltaTime;
			if (_throwTime <= 0f) {
				_throwTime = _throwInterval;
				_diceMgr.ThrowDie();
			}
		}
		else if (shaken && !_wasShaken && CanTakeShake()) {
			if (_diceMgr.UnlockedDice() == 0) {
				_guiMgr.AlertLockedDice();
			}
			else {
				CanShake = true;
				_stillTime = 0f;
				_guiMgr.DisableButtons();
				_diceMgr.ShakeDie();
				if (AppManager.AppState == AppManager.AppStates.ShakeTip)
					AppManager.AppState = AppManager.AppStates.ShakeTipRolling;
			}
		}
		_wasShaken = shaken;
	}

	private bool CanTakeShake() {
		return AppManager.AppState == AppManager.AppStates.ShakeTip || (AppManager.AppState == AppManager.AppStates.Normal && !_guiMgr.IsBusy);
	}

	public void ReadyShaker() {
		_throwing = false;
		_throwTime = 0f;
	}
}
