/// <summary>
/// Values shared by the screens and the saves.
/// </summary>
public static class HH_Constants
{
	// Localization ids.
	public const string ProfileNameExistText = "msg_profile_name_exist";
	public const string ProfileFileBrokenText = "msg_profile_file_broken";

	/// <summary>
	/// The saves' sub-folder under HH_SaveController.path.
	/// </summary>
	public const string directoryName = "Saves";

	/// <summary>
	/// A window's fade lasts 1/WindowsFadingTimeMultiplier seconds.
	/// </summary>
	public const float WindowsFadingTimeMultiplier = 4f;
}
