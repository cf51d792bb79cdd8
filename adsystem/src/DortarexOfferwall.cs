namespace adsystem
{
  using System;
  using System.Runtime.InteropServices;
  using UnityEngine;

  /// <summary>
  /// This class is data abstratction over Dortarex Ad information, it allows to retrieve
  /// texture information and determine if inforation is valid.
  /// 
  /// This class can be used in Dortarex Offerwalls custom integration.
  /// </summary>
	public sealed class DortarexOfferwallAd
	{
    /// <summary>
    /// These fields are filled only by AdSystemDortarexOfferwallAdBuild. An ad built any other way
    /// has null fields and Default texture type.
    /// </summary>
    internal string gameTitle;
    internal string gameDescription;
    internal string texturePath;
    internal ETextureTypes textureType;
    internal Uri link;

    public DortarexOfferwallAd ()
		{
		}

    /// <summary>
    /// Gets the title of the app.
    /// </summary>
		public string GetTitle ()
		{
        return gameTitle;
		}

    /// <summary>
    /// Gets the description of the app.
    /// </summary>
		public string GetDescription ()
		{
        return gameDescription;
		}

    /// <summary>
    /// Gets the texture path.
    /// </summary>
		public string GetPath ()
		{
        return texturePath;
		}

    /// <summary>
    /// Gets the type of the texture.
    /// </summary>
		public ETextureTypes GetTextureType ()
		{
        return textureType;
		}

    /// <summary>
    /// Gets the link of the app.
    /// </summary>
		public Uri GetLink ()
		{
        return link;
		}
	}

  /// <summary>
  /// This class is data containser Dortarex Offerwalls of custom integrations,
  /// it does not contain any methods that will show offerwalls to the client.
  /// </summary>
  public class DortarexOfferwall
	{
    /// <summary>
    /// This handle keeps the listener alive for native callbacks until Release frees it.
    /// </summary>
    private System.Runtime.InteropServices.GCHandle? listenerRef = null;
    public DortarexOfferwall (Communicator communicator, IDortarexOfferwall listener, Parameters parameters)
		{
      if (listener == null)
        listenerRef = null;
      else
        listenerRef = System.Runtime.InteropServices.GCHandle.Alloc(listener);
			// communicator and parameters must be live, because their GetRef is called here.
			nativeRef = DortarexOfferwall_DortarexOfferwall (communicator.GetRef (), ((listenerRef != null) ? (IntPtr)listenerRef : IntPtr.Zero), parameters.GetRef ());
		}
    [DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern IntPtr DortarexOfferwall_DortarexOfferwall (IntPtr communicator, IntPtr listener, IntPtr parameters);

		/// <summary>
		/// Releases dortarex offerwall instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Offerwall module is not initialised!");
			// The native object is released first, so a callback still in flight finds the handle
			// valid. Then the handle is freed.
			DortarexOfferwall_Release (nativeRef);
      if(listenerRef != null)
        listenerRef.Value.Free();
      listenerRef = null;
			nativeRef = IntPtr.Zero;
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern void DortarexOfferwall_Release (IntPtr instance);

    /// <summary>
    /// Gets the ad by offer index.
    /// </summary>
		public DortarexOfferwallAd GetAdByIndex (int index)
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Offerwall module is not initialised!");
      // The native side calls the builder and hands back its result, which is either a GCHandle
      // pointer or zero.
      IntPtr indexAd = DortarexOfferwall_GetAdByIndex(nativeRef, index, AdSystemDortarexOfferwallAdBuild);
      if (indexAd == IntPtr.Zero)
        return null;
      GCHandle h = (GCHandle)indexAd;
      DortarexOfferwallAd ad = h.Target as DortarexOfferwallAd;
      // The handle is freed here, so from now on only the returned reference keeps the ad alive.
      h.Free();
      // This repeats the builder's checks. An ad with no link or with the Default texture type is
      // returned as null.
      return (ad == null || ad.link == null || ad.textureType == ETextureTypes.Default) ? null : ad;
		}

    /// <summary>
    /// Gets the ad cache. This method will return amount of offers that are cached.
    /// </summary>
		public int GetAdCount ()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Offerwall module is not initialised!");
			return DortarexOfferwall_GetAdCount (nativeRef);
		}

    /// <summary>
    /// Refreshs the ad list. This method will trigger refresh operations for the cache.
    /// </summary>
    public void RefreshAdsList()
		{
			AdSystem.Assert (CheckNativePointer (), "Dortarex Offerwall module is not initialised!");
			DortarexOfferwall_RefreshAdsList (nativeRef);
		}

    #region Native methods
    #region Native Callbacks
    [DllImport (AdSystem.DLL_FILE_NAME)]
    private static extern void DortarexOfferwall_Callbacks(AdSystemOnDortarexOfferwallLoaded c1, AdSystemOnDortarexOfferwallLoadFailed c2);
    /// <summary>
    /// Runs once, before the first instance, and registers the load callbacks with the native side;
    /// static fields keep them alive for as long as the native side may call them.
    /// </summary>
    static DortarexOfferwall()
		{
      DortarexOfferwall_Callbacks(onLoaded, onLoadFailed);
    }
    private static readonly AdSystemOnDortarexOfferwallLoaded onLoaded = AdSystemOnDortarexOfferwallLoaded;
    private static readonly AdSystemOnDortarexOfferwallLoadFailed onLoadFailed = AdSystemOnDortarexOfferwallLoadFailed;
    [AOT.MonoPInvokeCallback (typeof(AdSystemOnDortarexOfferwallLoaded))]
    private static void AdSystemOnDortarexOfferwallLoaded (IntPtr listener, int count)
    {
      // count is passed to the listener unchanged.
      if (listener != IntPtr.Zero)
        (((GCHandle)listener).Target as IDortarexOfferwall).OnDortarexOfferwallLoaded(count);
    }
    [AOT.MonoPInvokeCallback (typeof(AdSystemOnDortarexOfferwallLoadFailed))]
    private static void AdSystemOnDortarexOfferwallLoadFailed (IntPtr listener)
    {
      if (listener != IntPtr.Zero)
        (((GCHandle)listener).Target as IDortarexOfferwall).OnDortarexOfferwallLoadFailed();
    }
    [AOT.MonoPInvokeCallback (typeof(AdSystemDortarexOfferwallAdBuild))]
    private static IntPtr AdSystemDortarexOfferwallAdBuild (int textureType, string texturePath, string link, string gameTitle, string gameDescription)
    {
      // A Default texture, or an empty or null path or link, yields zero, and GetAdByIndex then
      // returns null. Title and description may be null.
      if (textureType == (int)ETextureTypes.Default || texturePath == null || texturePath.Length == 0 || link == null || link.Length == 0)
        return IntPtr.Zero;
      DortarexOfferwallAd ad = new DortarexOfferwallAd();
      ad.gameTitle = gameTitle;
      ad.gameDescription = gameDescription;
      ad.texturePath = texturePath;
      ad.textureType = (ETextureTypes)textureType;
      // A malformed link leaves link null, and no ad is built, as for an empty one.
      Uri.TryCreate(link, UriKind.Absolute, out ad.link);
      // The handle is allocated here and must be freed by the caller, as GetAdByIndex does.
      return ad.link != null ? (IntPtr)GCHandle.Alloc(ad) : IntPtr.Zero;
    }
    #endregion Native Callbacks

    private bool CheckNativePointer ()
    {
      return nativeRef != IntPtr.Zero;
    }
    private IntPtr nativeRef = IntPtr.Zero;
    [DllImport (AdSystem.DLL_FILE_NAME)]
    private static extern int DortarexOfferwall_GetAdCount (IntPtr instance);

    [DllImport (AdSystem.DLL_FILE_NAME)]
    private static extern void DortarexOfferwall_RefreshAdsList (IntPtr instance);

    [DllImport (AdSystem.DLL_FILE_NAME)]
    private static extern IntPtr DortarexOfferwall_GetAdByIndex (IntPtr instance, int index, AdSystemDortarexOfferwallAdBuild builder);

    #endregion
  }

}
