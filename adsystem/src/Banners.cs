namespace adsystem
{
  using System.Runtime.CompilerServices;
  using UnityEngine;


  /// <summary>
  /// This class is used for banners management,
  /// banners can be shown and hidden with the corresponding methods.
  /// </summary>
	public class Banners
	{
    /// <summary>
    /// Placeholder: nothing is kept from the arguments, and Show and Hide do nothing.
    /// </summary>
    public Banners (Communicator communicator, IBanners listener, Parameters parameters)
		{
		}

		/// <summary>
		/// Releases banners instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Banners module is not initialised!");
		}

		/// <summary>
		/// Show banners.
		/// </summary>
		public void Show ()
		{
			AdSystem.Assert (CheckNativePointer (), "Banners module is not initialised!");
		}

		/// <summary>
		/// Hide banners.
		/// </summary>
		public void Hide ()
		{
			AdSystem.Assert (CheckNativePointer (), "Banners module is not initialised!");
		}

		/// <summary>
		/// Allowed to show banners.
		/// </summary>
		public bool AllowedToShow ()
		{
			AdSystem.Assert (CheckNativePointer (), "Banners module is not initialised!");
			// Always false, so callers never see banners as allowed.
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
