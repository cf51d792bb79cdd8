/*
 * Runs the game's UI, whose screens are children of this object named after HH_UIScreenState
 * values. The CurrentState setter shows the target child, hides or animates out the others, and
 * keeps a short history that the back button walks back through. Show and hide animations run as
 * coroutines that register in HH_UIAnimatingWindow.windows. While that list is non-empty, state
 * changes, back presses, result buttons and keys are ignored, so transitions never overlap. Static
 * flags set by LeaveMessage and ShowLanguageScreen wait until ShowWaitedMessage runs, which then
 * opens one info popup, offer or language screen. The class also fills the result, loading and HUD
 * widgets, and wires buttons in Start and unwires them in OnDestroy.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HH_UIController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the latest instance; the static flags, showWaitedMessage and LevelEnded
	/// reach the controller through it.
	/// </summary>
	public static HH_UIController Instance;
	
	public int PatientsLeft
	{
		get{return patientsLeft;}
		// Setting the count also refreshes the label, so PatientsLeftTextMesh must be assigned
		// before the first write.
		set
		{
			patientsLeft = value;
			PatientsLeftTextMesh.text = patientsLeft.ToString();
		}
	}
	public tk2dTextMesh PatientsLeftTextMesh;

	[SerializeField] tk2dUIProgressBar TargetProgressBar;

	[SerializeField] GameObject StarTarget, targetReach;
	[SerializeField] HH_UILabel ObtainedOnLevelCounter;

	private int patientsLeft;

	/// <summary>
	/// Holds a localization key, not display text; showWaitedMessage resolves it through
	/// HH_LocalizationController.Get. Empty means nothing is pending. Being static, it outlives any
	/// one controller.
	/// </summary>
	private static string WaitingMessageKey = string.Empty;
	/// <summary>
	/// Leaves the waiting message to be shown on level ending screen.
	/// Check call in HH_UIController.showWaitedMessage() method.
	/// </summary>
	/// <param name="message">Message.</param>
	public static void LeaveMessage(string message) 
	{
		// Only one key is kept, so a second call before the message is shown replaces the first.
		WaitingMessageKey = message;
	}
	
	/// <summary>
	/// Set by ShowWaitedMessage and cleared by showWaitedMessage once an offer has been handled.
	/// </summary>
	private static bool IsWaitingOffer = false;
	/// <summary>
	/// Set by ShowLanguageScreen; the language popup has the lowest priority of the three waiting
	/// items.
	/// </summary>
	private static bool IsWaitingLanguageScreen = false;
	/// <summary>
	/// Shows the waiting message, offer or language screen on level ending screen.
	/// </summary>
	public void ShowWaitedMessage()
	{
		// An offer is queued only when no message is pending, offers are enabled, and either
		// congratulations show state is exactly 1. CallWaitingOffer raises that state past 1, so
		// each offer is queued from this check at most once.
		if (string.IsNullOrEmpty(WaitingMessageKey) && HH_GameController.Instance && HH_GameController.Instance.ShowOffers &&
		    HH_ProfileController.Instance && HH_ProfileController.Instance.CurrentProfile)
		{
			if (HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState == 1 ||
			    HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState == 1) 
			{
				IsWaitingOffer = true;
			}
		}

		// The coroutine is started even when nothing is pending; it then exits on its first check.
		StartCoroutine(showWaitedMessage());
	}

	public static void ShowLanguageScreen()
	{
		IsWaitingLanguageScreen = true;
	}
	
	private System.Collections.IEnumerator showWaitedMessage()
	{
		// Nothing pending means no frame is waited and nothing is saved.
		if (string.IsNullOrEmpty(WaitingMessageKey) && !IsWaitingOffer && !IsWaitingLanguageScreen) 
		{
			yield break;
		}

		// At least a frame: a message left during the scene's Awake (a broken profile file) must not
		// save before HH_ProfileController has read every profile.
		do
		{
			yield return null;
		} while (HH_UIAnimatingWindow.windows.Count > 0);

		// Checked again after the wait, because another run of this coroutine, started while this
		// one was waiting, may have already consumed the static flags.
		if (string.IsNullOrEmpty(WaitingMessageKey) && !IsWaitingOffer && !IsWaitingLanguageScreen)
		{
			yield break;
		}
		
		// Only one item is shown per run, in the order message, offer, language screen. The others
		// stay pending for the next ShowWaitedMessage call.
		if (!string.IsNullOrEmpty(WaitingMessageKey))
		{
			Instance.ShowPopUp(HH_UIScreenState.InfoPopUp).SetParameters(HH_LocalizationController.Get(WaitingMessageKey));
			WaitingMessageKey = string.Empty;
			HH_ProfileController.Instance.Save();
		}
		else if (IsWaitingOffer)
		{
			// A is tested first, so when both states are 1 only A is shown now and B stays at 1.
			if (HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState == 1)
			{
				CallWaitingOffer(HH_UIScreenState.OfferCongratulationsAPopUp);
			}
			else if (HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState == 1)
			{
				CallWaitingOffer(HH_UIScreenState.OfferCongratulationsBPopUp);
			}

			// Cleared even if neither state was still 1 by the time the wait ended.
			IsWaitingOffer = false;
		}
		else
		{
			var showLanguageScreen = true;
			if (HH_LocalizationController.Instance)
			{
				// The language popup is skipped only for the LC_One config; with no localization
				// controller it is shown.
				showLanguageScreen = (HH_LocalizationController.Instance.GetLocsConfig() != HH_LocalizationController.LocsConfig.LC_One);
			}
			if (showLanguageScreen)
			{
				CurrentState = HH_UIScreenState.LanguagesPopUp;
			}
			
			IsWaitingLanguageScreen = false;
		}
	}
	
	/// <summary>
	/// ShowPopUp switches the state and returns the popup component. The congratulations cases
	/// raise their show state, for example from 1 to 2, so ShowWaitedMessage stops queuing them.
	/// The extras and CE offers get OnExtrasShown. If the child has no HH_UIPopUpBase, no state or
	/// handler changes.
	/// </summary>
	public void CallWaitingOffer(HH_UIScreenState identifier)
	{
		var popUp = Instance.ShowPopUp(identifier);
		if (popUp)
		{
			switch (identifier)
			{
			case HH_UIScreenState.OfferCongratulationsAPopUp:
				HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState++;
				popUp.OnFinish += OnCongratulationsOfferShown;
				break;
			case HH_UIScreenState.OfferCongratulationsBPopUp:
				HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState++;
				popUp.OnFinish += OnCongratulationsOfferShown;
				break;
			case HH_UIScreenState.OfferExtrasPopUp:
				popUp.OnFinish += OnExtrasShown;
				break;
			case HH_UIScreenState.OfferCEPopUp:
				popUp.OnFinish += OnExtrasShown;
				break;
			case HH_UIScreenState.ExtrasPopUp:
				break;
			default:
				// Reached only for an unlisted identifier, after the popup has already been
				// opened.
				Debug.LogError("Unexpected argument!");
				return;
			}
		}
	}

	void OnCongratulationsOfferShown(bool success)
	{
		// Unsubscribes through HH_UIPopUpBase.Instance, which ShowPopUp set to this popup, so it
		// only works while no other popup has been shown since.
		HH_UIPopUpBase.Instance.OnFinish -= OnCongratulationsOfferShown;
		var result = string.Empty;
		if (success)
		{
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferCongratulationsAPopUp.ToString()))
			{
				result = "BUY_UPGRADE_SE";
			}
			else
			{
				result = "BUY_UPGRADE_CE";
			}
		}
		else
		{
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferCongratulationsAPopUp.ToString()))
			{
				result = "NO_UPGRADE_SE";
			}
			else
			{
				result = "NO_UPGRADE_CE";
			}
		}
	}

    void OnExtrasShown(bool success)
	{
		// Same as above: relies on HH_UIPopUpBase.Instance still being the offer popup this
		// handler was attached to.
		HH_UIPopUpBase.Instance.OnFinish -= OnExtrasShown;
		var result = string.Empty;
		if (success)
		{
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferExtrasPopUp.ToString()))
			{
				result = "BUY_CE_EXTRAS_1";
			}
			else
			{
				result = "BUY_CE_EXTRAS_2";
			}
		}
		else
		{
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferExtrasPopUp.ToString()))
			{
				result = "NO_CE_EXTRAS_1";
			}
			else
			{
				result = "NO_CE_EXTRAS_2";
			}
		}
	}

    #region initialization
	/// <summary>
	/// Supplies the Back and Forward buttons that Update clicks for Escape and Enter.
	/// </summary>
	private HH_UINavigator _currentNavigator;
	/// <summary>
	/// Cached in Start; the CurrentState setter hides it under level select and shows it again for
	/// the main menu.
	/// </summary>
	private GameObject mainMenu;
	private List<tk2dButton> BackButtons;

    void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		// Setting false removes PauseGame from every pause button, so pausing stops along with
		// this controller.
		EscapeAllowed = false;
		foreach(tk2dButton btn in BackButtons)
		{
			HH_BackButton hhbtn = btn.GetComponent<HH_BackButton>();
			if (hhbtn != null)
			{
				if (!hhbtn.HasOnlySoundNoAction)
				{
					btn.ButtonPressedEvent -= tk2dOnBackButtonPressed;
				}
				if (hhbtn.HasCloseWindowSound)
				{
					btn.ButtonPressedEvent -= OnCloseWindowSound;
				}
			}
		}

		if (BtnMenu)
			BtnMenu.ButtonPressedEvent -= tk2dOnResultMenuPressed;
		if (BtnContinue)
			BtnContinue.ButtonPressedEvent -= tk2dOnResultContinuePressed;

		StopAllCoroutines();
	}

	[SerializeField] HH_UIScreenState _currentState;
	/// <summary>
	/// The one place where screens are switched; ShowPopUp, the back handler, LevelEnded and
	/// ShowResultsScreen all go through it.
	/// </summary>
	public HH_UIScreenState CurrentState
	{
		get {return _currentState;}
		set
		{
			// An assignment made while any window animates is dropped silently, and the state
			// stays as it was.
			if (HH_UIAnimatingWindow.windows.Count > 0)
				return;

			if (value == _currentState)
				return;

			// Forward moves push the state being left; back moves don't, because
			// tk2dOnBackButtonPressed pops the entry itself. With a cap of 5, a sixth push drops
			// the oldest entry.
			if (!backButton)
            {
				StatesHistory.Add(_currentState);
				if (StatesHistory.Count > StatesHistoryRange)
                {
					StatesHistory.RemoveAt(0);
				}
			}

			// The main menu is hidden under level select and reactivated when the main menu is the
			// target again.
			if (value == HH_UIScreenState.LevelSelectPopUp)
				mainMenu.SetActive(false);
			if (value == HH_UIScreenState.MainMenu && !mainMenu.activeSelf)
				mainMenu.SetActive(true);
			
			// Leaving the settings popup saves the profile, whatever the next state is.
			if (_currentState == HH_UIScreenState.SettingsPopUp && HH_ProfileController.Instance)
			{
				HH_ProfileController.Instance.Save();
			}
		
			// True when the target is a full screen, not a popup. In that case the other root
			// children are hidden or animated out. The "next_window" sound plays only when opening
			// a popup.
			var toFullScreen = !IsPopup(value);
			if (!toFullScreen)
            {
				HH_AudioController.Play("next_window");
			}

			// Set once the first of the two windows, the target and the closed one, is handled. The
			// loop breaks on the second, so it stops once both have been handled.
			bool oneHandled = false;

			foreach (Transform child in transform)
			{

				if (child.name == value.ToString())
                {
					// Let HUD be duplicated really :)
					if (StatesHistory.Count >= 1)
					{
						// On a back move, the last history entry is the destination, so the
						// target, left active under the closed popup, is not animated again. For
						// example, MainMenu opens SettingsPopUp and MainMenu is pushed; back finds
						// MainMenu last and skips its animation. HUD and Zuma_HUD are always
						// animated.
						if (StatesHistory[StatesHistory.Count - 1].ToString() != child.gameObject.name)
						{
							StartAnimation(child.gameObject);
						}
						else
						{
							if (value == HH_UIScreenState.HUD || value == HH_UIScreenState.Zuma_HUD)
							{
								StartAnimation(child.gameObject);
							}
						}
						
					}
                    else
                    {
						StartAnimation(child.gameObject);
					}
					
					// During loading, the navigator stays the loading screen's and the two-window
					// stop is not counted.
					if (!loading)
					{
						_currentNavigator = child.GetComponent<HH_UINavigator>();	// limit forward btn in loading
						
						if (oneHandled) break;
						oneHandled = !oneHandled;
					}
				}
                else
                {
					
					// On a back move the screen being left is animated out. For a popup target,
					// this counts toward the two handled windows; for a full-screen target, the
					// loop goes on to hide the rest.
					if (backButton && child.name == this._currentState.ToString())
                    {
						StartAnimation(child.gameObject, false);
						
						if (!toFullScreen) 
						{
							if (oneHandled) 
								break;
							oneHandled = !oneHandled;
						}
                        else
                        {
							continue;
						}
					}

                    // For a full-screen target, every other child not starting with "_" goes away.
                    // The screen still current animates out, and the rest are deactivated at once.
                    // Children prefixed "_" are never touched here.
                    if (toFullScreen && !child.name.StartsWith("_"))
                    {
						// CurrentState still returns the old state here, since _currentState is
						// assigned only after the loop.
						if (child.name == this.CurrentState.ToString())
                        {
							StartAnimation(child.gameObject, false);
						}
                        else
                        {
							child.gameObject.SetActive(false);
						}
					}
                    else if (child.name == "LevelEnd" && value == HH_UIScreenState.LevelSelectPopUp)
                    {
						child.gameObject.SetActive(false);
					}
				}				
			}				

			// backButton is cleared only after the loop, because the branch above uses it to animate
			// out the screen being left.
			backButton = false;
			_currentState = value;
			
			// Fires only after a real change, once _currentState already holds the new value.
			if (OnStateChanged != null)
			{
				OnStateChanged();
			}
		}
	}

	/// <summary>
	/// Popup status comes from the enum name containing "PopUp", so renaming a value changes how it
	/// opens.
	/// </summary>
	private bool IsPopup(HH_UIScreenState state)
	{
		return state.ToString().Contains("PopUp");
	}

    /// <summary>
    /// Animations are stopped before each back step because the setter ignores changes while any
    /// window animates. Each step pops one history entry.
    /// </summary>
    public void ClosePopUps()
    {
        StopAnimations();
        while (IsPopup(CurrentState))
        {
            SimulateBackButton();
            StopAnimations();
        }
    }

    /// <summary>
    /// The enumerator is kept so StopAnimations can stop the coroutine before it finishes.
    /// </summary>
    private void StartAnimation(GameObject window, bool isShowing = true)
    {
	    var enumerator = WindowAnimation(window, isShowing);
	    StartCoroutine(enumerator);
	    lastWindowAnimations.Add(enumerator);
    }

    /// <summary>
    /// Coroutines are stopped first, then each registered window is forced to its end. The second
    /// loop ends only as entries leave the list: null entries are removed here, and the rest depend
    /// on EndWindowAnimation taking them out.
    /// </summary>
    public void StopAnimations()
    {
	    while (lastWindowAnimations.Count > 0)
	    {
		    StopCoroutine(lastWindowAnimations[0]);
		    lastWindowAnimations.RemoveAt(0);
	    }

	    while (HH_UIAnimatingWindow.windows.Count > 0)
	    {
			var animatingWindow = HH_UIAnimatingWindow.windows[0];
		    if (animatingWindow != null)
		    {
				animatingWindow.EndWindowAnimation();
			}
		    else
		    {
				HH_UIAnimatingWindow.windows.RemoveAt(0);
		    }
	    }
    }
    
    /// <summary>
    /// The window is activated even for hiding so the fade is visible. Registration in windows
    /// blocks UI input until EndWindowAnimation runs.
    /// </summary>
    private IEnumerator WindowAnimation(GameObject window, bool isShowing = true)
	{
		window.gameObject.SetActive(true);
		
		// The window's name must match an HH_UIScreenState value exactly, or Enum.Parse throws.
		var animatedState = (HH_UIScreenState)Enum.Parse(typeof(HH_UIScreenState), window.name);
		// Excluded screens (by default MainMenu, LevelSelectPopUp and HUD) switch without fading.
		var shouldAnimate = !ExclusionsForFading.Contains(animatedState);

		var sprites = new tk2dBaseSprite[] {};
		var labels = new tk2dTextMesh[] {};
		var spritesBaseColor = new Color[] { };
		var baseScale = Vector3.one;
		var finalScale = Vector3.one;

		// we need to warn other windows so that they can wait for us
		var scaleAnimation = window.GetComponentInChildren<HH_UIWindowScaling>();
		var animatingWindow = new HH_UIAnimatingWindow(window, isShowing, shouldAnimate, scaleAnimation);
		HH_UIAnimatingWindow.windows.Add(animatingWindow);

	    if (shouldAnimate)
	    {
		    // With an HH_UIWindowScaling component, that component's coroutine does the whole
		    // animation. It gets the animatingWindow, and this method yields break before its own
		    // EndWindowAnimation call.
		    if (scaleAnimation)
		    {
				// scale animations switcher
			    if (isShowing)
			    {
					var showingEnumerator = scaleAnimation.ShowCoroutine(animatingWindow);
				    lastWindowAnimations.Add(showingEnumerator);
				    yield return StartCoroutine(showingEnumerator);
				    yield break;
				}
                if (!isShowing)
                {
					var showingEnumerator = scaleAnimation.HideCoroutine(animatingWindow);
				    lastWindowAnimations.Add(showingEnumerator);
				    yield return StartCoroutine(showingEnumerator);
				    yield break;
				}
		    }
		    // old scale animation
		    else
		    {
				// Anchors are disabled so they don't fight the scale change, and re-enabled after
				// the loop.
				var anchors = window.GetComponentsInChildren<HH_AttachToAnchor>();
				foreach (var anchor in anchors)
				{
					anchor.enabled = false;
				}

				// get all components
				sprites = window.GetComponentsInChildren<tk2dBaseSprite>();
				// Original colors are kept so alpha fades to and from each sprite's own alpha, not
				// to 1.
				spritesBaseColor = new Color[sprites.Length];
				for (var i = 0; i < spritesBaseColor.Length; i++)
				{
					spritesBaseColor[i] = sprites[i].color;
				}
				
				// Labels are activated for showing and, when hiding, turned off 0.15 seconds in.
				labels = window.GetComponentsInChildren<tk2dTextMesh>();
				foreach (var label in labels)
				{
					label.gameObject.SetActive(true);
				}

				// animate scale and disalpha components
				baseScale = window.transform.localScale;
				// Window scale goes from 85% to full when showing and back down to 85% when
				// hiding. For example, scale 1 animates between 0.85 and 1.
				finalScale = window.transform.localScale * 0.85f;

				animatingWindow.baseScale = baseScale;
				animatingWindow.spritesBaseColor = spritesBaseColor;
				animatingWindow.sprites = sprites;
				animatingWindow.labels = labels;

				var labelsHided = false;
				var time = 0f;
				var startTime = Time.realtimeSinceStartup;
				while (time < 1f)
				{
					// Real time is used so the fade still runs while Time.timeScale is 0. If the
					// multiplier were 2, the fade would last half a second. Lerp clamps its
					// factor, so the last frame lands exactly on the end values.
					time = (Time.realtimeSinceStartup - startTime)*HH_Constants.WindowsFadingTimeMultiplier;
				
					// if we going to hide - block last labels changings with 0.15f seconds
					if (!isShowing && !labelsHided && Time.realtimeSinceStartup > startTime + 0.15f)
					{
						foreach (var label in labels)
						{
							label.gameObject.SetActive(false);
						}
						labelsHided = true;
					}
				
					window.transform.localScale = ((isShowing) ? Vector3.Lerp(finalScale, baseScale, time) : Vector3.Lerp(baseScale, finalScale, time));
					for (int i = 0; i < sprites.Length; i++)
					{
						var disalphedClr = sprites[i].color;
						// Only alpha changes; each sprite keeps its RGB. For example, a base alpha
						// of 0.8 fades from 0 up to 0.8 on show.
						disalphedClr.a = (isShowing) ? Mathf.Lerp(0f, spritesBaseColor[i].a, time) : Mathf.Lerp(spritesBaseColor[i].a, 0f, time);
						sprites[i].color = disalphedClr;
					}

					yield return null;
				}

				foreach (var anchor in anchors)
				{
					anchor.enabled = true;
				}
			}
	    }
	    else if (isShowing)
	    {
		    yield return null;
	    }

        animatingWindow.EndWindowAnimation();
	}

    private List<IEnumerator> lastWindowAnimations = new List<IEnumerator>();

	private bool pausingAllowed = true;
	/// <summary>
	/// Pausing is allowed by default. The equality check keeps PauseGame from being added twice to
	/// a pause button. Without an HH_PauseController, the value never changes.
	/// </summary>
	public bool EscapeAllowed
	{
		get
		{
			return pausingAllowed;
		}
		set
		{
			if (pausingAllowed == value) 
				return;
			
			if (HH_PauseController.Instance)
			{
				if (!value)
				{
					foreach (var btn in HH_PauseController.Instance.pauseButtons)
						btn.ButtonPressedEvent-=HH_PauseController.Instance.PauseGame;
					
					pausingAllowed = false;
				} 
				else 
				{
					foreach (var btn in HH_PauseController.Instance.pauseButtons)
						btn.ButtonPressedEvent+=HH_PauseController.Instance.PauseGame;
					
					pausingAllowed = value;
				}
			}
		}
	}
	
    /// <summary>
    /// The starting screen comes from the serialized _currentState. A MainMenu child must exist, or
    /// the mainMenu lookup throws.
    /// </summary>
    void Start()
    {
		Transform firstChild = transform.FindChild(_currentState.ToString());
		if (firstChild)
		{
			firstChild.gameObject.SetActive(true);
			_currentNavigator = firstChild.GetComponent<HH_UINavigator>();
		}
		
		mainMenu = transform.FindChild(HH_UIScreenState.MainMenu.ToString()).gameObject;

		BackButtons = new List<tk2dButton>();
		// The true argument includes inactive children, so back buttons on hidden screens are
		// wired too. Each one needs a tk2dButton on the same object.
		var back_buttons = transform.GetComponentsInChildren<HH_BackButton>(true);
		foreach (HH_BackButton o in back_buttons)
		{
			BackButtons.Add(o.gameObject.GetComponent<tk2dButton>());
		}

		foreach (tk2dButton btn in BackButtons)
		{
			HH_BackButton hhbtn = btn.GetComponent<HH_BackButton>();
			if (hhbtn != null)
			{
				// Sound-only back buttons play the close sound but don't move back through the
				// history.
				if (!hhbtn.HasOnlySoundNoAction)
				{
					btn.ButtonPressedEvent += tk2dOnBackButtonPressed;
				}
				if (hhbtn.HasCloseWindowSound)
				{
					btn.ButtonPressedEvent += OnCloseWindowSound;
				}
				
			}
		}

		if (BtnMenu)
			BtnMenu.ButtonPressedEvent += tk2dOnResultMenuPressed;
		else
			Debug.LogWarning("BtnMenu is not set");
		if (BtnContinue)
			BtnContinue.ButtonPressedEvent += tk2dOnResultContinuePressed;
		else
			Debug.LogWarning("BtnContinue is not set");
		
		// Menu music starts one frame after Start.
		StartCoroutine(DelayedMusicStart());
    }
	#endregion
    
    #region audio

    public AudioClip MenuMusic;

	public tk2dUIScrollbar Sound;
	public tk2dUIScrollbar Music;

    private IEnumerator DelayedMusicStart()
    {
        yield return null;
        HH_AudioController.PlayMusic(MenuMusic, true);
    }

	#endregion
	
	#region main menu buttons
	/// <summary>
	/// Static guard shared by the menu and continue coroutines, so a second press of either is
	/// dropped until the first finishes its action.
	/// </summary>
	public static bool anyMenuButtonPressed;

	/// <summary>
	/// Ignored during window animations; the real work waits in a coroutine for the level end
	/// screen.
	/// </summary>
	void tk2dOnResultMenuPressed(tk2dButton source)
	{
		if (HH_UIAnimatingWindow.windows.Count > 0)
			return;

        StartCoroutine(DelayedOnResultMenuPressed());
	}
	
	void tk2dOnResultContinuePressed(tk2dButton source)
	{
		if (HH_UIAnimatingWindow.windows.Count > 0)
			return;
		
        StartCoroutine(DelayedOnResultContinuePressed());
	}

    private IEnumerator DelayedOnResultMenuPressed()
    {
        if (anyMenuButtonPressed) yield break;
        anyMenuButtonPressed = true;

        while (HH_UILevelEnd.Instance && HH_UILevelEnd.Instance.ShouldDelay()) yield return null;

        // Waits first for HH_UILevelEnd.ShouldDelay to turn false, then unloads the level.
        HH_GameController.Instance.UnloadLevel(true, true);

        anyMenuButtonPressed = false;
    }

    private IEnumerator DelayedOnResultContinuePressed()
    {
        if (anyMenuButtonPressed) yield break;
        anyMenuButtonPressed = true;

        while (HH_UILevelEnd.Instance && HH_UILevelEnd.Instance.ShouldDelay()) yield return null;

        HH_UILevelSelect.Instance.StartNextLevel();

        anyMenuButtonPressed = false;
    }
	#endregion

	#region back button
	/// <summary>
	/// Serialized, so the inspector may replace this default list.
	/// </summary>
	[SerializeField] List<HH_UIScreenState> ExclusionsForFading = new List<HH_UIScreenState>
	{
		HH_UIScreenState.MainMenu,
		HH_UIScreenState.LevelSelectPopUp,
		HH_UIScreenState.HUD
	};
	
	private bool backButton;
	public List<HH_UIScreenState> StatesHistory = new List<HH_UIScreenState>();
	private const int StatesHistoryRange = 5;

	/// <summary>
	/// The destination is the last history entry, or MainMenu when the history is empty. The
	/// backButton flag keeps the setter from pushing the state being left.
	/// </summary>
	void tk2dOnBackButtonPressed(tk2dButton source)
	{
		if (HH_UIAnimatingWindow.windows.Count > 0)
			return;
		
		if (StatesHistory.Count < 1)
			StatesHistory.Add(HH_UIScreenState.MainMenu);

		var destination = StatesHistory[StatesHistory.Count-1];

		backButton = true;
		CurrentState = destination; // not destination at the same time!
		backButton = false; // the setter keeps it when the destination is already the current state

		// The accounts popup gets its own back hook when the back move lands on it.
		if (CurrentState == HH_UIScreenState.AccountsPopUp)
		{
			HH_ProfileController.Instance.OnBackButton();
		}

		// The entry is popped even when the setter made no change because the destination was
		// already current.
		StatesHistory.RemoveAt(StatesHistory.Count-1);
		
		// The close sound plays on every back move, including simulated ones with no button.
		OnCloseWindowSound(null);
	}

	public void SimulateBackButton()
	{
		tk2dOnBackButtonPressed(null);
	}
	
	/// <summary>
	/// Used after loading so Escape and Enter go to the current screen again.
	/// </summary>
	void SetNavigatorToCurrentState()
	{
		Transform firstChild = transform.FindChild(_currentState.ToString());
		if (firstChild)
		{
			firstChild.gameObject.SetActive(true);
			_currentNavigator = firstChild.GetComponent<HH_UINavigator>();
		}
	}

	void OnCloseWindowSound(tk2dButton source)
	{
		HH_AudioController.Play("window_close");
	}
	#endregion
	
    #region Popup
	/// <summary>
	/// The setter runs first, then the child named after CurrentState becomes
	/// HH_UIPopUpBase.Instance. Escape handling and the offer handlers depend on that static field.
	/// </summary>
	public HH_UIPopUpBase ShowPopUp(HH_UIScreenState popup)
	{
		CurrentState = popup;

		HH_UIPopUpBase.Instance = transform.FindChild(CurrentState.ToString()).GetComponent<HH_UIPopUpBase>();

		return HH_UIPopUpBase.Instance;
	}
    #endregion
    
    #region Loading screen	
	/// <summary>
	/// The loading flag keeps the CurrentState setter from replacing the loading screen's
	/// navigator, and Escape stays off until InitLetsGoCoroutine turns it back on.
	/// </summary>
	public void ShowLoadingScreen(bool loadingLevel = false)
	{
	    EscapeAllowed = false;
		LoadingScreen.SetActive(true);

        loading = true;
		
		_currentNavigator = LoadingScreen.GetComponent<HH_UINavigator>();
		
		LoadingLevelSubscreen.SetActive(loadingLevel);
	}

	public void UpdateLoadingScreenData(int target, int starTarget)
	{
		// Depends on these exact child paths under LoadingScreen; a rename makes Find return null.
		Transform targetLabel = LoadingScreen.transform.Find("Visual/LoadingLevel/Goal_text_2");
		tk2dTextMesh targetMesh = targetLabel.GetComponent<tk2dTextMesh>();
		targetMesh.text = target.ToString();

		Transform starTargetLabel = LoadingScreen.transform.Find("Visual/LoadingLevel/Star Goal_text_2");
		tk2dTextMesh starTargetMesh = starTargetLabel.GetComponent<tk2dTextMesh>();
		starTargetMesh.text = starTarget.ToString();
	}
	
	/// <summary>
	/// Clears the loading flag and restores the navigator of the screen that is current.
	/// </summary>
	public void HideLoadingScreen()
	{
		LoadingScreen.SetActive(false);
        
        loading = false;


		SetNavigatorToCurrentState();
	}
	
	public GameObject LoadingScreen;
	[SerializeField] GameObject LoadingLevelSubscreen;
    #endregion

	#region Result Screen
	/// <summary>
	/// Animations are stopped first so the setter is not blocked. Every child is deactivated
	/// directly. The history is reset to just MainMenu, so going back from level select returns to
	/// the main menu.
	/// </summary>
	public void LevelEnded()
	{
		StopAnimations();
		
		HH_UILocation.Instance.Activate();
		
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				child.gameObject.SetActive(false);
			}
		}
		StatesHistory.Clear();
		StatesHistory.Add(HH_UIScreenState.MainMenu);
		
		Instance.CurrentState = HH_UIScreenState.LevelSelectPopUp;
		HH_AudioController.EnableMenuMusic();
	}

	[SerializeField] HH_UILabel LevelNumber, CuredPatients, LostPatients, Obtained, CurrBalance;
	[SerializeField] tk2dButton BtnContinue, BtnMenu, BtnRestart;
	[SerializeField] GameObject VeryHappy, Happy, Unhappy;

    [SerializeField] GameObject EndStar;

	[SerializeField] tk2dTextMesh deviceIDText;

	private bool isStarTargetReached;

	/// <summary>
	/// A level passes if the target is reached or the profile is in easy mode. Reaching the star
	/// target shows VeryHappy, a plain pass shows Happy, and a failure shows Unhappy. Continue
	/// appears only in easy mode or on a pass.
	/// </summary>
	public void ShowResultsScreen(int levelNumber, int curedPatients, int lostPatients, int obtained)
	{
		CuredPatients.Set(curedPatients);
		LostPatients.Set (lostPatients);
		// The obtained counter starts at 0 and the balance at the old balance.
		Obtained.Set(0);
		CurrBalance.Set(HH_PointsController.Instance.OldBalance);

		bool isStarTarget = HH_GameController.Instance.CurrentLevel.TargetReached() || HH_ProfileController.Instance.CurrentProfile.easyMode; 
		isStarTargetReached = HH_GameController.Instance.CurrentLevel.StarTargetReached();
		if (isStarTargetReached)
		{
			Happy.SetActive(false);
			VeryHappy.SetActive(true);
		}
		else
		{
			Happy.SetActive(isStarTarget);
		}

		if (!isStarTargetReached)
		{
			VeryHappy.SetActive(false);
		}

		Unhappy.SetActive(!isStarTarget);

		if (HH_ProfileController.Instance.CurrentProfile.easyMode)
		{
			BtnContinue.gameObject.SetActive(true);
		}
		else
		{
			BtnContinue.gameObject.SetActive(isStarTarget);
		}

		BtnMenu.gameObject.SetActive(true);
		BtnRestart.gameObject.SetActive(true);
		// final cutscene 
		if (levelNumber == 15 && isStarTarget)
		{
			if (HH_UILevelSelect.Instance.CurrentLocation == 4 && !HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkPlayed)
			{
				BtnMenu.gameObject.SetActive(false);
				BtnRestart.gameObject.SetActive(false);
				HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkShouldPlay = true;
			}
			else if (HH_UILevelSelect.Instance.CurrentLocation == 6 && !HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanPlayed)
			{
				BtnMenu.gameObject.SetActive(false);
				BtnRestart.gameObject.SetActive(false);
				HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanShouldPlay = true;
				HH_ProfileController.Instance.CurrentProfile.finalCutsceneGameShouldPlay = true;
			}
		}

        EndStar.SetActive(false);
		// The title is three localized parts around the level number; the last part depends on
		// whether the level passed.
		LevelNumber.Set(HH_LocalizationController.Get(HH_LocalizationController.Instance.LvlEndFlight) + " " + levelNumber + " " + HH_LocalizationController.Get(isStarTarget ? HH_LocalizationController.Instance.LvlEndFlightPassed : HH_LocalizationController.Instance.LvlFailedLbl));
		
		CurrentState = HH_UIScreenState.LevelEnd;
	}

    /// <summary>
    /// Cuts the start delays of the star effects to 0.001 seconds, and does so only when the star
    /// target was reached.
    /// </summary>
    public void SkipAnimations()
    {
        if (isStarTargetReached)
        {
            var curveAnims = EndStar.GetComponentsInChildren<NcCurveAnimation>();
            foreach (var curveAnim in curveAnims)
            {
                curveAnim.m_fDelayTime = 0.001f;
            }
            var psAnims = EndStar.GetComponentsInChildren<NcParticleSystem>();
			foreach (var psAnim in psAnims)
			{
				psAnim.m_fStartDelayTime = 0.001f;
			}
        }
    }

    /// <summary>
    /// Runs only when the star was reached and no effect exists. EndStar is activated even when the
    /// prefab fails to load.
    /// </summary>
    public void ShowStar()
    {
        if (isStarTargetReached && endStarFX == null)
        {
            GameObject endStarPrefab = Resources.Load("Particles/EndStar", typeof(GameObject)) as GameObject;
            if (endStarPrefab != null)
            {
                endStarFX = Instantiate(endStarPrefab, EndStar.transform.position, Quaternion.identity) as GameObject;
                endStarFX.transform.parent = EndStar.transform;
            }
            else
            {
                Debug.LogError("Particles/'EndStar' particle doesn't found.");
            }

            EndStar.SetActive(true);
        }
    }

    public void DisposeStar()
    {
        // The field is not cleared, but Unity compares a destroyed object equal to null, so
        // ShowStar can create the effect again.
        Destroy(endStarFX);
    }
    private GameObject endStarFX;
    
    public void HideAchievements()
    {
    }

    public void ShowAchievements()
    {
    }
	#endregion

	#region Input
	/// <summary>
	/// Invoked after any Escape press that passed the EscapeAllowed check, once the state-specific
	/// handling has run.
	/// </summary>
	public Action OnEscapePressed;
	public Action OnStateChanged;
	
	void Update()
	{
		// No key is handled while a window animates.
		if (HH_UIAnimatingWindow.windows.Count > 0)
			return;

		if (EscapeAllowed && Input.GetKeyDown(KeyCode.Escape))
		{
			switch (CurrentState)
			{
			case HH_UIScreenState.HUD:
			case HH_UIScreenState.Zuma_HUD:
				HH_PauseController.Instance.PauseGame(null);
				break;
			case HH_UIScreenState.Pause:
				HH_PauseController.Instance.ResumeGame(null);
				break;

			case HH_UIScreenState.ExitPopUp:
			case HH_UIScreenState.InfoPopUp:
			case HH_UIScreenState.UnlockPopUp:
				HH_UIPopUpBase.Instance.EscapePressed();
				break;

			case HH_UIScreenState.AccountsPopUp:
				if (HH_ProfileController.Instance && HH_ProfileController.Instance.HasAccount())
				{
					HH_ProfileController.Instance.SimulateProfileButton();
				}
				break;

			// On the upgrade screen, Escape unloads the level only when
			// HH_GameController.UpgradeScreen returns true. It plays the navigator's Back click
			// sound first if there is one.
			case HH_UIScreenState.Null:
			case HH_UIScreenState.UpgradeScreen:
				if (HH_GameController.Instance.UpgradeScreen())
				{
					if (_currentNavigator && _currentNavigator.Back)
					{
						_currentNavigator.Back.SimulateClickSound();
					}

					HH_GameController.Instance.UnloadLevel(true, true);
				}
				break;
                
			// Other screens press their navigator's Back button; without a navigator, the error is
			// logged and the history back move runs directly.
			default:
				if (_currentNavigator)
				{
					if (_currentNavigator.Back)
					{
						_currentNavigator.Back.SimulateClickImmediately();
					}
				}
				else
				{
					Debug.LogError("That wasn't Navigator.");
					tk2dOnBackButtonPressed(null);
				}
				break;
            }

            if (OnEscapePressed != null)
            {
                OnEscapePressed();
            }
		}

		// Checked again so an animation that Escape started in this frame also blocks the Enter
		// handling.
		if (HH_UIAnimatingWindow.windows.Count > 0)
			return;
		
		// duplicates continue buttons (mobile platforms in particular)
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			// Enter is ignored on the upgrade screen while a tutorial is running. It presses
			// Forward only when that button is active in the hierarchy.
			bool upgradeScreen = CurrentState == HH_UIScreenState.UpgradeScreen && HH_TutorialController.Instance &&
			       HH_TutorialController.Instance.currentTutorial;
			if (_currentNavigator && _currentNavigator.Forward && _currentNavigator.Forward.gameObject.activeInHierarchy && !upgradeScreen)
				_currentNavigator.Forward.SimulateClickImmediately();
		}
	}
	#endregion
    
    public void ShowBtnContinue()
    {
        BtnContinue.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// A confirmed exit from pause unloads the level; a refusal only unsubscribes.
    /// </summary>
    void OnWannaExitFromPause(bool success)
    {
		if (HH_UIAnimatingWindow.windows.Count > 0)
			return;
		
		HH_UIPopUpBase.Instance.OnFinish -= OnWannaExitFromPause;
        
		if (success)
		{
			HH_GameController.Instance.UnloadLevel(true, true);
		}
    }

	/// <summary>
	/// Updates the target bar.
	/// </summary>
	/// <param name="percent">In 0.000000 - 1.000000 format</param>
	public void UpdateTargetBar(float percent)
	{
		TargetProgressBar.Value = percent;
	}
	
	/// <summary>
	/// Turning the target off also stops the star target animations; turning it on leaves them
	/// unchanged.
	/// </summary>
	public void TargetAnimation(bool active)
	{
		if (targetReach)
			targetReach.SetActive(active);
		
		if (!active)
		{
			UpdateStarTargetAnimation(active);
		}
	}
	
	public void UpdateStarTarget(bool active)
	{
		StarTarget.SetActive(active);

		UpdateStarTargetAnimation(active);
	}

	/// <summary>
	/// Children with an Animator stay visible and only have the animator toggled; other children
	/// are activated or deactivated.
	/// </summary>
	public void UpdateStarTargetAnimation(bool active)
	{
		if (!StarTarget)
			return;

		var count = StarTarget.transform.childCount;
		for (var i = 0; i < count; i++)
		{
			var child = StarTarget.transform.GetChild(i).gameObject;
			var animator = child.GetComponent<Animator>();
			if (animator != null)
			{
				animator.enabled = active;
			}
			else
			{
				child.SetActive(active);
			}
		}
	}
    
    
	
	public void UpdateMoneyCounter(string value)
	{
		if (ObtainedOnLevelCounter)	// not used on some levels, like Final Race
			ObtainedOnLevelCounter.Set(value);
	}
	
	/// <summary>
	/// True between ShowLoadingScreen and HideLoadingScreen.
	/// </summary>
	bool loading;
	
	public GameObject letsGoObject;

	/// <summary>
	/// Inits the lets go coroutine
	/// </summary>
	public IEnumerator InitLetsGoCoroutine()
	{
		EscapeAllowed = false;			
		
		if (letsGoObject)
		{
			letsGoObject.SetActive(true);
			
			var animatorChilds = letsGoObject.GetComponentsInChildren<Animator>();
			if (animatorChilds.Length > 0 && animatorChilds[0].enabled)
			{
				// just custom made letsgo animation
				foreach (var animator in animatorChilds)
				{
					while (animator.GetCurrentAnimatorStateInfo(0).IsName("levelstart_anim"))
					{
						yield return null;
					}
				}
			}
			else
			{
				// just "createbreak" default animation
				var animationsChilds = letsGoObject.GetComponentsInChildren<HH_Animations>();
				foreach (var animation in animationsChilds)
				{
					while (animation.isPlaying)
					{
						yield return null;
					}
				}
			}
			
			letsGoObject.SetActive(false);
		}
		
		EscapeAllowed = true;
		
		HH_TimeController.Instance.SetTime(HH_GameController.Instance.CurrentLevel.LevelLength);
		HH_GameController.Instance.State = GameState.Game;
		
        yield break;
    }
}
