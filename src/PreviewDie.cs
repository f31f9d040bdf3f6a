using UnityEngine;

/// <summary>
/// The preview copy of a die in its camera slot; a tap on it (ClickScript) toggles its die's lock.
/// </summary>
public class PreviewDie : MonoBehaviour {
	public int ID = -1;
	public string dieType;
	public bool Locked = false;
	public int Value;

	/// <summary>
	/// Keeps the roll's value for the slot to show.
	/// </summary>
	public void Finalize(int value) {
		Value = value;
	}

	public void Clicked() {
		// The preview die sits in its preview slot, which sits on the die's DieManager.
		transform.parent.parent.GetComponent<DieManager>().ToggleLock();
	}
}
