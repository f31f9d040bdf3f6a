using UnityEngine;

/// <summary>
/// Sits on the tables panel; readies it as it opens.
/// </summary>
public class TablesPanelManager : MonoBehaviour {
	public void InitTablesPanel() {
		GUIManager guiManager = GameObject.Find("GUIManager").GetComponent<GUIManager>();
		guiManager.TablePreviewSprite.sprite = guiManager.TableSprites[PlayerPrefs.GetInt("ctbl", 0)];
	}
}
