namespace adsystem
{
  using UnityEngine;
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// This class represents offers to be sent or retrieved by the cloud,
  /// it has callbacks that are sent by the cloud.
  /// </summary>
	public class Offers
	{
    /// <summary>
    /// Class constructor.
    /// </summary>
    public Offers (Communicator communicator, IOffers listener)
		{
      // With no listener, zero is passed to the native side and the callbacks below skip the call.
      if (listener == null)
        listenerRef = null;
      else
        listenerRef = System.Runtime.InteropServices.GCHandle.Alloc(listener);
      // communicator must be live, because its GetRef is called here.
      nativeRef = Offers_Offers(communicator.GetRef(), ((listenerRef != null) ? (IntPtr)listenerRef : IntPtr.Zero));
		}
    [DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern IntPtr Offers_Offers (IntPtr communicator, IntPtr listener);

		/// <summary>
		/// Releases offers instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Offers module is not initialised!");
      // The native object is released before the listener handle, so a late callback never reaches
      // a freed handle.
      Offers_Release(nativeRef);
      if(listenerRef != null)
        listenerRef.Value.Free();
      listenerRef = null;
      nativeRef = IntPtr.Zero;
		}
    [DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern void Offers_Release (IntPtr instance);

		#region Native methods
    #region Native Callbacks
    [DllImport (AdSystem.DLL_FILE_NAME)]
    private static extern void Offers_Callbacks(AdSystemOnOffersUpdate c1, AdSystemOnOffersUpdateNext c2, AdSystemOnOffersExpired c3);
    /// <summary>
    /// Runs once, before the first instance, and registers the three offer callbacks, kept alive
    /// in static fields for as long as the native side may call them.
    /// </summary>
    static Offers()
		{
      Offers_Callbacks(onUpdate, onUpdateNext, onExpired);
    }
    private static readonly AdSystemOnOffersUpdate onUpdate = AdSystemOnOffersUpdate;
    private static readonly AdSystemOnOffersUpdateNext onUpdateNext = AdSystemOnOffersUpdateNext;
    private static readonly AdSystemOnOffersExpired onExpired = AdSystemOnOffersExpired;
    /// <summary>
    /// id, type, timeLeft and data are passed to the listener unchanged. data may be null.
    /// </summary>
    [AOT.MonoPInvokeCallback (typeof(AdSystemOnOffersUpdate))]
    private static void AdSystemOnOffersUpdate (IntPtr listener, int id, int type, int timeLeft, string data)
    {
      if (listener != IntPtr.Zero)
        (((GCHandle)listener).Target as IOffers).OnOffersUpdate(id, type, timeLeft, data);
    }
    [AOT.MonoPInvokeCallback (typeof(AdSystemOnOffersUpdateNext))]
    private static void AdSystemOnOffersUpdateNext (IntPtr listener, int type, int timeUntilStart)
    {
      if (listener != IntPtr.Zero)
        (((GCHandle)listener).Target as IOffers).OnOffersUpdateNext(type, timeUntilStart);
    }
    [AOT.MonoPInvokeCallback (typeof(AdSystemOnOffersExpired))]
    private static void AdSystemOnOffersExpired (IntPtr listener)
    {
      if (listener != IntPtr.Zero)
        (((GCHandle)listener).Target as IOffers).OnOffersExpired();
    }
    #endregion Native Callbacks

    private bool CheckNativePointer ()
		{
			return nativeRef != IntPtr.Zero;
		}
    /// <summary>
    /// Null when no listener was given. Otherwise it is allocated in the constructor and freed in
    /// Release.
    /// </summary>
    private System.Runtime.InteropServices.GCHandle? listenerRef = null;
    private IntPtr nativeRef = IntPtr.Zero;
		#endregion
	}
}
