// The Unity scene and player's part, for the console: builds in code what the scene file would hold
// (placeholder dice, blank art, plain-coloured tables), runs the frames on the engine stand-in and
// turns typed commands into shakes, touches and presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code every object the game scripts look up, then turns typed commands into frames and
/// input. Controls lets a command reach a control by its name.
/// </summary>
public class GameScene {
	public GUIManager Gui;
	public DiceManager Dice;
	public ShakerMover Shaker;
	public readonly Dictionary<string, Component> Controls = new Dictionary<string, Component>();
	/// <summary>
	/// A control listed here counts as on screen only while its panel is open. A control not listed
	/// is always on screen.
	/// </summary>
	private readonly Dictionary<string, Animator> _panelOf = new Dictionary<string, Animator>();
	private readonly List<Animator> _panels = new List<Animator>();
	private readonly AudioClip _hit = new AudioClip("Hit");

	public GameScene() {
		Player.Reset();
		GameObject guiObject = new GameObject("GUIManager");
		Gui = guiObject.AddComponent<GUIManager>();
		GameObject diceObject = new GameObject("DiceManager");
		Dice = diceObject.AddComponent<DiceManager>();
		Gui.DiceManagerObj = diceObject;

		Animator exitPanel = Panel("ExitPanel"), colorsPanel = Panel("DieColorsPanel"), tablesPanel = Panel("TablesPanel");
		Animator soundPanel = Panel("SoundOptions"), ratingPanel = Panel("RatingPanel"), lockTipPanel = Panel("LockTipPanel");
		Gui.ExitPanel = exitPanel.gameObject;
		Gui.DieColorsPanel = colorsPanel.gameObject;
		Gui.TablesPanel = tablesPanel.gameObject;
		tablesPanel.gameObject.AddComponent<TablesPanelManager>();
		Gui.RatingPanel = ratingPanel.gameObject;
		Gui.LockTipPanel = lockTipPanel.gameObject;
		Gui.ShakeTipPanel = Panel("ShakeTipPanel").gameObject;
		Gui.SoundOptionsAnim = soundPanel;
		Gui.DiceLockedAnim = new GameObject("DiceLockedAlert").AddComponent<Animator>();
		Gui.UITableMask = new GameObject("UITableMask");
		Gui.RollTotalText = Make<Text>("RollTotal", null);
		Gui.RollTotalText.text = "X";
		Gui.TotalAnimator = Gui.RollTotalText.gameObject.AddComponent<Animator>();

		Gui.AddDieButton = ButtonFor("AddDie", Gui.AddDieClick, null);
		Gui.RemDieButton = ButtonFor("RemDie", Gui.RemDieClick, null);
		Gui.DieColorsButton = ButtonFor("DieColors", Gui.DieColorsButtonClick, null);
		Gui.TablesButton = ButtonFor("Tables", Gui.ShowTablesClick, null);
		Gui.SoundButton = ButtonFor("Sound", Gui.ShowSoundOptions, null);
		ButtonFor("Exit", Gui.ExitButtonClick, null);
		Gui.TableSelectNextButton = ButtonFor("TableNext", Gui.TableSelectNextClick, tablesPanel);
		Gui.TableSelectPrevButton = ButtonFor("TablePrev", Gui.TableSelectPrevClick, tablesPanel);
		ButtonFor("TablesOK", Gui.TableSelectOKClick, tablesPanel);
		Gui.DieSelectUpButton = ButtonFor("DieSelectUp", Gui.DieSelectUpClick, colorsPanel);
		Gui.DieSelectDownButton = ButtonFor("DieSelectDown", Gui.DieSelectDownClick, colorsPanel);
		Gui.DieTypeUpButton = ButtonFor("DieTypeUp", Gui.DieTypeUpClick, colorsPanel);
		Gui.DieTypeDownButton = ButtonFor("DieTypeDown", Gui.DieTypeDownClick, colorsPanel);
		ButtonFor("ColorsOK", Gui.ColorsOKClicked, colorsPanel);
		ButtonFor("SoundOK", Gui.CloseSoundOptions, soundPanel);
		ButtonFor("ExitYes", Gui.ExitYesClick, exitPanel);
		ButtonFor("ExitNo", Gui.ExitNoClick, exitPanel);
		ButtonFor("RateYes", Gui.RatePanelYesClick, ratingPanel);
		ButtonFor("RateNo", Gui.RatePanelNoClick, ratingPanel);
		ButtonFor("LockTipOK", Gui.LockTipDone, lockTipPanel);
		Gui.BodRedSlider = SliderFor("BodRed", colorsPanel);
		Gui.BodGreenSlider = SliderFor("BodGreen", colorsPanel);
		Gui.BodBlueSlider = SliderFor("BodBlue", colorsPanel);
		Gui.DotRedSlider = SliderFor("DotRed", colorsPanel);
		Gui.DotGreenSlider = SliderFor("DotGreen", colorsPanel);
		Gui.DotBlueSlider = SliderFor("DotBlue", colorsPanel);
		Gui.ApplyAllToggle = Make<Toggle>("ApplyAll", colorsPanel);
		Gui.ApplyAllToggle.onValueChanged.AddListener(on => Gui.ApplyColorToAllToggleChanged());
		Make<Toggle>("ShakeSound", soundPanel).onValueChanged.AddListener(Gui.EnableShakeSound);
		Make<Toggle>("ButtonSound", soundPanel).onValueChanged.AddListener(Gui.SetButtonSound);
		Make<Toggle>("CompletedSound", soundPanel).onValueChanged.AddListener(Gui.SetCompletedSound);
		Gui.PreviewColorBody = Make<Image>("PreviewColorBody", colorsPanel);
		Gui.PreviewColorDots = Make<Image>("PreviewColorDots", colorsPanel);
		Gui.DieSelectIndexLabel = Make<Text>("DieSelectIndex", colorsPanel);
		Gui.DieSelectIndexLabel.text = "1";
		Gui.DieTypeDescLbl = Make<Text>("DieTypeDesc", colorsPanel);
		Gui.TablePreviewSprite = Make<Image>("TablePreview", tablesPanel);

		Gui.Table = Board("Table");
		Gui.RollBox = Board("RollBox");
		Gui.PreviewBoard = Board("PreviewBoard");
		Gui.SpeakerEnabled = Gui.SpeakerDisabled = Gui.PreviewBoardSprite = Gui.RollBoxSprite = Plain(new Color(1f, 1f, 1f));
		// Each table is a single flat colour, so any one pixel of its sprite gives the tint a
		// board should take.
		Gui.TableSprites = new Sprite[] { Plain(new Color(0.1f, 0.5f, 0.2f)), Plain(new Color(0.1f, 0.2f, 0.6f)), Plain(new Color(0.5f, 0.1f, 0.1f)) };
		// ids and descriptions pair up by position. The loop runs to ids.Length, so descriptions
		// must be no shorter. TypeIndex is the position here.
		string[] ids = { "D2D", "D4D", "D6D", "D8D", "D10", "D12", "D20", "D99" };
		string[] descriptions = { "Coin", "Four sided", "Six sided", "Eight sided", "Ten sided", "Twelve sided", "Twenty sided", "Percentile" };
		Gui.DieTypes = new cDieType[ids.Length];
		for (int i = 0; i < ids.Length; i++)
			Gui.DieTypes[i] = new cDieType { TypeIndex = i, DieTypeID = ids[i], DieDescription = descriptions[i], PreviewOuterSprite = Gui.RollBoxSprite, PreviewInnerSprite = Gui.RollBoxSprite };
		Gui.ConfirmSound = new AudioClip("Confirm");
		Gui.ClickSound = new AudioClip("Click");
		Gui.CompletedSound = new AudioClip("Completed");
		Gui.LockSound = new AudioClip("Lock");

		Dice.guiObject = guiObject;
		// Far from the table and spaced so that a tap in one slot's viewport reaches only its die.
		Dice.PreviewObjectsPosition = new Vector3(0f, 0f, 1000f);
		Dice.PreviewObjectsSpacing = 10f;
		Dice.GameDieObject = Player.MakePrefab(new GameObject("Die"));
		Dice.GameDieObject.AddComponent<DieManager>();
		Dice.DiePreviewObject = Player.MakePrefab(new GameObject("PreviewSlot"));
		GameObject previewCamera = new GameObject("Camera");
		previewCamera.AddComponent<Camera>();
		previewCamera.AddComponent<ClickScript>();
		previewCamera.transform.parent = Dice.DiePreviewObject.transform;
		previewCamera.transform.localPosition = new Vector3(0f, -0.15f, -2f);
		Dice.D2DDie = DiePrefab(new string[] { "Heads", "Tails" });
		Dice.D4DDie = DiePrefab(Numbered(4, 1, 1));
		Dice.D6DDie = DiePrefab(Numbered(6, 1, 1));
		Dice.D8DDie = DiePrefab(Numbered(8, 1, 1));
		Dice.D10DDie = DiePrefab(Numbered(10, 0, 1));
		Dice.D12DDie = DiePrefab(Numbered(12, 1, 1));
		Dice.D20DDie = DiePrefab(Numbered(20, 1, 1));
		Dice.D99DDie = DiePrefab(Numbered(10, 0, 10));
		Dice.D2DPreviewDie = PreviewPrefab();
		Dice.D4DPreviewDie = PreviewPrefab();
		Dice.D6DPreviewDie = PreviewPrefab();
		Dice.D8DPreviewDie = PreviewPrefab();
		Dice.D10DPreviewDie = PreviewPrefab();
		Dice.D12DPreviewDie = PreviewPrefab();
		Dice.D20DPreviewDie = PreviewPrefab();
		Dice.D99DPreviewDie = PreviewPrefab();

		GameObject shakerObject = new GameObject("shaker");
		shakerObject.transform.position = new Vector3(0f, 3f, -4f);
		Shaker = shakerObject.AddComponent<ShakerMover>();
		Shaker.ThrowDirection = new Vector3(0f, 0f, 1f);
	}

