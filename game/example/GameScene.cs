// The host's part, which Unity does for the game: the scene as Unity would load it, the frames,
// and the player's input. The game's example and its tests both run through it.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's screens and controllers under Root as GameObjects, runs frames through Engine,
/// and turns text commands into clicks, typing, key presses and reflective member calls.
/// </summary>
public class GameScene
{
	public readonly GameObject Root = new GameObject("Scene");

	public GameScene()
	{
		// Built inactive, its serialized fields set, then activated: Awake runs in this order.
		Root.SetActive(false);

		var ui = Add<HH_UIController>(Root, "UI");
		// Set runs before Root is activated, so the controller's Awake already sees MainMenu as
		// the current state.
		Set(ui, "_currentState", HH_UIScreenState.MainMenu);
		ui.MenuMusic = new AudioClip { name = "menu_music" };

		var mainMenu = Child(ui.gameObject, "MainMenu");
		var profileScreenButton = Add<tk2dButton>(mainMenu, "Profiles");
		// The scene's button event: no script in this source opens the profiles screen.
		profileScreenButton.ButtonPressedEvent += source => ui.CurrentState = HH_UIScreenState.AccountsPopUp;

		var accounts = AddScreen(ui, HH_UIScreenState.AccountsPopUp);
		// Three profile slots, each with a localizable text mesh and its own delete button; both
		// arrays go to HH_ProfileController below.
		var slots = new tk2dButton[3];
		var deletes = new tk2dButton[3];
		for (int i = 0; i < 3; i++)
		{
			slots[i] = Add<tk2dButton>(accounts, "Slot" + i);
			Add<tk2dTextMesh>(slots[i].gameObject, "Text").gameObject.AddComponent<HH_LocalizableText>();
			deletes[i] = Add<tk2dButton>(accounts, "Delete" + i);
		}

		var create = AddScreen(ui, HH_UIScreenState.CreateProfilePopUp);
		var nameInput = Add<tk2dUITextInput>(create, "Name");
		var easyMode = Add<HH_UIToggleRadioButton>(create, "EasyMode");
		easyMode.gameObject.AddComponent<tk2dButton>();
		var createButton = Add<HH_ProfileCreateButton>(create, "Create");
		createButton.gameObject.AddComponent<tk2dButton>();
		// Fields are set by name, and a misspelt name makes GetField return null, so SetValue
		// throws a NullReferenceException.
		Set(createButton, "nameInput", nameInput);
		Set(createButton, "easyModeToggle", easyMode);
		var navigator = create.AddComponent<HH_UINavigator>();
		navigator.Back = BackButton(create, "Back");
		navigator.Forward = createButton.GetComponent<tk2dButton>();

		var delete = AddScreen(ui, HH_UIScreenState.DeleteProfilePopUp);
		BackButton(delete, "Confirm").gameObject.AddComponent<HH_ProfileDeleteButton>();
		BackButton(delete, "Cancel");

		var info = AddScreen(ui, HH_UIScreenState.InfoPopUp).AddComponent<HH_UIPopUpBase>();
		Set(info, "text", Add<tk2dTextMesh>(info.gameObject, "Text"));
		BackButton(info.gameObject, "OK");

		BackButton(AddScreen(ui, HH_UIScreenState.LanguagesPopUp), "OK");
		// Each offer popup gets a popup base and a navigator whose Back is a back button.
		foreach (var offer in new[] { HH_UIScreenState.OfferCongratulationsAPopUp, HH_UIScreenState.OfferCongratulationsBPopUp,
			HH_UIScreenState.OfferExtrasPopUp, HH_UIScreenState.OfferCEPopUp })
		{
			var offerPopUp = AddScreen(ui, offer);
			offerPopUp.AddComponent<HH_UIPopUpBase>();
			offerPopUp.AddComponent<HH_UINavigator>().Back = BackButton(offerPopUp, "Back");
		}
		AddScreen(ui, HH_UIScreenState.LevelSelectPopUp);

		var hud = AddScreen(ui, HH_UIScreenState.HUD);
		ui.PatientsLeftTextMesh = Add<tk2dTextMesh>(hud, "PatientsLeft");
		Set(ui, "TargetProgressBar", Add<tk2dUIProgressBar>(hud, "TargetBar"));
		var starTarget = Child(hud, "StarTarget");
		Add<Animator>(starTarget, "Star");
		Child(starTarget, "Glow");
		Set(ui, "StarTarget", starTarget);
		Set(ui, "targetReach", Child(hud, "TargetReached"));
		Set(ui, "ObtainedOnLevelCounter", Label(hud, "Money"));
		var pauseButton = Add<tk2dButton>(hud, "Pause");

		AddScreen(ui, HH_UIScreenState.Pause);

		var levelEnd = AddScreen(ui, HH_UIScreenState.LevelEnd);
		// The label names are the controller's field names; the buttons' fields take a "Btn"
		// prefix, so "Continue" sets BtnContinue.
		foreach (var label in new[] { "LevelNumber", "CuredPatients", "LostPatients", "Obtained", "CurrBalance" })
			Set(ui, label, Label(levelEnd, label));
		foreach (var button in new[] { "Continue", "Menu", "Restart" })
			Set(ui, "Btn" + button, Add<tk2dButton>(levelEnd, button));
		foreach (var face in new[] { "VeryHappy", "Happy", "Unhappy", "EndStar" })
			Set(ui, face, Child(levelEnd, face));

		// Built inactive, so the loading screen is hidden until something activates it.
		ui.LoadingScreen = Child(ui.gameObject, "_Loading", false);
		var loadingLevel = Child(Child(ui.LoadingScreen, "Visual"), "LoadingLevel");
		Add<tk2dTextMesh>(loadingLevel, "Goal_text_2");
		Add<tk2dTextMesh>(loadingLevel, "Star Goal_text_2");
		Set(ui, "LoadingLevelSubscreen", loadingLevel);

		Add<HH_LocalizationController>(Root, "Localization");
		var audio = Add<HH_AudioController>(Root, "Audio");
		Set(audio, "sounds", new[] { new AudioClip { name = "next_window" }, new AudioClip { name = "window_close" } });

		// HH_SaveController before HH_ProfileController, which reads the saves in its Awake.
		Add<HH_SaveController>(Root, "Saves");
		var profiles = Add<HH_ProfileController>(Root, "Profiles");
		Set(profiles, "profileButtons", slots);
		Set(profiles, "profileDeleteButtons", deletes);
		Set(profiles, "profileScreenButton", profileScreenButton);
		Set(profiles, "stateAfterSelect", HH_UIScreenState.MainMenu);
		Set(profiles, "createState", HH_UIScreenState.CreateProfilePopUp);
		Set(profiles, "deleteState", HH_UIScreenState.DeleteProfilePopUp);

		var level = Add<HH_GameController>(Root, "Level");
		// Worked example: with Obtained at 120, TargetReached is true (120 >= 100) but
		// StarTargetReached is false (120 < 150).
		level.CurrentLevel = new HH_Level { LevelLength = 90f, Target = 100, StarTarget = 150 };
		level.gameObject.AddComponent<HH_UILevelSelect>();
		level.gameObject.AddComponent<HH_UILocation>();
		level.gameObject.AddComponent<HH_UILevelEnd>();
		level.gameObject.AddComponent<HH_PauseController>().pauseButtons = new[] { pauseButton };
		level.gameObject.AddComponent<HH_TimeController>();
		level.gameObject.AddComponent<HH_PointsController>();
		level.gameObject.AddComponent<HH_TutorialController>();

		// Activating Root runs Awake on every component in the hierarchy, in the order the objects
		// were built above.
		Root.SetActive(true);
		Settle();
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var child = new GameObject(name);
		// The child's own active flag is set before parenting; under an inactive screen it stays
		// inactive in the hierarchy even when this flag is true.
		child.SetActive(active);
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject AddScreen(HH_UIController ui, HH_UIScreenState state)
	{
		// The screen's object is named after its state, so a path such as "UI/InfoPopUp" reaches
		// it.
		return Child(ui.gameObject, state.ToString(), false);
	}

	static tk2dButton BackButton(GameObject parent, string name)
	{
		var button = Add<tk2dButton>(parent, name);
		button.gameObject.AddComponent<HH_BackButton>();
		return button;
	}

	static HH_UILabel Label(GameObject parent, string name)
	{
		var label = Add<HH_UILabel>(parent, name);
		label.gameObject.AddComponent<tk2dTextMesh>();
		return label;
	}

	// As Unity's scene loading sets a [SerializeField], private or not.
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Runs frames, paced at 60 a second as a game runs, until no window is animating.
	/// </summary>
	public void Settle()
	{
		// A do-while always runs at least one frame, even when no window animates, and sleeps
		// FrameStep seconds after each frame. It has no frame limit.
		do
		{
			Engine.RunFrame();
			Thread.Sleep(TimeSpan.FromSeconds(Engine.FrameStep));
		}
		while (HH_UIAnimatingWindow.windows.Count > 0);
	}

	public GameObject Find(string path)
	{
		// The path is slash-separated and relative to Root, for example "UI/MainMenu/Profiles"; a
		// missing path yields null.
		var found = Root.transform.Find(path);
		return found ? found.gameObject : null;
	}

	/// <summary>
	/// One command of the player's or the rest of the game's: click PATH, type PATH TEXT,
	/// key KEYCODE, call PATH COMPONENT MEMBER [ARGS]. Then the frames run until the screen is still.
	/// </summary>
	public void Execute(string line)
	{
		// The split is on single spaces, so two spaces in a row yield an empty word.
		var words = line.Split(' ');
		var target = words.Length > 1 ? Find(words[1]) : null;
		switch (words[0])
		{
			case "click":
				// activeInHierarchy is checked, so a button on a hidden screen reports "No button"
				// instead of being clicked.
				var button = target && target.activeInHierarchy ? target.GetComponent<tk2dButton>() : null;
				if (button) button.SimulateClickImmediately();
				else Console.WriteLine("No button on screen at " + words.ElementAtOrDefault(1));
				break;
			case "type":
				var input = target ? target.GetComponent<tk2dUITextInput>() : null;
				// The text is everything after the path and its space, inner spaces kept: "type
				// UI/CreateProfilePopUp/Name Ann Lee" sets "Ann Lee". Math.Min gives an empty
				// string when no text follows. words[1] is read only once an input was found,
				// which needs a second word.
				if (input) input.Text = line.Substring(Math.Min(line.Length, words[0].Length + words[1].Length + 2));
				else Console.WriteLine("No text input at " + words.ElementAtOrDefault(1));
				break;
			case "key":
				KeyCode key;
				if (words.Length > 1 && Enum.TryParse(words[1], out key)) Engine.PressKey(key);
				else Console.WriteLine("No key " + words.ElementAtOrDefault(1));
				break;
			case "call":
				// includeInactive lets inactive objects be searched, and the filter keeps only
				// components on the target itself, matched by the type's short name; at least four
				// words are needed.
				var component = target && words.Length > 3
					? target.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == target && c.GetType().Name == words[2])
					: null;
				if (component) Call(component, words[3], words.Skip(4).ToArray());
				else Console.WriteLine("No component " + words.ElementAtOrDefault(2) + " at " + words.ElementAtOrDefault(1));
				break;
			default:
				Console.WriteLine("Unknown command: " + line);
				break;
		}

		// The frames run after every command, unknown or failed ones too.
		Settle();
	}

