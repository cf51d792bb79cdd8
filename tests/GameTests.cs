/*
 * Drives the game's scene through text commands (click, type, key, call) and checks the screen
 * state, shown texts and save files that result. Each test starts on a fresh scene with every file
 * under Home deleted, and confirms the language popup first when the scene opens on it. Saves are
 * written on another thread, so checks read the decrypted files with Saved and poll with
 * Eventually. Restart reuses Dispose and loads a new scene over the same files, which shows what
 * outlasts a restart; Dispose also resets the static window list and the time scale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static HH_UIScreenState;

// Through the example's scene, with the saves and player prefs in a folder of the tests' own.
public class GameTests : IDisposable
{
	/// <summary>
	/// One folder per test process under the system temp folder, so two processes running at once
	/// keep apart.
	/// </summary>
	static readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	/// <summary>
	/// The folder the game's save files are read back from; it lies under Home.
	/// </summary>
	static readonly string Saves = Path.Combine(Home, "Dortarex", "HappyClinic", HH_Constants.directoryName);

	GameScene scene;
	/// <summary>
	/// The screen the scene opened on, taken before the constructor confirms the language popup.
	/// </summary>
	readonly HH_UIScreenState firstState;

	/// <summary>
	/// Read on each use rather than stored, so they reach whichever controller is Instance at the
	/// time, as after Restart.
	/// </summary>
	static HH_UIController UI { get { return HH_UIController.Instance; } }
	static HH_ProfileController Profiles { get { return HH_ProfileController.Instance; } }

	/// <summary>
	/// Runs once per process: on Unix, .NET resolves the local application data folder from
	/// XDG_DATA_HOME, so the prefs file lands under Home.
	/// </summary>
	static GameTests()
	{
		Directory.CreateDirectory(Home);
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
	}

	public GameTests()
	{
		// With en-US, the culture's English name "English (United States)" gives
		// SystemLanguage.English, so texts compare in English.
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		// Deletes files but keeps folders, so prefs and saves are gone and each test begins as a
		// first launch.
		if (Directory.Exists(Home))
			foreach (var file in Directory.GetFiles(Home, "*", SearchOption.AllDirectories)) File.Delete(file);
		scene = new GameScene();
		firstState = UI.CurrentState;
		// Confirms the language choice before the test body when it opened first.
		if (firstState == LanguagesPopUp) Run("click UI/LanguagesPopUp/OK");
	}

	public void Dispose()
	{
		// A save that the last command started runs on its own thread: let it land before the next scene.
		Thread.Sleep(100);
		// Files are kept, unlike in the constructor, which lets Restart load the same saves.
		scene.Unload();
		// The window list is static and would otherwise carry the last scene's windows into the
		// next.
		HH_UIAnimatingWindow.windows.Clear();
		// A test left in Pause has timeScale 0; reset so the next scene runs at normal speed.
		Time.timeScale = 1f;
	}

	void Run(params string[] commands)
	{
		foreach (var command in commands) scene.Execute(command);
	}

	/// <summary>
	/// Shown uses activeInHierarchy, so an object under a hidden parent counts as hidden.
	/// </summary>
	string Text(string path) { return scene.Find(path).GetComponent<tk2dTextMesh>().text; }
	bool Shown(string path) { return scene.Find(path).activeInHierarchy; }
	string[] SlotLabels() { return Enumerable.Range(0, 3).Select(i => Text("UI/AccountsPopUp/Slot" + i + "/Text")).ToArray(); }

	/// <summary>
	/// The slot must be empty: clicking a taken slot selects its profile rather than opening the
	/// create popup.
	/// </summary>
	void CreateProfile(int slot, string name, bool easy = false)
	{
		Run("click UI/MainMenu/Profiles", "click UI/AccountsPopUp/Slot" + slot, "type UI/CreateProfilePopUp/Name " + name);
		if (easy) Run("click UI/CreateProfilePopUp/EasyMode");
		Run("click UI/CreateProfilePopUp/Create");
	}

	// The saves are written on a thread of HH_ProfileController.Save; this reads a file without touching it.
	static HH_SaveDataContainer Saved(string file)
	{
		// Any failure, such as a missing or half-written file, gives an empty container, so
		// Eventually simply polls again.
		try { return HH_SaveDataContainer.LoadFromText(HH_SaveDataContainer.EncryptDecryptString(File.ReadAllText(Path.Combine(Saves, file)))); }
		catch (Exception) { return new HH_SaveDataContainer(); }
	}

	static void Eventually(Func<bool> condition)
	{
		// Up to 250 tries 20 ms apart, about five seconds; on timeout it returns without failing
		// and the later checks decide.
		for (int i = 0; i < 250 && !condition(); i++) Thread.Sleep(20);
	}

	void Restart()
	{
		Dispose();
		scene = new GameScene();
	}

	[Fact]
	public void StartUpGivesThreeEmptySlotsAndSelectsTheStoredProfileAgain()
	{
		Assert.Equal(LanguagesPopUp, firstState);
		Assert.True(Profiles.IsFirstLaunch);
		Run("click UI/MainMenu/Profiles");
		Assert.Equal(new[] { "Create Profile", "Create Profile", "Create Profile" }, SlotLabels());

		CreateProfile(1, "Bo");
		// The slot-1 name is looked for in profile0.hh; waiting for it keeps Restart from loading
		// before the save lands.
		Eventually(() => Saved("profile0.hh").StringDataEntries.GetValueOrDefault("Profile1name") == "Bo");
		Restart();
		// A later launch skips the language popup and selects the stored profile.
		Assert.Equal(MainMenu, UI.CurrentState);
		Assert.False(Profiles.IsFirstLaunch);
		Assert.Equal(("Bo", 1), (Profiles.CurrentProfile.name, Profiles.CurrentProfile.index));
	}

	[Fact]
	public void CreatingAProfileCleansTheNameAndKeepsItOnDisk()
	{
		Run("click UI/MainMenu/Profiles", "click UI/AccountsPopUp/Slot0");
		Assert.Equal(CreateProfilePopUp, UI.CurrentState);
		// An empty name is refused: the create popup stays.
		Run("click UI/CreateProfilePopUp/Create");
		Assert.Equal(CreateProfilePopUp, UI.CurrentState);

		// The name "  Ann   Lee " comes out as "Ann Lee": ends trimmed and the run of spaces cut
		// to one.
		Run("type UI/CreateProfilePopUp/Name   Ann   Lee ", "click UI/CreateProfilePopUp/EasyMode", "click UI/CreateProfilePopUp/Create");
		Assert.Equal(MainMenu, UI.CurrentState);
		Assert.Equal(("Ann Lee", true, 0), (Profiles.CurrentProfile.name, Profiles.CurrentProfile.easyMode, Profiles.CurrentProfile.index));

		Eventually(() => Saved("profile0.hh").StringDataEntries.GetValueOrDefault("Profile0name") == "Ann Lee");
		Restart();
		Assert.Equal(("Ann Lee", true), (Profiles.CurrentProfile.name, Profiles.CurrentProfile.easyMode));

		// A name already used in another slot opens the info popup and leaves slot 1 empty.
		Run("click UI/MainMenu/Profiles", "click UI/AccountsPopUp/Slot1", "type UI/CreateProfilePopUp/Name Ann Lee", "click UI/CreateProfilePopUp/Create");
		Assert.Equal(InfoPopUp, UI.CurrentState);
		Assert.Equal("A profile with this name already exists.", Text("UI/InfoPopUp/Text"));
		Assert.False(Profiles.ProfileExists(1));
	}

	[Fact]
	public void SelectingAnExistingSlotMakesItCurrentAndStoresIt()
	{
		CreateProfile(0, "Ann");
		CreateProfile(2, "Cy");
		// The last created profile becomes current.
		Assert.Equal(2, Profiles.CurrentProfile.index);
		Run("click UI/MainMenu/Profiles", "click UI/AccountsPopUp/Slot0");
		Assert.Equal(0, Profiles.CurrentProfile.index);
		Assert.Equal(MainMenu, UI.CurrentState);
		// Selecting a slot stores its index in currentprofile.hh.
		Eventually(() => Saved("currentprofile.hh").IntDataEntries.GetValueOrDefault("ProfileCurrent") == 0);
		Assert.Equal(0, Saved("currentprofile.hh").IntDataEntries["ProfileCurrent"]);
	}

	[Fact]
	public void DeletingAProfileEmptiesItsSlotOnDisk()
	{
		CreateProfile(0, "Ann");
		Run("click UI/MainMenu/Profiles", "click UI/AccountsPopUp/Delete0");
		Assert.Equal(DeleteProfilePopUp, UI.CurrentState);
		Run("click UI/DeleteProfilePopUp/Confirm");
		Assert.Equal(AccountsPopUp, UI.CurrentState);
		Assert.Equal("Create Profile", Text("UI/AccountsPopUp/Slot0/Text"));
		// An empty slot hides its Delete button.
		Assert.False(Shown("UI/AccountsPopUp/Delete0"));
		Eventually(() => Saved("profile0.hh").IntDataEntries.GetValueOrDefault("Profile0exists") == 0);
		Assert.Equal(0, Saved("profile0.hh").IntDataEntries["Profile0exists"]);

		// The deleted profile's name is free again for another slot.
		CreateProfile(1, "Ann");
		Assert.Equal((MainMenu, "Ann", 1), (UI.CurrentState, Profiles.CurrentProfile.name, Profiles.CurrentProfile.index));
	}

	[Fact]
	public void SaveFilesKeepTheirValuesAndABrokenOneIsRecreated()
	{
		var path = Path.Combine(Saves, "test.hh");
		var container = new HH_SaveDataContainer();
		container.IntDataEntries["count"] = -3;
		container.FloatDataEntries["volume"] = 0.25f;
		container.StringDataEntries["name"] = "Ann Lee";
		container.SaveAndEncrypt(path);
		// "6count■-3²volume■0.25²name■Ann Lee": the parity digit, then each character XOR 129, in UTF-8.
		Assert.Equal(Convert.FromHexString("c2b7c3a2c3aec3b4c3afc3b5e294a1c2acc2b233c3b7c3aec3adc3b4c3acc3a4e294a1c2b1c2afc2b3c2b433"
			+ "c3afc3a0c3acc3a4e294a1c380c3afc3afc2a1c38dc3a4c3a4"), File.ReadAllBytes(path));
		var loaded = HH_SaveDataContainer.LoadAndDecrypt(path);
		Assert.Equal((-3, 0.25f, "Ann Lee"), (loaded.IntDataEntries["count"], loaded.FloatDataEntries["volume"], loaded.StringDataEntries["name"]));
		// Saving again with the strings cleared still keeps the float.
		container.StringDataEntries.Clear();
		container.SaveAndEncrypt(path);
		Assert.Equal(0.25f, HH_SaveDataContainer.LoadAndDecrypt(path).FloatDataEntries["volume"]);

		var text = HH_SaveDataContainer.EncryptDecryptString(File.ReadAllText(path));
		// The first character changes either way: "1" becomes "2" and anything else becomes "1".
		File.WriteAllText(path, HH_SaveDataContainer.EncryptDecryptString((text[0] == '1' ? "2" : "1") + text.Substring(1)));
		// A file whose check fails loads as an empty container and is cut to zero bytes.
		Assert.Empty(HH_SaveDataContainer.LoadAndDecrypt(path).IntDataEntries);
		Assert.Equal(0, new FileInfo(path).Length);
	}

	[Fact]
	public void AProfileWhoseDataDoesNotParseIsResetWithAMessage()
	{
		CreateProfile(1, "Bo", easy: true);
		Eventually(() => Saved("profile1.hh").StringDataEntries.GetValueOrDefault("Data", "").Contains("easyMode=True"));
		var broken = Saved("profile1.hh");
		// A Balance that does not parse as a number.
		broken.StringDataEntries["Data"] = "easyMode=True;Balance=lots";
		broken.SaveAndEncrypt(Path.Combine(Saves, "profile1.hh"));

		Restart();
		Assert.Equal("Bo", Profiles.CurrentProfile.name);
		// The reset profile keeps its name but loses easy mode, and the info popup explains.
		Assert.False(Profiles.CurrentProfile.easyMode);
		Assert.Equal(InfoPopUp, UI.CurrentState);
		Assert.Equal("The profile file was damaged and has been reset.", Text("UI/InfoPopUp/Text"));
	}

	[Fact]
	public void NavigationGoesBackThroughTheHistoryAndFollowsTheKeys()
	{
		foreach (var state in new[] { AccountsPopUp, CreateProfilePopUp, DeleteProfilePopUp, InfoPopUp, LanguagesPopUp, LevelSelectPopUp })
		{
			// Each change pushes the state before it; Settle lets the window animations end.
			UI.CurrentState = state;
			scene.Settle();
		}
		// The current state, LevelSelectPopUp, is not in the history.
		Assert.Equal(new[] { AccountsPopUp, CreateProfilePopUp, DeleteProfilePopUp, InfoPopUp, LanguagesPopUp }, UI.StatesHistory);
		// Each Back pops one entry: five become four, then three.
		UI.SimulateBackButton();
		scene.Settle();
		Assert.Equal((LanguagesPopUp, 4), (UI.CurrentState, UI.StatesHistory.Count));
		UI.SimulateBackButton();
		scene.Settle();
		Assert.Equal((InfoPopUp, 3), (UI.CurrentState, UI.StatesHistory.Count));

		UI.ClosePopUps();
		var errors = new StringWriter();
		var stderr = Console.Error;
		Console.SetError(errors);
		// With no profile yet, Escape leaves the accounts popup open and logs no error.
		try { Run("click UI/MainMenu/Profiles", "key Escape"); }
		finally { Console.SetError(stderr); }
		Assert.Equal((AccountsPopUp, ""), (UI.CurrentState, errors.ToString()));
		// Escape from the create popup goes back to the accounts popup.
		Run("click UI/AccountsPopUp/Slot0", "key Escape");
		Assert.Equal(AccountsPopUp, UI.CurrentState);
		// Return acts as Forward and creates the profile.
		Run("click UI/AccountsPopUp/Slot0", "type UI/CreateProfilePopUp/Name Ann", "key Return");
		Assert.Equal(MainMenu, UI.CurrentState);
		Assert.Equal("Ann", Profiles.CurrentProfile.name);
		// Once a profile exists, Escape closes the accounts popup.
		Run("click UI/MainMenu/Profiles", "key Escape");
		Assert.Equal((MainMenu, "Ann"), (UI.CurrentState, Profiles.CurrentProfile.name));

		UI.CurrentState = AccountsPopUp;
		// A change asked for before the scene settles does not take hold.
		UI.CurrentState = InfoPopUp;
		Assert.Equal(AccountsPopUp, UI.CurrentState);
	}

	[Fact]
	public void ALeftMessageOrAWaitedOfferIsShownOnceTheWindowsAreStill()
	{
		CreateProfile(0, "Ann");
		HH_UIController.LeaveMessage(HH_Constants.ProfileNameExistText);
		UI.CurrentState = AccountsPopUp;
		// Asked for while the window still animates, the message waits; Settle lets it show.
		UI.ShowWaitedMessage();
		Assert.Equal(AccountsPopUp, UI.CurrentState);
		scene.Settle();
		Assert.Equal(InfoPopUp, UI.CurrentState);
		Assert.Equal("A profile with this name already exists.", Text("UI/InfoPopUp/Text"));

		// The call commands set the offer flag and both show states to 1.
		Run("key Escape", "call Level HH_GameController ShowOffers True", "call Profiles HH_ProfileController CurrentProfile.congratulationsAShowState 1",
			"call Profiles HH_ProfileController CurrentProfile.congratulationsBShowState 1", "call UI HH_UIController ShowWaitedMessage");
		// Offer A shows first and its state moves from 1 to 2, while B stays at 1.
		Assert.Equal((OfferCongratulationsAPopUp, 2, 1), (UI.CurrentState, Profiles.CurrentProfile.congratulationsAShowState, Profiles.CurrentProfile.congratulationsBShowState));
		Run("key Escape", "call UI HH_UIController ShowWaitedMessage");
		Assert.Equal((OfferCongratulationsBPopUp, 2, false), (UI.CurrentState, Profiles.CurrentProfile.congratulationsBShowState, Shown("UI/OfferCongratulationsAPopUp")));
		Run("key Escape", "call UI HH_UIController ShowWaitedMessage");
		// With both states at 2 nothing more shows, and the accounts popup returns.
		Assert.Equal((AccountsPopUp, false, false), (UI.CurrentState, Shown("UI/OfferCongratulationsAPopUp"), Shown("UI/OfferCongratulationsBPopUp")));
	}

	[Fact]
	public void TheLevelEndShowsTheResult()
	{
		CreateProfile(0, "Ann");
		var level = HH_GameController.Instance.CurrentLevel;
		// The same 50 points fail in normal mode and pass in easy mode.
		var cases = new[] { (obtained: 120, easy: false, happy: true, continues: true, text: "Level 3 passed"),
			(obtained: 50, easy: false, happy: false, continues: false, text: "Level 3 failed"),
			(obtained: 50, easy: true, happy: true, continues: true, text: "Level 3 passed") };
		foreach (var c in cases)
		{
			level.Obtained = c.obtained;
			Profiles.CurrentProfile.easyMode = c.easy;
			UI.ShowResultsScreen(3, 10, 2, c.obtained);
			scene.Settle();
			Assert.Equal(LevelEnd, UI.CurrentState);
			Assert.Equal((c.happy, !c.happy, false, c.continues, c.text),
				(Shown("UI/LevelEnd/Happy"), Shown("UI/LevelEnd/Unhappy"), Shown("UI/LevelEnd/VeryHappy"), Shown("UI/LevelEnd/Continue"), Text("UI/LevelEnd/LevelNumber")));
		}

		HH_UILevelSelect.Instance.CurrentLocation = 4;
		level.Obtained = 200;
		// These numbers give the very happy result, set the final cutscene flag and hide Menu and
		// Restart.
		UI.ShowResultsScreen(15, 10, 0, 200);
		Assert.Equal((true, false), (Shown("UI/LevelEnd/VeryHappy"), Shown("UI/LevelEnd/Happy")));
		Assert.True(Profiles.CurrentProfile.finalCutsceneNewYorkShouldPlay);
		Assert.False(Shown("UI/LevelEnd/Menu") || Shown("UI/LevelEnd/Restart"));
	}

	[Fact]
	public void TheLevelEndLeadsToLevelSelectOrTheNextLevel()
	{
		CreateProfile(0, "Ann");
		HH_GameController.Instance.CurrentLevel.Obtained = 120;
		HH_GameController.Instance.State = GameState.Game;
		UI.ShowResultsScreen(3, 10, 2, 120);
		scene.Settle();
		Run("click UI/LevelEnd/Menu");
		// Menu leads to level select and the menu game state, with the main menu hidden.
		Assert.Equal((LevelSelectPopUp, GameState.Menu), (UI.CurrentState, HH_GameController.Instance.State));
		Assert.False(Shown("UI/MainMenu"));

		UI.ShowResultsScreen(4, 10, 2, 120);
		scene.Settle();
		Profiles.CurrentProfile.Balance = 250;
		// Continue runs StartNextLevel, which keeps 250 as the balance before the level.
		Run("click UI/LevelEnd/Continue");
		Assert.Equal((HUD, GameState.Game), (UI.CurrentState, HH_GameController.Instance.State));
		Profiles.CurrentProfile.Balance = 370;
		UI.ShowResultsScreen(5, 10, 2, 120);
		// The results show the kept 250, not the later 370.
		Assert.Equal("250", Text("UI/LevelEnd/CurrBalance"));
	}

	[Fact]
	public void TheLevelsScreensShowItsGoalsAndPause()
	{
		CreateProfile(0, "Ann");
		UI.ShowLoadingScreen(true);
		UI.UpdateLoadingScreenData(100, 150);
		Assert.Equal(("100", "150"), (Text("UI/_Loading/Visual/LoadingLevel/Goal_text_2"), Text("UI/_Loading/Visual/LoadingLevel/Star Goal_text_2")));
		UI.HideLoadingScreen();
		Assert.False(Shown("UI/_Loading"));

		// Starts a level as Continue would, then sets the HUD's patient count and target bar.
		Run("call Level HH_UILevelSelect StartNextLevel", "call UI HH_UIController PatientsLeft 7", "call UI HH_UIController UpdateTargetBar 0.5");
		Assert.Equal((HUD, GameState.Game), (UI.CurrentState, HH_GameController.Instance.State));
		Assert.InRange(HH_TimeController.Instance.TimeLeft, 80f, 90f);
		Assert.Equal("7", Text("UI/HUD/PatientsLeft"));
		Assert.Equal(0.5f, scene.Find("UI/HUD/TargetBar").GetComponent<tk2dUIProgressBar>().Value);

		// Escape pauses with timeScale 0; a second Escape resumes at 1.
		Run("key Escape");
		Assert.Equal((Pause, 0f), (UI.CurrentState, Time.timeScale));
		Run("key Escape");
		Assert.Equal((HUD, 1f), (UI.CurrentState, Time.timeScale));
	}

	[Fact]
	public void UpgradesDifficultyAndNamesFollowTheProfile()
	{
		CreateProfile(0, "Player 1");
		// The next free "Player N" name after "Player 1" is taken.
		Assert.Equal("Player 2", Profiles.GetNewName());
		Assert.False(Profiles.CheckName("Player 1"));
		Assert.False(Profiles.CheckName(string.Empty));
		Assert.True(Profiles.CheckName("Player 2"));

		Profiles.SetUpgradeLevel(3, 2, location: 1);
		Profiles.SetCurrentDifficulty(true);
		HH_UILevelSelect.Instance.CurrentLocation = 1;
		// Without a location, the level at CurrentLocation 1 is read, giving 2; location 2 has
		// none, giving 0.
		Assert.Equal((2, 0), (Profiles.GetUpgradeLevel(3), Profiles.GetUpgradeLevel(3, 2)));
		Profiles.Save();
		Eventually(() => Saved("profile0.hh").StringDataEntries.GetValueOrDefault("Data", "").Contains("3:2"));
		// Saves asked for while an earlier one still writes: the last one's data lands, each round.
		for (int level = 1; level <= 3; level++)
		{
			for (int id = 4; id <= 30; id++)
			{
				// Many saves back to back while earlier writes may still be running.
				Profiles.SetUpgradeLevel(id, level, location: 1);
				Profiles.Save();
			}
			Eventually(() => Saved("profile0.hh").StringDataEntries.GetValueOrDefault("Data", "").Contains("30:" + level));
			Assert.Contains("30:" + level, Saved("profile0.hh").StringDataEntries["Data"]);
		}
		Restart();
		// Upgrades and difficulty come back after a restart.
		Assert.Equal((2, 0, true), (Profiles.GetUpgradeLevel(3, 1), Profiles.GetUpgradeLevel(3, 2), Profiles.CurrentProfile.easyMode));
	}
}