	/// <summary>
	/// A repeated name replaces the earlier control in Controls. Its panel entry stays unless the
	/// new control names a panel.
	/// </summary>
	private T Make<T>(string name, Animator panel) where T : Component, new() {
		T control = new GameObject(name).AddComponent<T>();
		Controls[name] = control;
		if (panel != null)
			_panelOf[name] = panel;
		return control;
	}

	private Button ButtonFor(string name, Action handler, Animator panel) {
		Button button = Make<Button>(name, panel);
		button.gameObject.AddComponent<Image>();
		button.onClick.AddListener(handler);
		return button;
	}

	private Slider SliderFor(string name, Animator panel) {
		Slider slider = Make<Slider>(name, panel);
		slider.onValueChanged.AddListener(value => Gui.ColorSlidersChanged());
		return slider;
	}

	private Animator Panel(string name) {
		Animator panel = new GameObject(name).AddComponent<Animator>();
		_panels.Add(panel);
		return panel;
	}

	private static GameObject Board(string name) {
		GameObject board = new GameObject(name);
		board.AddComponent<Renderer>().materials = new Material[] { new Material(name) };
		return board;
	}

	private static Sprite Plain(Color color) {
		Texture2D texture = new Texture2D(4, 4);
		texture.SetPixels(Enumerable.Repeat(color, 16).ToArray());
		return Sprite.Create(texture, new Rect(0f, 0f, 4f, 4f));
	}