	/// <summary>
	/// Calls a public method, static ones too, or sets a field or property, or with no argument
	/// prints its value; a dotted path reaches into members.
	/// </summary>
	static void Call(object target, string member, string[] args)
	{
		// Every segment but the last is walked as a field, tried first, or a property; a null
		// value at any step ends the call with "No member".
		var names = member.Split('.');
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public;
		foreach (var name in names.Take(names.Length - 1))
		{
			var field = target.GetType().GetField(name, flags);
			var property = target.GetType().GetProperty(name, flags);
			target = field != null ? field.GetValue(target) : property?.GetValue(target);
			if (target == null)
			{
				Console.WriteLine("No member " + member);
				return;
			}
		}

		var last = names.Last();
		// Overloads are not resolved by type: the first public method with that name and at least
		// as many parameters as arguments wins. Missing trailing parameters get DefaultValue,
		// which for a parameter without a default makes Invoke fail, caught below.
		var method = target.GetType().GetMethods(flags).FirstOrDefault(m => m.Name == last && m.GetParameters().Length >= args.Length);
		var setField = target.GetType().GetField(last, flags);
		var setProperty = target.GetType().GetProperty(last, flags);
		try
		{
			// A method wins over a field or property of the same name; for those, one argument
			// sets the value and none prints it.
			if (method != null)
			{
				var parameters = method.GetParameters();
				var values = parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
				var result = method.Invoke(target, values);
				// An IEnumerator result is started as a coroutine on the target behaviour rather
				// than printed.
				if (result is IEnumerator routine && target is MonoBehaviour behaviour) behaviour.StartCoroutine(routine);
				else if (result != null) Console.WriteLine(member + " = " + result);
			}
			else if (setField != null && args.Length == 1) setField.SetValue(target, Parse(args[0], setField.FieldType));
			else if (setProperty != null && args.Length == 1) setProperty.SetValue(target, Parse(args[0], setProperty.PropertyType));
			else if (setField != null && args.Length == 0) Console.WriteLine(member + " = " + setField.GetValue(target));
			else if (setProperty != null && args.Length == 0) Console.WriteLine(member + " = " + setProperty.GetValue(target));
			else Console.WriteLine("No member " + member);
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is TargetInvocationException)
		{
			// A TargetInvocationException wraps what the invoked method threw, so the inner
			// message is the one printed.
			Console.WriteLine("Failed: " + member + ": " + (e.InnerException ?? e).Message);
		}
	}

