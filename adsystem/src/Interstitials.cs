namespace adsystem
{
  using UnityEngine;

	/// <summary>
  /// This class is used for interstitials management, interstitials can be requested and returned by the cloud,
  /// which can later be displayed by calling Show method.
  /// </summary>
	public class Interstitials
	{
    /// <summary>
    /// Placeholder: no interstitial is requested or shown.
    /// </summary>
    public Interstitials (Communicator communicator, IInterstitials listener, Parameters parameters)
		{
		}

		/// <summary>
		/// Releases interstitials instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Interstitials module is not initialised!");
		}

		/// <summary>
		/// Show interstitials.
		/// </summary>
		public bool Show ()
		{
			AdSystem.Assert (CheckNativePointer (), "Interstitials module is not initialised!");
			// Always false, meaning nothing was shown.
			return false;
		}

		#region Native methods
		private bool CheckNativePointer ()
		{
			return true;
		}
		#endregion
	}
}