	/// <summary>
	/// Gives count labels, starting at first and stepping by step. (10, 0, 10) gives "0", "10", ...
	/// "90"; a count of 0 gives an empty array.
	/// </summary>
	private static string[] Numbered(int count, int first, int step) {
		return Enumerable.Range(0, count).Select(i => (first + i * step).ToString()).ToArray();
	}

	private GameObject DiePrefab(string[] sides) {
		GameObject die = Player.MakePrefab(new GameObject("Die"));
		die.AddComponent<DiePhysics>().HitSound = _hit;
		die.AddComponent<Rigidbody>().isKinematic = true;
		AddBody(die);
		// Placeholder geometry: the sides spread evenly over the die's sphere.
		for (int i = 0; i < sides.Length; i++) {
			// y is the middle of n equal bands from top to bottom, so side 0 sits highest and the
			// last side lowest. With 2 sides, y is 0.5 and -0.5. r keeps each point on the unit
			// sphere, and each side turns a further 2.4 radians about the vertical.
			float y = 1f - (2f * i + 1f) / sides.Length, r = (float)Math.Sqrt(1f - y * y), angle = i * 2.4f;
			GameObject side = new GameObject(sides[i]);
			side.transform.parent = die.transform;
			side.transform.localPosition = new Vector3((float)Math.Cos(angle) * r, y, (float)Math.Sin(angle) * r) * 0.5f;
		}
		return die;
	}

