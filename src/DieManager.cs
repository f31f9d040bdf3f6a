/*
 * Manages one dice slot: a physics die, plus a preview copy filmed by the slot's own camera, and
 * swaps both when the type changes. The dieState field drives the cycle: Shake sets Shaking, Throw
 * releases the die as Flying, and Update turns a Rolling die into Showing once it almost stops.
 * LockDie and UnlockDie switch between Showing and Locked. DiceManager creates each slot through
 * Init and collects results with GetDieValue, and colors are kept in PlayerPrefs per ID.
 */
using UnityEngine;

public class DieManager : MonoBehaviour {
	public enum DieState { Staging, Shaking, Flying, Locked, Rolling, Showing };

	public DieState dieState;
	
	/// <summary>
	/// Comes from DiceManager's list index; it places the preview slot and keys the saved colors.
	/// </summary>
	public int ID = -1;
	public string DieType;
	public bool Enabled = false;
	
	private DiceManager _diceMgr;
	private GameObject _die;
	private Transform _dieTransform;
	private Rigidbody _dieRigidBody;

	private GameObject _previewObject;

	private GameObject _previewDie;
	private Transform _previewDieTransform;
	/// <summary>
	/// Preview spin speed in degrees per second while Staging.
	/// </summary>
	private float _previewRotateSpeed = 50f;

	private DiePhysics _dieScript;
	private PreviewDie _prevDieScript;
	private int _dieRollValue;
	private Vector3 _dieStartPosition = Vector3.zero;
	
	private Vector3 _throwSpawn = Vector3.zero;
	private Vector3 _throwDirection = Vector3.zero;

	private Vector3 _prevHolderPosition;
	private float bodColR, bodColG, bodColB = 1f;
	private float dotColR, dotColG, dotColB = 0f;

	private Vector3 startPosition;
	public Vector3 endPosition;
	private float startTime;
	
	/// <summary>
	/// The preview slot's x is the base x plus id times the spacing. The camera viewport is 0.16
	/// wide and 0.096 high, five to a row: ids 0 to 4 sit at y 0.096 and higher ids at y 0, so id 7
	/// gets x 0.32, y 0. Passing -1 for every color loads the saved colors.
	/// </summary>
	public void Init(DiceManager mgr, GameObject throwingDiceParent, GameObject previewsParent, int id, string dieType, Vector3 diecreateposition, Vector3 diethrowspawn, Vector3 diethrowdirection, bool enabled) {
		Enabled = enabled;
		_dieStartPosition = diecreateposition;
		_diceMgr = mgr;
		transform.parent = throwingDiceParent.transform;
		_throwSpawn = diethrowspawn;
		_throwDirection = diethrowdirection;
		ID = id;
		_prevHolderPosition = _diceMgr.PreviewObjectsPosition;
		_prevHolderPosition.x = _diceMgr.PreviewObjectsPosition.x + (id * _diceMgr.PreviewObjectsSpacing);
		
		_previewObject = Instantiate(_diceMgr.DiePreviewObject, _prevHolderPosition, Quaternion.identity);
		_previewObject.name = "PreviewSlot-" + id;
		_previewObject.transform.parent = transform;

		foreach (Transform t in _previewObject.transform) {
			if (t.name.Equals("Camera")) {
				Camera cam = t.GetComponent<Camera>();
				float camWidth = 0.16f;
				cam.rect = new Rect((id % 5) * camWidth, id < 5 ? camWidth * 0.6f : 0f, camWidth, camWidth * 0.6f);
				break;
			}
		}

		SetDieType(dieType);
		SetDieColor(-1f, -1f, -1f, -1f, -1f, -1f);

	}

	/// <summary>
	/// The first three characters choose the prefab pair, so "D6DWhite" maps to "D6D", and dietype
	/// needs at least three characters. The old die and preview are destroyed first; the new die
	/// starts in Staging, with its preview placed 0.15 below the holder.
	/// </summary>
	public void SetDieType(string dietype) {
		DieType = dietype;
		if (_die != null) Destroy(_die.gameObject);
		if (_previewDie != null) Destroy(_previewDie.gameObject);
		switch (dietype.Substring(0, 3)) {
		case "D2D":
			_die = Instantiate(_diceMgr.D2DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D2DPreviewDie);
			break;
		case "D4D":
			_die = Instantiate(_diceMgr.D4DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D4DPreviewDie);
			break;
		case "D6D":
			_die = Instantiate(_diceMgr.D6DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D6DPreviewDie);
			break;
		case "D8D":
			_die = Instantiate(_diceMgr.D8DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D8DPreviewDie);
			break;
		case "D10":
			_die = Instantiate(_diceMgr.D10DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D10DPreviewDie);
			break;
		case "D12":
			_die = Instantiate(_diceMgr.D12DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D12DPreviewDie);
			break;
		case "D20":
			_die = Instantiate(_diceMgr.D20DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D20DPreviewDie);
			break;
		case "D99":
			_die = Instantiate(_diceMgr.D99DDie, _dieStartPosition, Quaternion.identity);
			_previewDie = Instantiate(_diceMgr.D99DPreviewDie);
			break;
		}

		_dieScript = _die.GetComponent<DiePhysics>();

		if (_die != null) {
			_dieRigidBody = _die.GetComponent<Rigidbody>();
			_dieTransform = _die.transform;
			_dieTransform.parent = transform;

			_previewDieTransform = _previewDie.transform;
			_previewDieTransform.parent = _previewObject.transform;
			Vector3 temp = _prevHolderPosition;
			temp.y = temp.y - 0.15f;
			_previewDie.transform.position = temp;
			_prevDieScript = _previewDie.GetComponent<PreviewDie>();
			_prevDieScript.ID = ID;
			_prevDieScript.dieType = dietype;
			
			dieState = DieState.Staging;

		}
	}