	static object Parse(string text, Type type)
	{
		// Enums parse by name, case-sensitive. Other types go through Convert.ChangeType with the
		// invariant culture, so "0.5" is a half whatever the machine's locale.
		if (type.IsEnum) return Enum.Parse(type, text);
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// What is on screen: the current state, the active screens, each with its active children, and
	/// each active text mesh's text.
	/// </summary>
	public string Screenshot()
	{
		var ui = HH_UIController.Instance;
		var text = new StringBuilder();
		text.AppendLine("state: " + ui.CurrentState);
		// Only the controller's direct children whose own flag is active count as screens.
		var screens = ui.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
		text.AppendLine("screens: " + string.Join(", ", screens.Select(t => t.name)));
		foreach (var screen in screens)
			text.AppendLine("  " + screen.name + " shows " + string.Join(", ", screen.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
		// Without includeInactive, only text meshes active in the hierarchy are listed.
		foreach (var mesh in Root.GetComponentsInChildren<tk2dTextMesh>())
			text.AppendLine("  " + PathOf(mesh.transform) + ": " + mesh.text);
		return text.ToString();
	}

	string PathOf(Transform transform)
	{
		// Recurses up to Root, giving paths in the same form Find takes.
		return transform.parent == Root.transform ? transform.name : PathOf(transform.parent) + "/" + transform.name;
	}

	public void Unload()
	{
		Object.Destroy(Root);
	}
}
