/*
 * Forwards named or numbered events, and a store locale, to a native events object built from a
 * Communicator's and a Parameters' handles. Communicator.GetRef asserts that the communicator
 * still holds its handle, so Events must be constructed before that Communicator is released.
 * Release zeroes the handle, after which every call fails its assert.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace adsystem
{
	public class Events
	{
		public Events(Communicator communicator, Parameters parameters)
		{
			nativeRef = Events_Events (communicator.GetRef(), parameters.GetRef());
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern IntPtr Events_Events(IntPtr communicator, IntPtr parameters);

		public void Release()
		{
			AdSystem.Assert(CheckNativePointer(), "Events module is not initialised!");
			Events_Release (nativeRef);
			nativeRef = IntPtr.Zero;
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern void Events_Release(IntPtr instance);

		#region Sending events
    public void SendEvent(string ev)
    {
      AdSystem.Assert(CheckNativePointer(), "Events module is not initialised!");
      Events_SendEventString(nativeRef, ev);
    }
    [DllImport(AdSystem.DLL_FILE_NAME)]
    private static extern void Events_SendEventString(IntPtr instance, string ev);

    public void SendEvent(string ev, IDictionary<string, string> parameters)
    {
      AdSystem.Assert(CheckNativePointer(), "Events module is not initialised!");
      // The pairs are copied into a native string dictionary that lives only for this call and is
      // released once Events_SendEventDictionary returns; a null parameters throws from the
      // foreach.
      Dictionary<string> dict = new Dictionary<string>();
      foreach (var item in parameters)
        dict.Add(item.Key, item.Value);
      Events_SendEventDictionary(nativeRef, ev, dict.GetRef());
      dict.Release();
    }
    [DllImport(AdSystem.DLL_FILE_NAME)]
    private static extern void Events_SendEventDictionary(IntPtr instance, string ev, IntPtr parameters);

    public void SendEvent(int ev, int count)
    {
      AdSystem.Assert(CheckNativePointer(), "Events module is not initialised!");
      Events_SendEventInteger(nativeRef, ev, count);
    }
    [DllImport(AdSystem.DLL_FILE_NAME)]
    private static extern void Events_SendEventInteger(IntPtr instance, int ev, int count);
		#endregion

		public void SetStoreLocale(string locale)
		{
			AdSystem.Assert(CheckNativePointer(), "Events module is not initialised!");
			Events_SetStoreLocale(nativeRef, locale);
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern void Events_SetStoreLocale(IntPtr instance, string locale);

		#region Native methods
		private bool CheckNativePointer()
		{
			return nativeRef != IntPtr.Zero;
		}
		/// <summary>
		/// This is zero until the constructor's native call returns, and zero again after Release;
		/// CheckNativePointer treats zero as uninitialised.
		/// </summary>
		private IntPtr nativeRef = IntPtr.Zero;
		#endregion
	}
}
