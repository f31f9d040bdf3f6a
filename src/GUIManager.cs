/*
 * Drives the dice app's on-screen controls and keeps the user's choices in PlayerPrefs. Awake and
 * Start restore sound flags, die colours, the table theme, roll counts and the last rating offer
 * into AppManager's static fields, then show the shake tip on first launch. Opening a panel or tip
 * sets _isBusy and an AppManager.AppState value; the entry handlers return early while it is set,
 * and each panel's closing handler puts the state back to Normal and clears the flag. Die count,
 * colour and type changes are passed to the DiceManager found on DiceManagerObj, and the add,
 * remove and colour buttons are then refreshed from its state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUIManager : MonoBehaviour {
	public Animator TotalAnimator;
	public Text RollTotalText;
	public Button SoundButton;
    public Sprite SpeakerEnabled, SpeakerDisabled;
	public GameObject ExitPanel, DieColorsPanel, ShakeTipPanel, LockTipPanel, UITableMask;
	public Animator SoundOptionsAnim, DiceLockedAnim;
    public GameObject TablesPanel, RatingPanel, DiceManagerObj;
    public Button AddDieButton, RemDieButton, DieColorsButton, TablesButton;
    public Slider BodRedSlider, BodGreenSlider, BodBlueSlider, DotRedSlider, DotGreenSlider, DotBlueSlider;
    public Image PreviewColorBody, PreviewColorDots;
    public GameObject Table, PreviewBoard, RollBox;
    public Sprite PreviewBoardSprite, RollBoxSprite;
    public Sprite[] TableSprites;
    public cDieType[] DieTypes;
    /// <summary>
    /// Runtime copies of the sprite regions, rebuilt by ApplyTableTheme so the table, roll box and
    /// preview board meshes can use them as mainTexture.
    /// </summary>
    private Texture2D _tableTexture, _prevBoardTexture, _rollBoxTexture;

    public Image TablePreviewSprite;
    public Button TableSelectNextButton, TableSelectPrevButton;

    /// <summary>
    /// TableSelectIndex is the table being previewed in the tables panel; it only becomes the
    /// applied, saved table when TableSelectOKClick runs ApplyTableTheme. _dieSelectIndex is the
    /// die being edited, kept within 0 to 9 by the up and down buttons.
    /// </summary>
    private int TableSelectIndex, _dieSelectIndex;

    public Toggle ApplyAllToggle;
    public Button DieSelectUpButton, DieSelectDownButton, DieTypeUpButton, DieTypeDownButton;
    public Text DieSelectIndexLabel, DieTypeDescLbl;

    private bool _applyColorsToAll;
    /// <summary>
    /// Matched against cDieType.TypeIndex in ChangeDieType, and against the bounds of DieTypes in
    /// UpdateDieSelectButtons.
    /// </summary>
    private int _selectedDieTypeIndex;

	private AudioSource _audio;
	public AudioClip ConfirmSound, ClickSound, CompletedSound, LockSound;

	/// <summary>
	/// Set while any panel or tip is open; the add, remove, colours, tables, sound options and exit
	/// entry handlers return at once while it is true.
	/// </summary>
	private bool _isBusy;

    public bool IsBusy { get { return _isBusy; } }
    
    /// <summary>
    /// Only guards the current session; the saved "locktip" key is what stops the tip on later
    /// launches.
    /// </summary>
    private bool _lockTipDone;

	// Use this for initialization
	 void Awake() {
		// Set before anything else so that slider changes fired while saved values are restored
		// below are ignored by ColorSlidersChanged.
		AppManager.AppState = AppManager.AppStates.Loading;
		//Get saved sound settings
		if(PlayerPrefs.HasKey("SSnd"))
			AppManager.ShakeSoundOn = PlayerPrefs.GetString("SSnd").Equals("true");
		else
		{
			// Sound flags are stored as the strings "true" and "false"; a missing key means on and
			// is written at once, so later launches take the first branch.
			AppManager.ShakeSoundOn = true;
			PlayerPrefs.SetString("SSnd", "true");
		}

		if(PlayerPrefs.HasKey("BSnd"))
			AppManager.ButtonSoundOn = PlayerPrefs.GetString("BSnd").Equals("true");
		else
		{
			AppManager.ButtonSoundOn = true;
			PlayerPrefs.SetString("BSnd", "true");
		}

		if(PlayerPrefs.HasKey("CSnd"))
			AppManager.CompletedSoundOn = PlayerPrefs.GetString("CSnd").Equals("true");
		else
		{
			AppManager.CompletedSoundOn = true;
			PlayerPrefs.SetString("CSnd", "true");
		}
        if (!PlayerPrefs.HasKey("acta"))
        {
            PlayerPrefs.SetInt("acta", 1);
        }
        // The colour controls start on die 0's saved colours, defaulting to a white body (1) and
        // black dots (0) when no value is saved.
        _applyColorsToAll = PlayerPrefs.GetInt("acta", 1) == 1;
        ApplyAllToggle.isOn = _applyColorsToAll;
        BodRedSlider.value = PlayerPrefs.GetFloat("dbcolr0", 1);
        BodGreenSlider.value = PlayerPrefs.GetFloat("dbcolg0", 1);
        BodBlueSlider.value = PlayerPrefs.GetFloat("dbcolb0", 1);
        DotRedSlider.value = PlayerPrefs.GetFloat("ddcolr0", 0);
        DotGreenSlider.value = PlayerPrefs.GetFloat("ddcolg0", 0);
        DotBlueSlider.value = PlayerPrefs.GetFloat("ddcolb0", 0);

        PreviewColorBody.color = new Color(BodRedSlider.value, BodGreenSlider.value, BodBlueSlider.value, 255);
        PreviewColorDots.color = new Color(DotRedSlider.value, DotGreenSlider.value, DotBlueSlider.value, 255);

        // A "shakertip" value of 0, which is also what a first launch reads, shows the shake tip
        // and holds the UI busy until ShakeTipDone saves 1.
        if (PlayerPrefs.GetInt("shakertip", 0) == 0)
        {
            _isBusy = true;
            ShakeTipPanel.GetComponent<Animator>().SetTrigger("PanelEnter");
            AppManager.AppState = AppManager.AppStates.ShakeTip;
        }
        else
        {
            AppManager.AppState = AppManager.AppStates.Normal;
        }

        _dieSelectIndex = 0;
		// The AudioSource is added here at runtime, so every PlayOneShot call below depends on
		// Awake having run first.
		_audio = transform.gameObject.AddComponent<AudioSource>();
	}
	void Start () {
        //Load in game rolls/stats
        if (PlayerPrefs.HasKey("trlls"))
            AppManager.TotalAppRolls = PlayerPrefs.GetInt("trlls");
        else
        {
            // On first launch the roll count starts at 0 and the rating offer clock starts now, so
            // CheckRateOffer can't fire for at least 20 days.
            PlayerPrefs.SetInt("trlls", 0);
            AppManager.TotalAppRolls = 0;
        }
        if (PlayerPrefs.HasKey("lroff"))
            AppManager.LastRateOffer = Convert.ToDateTime(PlayerPrefs.GetString("lroff"));
        else
        {
            AppManager.LastRateOffer = DateTime.Now;
            PlayerPrefs.SetString("lroff", AppManager.LastRateOffer.ToString());
        }

        // Restores the saved table index and sets the preview and its arrow buttons to match
        // before applying the theme. With 4 sprites and index 3, Prev is on and Next is off.
        AppManager.CurrentTable = PlayerPrefs.GetInt("ctbl", 0);
        TableSelectIndex = AppManager.CurrentTable;

        TablePreviewSprite.sprite = TableSprites[TableSelectIndex];
        TableSelectPrevButton.interactable = TableSelectIndex == 0 ? false : true;
        TableSelectNextButton.interactable = TableSelectIndex < TableSprites.Length - 1 ? true : false;
        ApplyTableTheme();
        
	}

    /// <summary>
    /// Stores the chosen table and copies the sprite regions into new textures so the meshes can
    /// use them as mainTexture. Each call allocates new Texture2D objects and destroys the earlier
    /// ones.
    /// </summary>
    private void ApplyTableTheme()
    {
        // Saves the chosen table index; calling this from Start writes back the same value that
        // was just read.
        PlayerPrefs.SetInt("ctbl", TableSelectIndex);
        Sprite sourceSprite = TableSprites[TableSelectIndex];
        // The three textures are always made together, so one null check covers all of them.
        // Destroying the earlier ones stops each table change from leaving unused textures in
        // memory.
        if (_tableTexture != null)
        {
            Destroy(_tableTexture);
            Destroy(_prevBoardTexture);
            Destroy(_rollBoxTexture);
        }
        _tableTexture = new Texture2D((int)sourceSprite.textureRect.width, (int)sourceSprite.textureRect.height);
        var pixels = sourceSprite.texture.GetPixels((int)sourceSprite.textureRect.x, (int)sourceSprite.textureRect.y, (int)sourceSprite.textureRect.width, (int)sourceSprite.textureRect.height);
        // GetPixels returns rows from the bottom left, so this is the bottom-left pixel of the
        // table sprite. It is used to tint the roll box and preview board to match the table.
        Color bevelColor = pixels[0];
        _tableTexture.SetPixels(pixels);
        _tableTexture.Apply();

        _prevBoardTexture = new Texture2D((int)PreviewBoardSprite.textureRect.width, (int)PreviewBoardSprite.textureRect.height);
        pixels = PreviewBoardSprite.texture.GetPixels((int)PreviewBoardSprite.textureRect.x, (int)PreviewBoardSprite.textureRect.y, (int)PreviewBoardSprite.textureRect.width, (int)PreviewBoardSprite.textureRect.height);
        _prevBoardTexture.SetPixels(pixels);
        _prevBoardTexture.Apply();

        _rollBoxTexture = new Texture2D((int)RollBoxSprite.textureRect.width, (int)RollBoxSprite.textureRect.height);
        pixels = RollBoxSprite.texture.GetPixels((int)RollBoxSprite.textureRect.x, (int)RollBoxSprite.textureRect.y, (int)RollBoxSprite.textureRect.width, (int)RollBoxSprite.textureRect.height);
        _rollBoxTexture.SetPixels(pixels);
        _rollBoxTexture.Apply();

        Table.GetComponent<Renderer>().material.mainTexture = _tableTexture;
        RollBox.GetComponent<Renderer>().material.mainTexture = _rollBoxTexture;
        RollBox.GetComponent<Renderer>().material.color = bevelColor;

        PreviewBoard.GetComponent<Renderer>().material.mainTexture = _prevBoardTexture;
        PreviewBoard.GetComponent<Renderer>().material.color = bevelColor;

        // The tables button shows the applied table's sprite.
        TablesButton.GetComponent<Image>().sprite = sourceSprite;
        
    }

	public void PlayLock() {
		_audio.PlayOneShot(LockSound);
	}

    /// <summary>
    /// Returns true when the lock tip is shown now or was already shown this session. It shows the
    /// tip once, only while "locktip" is still 0, and then leaves it to LockTipDone to save 1. It
    /// returns false when an earlier session already finished the tip.
    /// </summary>
    public bool CheckLockTip()
    {
        if (_lockTipDone)
            return true;

        if (PlayerPrefs.GetInt("locktip", 0) == 0)
        {
            LockTipPanel.GetComponent<Animator>().SetTrigger("PanelEnter");
            AppManager.AppState = AppManager.AppStates.LockTip;
            _lockTipDone = true;
            _isBusy = true;

            return true;
        }

        return false;
    }

    public void CheckRateOffer()
    {
        // Shows the rating panel only after more than 20 days and more than 100 rolls. For
        // example, a last offer 21 days ago with 101 rolls shows it; 21 days with 100 rolls does
        // not. The offer time is reset and saved as soon as the panel is shown.
        TimeSpan ts = DateTime.Now.Subtract(AppManager.LastRateOffer);
        if (ts.TotalDays > 20 && AppManager.TotalAppRolls > 100)
        {
            AppManager.LastRateOffer = DateTime.Now;
            PlayerPrefs.SetString("lroff", AppManager.LastRateOffer.ToString());
            RatingPanel.GetComponent<Animator>().SetTrigger("PanelEnter");
            AppManager.AppState = AppManager.AppStates.Rating;
            _isBusy = true;
        }
    }

	public void AlertLockedDice() {
		DiceLockedAnim.SetTrigger("BounceEnter");
	}

    /// <summary>
    /// Turns off every entry button. UpdateAddRemButtons is what turns them back on.
    /// </summary>
    public void DisableButtons()
    {
        RemDieButton.interactable = false;
        AddDieButton.interactable = false;
        DieColorsButton.interactable = false;
        TablesButton.interactable = false;
        SoundButton.interactable = false;
    }

	/// <summary>
	/// HighestEnabledDie gives -1 or 0 when there are no dice or only the first die, so only adding
	/// is allowed. 9 is the tenth and last die, so only removing is allowed. Any value in between
	/// allows both.
	/// </summary>
	public void UpdateAddRemButtons() {
		int highestEnabled = DiceManagerObj.GetComponent<DiceManager>().HighestEnabledDie();
		switch(highestEnabled) {
		case(-1):
		case(0):
			RemDieButton.interactable = false;
			AddDieButton.interactable = true; // /Empty, add only
			break;
		case(9):
			RemDieButton.interactable = true;
			AddDieButton.interactable = false;
			break;
		default:
			RemDieButton.interactable = true;
			AddDieButton.interactable = true;
			break;
			
		}
        // These three are turned back on every time, which undoes DisableButtons.
        DieColorsButton.interactable = true;
        TablesButton.interactable = true;
        SoundButton.interactable = true;
	}

	//On Add Die click, enable one die.
	public void AddDieClick() {
		if(_isBusy) return;
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ClickSound);
		// EnableDie runs before the button refresh so that HighestEnabledDie counts the new die.
		DiceManagerObj.GetComponent<DiceManager>().EnableDie();
		UpdateAddRemButtons();
	}

    //On Rem Die Click, disable last die (rem 1).
    public void RemDieClick()
    {
        if (_isBusy) return;
        if (AppManager.ButtonSoundOn)
        {
            _audio.PlayOneShot(ClickSound);
        }
        DiceManagerObj.GetComponent<DiceManager>().DisableDie();
        UpdateAddRemButtons();
        
    }

	/// <summary>
	/// A total of -1 shows "X" with no bounce and no sound; any other total bounces the text and,
	/// if enabled, plays the completed sound.
	/// </summary>
	public void UpdateRollTotal(int total) {
		String totStr = total==-1 ? "X" : total.ToString();
		RollTotalText.text = totStr;

		//Do particle/anim for GUI Text
		if(!totStr.Equals("X"))
		{
			TotalAnimator.SetTrigger("TextBounce");
			if(AppManager.CompletedSoundOn)
				_audio.PlayOneShot(CompletedSound);
		}
		
	}

	/// <summary>
	/// The three setters below each store the flag in AppManager and save it as a string under its
	/// own key, read back by Awake.
	/// </summary>
	public void SetShakeSound(bool enablesound){
		AppManager.ShakeSoundOn = enablesound;
		if(AppManager.ShakeSoundOn)
			PlayerPrefs.SetString("SSnd", "true");
		else
			PlayerPrefs.SetString("SSnd", "false");
	}

	public void SetButtonSound(bool enablesound){
		AppManager.ButtonSoundOn = enablesound;
		if(AppManager.ButtonSoundOn)
			PlayerPrefs.SetString("BSnd", "true");
		else
			PlayerPrefs.SetString("BSnd", "false");
	}

	public void SetCompletedSound(bool enablesound){
		AppManager.CompletedSoundOn = enablesound;
		if(AppManager.CompletedSoundOn)
			PlayerPrefs.SetString("CSnd", "true");
		else
			PlayerPrefs.SetString("CSnd", "false");
	}

	/// <summary>
	/// The mask is turned on with the busy flag and turned off again in CloseSoundOptions.
	/// </summary>
	public void ShowSoundOptions() {
		if(_isBusy) return;
		_isBusy = true;
		UITableMask.SetActive(true);
		SoundOptionsAnim.SetTrigger("BounceStay");
	}

	public void CloseSoundOptions() {
		SoundOptionsAnim.SetTrigger("BounceLeave");
		_isBusy = false;
		UITableMask.SetActive(false);
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ConfirmSound);
	}

	public void EnableShakeSound(bool enable) {
		AppManager.ShakeSoundOn = enable;
		// Unlike SetShakeSound, this plays a click when enabling, if button sounds are on.
		if(enable)
		{
			if(AppManager.ButtonSoundOn)
				_audio.PlayOneShot(ClickSound);
			PlayerPrefs.SetString("SSnd", "true");
		}
		else
			PlayerPrefs.SetString("SSnd", "false");
	}

    /// <summary>
    /// Saves the toggle as 1 or 0 under "acta", the same key Awake reads to restore it, and then
    /// refreshes the colour previews.
    /// </summary>
    public void ApplyColorToAllToggleChanged()
    {
        _applyColorsToAll = ApplyAllToggle.isOn;
        PlayerPrefs.SetInt("acta", _applyColorsToAll ? 1 : 0);
        ColorSlidersChanged();
    }

	public void ExitButtonClick() {
		if(_isBusy) return;
		// The state is set to Leaving until ExitNoClick returns it to Normal; ExitYesClick quits
		// instead.
		AppManager.AppState = AppManager.AppStates.Leaving;
		ExitPanel.GetComponent<Animator>().SetTrigger("PanelEnter");
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ClickSound);
		// The entry clicks stay held back while the exit prompt is up; ExitNoClick frees them.
		_isBusy = true;
	}
	
	public void ExitYesClick() {
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ConfirmSound);
		Application.Quit();
	}

	public void ExitNoClick() {
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ConfirmSound);
		ExitPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
		AppManager.AppState = AppManager.AppStates.Normal;
		_isBusy = false;
	}

	public void ColorSlidersChanged() {
		// AppState is set to Loading first thing in Awake, so slider changes fired while Awake
		// restores saved values are ignored here.
		if(AppManager.AppState == AppManager.AppStates.Loading) return;
        UpdatePreviewColors();
	}

    /// <summary>
    /// Copies the six slider values into the body and dot preview images; the die itself is not
    /// changed until ApplyColor runs.
    /// </summary>
    private void UpdatePreviewColors()
    {
        PreviewColorBody.color = new Color(BodRedSlider.value, BodGreenSlider.value, BodBlueSlider.value, 255);
        PreviewColorDots.color = new Color(DotRedSlider.value, DotGreenSlider.value, DotBlueSlider.value, 255);

    }

    /// <summary>
    /// With the toggle on, the slider colours go to every die. With it off, they go only to the die
    /// at _dieSelectIndex.
    /// </summary>
    private void ApplyColor()
    {
        if (ApplyAllToggle.isOn)
        {
            DiceManagerObj.GetComponent<DiceManager>().SetAllDieColors(BodRedSlider.value, BodGreenSlider.value,
                                                                       BodBlueSlider.value, DotRedSlider.value, 
                                                                       DotGreenSlider.value, DotBlueSlider.value);
        }
        else {
            DiceManagerObj.GetComponent<DiceManager>().SetDieColorByIndex(_dieSelectIndex,
                                                                          BodRedSlider.value, BodGreenSlider.value,
                                                                          BodBlueSlider.value, DotRedSlider.value,
                                                                          DotGreenSlider.value, DotBlueSlider.value);
        }
    }

	/// <summary>
	/// The colours are applied, then saved, then the panel closes. Skipping ApplyColor would save
	/// the colours from before the edit.
	/// </summary>
	public void ColorsOKClicked() {
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ConfirmSound);
        ApplyColor();
        DiceManagerObj.GetComponent<DiceManager>().SaveDieColors();
        DiceManagerObj.GetComponent<DiceManager>().SaveDieLoad();
		DieColorsPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
		AppManager.AppState = AppManager.AppStates.Normal;
		_isBusy = false;
	}

	public void DieColorsButtonClick() {
		if(_isBusy) return;
		if(AppManager.ButtonSoundOn)
			_audio.PlayOneShot(ClickSound);
		DieColorsPanel.GetComponent<Animator>().SetTrigger("PanelEnter");
        // The preview sprites and description are loaded for the selected die before the buttons
        // are refreshed, so the type arrows reflect that die's type.
        LoadDieType();
        UpdateDieSelectButtons();
		AppManager.AppState = AppManager.AppStates.DieColors;
		_isBusy = true;
	}

    /// <summary>
    /// The die arrows stop at indices 0 and 9, and the type arrows stop at the ends of DieTypes.
    /// These bounds are what keep the increments in the click handlers in range.
    /// </summary>
    private void UpdateDieSelectButtons()
    {
        DieSelectUpButton.interactable = _dieSelectIndex < 9;
        DieSelectDownButton.interactable = _dieSelectIndex > 0;
        DieTypeUpButton.interactable = _selectedDieTypeIndex < (DieTypes.Length - 1);
        DieTypeDownButton.interactable = _selectedDieTypeIndex > 0;
    }

    /// <summary>
    /// Looks up the die type from the first three characters of the die's type string, matched
    /// against DieTypeID. If no type matches, the selected index, sprites and description stay as
    /// they were.
    /// </summary>
    private void LoadDieType()
    {
        string dieTypeVal = DiceManagerObj.GetComponent<DiceManager>().GetDieType(_dieSelectIndex).Substring(0, 3);
        foreach (cDieType dt in DieTypes)
        {
            if (dt.DieTypeID.Equals(dieTypeVal))
            {
                _selectedDieTypeIndex = dt.TypeIndex;
                PreviewColorBody.sprite = dt.PreviewOuterSprite;
                PreviewColorDots.sprite = dt.PreviewInnerSprite;
                DieTypeDescLbl.text = dt.DieDescription;
                break;
            }
        }
    }

    /// <summary>
    /// Finds the type whose TypeIndex equals _selectedDieTypeIndex, swaps the preview sprites and
    /// description, and tells DiceManager to change the selected die to that type.
    /// </summary>
    private void ChangeDieType()
    {
        foreach (cDieType dt in DieTypes)
        {
            if (dt.TypeIndex == _selectedDieTypeIndex)
            {
                PreviewColorBody.sprite = dt.PreviewOuterSprite;
                PreviewColorDots.sprite = dt.PreviewInnerSprite;
                DiceManagerObj.GetComponent<DiceManager>().ChangeDieType(dt.DieTypeID, _dieSelectIndex);
                DieTypeDescLbl.text = dt.DieDescription;
                break;
            }
        }
    }

    /// <summary>
    /// Reads the saved colours for the newly selected die from keys built with its index, such as
    /// "dbcolr3" for die 3, falling back to a white body and black dots.
    /// </summary>
    private void UpdateColorControls()
    {
        BodRedSlider.value = PlayerPrefs.GetFloat("dbcolr" + _dieSelectIndex, 1);
        BodGreenSlider.value = PlayerPrefs.GetFloat("dbcolg" + _dieSelectIndex, 1);
        BodBlueSlider.value = PlayerPrefs.GetFloat("dbcolb" + _dieSelectIndex, 1);
        DotRedSlider.value = PlayerPrefs.GetFloat("ddcolr" + _dieSelectIndex, 0);
        DotGreenSlider.value = PlayerPrefs.GetFloat("ddcolg" + _dieSelectIndex, 0);
        DotBlueSlider.value = PlayerPrefs.GetFloat("ddcolb" + _dieSelectIndex, 0);

        PreviewColorBody.color = new Color(BodRedSlider.value, BodGreenSlider.value, BodBlueSlider.value, 255);
        PreviewColorDots.color = new Color(DotRedSlider.value, DotGreenSlider.value, DotBlueSlider.value, 255);
    }

    public void DieSelectUpClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        //Apply
        ApplyColor();
        // Saved before the step, so UpdateColorControls reads the colours just applied.
        DiceManagerObj.GetComponent<DiceManager>().SaveDieColors();

        //Step up
        _dieSelectIndex++;
        //check up/down colours
        LoadDieType();
        // Runs after LoadDieType so that the type arrows use the new die's type index.
        UpdateDieSelectButtons();
        //Update ui text
        UpdateColorControls();
        // The label is one-based: index 2 shows "3".
        DieSelectIndexLabel.text = (_dieSelectIndex + 1).ToString();

    }

    public void DieSelectDownClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        //Apply
        ApplyColor();
        // The current die's colours are applied and saved before the index moves, so they are not
        // lost when the sliders reload for the next die.
        DiceManagerObj.GetComponent<DiceManager>().SaveDieColors();
        //Step down
        _dieSelectIndex--;
        //check up/down colours
        LoadDieType();
        UpdateDieSelectButtons();
        //Update ui text
        UpdateColorControls();
        // The label is one-based: index 0 shows "1".
        DieSelectIndexLabel.text = (_dieSelectIndex + 1).ToString();

    }

    public void DieTypeUpClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        // Step order: the index moves, the arrow bounds are refreshed, the die's type changes, and
        // then ApplyColor puts the current slider colours on the new type.
        _selectedDieTypeIndex++;
        UpdateDieSelectButtons();
        ChangeDieType();
        ApplyColor();
    }

    public void DieTypeDownClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        // Same order as DieTypeUpClick, stepping down one type instead.
        _selectedDieTypeIndex--;
        UpdateDieSelectButtons();
        ChangeDieType();
        ApplyColor();
    }

    /// <summary>
    /// Saving 1 here stops Awake from showing the shake tip again on later launches.
    /// </summary>
    public void ShakeTipDone()
    {
        PlayerPrefs.SetInt("shakertip", 1);
        ShakeTipPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
        AppManager.AppState = AppManager.AppStates.Normal;
        _isBusy = false;
    }

    public void LockTipDone()
    {
        // Saving 1 makes later CheckLockTip calls return false without showing the tip.
        PlayerPrefs.SetInt("locktip", 1);
        LockTipPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
        AppManager.AppState = AppManager.AppStates.Normal;
        _isBusy = false;
    }

    
    public void ShowTablesClick()
    {
        if (_isBusy) return;
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        //Lock UI
        TablesPanel.GetComponent<Animator>().SetTrigger("PanelEnter");
        AppManager.AppState = AppManager.AppStates.TableSelection;
        // The panel is started by its own TablesPanelManager after the enter trigger is set; the
        // UI is held busy until TableSelectOKClick.
        TablesPanel.GetComponent<TablesPanelManager>().InitTablesPanel();
        _isBusy = true;
    }

    public void TableSelectNextClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        // Only the preview changes here. The table is not applied or saved until OK, and the arrow
        // bounds keep the index inside TableSprites.
        TableSelectIndex++;
        
        TablePreviewSprite.sprite = TableSprites[TableSelectIndex];
        TableSelectPrevButton.interactable = TableSelectIndex == 0 ? false : true;
        TableSelectNextButton.interactable = TableSelectIndex < TableSprites.Length - 1 ? true : false;
    }

    public void TableSelectPrevClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ClickSound);
        // Mirrors TableSelectNextClick: Prev is turned off at index 0, which keeps the next
        // decrement from running.
        TableSelectIndex--;
        TablePreviewSprite.sprite = TableSprites[TableSelectIndex];
        TableSelectPrevButton.interactable = TableSelectIndex == 0 ? false : true;
        TableSelectNextButton.interactable = TableSelectIndex < TableSprites.Length - 1 ? true : false;

    }

    public void TableSelectOKClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ConfirmSound);
        // Applies and saves the previewed index, which replaces the textures and the tables button
        // sprite.
        ApplyTableTheme();
        TablesPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
        AppManager.AppState = AppManager.AppStates.Normal;
        _isBusy = false;
    }

    public void RatePanelYesClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ConfirmSound);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.gamedice");
        // Moves the offer time six months ahead. The 20-day check then counts from that future
        // time, so the offer can't return until more than 20 days after it.
        AppManager.LastRateOffer = DateTime.Now.AddMonths(6);
        PlayerPrefs.SetString("lroff", AppManager.LastRateOffer.ToString());
        RatingPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
        AppManager.AppState = AppManager.AppStates.Normal;
        _isBusy = false;
    }

    public void RatePanelNoClick()
    {
        if (AppManager.ButtonSoundOn)
            _audio.PlayOneShot(ConfirmSound);
        // Declining doesn't change the offer time; the reset made when the panel was shown already
        // delays the next offer by more than 20 days.
        RatingPanel.GetComponent<Animator>().SetTrigger("PanelLeave");
        AppManager.AppState = AppManager.AppStates.Normal;
        _isBusy = false;
    }
    
}
