/*
 * Holds in memory the key/value containers behind the save files: three profile containers,
 * options and the current-profile pointer, each loaded in Awake from a .hh file in the save
 * folder. Callers read and write typed values by key and ContainerType; files change only when
 * Save, SaveOptions or SaveCurrentProfile rewrites them. Auto has no case of its own and resolves
 * to a profile container. This Awake must run before HH_ProfileController's Awake reads from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class HH_SaveController : MonoBehaviour
{
	public static HH_SaveController Instance { get; private set; }

	/// <summary>
	/// When set before LoadPath runs, this is used as the base folder; otherwise a fixed folder
	/// under local application data is used.
	/// </summary>
	public static string path = string.Empty;

	public enum ContainerType
	{
		Auto,
		Profiles,
		Options,
		CurrentProfile
	}

	HH_SaveDataContainer[] Profiles = new HH_SaveDataContainer[3];
	HH_SaveDataContainer Options;
	HH_SaveDataContainer CurrentProfile;

	/// <summary>
	/// Makes LoadPath run once per process, since it appends to path.
	/// </summary>
	private static bool pathLoaded = false;

	/// <summary>
	/// For example, a preset path "/saves" becomes "/saves/", then "/saves/&lt;directoryName&gt;/"
	/// when a directory name is configured, and the folder is created if missing.
	/// </summary>
	public static void LoadPath()
	{
		if (pathLoaded) return;

		char separator = Path.DirectorySeparatorChar;

		if (path == string.Empty)
		{
			path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
			       separator + "Dortarex" + separator + "HappyClinic" + separator;
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}
		else
		{
			if (path.ToCharArray()[path.Length - 1] != separator)
			{
				path += separator;
			}
		}

		if (!string.IsNullOrEmpty(HH_Constants.directoryName))
		{
			path = path + HH_Constants.directoryName + separator;
		}

		if (!Directory.Exists(path))
			Directory.CreateDirectory(path);

		pathLoaded = true;
	}

	private void Awake()
	{
		Instance = this;
		// A missing key reads as 1, so a machine with no stored value counts as a first run; it is
		// read before loading so RecreateFile sees it.
		HH_SaveDataContainer.FirstRun = PlayerPrefs.GetInt("FirstRun", 1) == 1;

		LoadPath();

		string path_Options = path + "options.hh";
		string path_CurrentProfile = path + "currentprofile.hh";

		for (int i = 0; i < Profiles.Length; i++)
		{
			string path_Profile = path + "profile" + i + ".hh";
			// A missing or unreadable file is recreated empty, so every container ends up
			// non-null.
			Profiles[i] = HH_SaveDataContainer.LoadAndDecrypt(path_Profile);
		}

		Options = HH_SaveDataContainer.LoadAndDecrypt(path_Options);
		CurrentProfile = HH_SaveDataContainer.LoadAndDecrypt(path_CurrentProfile);
	}

	/// <summary>
	/// Only Profiles and Auto use the profile argument.
	/// </summary>
	HH_SaveDataContainer GetContainer(ContainerType containerType, int profile = 0)
	{
		switch (containerType)
		{
			case ContainerType.CurrentProfile:
				return CurrentProfile;
			case ContainerType.Options:
				return Options;
			default:
				return Profiles[profile];
		}
	}

	/// <summary>
	/// Calls LoadPath itself, so the path is valid even before Awake.
	/// </summary>
	public string GetProfilePath(int profile)
	{
		LoadPath();
		return path + "profile" + profile + ".hh";
	}

	/// <summary>
	/// Overwrites an existing key or adds a new one; the float and string setters below follow the
	/// same rule.
	/// </summary>
	public void SetInt(string name, int value, ContainerType container = ContainerType.Profiles, int profile = 0)
	{
		HH_SaveDataContainer saveDataContainer = GetContainer(container, profile);

		if (saveDataContainer.IntDataEntries.ContainsKey(name))
		{
			saveDataContainer.IntDataEntries[name] = value;
		}
		else
		{
			saveDataContainer.IntDataEntries.Add(name, value);
		}
	}

	public void SetFloat(string name, float value, ContainerType container = ContainerType.Profiles, int profile = 0)
	{
		HH_SaveDataContainer saveDataContainer = GetContainer(container, profile);

		if (saveDataContainer.FloatDataEntries.ContainsKey(name))
		{
			saveDataContainer.FloatDataEntries[name] = value;
		}
		else
		{
			saveDataContainer.FloatDataEntries.Add(name, value);
		}
	}

	public void SetString(string name, string value, ContainerType container = ContainerType.Profiles, int profile = 0)
	{
		HH_SaveDataContainer saveDataContainer = GetContainer(container, profile);

		if (saveDataContainer.StringDataEntries.ContainsKey(name))
		{
			saveDataContainer.StringDataEntries[name] = value;
		}
		else
		{
			saveDataContainer.StringDataEntries.Add(name, value);
		}
	}

	/// <summary>
	/// A missing key returns the default without adding it.
	/// </summary>
	public int GetInt(string name, int defaultValue = 0, ContainerType container = ContainerType.Profiles,
		int profile = 0)
	{
		HH_SaveDataContainer saveDataContainer = GetContainer(container, profile);

		if (saveDataContainer.IntDataEntries.ContainsKey(name))
		{
			return saveDataContainer.IntDataEntries[name];
		}

		return defaultValue;
	}

	public float GetFloat(string name, float defaultValue = 0, ContainerType container = ContainerType.Profiles,
		int profile = 0)
	{
		HH_SaveDataContainer saveDataContainer = GetContainer(container, profile);

		if (saveDataContainer.FloatDataEntries.ContainsKey(name))
		{
			return saveDataContainer.FloatDataEntries[name];
		}

		return defaultValue;
	}

	public string GetString(string name, string defaultValue = "", ContainerType container = ContainerType.Profiles,
		int profile = 0)
	{
		HH_SaveDataContainer saveDataContainer = GetContainer(container, profile);

		if (saveDataContainer.StringDataEntries.ContainsKey(name))
		{
			return saveDataContainer.StringDataEntries[name];
		}

		return defaultValue;
	}

	/// <summary>
	/// Writes all five files on the calling thread, which is a background thread when
	/// HH_ProfileController.Save calls it.
	/// </summary>
	public void Save()
	{
		for (int i = 0; i < Profiles.Length; i++)
		{
			Profiles[i].SaveAndEncrypt(path + "profile" + i + ".hh");
		}

		SaveOptions();
		SaveCurrentProfile();
	}

	public void SaveOptions()
	{
		Options.SaveAndEncrypt(path + "options.hh");
	}

	public void SaveCurrentProfile()
	{
		CurrentProfile.SaveAndEncrypt(path + "currentprofile.hh");
	}

	public bool cursorOn;
}
