using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by id in the current language, from the table Resources/Localization.txt: tab-separated,
/// a header row of language codes as HH_ProfileController.GetDefaultLanguage gives them, then one
/// row an id.
/// </summary>
public class HH_LocalizationController : MonoBehaviour
{
	public enum LocsConfig
	{
		LC_One,
		LC_Many
	}

	public static HH_LocalizationController Instance { get; private set; }

	public string LvlEndFlight = "lbl_level";
	public string LvlEndFlightPassed = "lbl_level_passed";
	public string LvlFailedLbl = "lbl_level_failed";

	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	private int languagesCount;

	/// <summary>
	/// The current language is the system's where the table has it, else the table's first.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		var table = (TextAsset) Resources.Load("Localization", typeof(TextAsset));
		var rows = table.text.Replace("\r", string.Empty).Split('\n');
		var languages = new List<string>(rows[0].Split('\t'));
		languages.RemoveAt(0);
		languagesCount = languages.Count;

		var column = 1 + System.Math.Max(0, languages.IndexOf(HH_ProfileController.GetDefaultLanguage()));
		for (int i = 1; i < rows.Length; i++)
		{
			var cells = rows[i].Split('\t');
			if (cells.Length > column)
				texts[cells[0]] = cells[column];
		}
	}

	/// <summary>
	/// The id itself when the table lacks it.
	/// </summary>
	public static string Get(string id)
	{
		string text;
		if (Instance && Instance.texts.TryGetValue(id, out text))
			return text;
		return id;
	}

	public LocsConfig GetLocsConfig()
	{
		return languagesCount > 1 ? LocsConfig.LC_Many : LocsConfig.LC_One;
	}
}
