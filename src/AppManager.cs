/*
 * Holds app-wide static state that the scripts share: the current app state, sound toggles, table
 * index, roll counter and rate-offer time. The values here live only in memory, and DiceManager
 * writes TotalAppRolls to PlayerPrefs.
 */
using System;
using UnityEngine;

public static class AppManager {
	public enum AppStates { Loading, ShakeTip, ShakeTipRolling, LockTip, TableSelection, Rating, Normal, Leaving, DieColors };
	public static string DebugText = string.Empty;

	public static bool AdsInitialized;

	public static bool AndroidBuild = true;

	public static int CurrentTable;
	public static bool ShakeSoundOn {
		get { return _shakeSoundOn; }
		set { _shakeSoundOn = value; }
	}

	public static bool ButtonSoundOn {
		get { return _buttonSoundOn; }
		set { _buttonSoundOn = value; }
	}

	public static bool CompletedSoundOn {
		get { return _completedSoundOn; }
		set { _completedSoundOn = value; }
	}

	public static int TableUnlockMinutes = 10080;

	public static int TotalAppRolls;

	public static DateTime LastRateOffer;

	/// <summary>
	/// ClickScript forwards clicks only in Normal or LockTip, and DiceManager checks for
	/// ShakeTipRolling when a roll settles.
	/// </summary>
	public static AppStates AppState;

	private static bool _shakeSoundOn = true;
	private static bool _buttonSoundOn = true;
	private static bool _completedSoundOn = true;
}
