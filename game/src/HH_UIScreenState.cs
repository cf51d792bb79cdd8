/// <summary>
/// The screens of the UI; each screen is the UI root's child of the same name.
/// </summary>
public enum HH_UIScreenState
{
	Null,
	MainMenu,
	AccountsPopUp,
	CreateProfilePopUp,
	DeleteProfilePopUp,
	InfoPopUp,
	ExitPopUp,
	UnlockPopUp,
	LanguagesPopUp,
	SettingsPopUp,
	LevelSelectPopUp,
	UpgradeScreen,
	HUD,
	Zuma_HUD,
	Pause,
	LevelEnd,
	OfferCongratulationsAPopUp,
	OfferCongratulationsBPopUp,
	OfferExtrasPopUp,
	OfferCEPopUp,
	ExtrasPopUp
}
