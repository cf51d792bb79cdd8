namespace adsystem
{
	using UnityEngine;

	/// <summary>
	/// This class is used for advertisers sdk,
	/// At the moment advertisers module is not implemented and does not do any job.
	/// </summary>
	public class Advertisers
	{
		/// <summary>
		/// Placeholder: the arguments are ignored and no native object is created.
		/// </summary>
		public Advertisers (Communicator communicator, Parameters parameters)
		{
		}

		/// <summary>
		/// Releases advertisers instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Advertisers module is not initialised!");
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