	/// <summary>
	/// An argument above -1 is used as given. -1 loads the value saved for this ID, falling back to
	/// the value saved for ID 0, then to a white body with black dots. Each of the first two
	/// materials on both the die and the preview gets the body color if its name contains
	/// "matBase", and the dot color otherwise.
	/// </summary>
	public void SetDieColor(float bodr, float bodg, float bodb, float dotr, float dotg, float dotb) {
		float defbodr = PlayerPrefs.HasKey("dbcolr0") ? PlayerPrefs.GetFloat("dbcolr0", 1f) : 1f;
		float defbodg = PlayerPrefs.HasKey("dbcolg0") ? PlayerPrefs.GetFloat("dbcolg0", 1f) : 1f;
		float defbodb = PlayerPrefs.HasKey("dbcolb0") ? PlayerPrefs.GetFloat("dbcolb0", 1f) : 1f;
		float defdotr = PlayerPrefs.HasKey("ddcolr0") ? PlayerPrefs.GetFloat("ddcolr0", 0f) : 0f;
		float defdotg = PlayerPrefs.HasKey("ddcolg0") ? PlayerPrefs.GetFloat("ddcolg0", 0f) : 0f;
		float defdotb = PlayerPrefs.HasKey("ddcolb0") ? PlayerPrefs.GetFloat("ddcolb0", 0f) : 0f;

		bodColR = bodr > -1 ? bodr : PlayerPrefs.GetFloat("dbcolr" + ID, defbodr);
		bodColG = bodg > -1 ? bodg : PlayerPrefs.GetFloat("dbcolg" + ID, defbodg);
		bodColB = bodb > -1 ? bodb : PlayerPrefs.GetFloat("dbcolb" + ID, defbodb);

		dotColR = dotr > -1 ? dotr : PlayerPrefs.GetFloat("ddcolr" + ID, defdotr);
		dotColG = dotg > -1 ? dotg : PlayerPrefs.GetFloat("ddcolg" + ID, defdotg);
		dotColB = dotb > -1 ? dotb : PlayerPrefs.GetFloat("ddcolb" + ID, defdotb);

		if (_die.GetComponent<Renderer>().materials[0].name.Contains("matBase"))
			_die.GetComponent<Renderer>().materials[0].color = new Color(bodColR, bodColG, bodColB, 1f);
		else
			_die.GetComponent<Renderer>().materials[0].color = new Color(dotColR, dotColG, dotColB, 1f);

		if (_die.GetComponent<Renderer>().materials[1].name.Contains("matBase"))
			_die.GetComponent<Renderer>().materials[1].color = new Color(bodColR, bodColG, bodColB, 1f);
		else
			_die.GetComponent<Renderer>().materials[1].color = new Color(dotColR, dotColG, dotColB, 1f);


		if (_previewDie.GetComponent<Renderer>().materials[0].name.Contains("matBase"))
			_previewDie.GetComponent<Renderer>().materials[0].color = new Color(bodColR, bodColG, bodColB, 1f);
		else
			_previewDie.GetComponent<Renderer>().materials[0].color = new Color(dotColR, dotColG, dotColB, 1f);
		
		if (_previewDie.GetComponent<Renderer>().materials[1].name.Contains("matBase"))
			_previewDie.GetComponent<Renderer>().materials[1].color = new Color(bodColR, bodColG, bodColB, 1f);
		else
			_previewDie.GetComponent<Renderer>().materials[1].color = new Color(dotColR, dotColG, dotColB, 1f);
		
	}

