using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A player's profile. The name, exists and index are stored by HH_ProfileController; the rest is
/// the progress that ToString writes as the "Data" value of the profile's save container.
/// </summary>
public class HH_Profile : ScriptableObject
{
	private const int locationsNumber = 7;

	public bool exists;
	public int index;
	public bool easyMode;

	public bool GameOverThree;
	public int GameOverCount;
	public bool IsCanBuyFirstUpgrade;
	public int Balance;

	public float MusicVolume = 1f;
	public float SoundsVolume = 1f;
	public bool IsFullscreen;
	public bool isSystemCursor = true;

	public int congratulationsAShowState;
	public int congratulationsBShowState;

	// Locations 4 and 6 end the two campaigns.
	public bool finalCutsceneNewYorkPlayed;
	public bool finalCutsceneNewYorkShouldPlay;
	public bool finalCutsceneJapanPlayed;
	public bool finalCutsceneJapanShouldPlay;
	public bool finalCutsceneGameShouldPlay;

	public HH_LocationSaveData[] LocationSaveDatas = NewLocations();

	/// <summary>
	/// Every field of the progress but the locations, which are written apart.
	/// </summary>
	private static readonly FieldInfo[] progressFields = typeof(HH_Profile)
		.GetFields(BindingFlags.Public | BindingFlags.Instance)
		.Where(field => field.Name != "exists" && field.Name != "index" && field.Name != "LocationSaveDatas")
		.ToArray();

	private static HH_LocationSaveData[] NewLocations()
	{
		return Enumerable.Range(0, locationsNumber).Select(i => new HH_LocationSaveData()).ToArray();
	}

	public void LockEverything()
	{
		LocationSaveDatas = NewLocations();
	}

	/// <summary>
	/// "name=value" pairs split by ';', the locations last, split by '|'. It holds no '■', '²' or
	/// line break, so it can be stored as a value in HH_SaveDataContainer.
	/// </summary>
	public override string ToString()
	{
		var values = progressFields.Select(field =>
			field.Name + "=" + Convert.ToString(field.GetValue(this), CultureInfo.InvariantCulture));
		var locations = string.Join("|", LocationSaveDatas.Select(location => location.ToString()));
		return string.Join(";", values) + ";Locations=" + locations;
	}

	/// <summary>
	/// Empty data leaves the defaults; data that does not parse leaves the defaults too and
	/// recreates the profile's file, leaving the broken-file message for the player.
	/// </summary>
	public void FromString(string data, string path)
	{
		if (string.IsNullOrEmpty(data)) return;

		var read = CreateInstance<HH_Profile>();
		try
		{
			foreach (var pair in data.Split(';'))
			{
				var parts = pair.Split(new[] { '=' }, 2);
				if (parts[0] == "Locations")
				{
					read.LocationSaveDatas = parts[1].Split('|').Select(HH_LocationSaveData.FromString).ToArray();
					continue;
				}

				var field = progressFields.First(f => f.Name == parts[0]);
				field.SetValue(read, Convert.ChangeType(parts[1], field.FieldType, CultureInfo.InvariantCulture));
			}

			if (read.LocationSaveDatas.Length != locationsNumber)
				throw new FormatException("Expected " + locationsNumber + " locations");
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			HH_SaveDataContainer.RecreateFile(path, true);
			return;
		}

		foreach (var field in progressFields)
		{
			field.SetValue(this, field.GetValue(read));
		}

		LocationSaveDatas = read.LocationSaveDatas;
	}
}
