/*
 * Confirms the create-profile screen: it tidies the typed name and rejects an empty or duplicate
 * name, the duplicate with an info popup. Otherwise it builds a new profile for the slot recorded
 * in createdProfile, copying the current audio, fullscreen and cursor settings into it. It then
 * installs, selects and saves that profile and returns to the main menu; SetProfile accepts only a
 * profile whose exists flag is set, and SetCurrentProfile selects only an occupied slot, so this
 * order is needed.
 */
using System;
using UnityEngine;

public class HH_ProfileCreateButton : MonoBehaviour
{
	private tk2dButton button;

	[SerializeField] private HH_UIToggleRadioButton easyModeToggle;
	[SerializeField] private tk2dUITextInput nameInput;

	private void Start()
	{
		button = GetComponent<tk2dButton>();
		button.ButtonPressedEvent += onButton;
	}

	private void OnDestroy()
	{
		if (button)
		{
			button.ButtonPressedEvent -= onButton;
		}
	}

	/// <summary>
	/// Trims both ends, then removes one space from each double space until none remain: "  Ann
	/// Lee " becomes "Ann   Lee", then "Ann  Lee", then "Ann Lee".
	/// </summary>
	private String ClearNameFromWhitespaces(String inputName)
	{
		String tempName = inputName.Trim();

		while (tempName.Contains("  "))
		{
			int deleteSpace = tempName.IndexOf("  ");
			tempName = tempName.Remove(deleteSpace, 1);
		}

		return tempName;
	}

	private void onButton(tk2dButton source)
	{
		// Writes the tidied name back so the field shows what will be used.
		nameInput.Text = ClearNameFromWhitespaces(nameInput.Text);

		var name = nameInput.Text;

		if (name == string.Empty) return;

		if (!HH_ProfileController.Instance.CheckName(nameInput.Text))
		{
			var msgPopup = HH_UIController.Instance.ShowPopUp(HH_UIScreenState.InfoPopUp);
			if (msgPopup)
				msgPopup.SetParameters(HH_LocalizationController.Get(HH_Constants.ProfileNameExistText));
			return;
		}

		var profile = ScriptableObject.CreateInstance<HH_Profile>();

		var index = HH_ProfileController.Instance.createdProfile;

		profile.name = name;
		Debug.Log("Profile name is set to '" + profile.name + "'");
		profile.exists = true;
		profile.easyMode = easyModeToggle.IsOn;
		profile.index = index;
		profile.MusicVolume = HH_AudioController.Instance.MusicVolume;
		profile.SoundsVolume = HH_AudioController.Instance.SoundsVolume;
		profile.IsFullscreen = HH_UISwitchFullscreen.CurrentIsFullscreen;
		profile.isSystemCursor = HH_UISwitchCursor.IsMouseSystem;

		HH_ProfileController.Instance.SetProfile(profile, index);

		HH_ProfileController.Instance.SetCurrentProfile(index);
		// Writes the new profile's data and every save file.
		HH_ProfileController.Instance.Save();

		HH_UIController.Instance.CurrentState = HH_UIScreenState.MainMenu;
	}
}
