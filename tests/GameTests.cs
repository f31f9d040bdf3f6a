/*
 * Drives the dice game's scene through its text commands and checks what it shows, saves and
 * prints. Launch points PLAYERPREFS at a new temporary file, writes the given preferences, seeds
 * Random, captures the console and only then builds the scene, so the scene starts from exactly
 * those values. Said clears the capture before each batch of commands, so a test sees only what
 * those commands printed, such as sounds and animator triggers. The tests share the environment
 * variable, Console.Out, PlayerPrefs' cache and AppManager's static state, so parallel runs are
 * turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene on a fresh PlayerPrefs file and a fixed seed, and drives it with the
/// program's own commands.
/// </summary>
public class GameTests {
	/// <summary>
	/// xUnit makes a new GameTests for each test, so each test starts with its own empty writer.
	/// </summary>
	private readonly StringWriter _output = new StringWriter();
	private GameScene _scene;

	/// <summary>
	/// prefs alternates key and value: an int goes to SetInt, a float to SetFloat, and anything
	/// else is cast to string. For example, ("ctbl", 2, "dbcolr0", 0.5f) stores an int and a float.
	/// An odd count throws IndexOutOfRangeException.
	/// </summary>
	private GameScene Launch(params object[] prefs) {
		// A fresh file name differs from the path PlayerPrefs last read, so it drops its cache and
		// starts empty because the file does not exist yet.
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
		for (int i = 0; i < prefs.Length; i += 2) {
			if (prefs[i + 1] is int n)
				PlayerPrefs.SetInt((string)prefs[i], n);
			else if (prefs[i + 1] is float f)
				PlayerPrefs.SetFloat((string)prefs[i], f);
			else
				PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
		}
		// Seeding before the scene is built makes the throws repeat from run to run.
		UnityEngine.Random.InitState(7);
		// This comes before the scene so that whatever it prints at startup lands in _output.
		Console.SetOut(_output);
		_scene = new GameScene();
		_scene.Settle();
		return _scene;
	}

	/// <summary>
	/// A returning player: both tips already seen.
	/// </summary>
	private GameScene Returning(params object[] prefs) {
		// The caller's pairs come after the tip keys, so a caller that passes "shakertip" again
		// overrides the 1.
		return Launch(new object[] { "shakertip", 1, "locktip", 1 }.Concat(prefs).ToArray());
	}

	/// <summary>
	/// The result of each Command is ignored here; ExitAsksAndQuitsOnYes checks it directly.
	/// </summary>
	private string Said(params string[] commands) {
		_output.GetStringBuilder().Clear();
		foreach (string command in commands)
			_scene.Command(command);
		return _output.ToString();
	}

	private PreviewDie Slot(int id) {
		return GameScene.PreviewOf(_scene.DiceList()[id]);
	}

	private bool Pressable(string name) {
		// A control name that is not a Button throws InvalidCastException on this cast.
		return ((Button)_scene.Controls[name]).interactable;
	}

	private static string[] Saved() {
		// Each saved entry is a die kind, '&', then its enabled flag, for example "D20&True".
		return PlayerPrefs.GetString("dieload").Split('-');
	}

	private void AssertTotalIsShownValues() {
		// Only enabled dice count, and the sum is compared as text with the total label.
		Assert.Equal(_scene.DiceList().Where(d => d.Enabled).Sum(d => GameScene.PreviewOf(d).Value).ToString(), _scene.Gui.RollTotalText.text);
	}

	[Fact]
	public void StartRestoresTheSavedGame() {
		Launch("SSnd", "false", "dieload", "D20&True-D4D&False", "dbcolr0", 0.5f, "ctbl", 2, "trlls", 5);
		Assert.False(AppManager.ShakeSoundOn);
		Assert.Equal(5, AppManager.TotalAppRolls);
		Assert.Equal("D20", _scene.DiceList()[0].DieType);
		Assert.True(_scene.DiceList()[0].Enabled);
		Assert.Equal(0.5f, GameScene.BodyColor(_scene.DiceList()[0]).r);
		Assert.Equal(_scene.Gui.TableSprites[2].texture.GetPixels(0, 0, 1, 1)[0], _scene.Gui.RollBox.GetComponent<Renderer>().material.color);
		Assert.Equal(AppManager.AppStates.ShakeTip, AppManager.AppState);
		// While the shake tip is up, pressing AddDie prints nothing and enables no die.
		Assert.Empty(Said("press AddDie"));
		Assert.False(_scene.DiceList()[1].Enabled);
	}

	[Fact]
	public void StartShowsTheBannerOneSecondIn() {
		Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
		Console.SetOut(_output);
		_scene = new GameScene();
		// This test skips Launch and Settle; 0.98 s shows no banner, and 0.04 s more passes one
		// second.
		_scene.Frames(0.98f);
		Assert.DoesNotContain("banner", _output.ToString());
		_scene.Frames(0.04f);
		Assert.Contains("ads: top banner shown", _output.ToString());
	}

	[Fact]
	public void FirstShakeRollsClosesTheShakeTipAndOpensTheLockTip() {
		Launch();
		string said = Said("shake");
		AssertTotalIsShownValues();
		Assert.Contains("ShakeTipPanel: PanelLeave", said);
		Assert.Contains("sound: Completed", said);
		Assert.Equal(1, PlayerPrefs.GetInt("trlls"));
		Assert.Equal(AppManager.AppStates.LockTip, AppManager.AppState);
		Assert.True(Pressable("AddDie"));

		// A tap during the lock tip does not lock the die.
		Said("tap 80 144");
		Assert.False(Slot(0).Locked);
		Said("press LockTipOK", "shake");
		Assert.Equal(AppManager.AppStates.Normal, AppManager.AppState);
		AssertTotalIsShownValues();
		Assert.Equal(2, PlayerPrefs.GetInt("trlls"));
	}

	[Fact]
	public void ShakeIsTakenOnlyWhenTheTableIsFree() {
		Returning();
		// With the sound panel open, a shake does not roll: there is no hit sound and the total
		// stays "X".
		Assert.DoesNotContain("sound: Hit", Said("press Sound", "shake"));
		Assert.Equal("X", _scene.Gui.RollTotalText.text);

		// The default load has two enabled dice, and both are locked here before the next shake.
		Said("press SoundOK", "shake", "tap 80 144", "tap 240 144");
		string said = Said("shake");
		Assert.Contains("DiceLockedAlert: BounceEnter", said);
		Assert.DoesNotContain("sound:", said);
	}

	[Fact]
	public void TappedDieKeepsItsValueThroughOneThrow() {
		Returning();
		Said("shake");
		string said = Said("tap 240 144");
		Assert.Contains("sound: Lock", said);
		Assert.True(Slot(1).Locked);
		Assert.False(Slot(0).Locked);
		int kept = Slot(1).Value;

		// A lock holds the value through one shake and is then cleared.
		Said("shake");
		Assert.Equal(kept, Slot(1).Value);
		Assert.False(Slot(1).Locked);
		AssertTotalIsShownValues();

		// A second tap undoes the first.
		Said("tap 240 144", "tap 240 144");
		Assert.False(Slot(1).Locked);
	}

	[Fact]
	public void AddAndRemoveKeepTheButtonsAndTheSavedDice() {
		Returning();
		Said("press AddDie");
		Assert.Equal("D6DWhite&True", Saved()[2]);
		// Three dice go down to one, and RemDie turns off there. Nine adds then bring it to ten,
		// where AddDie turns off.
		Said("press RemDie", "press RemDie");
		Assert.Equal(1, Saved().Count(d => d.EndsWith("True")));
		Assert.False(Pressable("RemDie"));
		for (int i = 0; i < 9; i++)
			Said("press AddDie");
		Assert.Equal(10, Saved().Count(d => d.EndsWith("True")));
		Assert.False(Pressable("AddDie"));
		Assert.True(Pressable("RemDie"));
	}

	[Fact]
	public void ColoursAndKindArePaintedAndSaved() {
		Returning();
		// ApplyAll starts on, because Toggle defaults to isOn, so the changes apply to every die,
		// not just the selected one.
		Said("press DieColors", "press DieTypeUp", "slide BodRed 0.2", "slide DotGreen 0.7", "press ColorsOK");
		Assert.Equal("D8D&True", Saved()[0]);
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("dbcolr9"));
		Assert.Equal(0.7f, PlayerPrefs.GetFloat("ddcolg0"));
		Assert.Equal(new Color(0.2f, 1f, 1f, 1f), GameScene.BodyColor(_scene.DiceList()[4]));

		Said("press DieColors", "toggle ApplyAll off", "press DieSelectUp", "slide BodBlue 0", "press ColorsOK");
		Assert.Equal(0f, GameScene.BodyColor(_scene.DiceList()[1]).b);
		Assert.Equal(1f, GameScene.BodyColor(_scene.DiceList()[0]).b);

		Said("press DieColors", "toggle ApplyAll on", "slide BodGreen 0.3", "press DieSelectDown", "press ColorsOK");
		Assert.Equal(0.3f, GameScene.BodyColor(_scene.DiceList()[5]).g);
	}

	[Fact]
	public void ChosenTableTintsTheBoardsAndIsSaved() {
		Returning();
		Said("press Tables", "press TableNext", "press TablesOK");
		Color tableColour = _scene.Gui.TableSprites[1].texture.GetPixels(0, 0, 1, 1)[0];
		Assert.Equal(1, PlayerPrefs.GetInt("ctbl"));
		Assert.Equal(tableColour, _scene.Gui.RollBox.GetComponent<Renderer>().material.color);
		Assert.Equal(tableColour, _scene.Gui.PreviewBoard.GetComponent<Renderer>().material.color);

		// Reopening Tables puts the chosen table's sprite back in the preview.
		_scene.Gui.TablePreviewSprite.sprite = null;
		Said("press Tables");
		Assert.Same(_scene.Gui.TableSprites[1], _scene.Gui.TablePreviewSprite.sprite);
	}

	[Fact]
	public void SoundsFollowTheirToggles() {
		Returning();
		Said("press Sound", "toggle ShakeSound off", "toggle CompletedSound off", "toggle ButtonSound off", "press SoundOK");
		Assert.Equal("false", PlayerPrefs.GetString("SSnd"));
		Assert.Equal("false", PlayerPrefs.GetString("CSnd"));
		Assert.Equal("false", PlayerPrefs.GetString("BSnd"));
		Assert.DoesNotContain("sound:", Said("shake", "press AddDie"));

		Said("press Sound", "toggle ShakeSound on", "toggle CompletedSound on", "press SoundOK");
		string said = Said("shake");
		Assert.Contains("sound: Hit", said);
		Assert.Contains("sound: Completed", said);
	}

	[Fact]
	public void ExitAsksAndQuitsOnYes() {
		Returning();
		Said("press Exit");
		Assert.Equal(AppManager.AppStates.Leaving, AppManager.AppState);
		Assert.True(_scene.Command("press ExitNo"));
		Assert.Equal(AppManager.AppStates.Normal, AppManager.AppState);
		Said("press Exit");
		Assert.False(_scene.Command("press ExitYes"));
		Assert.True(Player.quit);
	}

	[Fact]
	public void RateOfferOpensAfterARollAndYesOpensTheStore() {
		// 150 rolls and a stamp 30 days old: after this shake the offer opens.
		Returning("trlls", 150, "lroff", DateTime.Now.AddDays(-30).ToString());
		Said("shake");
		Assert.Equal(AppManager.AppStates.Rating, AppManager.AppState);
		string said = Said("press RateYes");
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.gamedice", said);
		// Answering yes pushes the stamp about six months ahead; the window allows one minute of
		// drift.
		Assert.InRange(Convert.ToDateTime(PlayerPrefs.GetString("lroff")), DateTime.Now.AddMonths(6).AddMinutes(-1), DateTime.Now.AddMonths(6));
		Assert.Equal(AppManager.AppStates.Normal, AppManager.AppState);
	}

	[Theory]
	[InlineData(19, 150)]
	[InlineData(30, 100)]
	public void RateOfferNeedsBothDaysAndRolls(int days, int rolls) {
		// After the shake the counts reach rolls. Neither 150 rolls at 19 days nor 100 rolls at 30
		// days opens the offer.
		Returning("trlls", rolls - 1, "lroff", DateTime.Now.AddDays(-days).ToString());
		Said("shake");
		Assert.Equal(AppManager.AppStates.Normal, AppManager.AppState);
	}

	[Fact]
	public void RemoveDieKeepsTheOtherDice() {
		Returning("dieload", "D4D&True-D20&True-D12&False");
		// The later dice move down, a disabled default refills the list to ten, and the IDs are
		// renumbered from 0.
		Said("remove 0");
		Assert.Equal(new[] { "D20&True", "D12&False", "D6DWhite&False" }, Saved().Take(3));
		Assert.Equal(10, Saved().Length);
		Assert.Equal(Enumerable.Range(0, 10), _scene.DiceList().Select(d => d.ID));
		Assert.Equal("D20", _scene.DiceList()[0].DieType);
	}

	[Theory]
	[InlineData(null, "D6DWhite&True-D6DWhite&True-D6DWhite&False")]
	[InlineData("", "D6DWhite&True-D6DWhite&True-D6DWhite&False")]
	[InlineData("D8D&True-D4D&bad", "D8D&True-D4D&False-D6DWhite&False")]
	public void LoadDicePadsToTen(string saved, string start) {
		// null means no saved key at all, "" means an empty saved string, and "bad" is not a valid
		// flag, so it loads as False.
		if (saved == null)
			Returning();
		else
			Returning("dieload", saved);
		Assert.Equal(10, Saved().Length);
		Assert.StartsWith(start + "-", PlayerPrefs.GetString("dieload"));
	}

	[Fact]
	public void LoadDiceKeepsMoreThanTen() {
		// Eleven saved dice are all kept rather than cut to ten.
		Returning("dieload", string.Join("-", Enumerable.Repeat("D2D&True", 11)));
		Assert.Equal(11, _scene.DiceList().Count);
	}

	[Fact]
	public void CalcSideUpReadsTheHighestSide() {
		Returning();
		Assert.Equal(1, UnityEngine.Object.Instantiate(_scene.Dice.D2DDie).GetComponent<DiePhysics>().CalcSideUp());
		Assert.Equal(1, UnityEngine.Object.Instantiate(_scene.Dice.D6DDie).GetComponent<DiePhysics>().CalcSideUp());
		// A half turn about x flips each die, changing the side reported as up.
		Quaternion upsideDown = Quaternion.Euler(180f, 0f, 0f);
		Assert.Equal(0, UnityEngine.Object.Instantiate(_scene.Dice.D2DDie, Vector3.zero, upsideDown).GetComponent<DiePhysics>().CalcSideUp());
		Assert.Equal(90, UnityEngine.Object.Instantiate(_scene.Dice.D99DDie, Vector3.zero, upsideDown).GetComponent<DiePhysics>().CalcSideUp());
	}

	[Fact]
	public void DieColourFallsBackToItsOwnThenDieZerosThenWhite() {
		Returning("dbcolr0", 0.4f, "dbcolg3", 0.6f, "ddcolb0", 0.8f);
		// Die 3 takes red from die 0's key, green from its own key, and blue falls back to 1. The
		// dots take blue from ddcolb0, and their other channels are 0.
		Assert.Equal(new Color(0.4f, 0.6f, 1f, 1f), GameScene.BodyColor(_scene.DiceList()[3]));
		Assert.Equal(new Color(0.4f, 1f, 1f, 1f), GameScene.BodyColor(_scene.DiceList()[0]));
		Material dots = GameScene.PreviewOf(_scene.DiceList()[3]).GetComponent<Renderer>().materials[1];
		Assert.Equal(new Color(0f, 0f, 0.8f, 1f), dots.color);
	}

	[Fact]
	public void SliderChangesAreIgnoredWhileLoading() {
		Returning();
		Said("press DieColors");
		// Forcing Loading makes the slider's change leave the preview colour alone.
		AppManager.AppState = AppManager.AppStates.Loading;
		Said("slide BodRed 0.1");
		Assert.Equal(1f, _scene.Gui.PreviewColorBody.color.r);
		AppManager.AppState = AppManager.AppStates.DieColors;
		Said("slide BodRed 0.3");
		Assert.Equal(0.3f, _scene.Gui.PreviewColorBody.color.r);
	}

	[Fact]
	public void ExitPromptHoldsTheButtonsAndShakeSoundClicksOnlyWithButtonSounds() {
		Returning();
		// While the exit prompt is open, AddDie leaves die 2 disabled.
		Said("press Exit", "press AddDie", "press DieColors");
		Assert.False(_scene.DiceList()[2].Enabled);
		Assert.Equal(AppManager.AppStates.Leaving, AppManager.AppState);

		Said("press ExitNo", "press Sound", "toggle ButtonSound off", "toggle ShakeSound off");
		// Toggling ShakeSound clicks only while ButtonSound is on.
		Assert.DoesNotContain("sound: Click", Said("toggle ShakeSound on"));
		Said("toggle ButtonSound on", "toggle ShakeSound off");
		Assert.Contains("sound: Click", Said("toggle ShakeSound on"));
	}
}