	private static GameObject PreviewPrefab() {
		GameObject preview = Player.MakePrefab(new GameObject("PreviewDie"));
		preview.tag = "previewdie";
		preview.AddComponent<PreviewDie>();
		AddBody(preview);
		return preview;
	}

	private static void AddBody(GameObject go) {
		go.AddComponent<Collider>();
		// Body first, dots second. BodyColor finds the body by name, but other code may take the
		// dots as materials[1].
		go.AddComponent<Renderer>().materials = new Material[] { new Material("matBase"), new Material("matDots") };
	}

	public void Frames(float seconds) {
		// The frame count is seconds / Time.deltaTime, rounded with halves to even and recomputed
		// on each pass. If deltaTime is 0.02, one second is 50 frames.
		for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Player.quit; i++)
			Player.Frame();
	}

	/// <summary>
	/// Lets game time run until the scene is quiet: a second at least, then while dice are in the cup
	/// or rolling (at most half a minute).
	/// </summary>
	public void Settle() {
		Frames(1f);
		// The 1500-frame cap keeps a die that never comes to rest from holding a command forever.
		// DiceList is rebuilt every frame, so dice added meanwhile are watched too.
		for (int i = 0; i < 1500 && !Player.quit && (Shaker.CanShake || DiceList().Any(d => d.dieState == DieManager.DieState.Shaking || d.dieState == DieManager.DieState.Flying || d.dieState == DieManager.DieState.Rolling)); i++)
			Player.Frame();
		Frames(0.2f);
	}

	/// <summary>
	/// Runs one typed command; false once the game has quit.
	/// </summary>
	public bool Command(string line) {
		string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Component control = null;
		if (word.Length == 0)
			return true;
		bool onControl = word[0] == "press" || word[0] == "slide" || word[0] == "toggle";
		// A known control whose panel is closed is reported the same way as an unknown name, and
		// no frame runs.
		if (onControl && (!Controls.TryGetValue(word[1], out control) || !Visible(word[1]))) {
			Console.WriteLine("no " + word[1] + " on the screen");
			return true;
		}
		switch (word[0]) {
		case "shake":
			// The x reading flips sign on each of 50 frames. The steady (0, 0, -1) left afterwards
			// gives later frames no swing to read.
			for (int i = 0; i < 50; i++) {
				Input.acceleration = new Vector3(i % 2 == 0 ? 2.5f : -2.5f, -1f, 0f);
				Player.Frame();
			}
			Input.acceleration = new Vector3(0f, 0f, -1f);
			break;
		case "tap":
			Input.mousePosition = new Vector3(Number(word[1]), Number(word[2]), 0f);
			Input.mouseDown = true;
			Player.Frame();
			Input.mouseUp = true;
			Player.Frame();
			break;
		case "press":
			if (((Button)control).interactable)
				((Button)control).onClick.Invoke();
			break;
		case "slide":
			((Slider)control).value = Number(word[2]);
			break;
		case "toggle":
			((Toggle)control).isOn = word[2] == "on";
			break;
		case "wait":
			Frames(Number(word[1]));
			// Waiting returns without Settle, so the dice may still be moving when the screen is
			// printed.
			return !Player.quit;
		case "remove":
			// What an editor of the dice would call: DiceManager.RemoveDie on the selected die.
			Dice.SelectedDieID = (int)Number(word[1]);
			Dice.RemoveDie();
			break;
		default:
			Console.WriteLine("commands: shake, tap X Y, press NAME, slide NAME VALUE, toggle NAME on|off, wait SECONDS, remove ID");
			return true;
		}
		// Every other command ends on a quiet scene, so the screen printed after it shows settled
		// values.
		Settle();
		return !Player.quit;
	}

	private static float Number(string word) {
		// Invariant culture, so "0.5" reads the same on any machine. Text that is not a number
		// throws FormatException.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	private static bool IsOpen(Animator panel) {
		// Open is judged only from the panel's last trigger. Any other trigger, such as
		// "PanelLeave", counts as closed.
		return panel.LastTrigger == "PanelEnter" || panel.LastTrigger == "BounceStay";
	}

	private bool Visible(string name) {
		return !_panelOf.ContainsKey(name) || IsOpen(_panelOf[name]);
	}

	public List<DieManager> DiceList() {
		List<DieManager> dice = new List<DieManager>();
		// With no holder object the list is empty. Sorting by ID lets callers index the list by
		// die ID while the IDs run 0 to n-1.
		GameObject holder = GameObject.Find("GameDiceObjects");
		if (holder != null) {
			foreach (Transform t in holder.transform)
				dice.Add(t.GetComponent<DieManager>());
		}
		return dice.OrderBy(d => d.ID).ToList();
	}

	public static PreviewDie PreviewOf(DieManager die) {
		foreach (Transform slot in die.transform) {
			foreach (Transform t in slot) {
				if (t.GetComponent<PreviewDie>() != null)
					return t.GetComponent<PreviewDie>();
			}
		}
		return null;
	}

	public static Color BodyColor(DieManager die) {
		// Contains, not equality, so a material whose name gains a suffix, as Unity's "
		// (Instance)" copies do, still matches. If no material matches, First throws.
		return PreviewOf(die).GetComponent<Renderer>().materials.First(m => m.name.Contains("matBase")).color;
	}

	public string Screen() {
		StringBuilder screen = new StringBuilder();
		screen.AppendLine("total: " + Gui.RollTotalText.text + "   state: " + AppManager.AppState + "   open: " + string.Join(" ", _panels.Where(IsOpen).Select(p => p.name)));
		foreach (DieManager die in DiceList()) {
			PreviewDie preview = PreviewOf(die);
			screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "slot {0}: {1,-9} {2,-3} {3,-8} value {4,-3} {5,-8} body {6}",
				die.ID + 1, die.DieType, die.Enabled ? "on" : "off", die.dieState, preview.Value, preview.Locked ? "locked" : "", Rgb(BodyColor(die))));
		}
		screen.AppendLine("buttons: " + string.Join(" ", new string[] { "AddDie", "RemDie", "DieColors", "Tables", "Sound", "Exit" }.Where(b => ((Button)Controls[b]).interactable)));
		screen.Append("table: " + Rgb(Gui.RollBox.GetComponent<Renderer>().material.color));
		return screen.ToString();
	}

	private static string Rgb(Color c) {
		return string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1:0.00} {2:0.00}", c.r, c.g, c.b);
	}

	public static void Main() {
		GameScene scene = new GameScene();
		scene.Settle();
		Console.WriteLine(scene.Screen());
		string line;
		while ((line = Console.ReadLine()) != null && scene.Command(line))
			Console.WriteLine(scene.Screen());
	}
}
