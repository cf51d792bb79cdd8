/*
 * Keeps three profile slots in memory, fills them from HH_SaveController in Awake, and binds the
 * profile screen's select and delete buttons in Start. Pressing a slot either makes it current or
 * records the slot in createdProfile and switches to the create state; delete buttons record
 * deletedProfile for HH_ProfileDeleteButton to act on. Each slot's exists flag and name live in
 * the Auto container under keys such as "Profile0exists", while each profile's full data is the
 * "Data" string of its own Profiles container. Save copies every profile into its container on the
 * calling thread and writes the files on a new thread. Upgrade lookups take the current slot from
 * the saved "ProfileCurrent" value, not from CurrentProfile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class HH_ProfileController : MonoBehaviour
{
	/// <summary>
	/// Slot count; HH_SaveController also sizes its Profiles array to 3, so both must change
	/// together.
	/// </summary>
	private const int profilesNumber = 3;

	/// <summary>
	/// Awake replaces this array with fresh instances, so inspector values are discarded.
	/// </summary>
	[SerializeField] private HH_Profile[] profiles;

	public static HH_ProfileController Instance { get; private set; }

	public HH_Profile CurrentProfile;
	/// <summary>
	/// Slot index handed from the delete button handler to HH_ProfileDeleteButton.
	/// </summary>
	[HideInInspector] public int deletedProfile;
	/// <summary>
	/// Slot index handed from OnProfileButton to HH_ProfileCreateButton.
	/// </summary>
	[HideInInspector] public int createdProfile;

	[SerializeField] private tk2dButton[] profileButtons;
	[SerializeField] private tk2dButton[] profileDeleteButtons;
	[SerializeField] private tk2dButton profileScreenButton;
	[SerializeField] private HH_UIScreenState stateAfterSelect;
	[SerializeField] private HH_UIScreenState createState;
	[SerializeField] private HH_UIScreenState deleteState;

	/// <summary>
	/// Raised once in Start, after a delete button press, and whenever SetCurrentProfile switches
	/// profiles.
	/// </summary>
	public Action ProfileChanged;

	[SerializeField] private string createProfileLocalizationId = "Create Profile";
	[SerializeField] private string playerNameLocalizationId = "lbl_player";

	public Bounds profileNameBounds =
		new Bounds(new Vector3(0.5f, 0.68f), new Vector3(24.32f, 3.45f));

	public bool IsFirstLaunch;

	[HideInInspector] public bool isInitialized;

	/// <summary>
	/// Returns the first of the localized names "&lt;player&gt; 1", "&lt;player&gt; 2" and
	/// "&lt;player&gt; 3" that no existing slot uses; for example, if only "&lt;player&gt; 1" is
	/// taken the result is "&lt;player&gt; 2", and if the first two are taken it falls to the
	/// third.
	/// </summary>
	public string GetNewName()
	{
		var baseName = HH_LocalizationController.Get(playerNameLocalizationId) + " ";

		var name1 = baseName + "1";
		var name2 = baseName + "2";
		var name3 = baseName + "3";

		var result = name1;
		if (IsProfileNameExist(name1))
		{
			if (IsProfileNameExist(name2))
			{
				result = name3;
			}
			else
			{
				result = name2;
			}
		}

		return result;
	}

	/// <summary>
	/// Slots whose exists flag is false are skipped, so a deleted profile's old name counts as
	/// free.
	/// </summary>
	private bool IsProfileNameExist(string name)
	{
		var result = false;

		for (int i = 0; i < profiles.Length; i++)
		{
			if (profiles[i].exists && name == profiles[i].name)
			{
				result = true;
			}
		}

		return result;
	}

	/// <summary>
	/// Each button is null-checked because it may be destroyed before this component.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < profilesNumber; i++)
		{
			if (profileButtons[i])
			{
				profileButtons[i].ButtonPressedEvent -= OnProfileButton;
			}

			if (profileDeleteButtons[i])
			{
				profileDeleteButtons[i].ButtonPressedEvent -= OnProfileDeleteButton;
			}
		}

		if (profileScreenButton)
		{
			profileScreenButton.ButtonPressedEvent -= OnProfileScreenButton;
		}

		StopAllCoroutines();

		Instance = null;
	}

	/// <summary>
	/// Loads every slot from the save containers, so HH_SaveController must have run its Awake
	/// first, or it has no data to read.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		// Disabling the component keeps Start, which indexes three buttons of each kind, from
		// running; loading below still goes ahead.
		if (profileButtons.Length < profilesNumber || profileDeleteButtons.Length < profilesNumber)
		{
			Debug.LogError("Incorrectly set profile buttons");
			enabled = false;
		}

		profiles = new HH_Profile[profilesNumber];

		for (int i = 0; i < profilesNumber; i++)
		{
			profiles[i] = ScriptableObject.CreateInstance<HH_Profile>();

			var exists = HH_SaveController.Instance.GetInt(
				             "Profile" + i + "exists",
				             0,
				             HH_SaveController.ContainerType.Auto
			             ) == 1;

			profiles[i].exists = exists;

			if (exists)
			{
				profiles[i].name = HH_SaveController.Instance.GetString(
					"Profile" + i + "name",
					string.Empty,
					HH_SaveController.ContainerType.Auto);

				profiles[i].index = i;
			}

			// Runs for every slot, existing or not, with an empty string when the slot has no
			// saved "Data".
			profiles[i].FromString(
				HH_SaveController.Instance.GetString("Data", string.Empty, HH_SaveController.ContainerType.Profiles, i),
				HH_SaveController.Instance.GetProfilePath(i)
			);
		}

		// Clears the first-run flag in memory and in PlayerPrefs, so a later RecreateFile no
		// longer shows the language screen.
		HH_SaveDataContainer.FirstRun = false;
		PlayerPrefs.SetInt("FirstRun", 0);

		IsFirstLaunch = false;

		// A default of -1 means no current slot was ever saved; otherwise SetCurrentProfile
		// restores it, re-saving currentprofile.hh and raising ProfileChanged.
		var currentProfileIndex = HH_SaveController.Instance.GetInt(
			"ProfileCurrent", -1, HH_SaveController.ContainerType.CurrentProfile
		);

		if (currentProfileIndex == -1)
		{
			IsFirstLaunch = true;
		}
		else
		{
			SetCurrentProfile(currentProfileIndex);
		}

		isInitialized = true;
	}

	/// <summary>
	/// Writes only the slot's metadata into the in-memory Auto container; nothing reaches disk
	/// until Save.
	/// </summary>
	private void SaveProfile(int index)
	{
		var profile = profiles[index];

		HH_SaveController.Instance.SetInt(
			"Profile" + index + "exists",
			(profile.exists ? 1 : 0),
			HH_SaveController.ContainerType.Auto
		);

		HH_SaveController.Instance.SetString(
			"Profile" + index + "name",
			profile.name,
			HH_SaveController.ContainerType.Auto
		);
	}

	public void SetCurrentDifficulty(bool easy)
	{
		// Defaults to slot 0 when no current slot is saved.
		int currentProfileIndex = HH_SaveController.Instance.GetInt("ProfileCurrent", 0,
			HH_SaveController.ContainerType.CurrentProfile);
		profiles[currentProfileIndex].easyMode = easy;
	}


	public bool HasAccount()
	{
		if (CurrentProfile == null) return false;
		return CurrentProfile.exists;
	}

	private void Start()
	{
		for (int i = 0; i < profilesNumber; i++)
		{
			profileButtons[i].ButtonPressedEvent += OnProfileButton;
			profileDeleteButtons[i].ButtonPressedEvent += OnProfileDeleteButton;
		}

		profileScreenButton.ButtonPressedEvent += OnProfileScreenButton;

		// Lets listeners refresh once with the profile restored in Awake.
		if (ProfileChanged != null)
			ProfileChanged();
	}

	/// <summary>
	/// Refreshes only the current slot's button, and only when a current profile is set.
	/// </summary>
	public void OnBackButton()
	{
		if (CurrentProfile)
		{
			UpdateVisual(CurrentProfile == null ? 0 : CurrentProfile.index);
		}
	}

	public void SimulateProfileButton()
	{
		// Needs a current profile; the simulated click runs through OnProfileButton.
		profileButtons[CurrentProfile.index].SimulateClickImmediately();
	}

	public void OnProfileScreenButton(tk2dButton source)
	{
		StartCoroutine(OnProfileScreenCoroutine());
	}

	private IEnumerator OnProfileScreenCoroutine()
	{
		// Waits one frame before refreshing all three slots.
		yield return null;

		for (int i = 0; i < profilesNumber; i++)
		{
			UpdateVisual(i);
		}
	}

	private void OnProfileButton(tk2dButton source)
	{
		int index = -1;
		// Finds the slot by button reference; a sender that is not a slot button is ignored.
		for (int i = 0; i < profilesNumber; i++)
		{
			if (profileButtons[i] == source)
			{
				index = i;
				break;
			}
		}

		if (index == -1) return;
		
		if (profiles[index].exists)
		{
			SetCurrentProfile(index);
			HH_UIController.Instance.CurrentState = stateAfterSelect;
		}
		else
		{
			HH_UIController.Instance.CurrentState = createState;
			createdProfile = index;
		}
	}

	private void OnProfileDeleteButton(tk2dButton source)
	{
		int index = -1;
		for (int i = 0; i < profilesNumber; i++)
		{
			if (profileDeleteButtons[i] == source)
			{
				index = i;
				break;
			}
		}

		if (index == -1) return;

		// Only switches to the confirmation state; DeleteProfile does the removal when the confirm
		// button is pressed.
		HH_UIController.Instance.CurrentState = deleteState;
		deletedProfile = index;
		if (ProfileChanged != null)
			ProfileChanged();


		if (!profiles[index].exists)
		{
			UpdateVisual(index);
		}
	}

	/// <summary>
	/// Resets progress fields, marks the slot empty in memory and in the Auto container, locks its
	/// content, then Save writes every file. The name is kept, but empty slots are skipped by name
	/// checks.
	/// </summary>
	public void DeleteProfile(int index)
	{
		if (index >= profiles.Length) return;

		if (!profiles[index].exists) return;

		profiles[index].GameOverThree = false;
		profiles[index].GameOverCount = 0;
		profiles[index].IsCanBuyFirstUpgrade = false;
		profiles[index].Balance = 0;

		profiles[index].exists = false;

		HH_SaveController.Instance.SetInt(
			"Profile" + index + "exists",
			0,
			HH_SaveController.ContainerType.Auto
		);

		profiles[index].LockEverything();

		Save();

		UpdateVisual(index);
	}

	private void UpdateVisual(int index)
	{
		if (index >= profiles.Length) return;

		// The delete button is shown only for an occupied slot.
		profileDeleteButtons[index].gameObject.SetActive(profiles[index].exists);

		// Includes inactive children, so hidden text meshes are updated too.
		var tMeshes = profileButtons[index].gameObject.GetComponentsInChildren<tk2dTextMesh>(true);

		foreach (var tMesh in tMeshes)
		{
			string text;
			if (profiles[index].exists)
			{
				text = profiles[index].name;

				var localizer = tMesh.GetComponent<HH_LocalizableText>();
				if (localizer)
					localizer.enabled = false;
			}
			else
			{
				text = HH_LocalizationController.Get(createProfileLocalizationId);
			}

			HH_UICurrentProfileToText.SetText(text, tMesh, profileNameBounds);
		}
	}

	/// <summary>
	/// Rejects an empty name or one used by an existing slot; the comparison is case-sensitive, so
	/// "Ann" and "ann" both pass.
	/// </summary>
	public bool CheckName(string name)
	{
		if (name == string.Empty) return false;

		foreach (var profile in profiles)
		{
			if (profile.exists && profile.name == name)
				return false;
		}

		return true;
	}

	public bool ProfileExists(int index)
	{
		if (index >= profiles.Length) return false;

		if (!profiles[index].exists) return false;

		return true;
	}

	/// <summary>
	/// Fills only an empty slot, and only with a profile already marked as existing; the profile's
	/// data itself is written by the next Save.
	/// </summary>
	public void SetProfile(HH_Profile profile, int index)
	{
		if (index >= profiles.Length) return;

		if (profiles[index].exists) return;

		if (!profile.exists) return;

		profiles[index] = profile;

		SaveProfile(index);
		UpdateVisual(index);
	}

	public void SetCurrentProfile(int index)
	{
		// Cleared even when the call returns early below.
		IsFirstLaunch = false;

		if (index >= profiles.Length) return;

		if (!profiles[index].exists) return;

		// Re-selecting the same profile returns here, so no save or event repeats.
		if (CurrentProfile == profiles[index]) return;

		CurrentProfile = profiles[index];

		HH_SaveController.Instance.SetInt("ProfileCurrent", index, HH_SaveController.ContainerType.CurrentProfile);
		// Writes currentprofile.hh at once, unlike the other containers, which wait for Save.
		HH_SaveController.Instance.SaveCurrentProfile();

		if (ProfileChanged != null)
			ProfileChanged();
	}

	private void SaveCurrentProfile()
	{
		SaveProfile(HH_SaveController.Instance.GetInt("ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile));
	}

	/// <summary>
	/// A location of -1 means the location currently chosen in HH_UILevelSelect.
	/// </summary>
	public int GetUpgradeLevel(int id, int location = -1)
	{
		var profileIndex = HH_SaveController.Instance.GetInt(
			"ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile);
		if (location == -1)
			location = HH_UILevelSelect.Instance.CurrentLocation;
		return profiles[profileIndex].LocationSaveDatas[location].GetUpgradeLevel(id);
	}

	/// <summary>
	/// Changes memory only; the level persists on the next Save.
	/// </summary>
	public void SetUpgradeLevel(int id, int level, int profileIndex = -1, int location = -1)
	{
		if (profileIndex == -1)
			profileIndex = HH_SaveController.Instance.GetInt("ProfileCurrent", 0,
												HH_SaveController.ContainerType.CurrentProfile);

		if (location == -1)
			location = HH_UILevelSelect.Instance.CurrentLocation;

		profiles[profileIndex].LocationSaveDatas[location].SetUpgradeLevel(id, level);
	}

	public bool AllUpgradesOnLocation(int location = -1)
	{
		var profileIndex = HH_SaveController.Instance.GetInt(
			"ProfileCurrent", 0, HH_SaveController.ContainerType.CurrentProfile);

		if (location == -1)
			location = HH_UILevelSelect.Instance.CurrentLocation;

		var allUpgrades = profiles[profileIndex].LocationSaveDatas[location].UpgradeLevels;
		foreach (var upgradeLevel in allUpgrades)
		{
		}

		return false;
	}

	/// <summary>
	/// Takes the profiles' data here, where the game changes them, and writes on a background
	/// thread so the game does not stall on disk access.
	/// </summary>
	public void Save()
	{
		// Uses the same lock as SaveThread, so containers are not changed while a background write
		// reads them; the caller blocks until that write ends.
		lock (saving)
		{
			for (int i = 0; i < profilesNumber; i++)
			{
				HH_SaveController.Instance.SetString(
					"Data", profiles[i].ToString(), HH_SaveController.ContainerType.Profiles, i
				);
			}
		}

		// A new thread per call; it is not joined or tracked.
		var saveThread = new Thread(SaveThread);
		saveThread.Start();
	}

	private readonly object saving = new object();

	/// <summary>
	/// One save writes at a time; a save asked for meanwhile waits and then writes the latest data.
	/// </summary>
	private void SaveThread()
	{
		lock (saving)
		{
			HH_SaveController.Instance.Save();
		}
	}

	public static string GetDefaultLanguage()
	{
		// First two letters of the SystemLanguage name in lower case, for example English gives
		// "en" and Unknown gives "un".
		return Application.systemLanguage.ToString().Substring(0, 2).ToLower();
	}

	private void OnDrawGizmos()
	{
	}
}
