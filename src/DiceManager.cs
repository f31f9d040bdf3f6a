/*
 * Keeps the lineup of dice slots, creates a DieManager for each, saves the lineup to PlayerPrefs
 * and runs the roll cycle. Start builds the parent objects first, and Init must come after it to
 * load the saved dice and connect the GUI. In a roll, ShakeDie readies the unlocked dice, and each
 * ThrowDie call launches one random shaking die. Once no shaking die is left, Update polls until
 * every enabled die has settled, then FinalizeDice totals the values and reports them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


public class DiceManager : MonoBehaviour {
	public string SelectedDie = string.Empty;
	public string NewSelectedDie = string.Empty;
	/// <summary>
	/// RemoveDie compares this with DieManager.ID, and IDs equal list positions.
	/// </summary>
	public int SelectedDieID = -1;
	public string editMode = "New";

	public GameObject guiObject;
	public GameObject GameDieObject;
	public GameObject DiePreviewObject;

	public bool SelectorActive = false;
	private ShakerMover shaker;
	
	public Vector3 PreviewObjectsPosition;
	public float PreviewObjectsSpacing;
	public Rect PreviewsBox;

	private Vector3 _createDiePosition = Vector3.zero;
	private Vector3 _throwSpawn = Vector3.zero;
	private Vector3 _throwDirection = Vector3.zero;

	/// <summary>
	/// Each die's ID is its list index at the time AddDie runs, so ID and list order stay aligned
	/// after every reload.
	/// </summary>
	private List<DieManager> Dice;
	private List<DieManager> _availDie;

	/// <summary>
	/// ThrowDie sets this once no die is left shaking, and Update clears it when the roll settles.
	/// </summary>
	private bool watchDice = false;

	private List<int> _rollValues;
	
	private int _lastRollTotal = 0;
	private int _numRolls = 0;

	private GameObject _previewsParent;
	private GameObject _throwingDiceParent;

	private DieManager dieScript;

	public bool Ready;

	public GameObject currentSelector;

	private bool adsShown = false;

	public GameObject D2DDie;
	public GameObject D2DPreviewDie;
	public GameObject D4DDie;
	public GameObject D4DPreviewDie;
	public GameObject D6DDie;
	public GameObject D6DPreviewDie;
	public GameObject D8DDie;
	public GameObject D8DPreviewDie;
	public GameObject D10DDie;
	public GameObject D10DPreviewDie;
	public GameObject D12DDie;
	public GameObject D12DPreviewDie;
	public GameObject D20DDie;
	public GameObject D20DPreviewDie;
	public GameObject D99DDie;
	public GameObject D99DPreviewDie;

	private GUIManager guiManager;

	/// <summary>
	/// Creates the parents that every die attaches to, so it must run before Init, whose LoadDice
	/// passes the throwing parent into each DieManager.
	/// </summary>
	void Start() {
		Dice = new List<DieManager>();
		_previewsParent = new GameObject();
		_previewsParent.transform.parent = gameObject.transform;
		_previewsParent.name = "PreviewObjects";
		_throwingDiceParent = new GameObject();
		_throwingDiceParent.transform.parent = gameObject.transform;
		_throwingDiceParent.name = "GameDiceObjects";	
		Ready = true;
		
		GoogsStuff.Instance.Init();
		
		StartCoroutine(DelayShowAd());
	}

	/// <summary>
	/// Waits one second, then shows the banner only if initialization has finished by then.
	/// </summary>
	IEnumerator DelayShowAd() {
		yield return new WaitForSeconds(1f);
		if (GoogsStuff.Instance.IsInitialized)
			GoogsStuff.Instance.ShowTopBanner(true);
	}

	/// <summary>
	/// The spawn point and direction are stored before LoadDice because AddDie hands them to every
	/// new die.
	/// </summary>
	public void Init(Vector3 dieSpawnPosition, Vector3 throwDirection) {
		_throwSpawn = dieSpawnPosition;
		_throwDirection = throwDirection;
		
		LoadDice();
		guiManager = GameObject.Find("GUIManager").GetComponent<GUIManager>();
		guiManager.UpdateAddRemButtons();
	}

	public int DiceCount() {
		return Dice.Count;
	}

	public int UnlockedDice() {
		int result = 0;
		for (int i = 0; i < Dice.Count; i++) {
			if (!Dice[i].IsLocked() && Dice[i].Enabled)
				result++;
		}
		return result;
	}

	/// <summary>
	/// Reads the lineup written by SaveDieLoad: entries of the form type&amp;flag, joined by '-'. A
	/// missing key ("None") or an empty string gives ten white D6 dice with the first two enabled.
	/// Otherwise each entry is rebuilt in order and the list is padded with disabled white D6 dice
	/// up to ten. For example, "D6DWhite&amp;True-D20DWhite&amp;False" gives two parsed dice plus
	/// eight padding dice, and the result is saved back.
	/// </summary>
	private void LoadDice() {
		string sDice = PlayerPrefs.GetString("dieload", "None");
		
		if (!sDice.Trim().Equals("None")) {
				if (String.IsNullOrEmpty(sDice))
				{
					AddDie("D6DWhite", true);
					AddDie("D6DWhite", true);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					AddDie("D6DWhite", false);
					SaveDieLoad();
				}
				else
				{
					string[] tempArr = sDice.Split("-".ToCharArray());
					for (int i = 0; i < tempArr.Length; i++) {
						string[] tempArr2 = tempArr[i].Split("&".ToCharArray());
						bool result = false;
						// A flag that cannot be parsed leaves the die disabled.
						if (!Boolean.TryParse(tempArr2[1], out result))
							result = false;

						AddDie(tempArr2[0], result);
					}
					if (tempArr.Length < 10) {
						for (int i = 0; i < 10 - tempArr.Length; i++) {
							AddDie("D6DWhite", false);
						}
					}
					SaveDieLoad();
				}
			}
		else
		{
			AddDie("D6DWhite", true);
			AddDie("D6DWhite", true);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			AddDie("D6DWhite", false);
			SaveDieLoad();
		}

	}

	/// <summary>
	/// Enables the first disabled die in list order, while DisableDie disables the last enabled
	/// one, so an enabled set that starts as a prefix of the list stays one.
	/// </summary>
	public void EnableDie() {
		foreach (DieManager d in Dice) {
			DieManager dm = d.GetComponent<DieManager>();
			if (!dm.Enabled) {
				dm.SetEnabled(true);
				return;
			}
		}
	}

	public void DisableDie() {
		for (int i = Dice.Count - 1; i >= 0; i--) {
			DieManager dm = Dice[i].GetComponent<DieManager>();
			if (dm.Enabled) {
				dm.SetEnabled(false);
				return;
			}
		}
	}
	
	
	private void Update() {
		
		// Retries the lookup every frame until the shaker exists, because FinalizeDice calls it.
		if (shaker == null) {
			var go = GameObject.Find("shaker");
			if (go != null) {
				shaker = go.GetComponent<ShakerMover>();
			}
		}

		// A roll is finished when every enabled die is Showing or Locked, and disabled dice are
		// skipped.
		if (watchDice) {
			bool allOK = true;
			for (int i = 0; i < Dice.Count; i++) {
				dieScript = Dice[i].GetComponent<DieManager>();
				if (!dieScript.Enabled)
					continue;
				if (dieScript.dieState != DieManager.DieState.Showing && dieScript.dieState != DieManager.DieState.Locked) {
					allOK = false;
					break;
				}
			}

			if (allOK) {
				if (AppManager.AppState == AppManager.AppStates.ShakeTipRolling) {
					guiManager.ShakeTipDone();
				}
				watchDice = false;
				FinalizeDice();
			}
		}
		
	}



	/// <summary>
	/// Drops the selected die, destroys every die object, saves the remaining lineup and reloads
	/// it, so IDs are renumbered from zero and the list is padded back to ten. For example,
	/// removing ID 3 from ten dice saves nine entries, and the reload adds a disabled white D6 as
	/// ID 9.
	/// </summary>
	public void RemoveDie() {
		GameObject dieHold = GameObject.Find("GameDiceObjects");
		if (dieHold == null) {
			Debug.Log("Null dice parent, aborting");
			return;
		}

		GameObject removedie = null;
		foreach (Transform t in dieHold.transform) {
			DieManager d = t.GetComponent<DieManager>();
			if (d.ID == SelectedDieID) {
				removedie = d.gameObject;
				Dice.Remove(d);
				break;
			}
		}
		if (removedie != null)
			Destroy(removedie);

		foreach (Transform t in dieHold.transform) {
			Destroy(t.gameObject);
		}
		// Must run before Dice.Clear, because SaveDieLoad reads the list.
		SaveDieLoad();
		Dice.Clear();
		LoadDice();
	}

	public void ChangeDieType(string dietype, int id) {
		DieManager d = null;
		foreach(DieManager die in Dice) {
			d = die.GetComponent<DieManager>();
			if (d.ID == id) {
				d.SetDieType(dietype);
				break;
			}
		}
		SaveDieLoad();
	}	

	/// <summary>
	/// The new die's ID is its list index, and that index also sets its preview slot position and
	/// camera viewport in DieManager.Init.
	/// </summary>
	public void AddDie(string dieType, bool enabled) {
		GameObject newDie = Instantiate(GameDieObject, Vector3.zero, Quaternion.identity);
		DieManager nD = newDie.GetComponent<DieManager>();
		if (Dice == null) {
			Dice = new List<DieManager>();
		}
		int i = Dice.Count;
		nD.Init(this, _throwingDiceParent, _previewsParent, i, dieType, _createDiePosition, _throwSpawn, _throwDirection, enabled);
		Dice.Add(nD);
	}

	/// <summary>
	/// Returns the largest ID among the enabled dice, or -1 when none is enabled.
	/// </summary>
	public int HighestEnabledDie() {
		int result = -1;
		for (int i = 0; i < Dice.Count; i++) {
			DieManager dm = Dice[i].GetComponent<DieManager>();
			if (dm.Enabled) {
				if (dm.ID > result)
					result = dm.ID;
			}
		}
		return result;
	}

	public void ShakeDie() {
		for (int i = 0; i < Dice.Count; i++) {
			DieManager dm = Dice[i].GetComponent<DieManager>();
			if (dm.dieState != DieManager.DieState.Locked)
				dm.Shake();
		}
	}

	/// <summary>
	/// Each call throws one randomly chosen die that is still Shaking. When none is left, for
	/// example because every die is locked or disabled, it starts watching for the roll to settle
	/// instead.
	/// </summary>
	public void ThrowDie() {

		if (_availDie == null) {
			_availDie = new List<DieManager>();
		}

		_availDie.Clear();
		for (int i = 0; i < Dice.Count; i++) {
			DieManager dm = Dice[i].GetComponent<DieManager>();
			if (dm.dieState == DieManager.DieState.Shaking) {
				_availDie.Add(dm);
			}
		}

		if (_availDie.Count == 0) {
			watchDice = true;
			return;
		}
		int which = UnityEngine.Random.Range(0, _availDie.Count);
		_availDie[which].Throw();
	}

	/// <summary>
	/// Sums the values of the enabled dice, so dice showing 2, 5 and 6 give 13. GetDieValue also
	/// moves each of them to Showing. The method then clears locks, updates the GUI and the shaker,
	/// and stores the lifetime roll count under "trlls".
	/// </summary>
	public void FinalizeDice() {

		if (_rollValues == null)
			_rollValues = new List<int>();

		_rollValues.Clear();
		_lastRollTotal = 0;

		float posx = 0f;
		float posy = 0f;

		for (int i = 0; i < Dice.Count; i++) {
			if (!Dice[i].Enabled)
				continue;
			posx += Dice[i].GetDiePosition().x;
			posy += Dice[i].GetDiePosition().z;
			int v = Dice[i].GetDieValue();
			_lastRollTotal += v;
			_rollValues.Add(v);
		}
		UnlockDice();
		_numRolls++;
		posx = posx / Dice.Count;
		posy = posy / Dice.Count;

		guiManager.UpdateRollTotal(_lastRollTotal);
		shaker.ReadyShaker();
		
		guiManager.UpdateAddRemButtons();
		AppManager.TotalAppRolls++;
		PlayerPrefs.SetInt("trlls", AppManager.TotalAppRolls);
		
		// The rate offer is checked only when the lock tip is not shown.
		if (!guiManager.CheckLockTip())
			guiManager.CheckRateOffer();
	}

	/// <summary>
	/// UnlockDie(false) clears lock flags but does not show physics dice that were hidden.
	/// </summary>
	public void UnlockDice() {
		for (int i = 0; i < Dice.Count; i++) {
			Dice[i].UnlockDie(false);
		}
	}

	/// <summary>
	/// Looks the die up by ID, not by list position, and returns "D6D" when no ID matches.
	/// </summary>
	public string GetDieType(int index) {
		foreach (DieManager dies in Dice) {
			if (dies.ID == index)
				return dies.DieType;
		}
		return "D6D";
	}

	/// <summary>
	/// Writes entries such as "D6DWhite&amp;True" in list order, joined by '-'. Joining a bool into
	/// the string yields True or False, which LoadDice's TryParse reads back.
	/// </summary>
	public void SaveDieLoad() {
		string savedice = string.Empty;
		string spart = string.Empty;
		
		for (int i = 0; i < Dice.Count; i++) {
			if (!String.IsNullOrEmpty(savedice))
				savedice = savedice + "-";
			
			spart = Dice[i].DieType + "&" + Dice[i].Enabled;
					
			savedice = savedice + spart;
		}
		PlayerPrefs.SetString("dieload", savedice);
	}

	public void SetAllDieColors(float bodr, float bodg, float bodb, float dotr, float dotg, float dotb) {
		foreach (DieManager die in Dice) {
			die.SetDieColor(bodr, bodg, bodb, dotr, dotg, dotb);
		}
	}

	/// <summary>
	/// Matches by ID, which equals the list index.
	/// </summary>
	public void SetDieColorByIndex(int index, float bodr, float bodg, float bodb, float dotr, float dotg, float dotb) {
		foreach (DieManager die in Dice) {
			if (die.ID == index)
				die.SetDieColor(bodr, bodg, bodb, dotr, dotg, dotb);
		}
	}

	/// <summary>
	/// Stores each die's current colors under keys for its own ID.
	/// </summary>
	public void SaveDieColors() {
		foreach (DieManager die in Dice) {
			die.SaveDieColors();
		}
	}
}
