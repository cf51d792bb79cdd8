namespace adsystem
{
  using UnityEngine;

  /// <summary>
  /// This class is used for offerwalls management, offerwalls can be requested and returned by the cloud,
  /// which can later be displayed by calling Show method.
  /// </summary>
	public class Offerwalls
	{
    /// <summary>
    /// Placeholder: the arguments are ignored and no offerwall is requested.
    /// </summary>
    public Offerwalls (Communicator communicator, IOfferwalls listener, Parameters parameters)
		{
		}

		/// <summary>
		/// Releases offerwalls instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Offerwalls module is not initialised!");
		}

		/// <summary>
		/// Show offerwalls.
		/// </summary>
		public bool Show ()
		{
			AdSystem.Assert (CheckNativePointer (), "Offerwalls module is not initialised!");
			// Always false, meaning nothing was shown.
			return false;
		}

		#region Native methods
		/// <summary>
		/// Always true, so the Assert calls in this class never fail.
		/// </summary>
		private bool CheckNativePointer ()
		{
			return true;
		}
		#endregion
	}
}