	/// <summary>
	/// The keys end in the ID, so colors belong to a slot, and after RemoveDie renumbers the dice
	/// each one loads the colors of its new ID.
	/// </summary>
	public void SaveDieColors() {
		PlayerPrefs.SetFloat("dbcolr" + ID, bodColR);
		PlayerPrefs.SetFloat("dbcolg" + ID, bodColG);
		PlayerPrefs.SetFloat("dbcolb" + ID, bodColB);
		PlayerPrefs.SetFloat("ddcolr" + ID, dotColR);
		PlayerPrefs.SetFloat("ddcolg" + ID, dotColG);
		PlayerPrefs.SetFloat("ddcolb" + ID, dotColB);
	} 

	/// <summary>
	/// Freezes and hides the physics die and turns off its collider, so ShakeDie skips it. It also
	/// sets the preview flag that IsLocked reports, and it does nothing for a disabled die.
	/// </summary>
	public void LockDie() {
		if (!Enabled)
			return;

		dieState = DieState.Locked;
		_dieRigidBody.isKinematic = true;
		_die.GetComponent<Renderer>().enabled = false;
		_die.GetComponent<Collider>().enabled = false;
		_prevDieScript.Locked = true;

		if (AppManager.ButtonSoundOn)
			GameObject.Find("GUIManager").GetComponent<GUIManager>().PlayLock();
	}

	/// <summary>
	/// Saves the lineup on every change, and disabling also resets the physics die.
	/// </summary>
	public void SetEnabled(bool enabled) {
		Enabled = enabled;
		_diceMgr.SaveDieLoad();
		if (!enabled) {
			_dieScript.ResetDie();
		}
	}
	
	/// <summary>
	/// Ignored while the GUI reports busy or the die is disabled, and only Showing and Locked
	/// toggle.
	/// </summary>
	public void ToggleLock() {
		
		if (GameObject.Find("GUIManager").GetComponent<GUIManager>().IsBusy)
			return;

		if (!Enabled)
			return;

		if (dieState == DieState.Showing) {
			LockDie();
		}
		else if (dieState == DieState.Locked) {
			UnlockDie(true);
		}
	}

	public bool IsLocked() {
		return _prevDieScript.Locked;
	}

	/// <summary>
	/// With showDie true the physics die gets its physics, rendering and collision back; with
	/// false, a die that was hidden stays hidden.
	/// </summary>
	public void UnlockDie(bool showDie) {
		if (Enabled) {
			dieState = DieState.Showing;
			_prevDieScript.Locked = false;
			if (showDie) {
				_dieRigidBody.isKinematic = false;
				_die.GetComponent<Renderer>().enabled = true;
				_die.GetComponent<Collider>().enabled = true;			
			}
		}
	}
	
	
	public Vector3 GetDiePosition() {
		return _dieTransform.position;
	}
	
	/// <summary>
	/// A disabled die returns 0, so it adds nothing to DiceManager's total.
	/// </summary>
	public int GetDieValue() {
		if (Enabled) {
			_dieRollValue = _dieScript.CalcSideUp();
			_previewDie.GetComponent<PreviewDie>().Finalize(_dieRollValue);
			UnlockDie(false);
		} else {
			_dieRollValue = 0;
		}
		return _dieRollValue;
	}
	

	/// <summary>
	/// While Staging the preview spins; while Shaking or Rolling it copies the physics die's
	/// rotation.
	/// </summary>
	private void Update() {
		
		switch (dieState) {
		case DieState.Staging:
			if (_previewDieTransform != null) {
				_previewDieTransform.Rotate(_previewRotateSpeed * Time.deltaTime, 0f, 0f);
			}
			break;
		case DieState.Shaking:
			if (_previewDieTransform != null) {
				_previewDieTransform.rotation = _dieTransform.rotation;
			}
			break;
		case DieState.Rolling:
			if (_previewDieTransform != null) {
				_previewDieTransform.rotation = _dieTransform.rotation;
			}

			
			// The die counts as settled when both its linear and angular speed are below 0.005,
			// and it then turns Showing, which DiceManager waits for.
			if (_dieRigidBody.velocity.magnitude < .005f) {
				if (_dieRigidBody.angularVelocity.magnitude < .005f) {
					FinalizeDie();
					dieState = DieState.Showing;
				}
			}
			


			break;
		case DieState.Showing:

			break;
		}
		
	}

	/// <summary>
	/// Locked and disabled dice are left alone, and the others are reset before entering Shaking.
	/// </summary>
	public void Shake() {
		if (dieState != DieState.Locked) {
			if (Enabled) {
				_dieScript.ResetDie();
				dieState = DieState.Shaking;
			}
		}
	}
	
	/// <summary>
	/// Releases the die from the spawn point along the direction given in Init.
	/// </summary>
	public void Throw() {
		if (Enabled) {
			_dieScript.Release(_throwSpawn, _throwDirection);
			dieState = DieState.Flying;
		}
	}
	
	
	
	private void FinalizeDie() {
	}
	public float speed= 500f;
}
