namespace adsystem
{
	using UnityEngine;

	/// <summary>
	/// This class is used for interstitials management, interstitials are returned
	/// by the cloud and are shown and hidden by calling corresponding methods.
	/// </summary>
	public class DortarexInterstitial
	{
		/// <summary>
		/// Placeholder: the arguments are ignored and no dialog is ever shown.
		/// </summary>
		public DortarexInterstitial (Communicator communicator, IDortarexInterstitial listener, Parameters parameters)
		{
		}

		/// <summary>
		/// Releases dortarex interstitials instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Interstitials module is not initialised!");
		}

		/// <summary>
		/// Show dortarex interstitials.
		/// </summary>
		public bool Show ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Interstitials module is not initialised!");
			// Always false, meaning nothing was shown.
			return false;
		}

		/// <summary>
		/// Hide dortarex interstitials.
		/// </summary>
		public void Hide ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Interstitials module is not initialised!");
		}

		/// <summary>
		/// Shows the custom dialog
		/// </summary>
		/// <returns><c>true</c>, if the custom dialog was shown, <c>false</c> otherwise.</returns>
		public bool ShowCustom ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Interstitials module is not initialised!");
			// Always false, meaning the custom dialog was not shown.
			return false;
		}

		/// <summary>
		/// Hides the custom dialog.
		/// </summary>
		public void HideCustom ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Interstitials module is not initialised!");
		}

		/// <summary>
		/// Sets the button texts of the custom interstitial
		/// </summary>
		/// <param name="install">text for Install</param>
		/// <param name="noThanks">text for No, thanks</param>
		public void SetButtonTexts (string install, string noThanks)
		{
			// The texts are discarded.
			AdSystem.Assert (CheckNativePointer (), "Dortarex Interstitials module is not initialised!");
		}

		#region Native methods
		private bool CheckNativePointer ()
		{
			return true;
		}
		#endregion
	}
}
