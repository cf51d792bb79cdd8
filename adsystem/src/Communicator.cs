namespace adsystem
{
  using System;
  using System.Runtime.InteropServices;
  using UnityEngine;


  /// <summary>
  /// This class is a central command and event distribution interface, it is controlling initialisation and
  /// initial networking. Also it is in charge of timestamps. It is a substatial part of all other subsystems,
  /// and is a core.
  /// </summary>
	public class Communicator
	{
		/// <summary>
		/// The handle keeps the listener alive while native code holds it as a raw pointer. It is
		/// null when no listener was given.
		/// </summary>
		private System.Runtime.InteropServices.GCHandle? listenerRef = null;
		/// <summary>
		/// parameters must not be null, because GetRef is called on it.
		/// </summary>
		public Communicator (ICommunicator listener, Parameters parameters)
		{
			if (listener == null)
				listenerRef = null;
			else
				listenerRef = System.Runtime.InteropServices.GCHandle.Alloc (listener);
			// An allocated GCHandle converts to an IntPtr. Zero tells the native side there is no
			// listener, and every static callback below checks for zero before using it.
			nativeRef = Communicator_Communicator (listenerRef != null ? (IntPtr)listenerRef : IntPtr.Zero, parameters.GetRef ());
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern IntPtr Communicator_Communicator (IntPtr listener, IntPtr parameters);

		/// <summary>
		/// Releases communicator instance. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			// The native instance is released before the listener handle is freed. Zeroing
			// nativeRef afterwards makes any later call fail its Assert.
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			Communicator_Release (nativeRef);
			if (listenerRef != null)
				listenerRef.Value.Free ();
			listenerRef = null;
			nativeRef = IntPtr.Zero;
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern void Communicator_Release (IntPtr instance);

		/// <summary>
		/// Starts the initialisation process. 
		/// Once this method is called ICommunicator.OnCommunicatorResponseReceived or ICommunicator.OnCommunicatorResponseReceiveFailed will be sent.
		/// </summary>
		public void Start ()
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			Communicator_Start (nativeRef);
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern void Communicator_Start (IntPtr instance);

		/// <summary>
		/// Determines whether this instance is test mode the specified communicator.
		/// </summary>
		/// <returns><c>true</c> if this instance is test mode the specified communicator; otherwise, <c>false</c>.</returns>
		public bool IsTestMode ()
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			return Communicator_IsTestMode (nativeRef);
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern bool Communicator_IsTestMode (IntPtr instance);

		/// <summary>
		/// Gets the time stamp.
		/// </summary>
		/// <returns>The time stamp.</returns>
		public long GetTimeStamp ()
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			return Communicator_GetTimeStamp (nativeRef);
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern long Communicator_GetTimeStamp (IntPtr instance);

		/// <summary>
		/// If adsystem is using unix timestamps, get unix timestamps by using this method.
		/// This method might return -1 if it is not available.
		/// </summary>
		public long GetServerTime ()
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
            return Communicator_GetServerTime(nativeRef);
		}
        [DllImport(AdSystem.DLL_FILE_NAME)]
        private static extern long Communicator_GetServerTime(IntPtr instance);

		/// <summary>
		/// Gets the device ID.
		/// </summary>
		/// <returns>The device ID.</returns>
		public string GetDeviceID ()
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			return Communicator_GetDeviceID (nativeRef);
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
		private static extern string Communicator_GetDeviceID (IntPtr instance);

		/// <summary>
		/// Sets the language.
		/// </summary>
		/// <param name="lang">Lang.</param>
		public void SetLanguage (string lang)
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			Communicator_SetLanguage (nativeRef, lang);
		}
		[DllImport (AdSystem.DLL_FILE_NAME)]
        private static extern void Communicator_SetLanguage(IntPtr instance, string language);

        /// <summary>
        /// When block is true, it is passed unchanged to the native side.
        /// </summary>
        public void ReportError(string message, bool block)
        {
            AdSystem.Assert(CheckNativePointer(), "Communicator is not initialised!");
            Communicator_ReportError(nativeRef, message, block);
        }
        [DllImport(AdSystem.DLL_FILE_NAME)]
        private static extern void Communicator_ReportError(IntPtr instance, string error, bool block);



		#region Native methods
        #region Native Callbacks
        [DllImport(AdSystem.DLL_FILE_NAME)]
        private static extern void Communicator_Callbacks(AdSystemOnCommunicatorResponseReceived c1, AdSystemOnCommunicatorResponseReceiveFailed c2, AdSystemOnCommunicatorDeviceIdLoaded c3);
        /// <summary>
        /// Runs once, before the first instance is created, so the native side has its callback
        /// entry points before any Communicator exists. The delegates stay in static fields, since
        /// the native side keeps only their function pointers and a collected delegate's pointer
        /// is dead.
        /// </summary>
        static Communicator()
        {
            Communicator_Callbacks(onResponseReceived, onResponseReceiveFailed, onDeviceIdLoaded);
        }
        private static readonly AdSystemOnCommunicatorResponseReceived onResponseReceived = AdSystemOnCommunicatorResponseReceived;
        private static readonly AdSystemOnCommunicatorResponseReceiveFailed onResponseReceiveFailed = AdSystemOnCommunicatorResponseReceiveFailed;
        private static readonly AdSystemOnCommunicatorDeviceIdLoaded onDeviceIdLoaded = AdSystemOnCommunicatorDeviceIdLoaded;
        [AOT.MonoPInvokeCallback(typeof(AdSystemOnCommunicatorResponseReceived))]
        private static void AdSystemOnCommunicatorResponseReceived(IntPtr listener)
        {
            // listener is the handle value given to the native constructor. It is turned back into
            // a GCHandle to reach the managed listener.
            if (listener != IntPtr.Zero)
                (((GCHandle)listener).Target as ICommunicator).OnCommunicatorResponseReceived();
        }
        [AOT.MonoPInvokeCallback(typeof(AdSystemOnCommunicatorResponseReceiveFailed))]
        private static void AdSystemOnCommunicatorResponseReceiveFailed(IntPtr listener)
        {
            if (listener != IntPtr.Zero)
                (((GCHandle)listener).Target as ICommunicator).OnCommunicatorResponseReceiveFailed();
        }
        [AOT.MonoPInvokeCallback(typeof(AdSystemOnCommunicatorDeviceIdLoaded))]
        private static void AdSystemOnCommunicatorDeviceIdLoaded(IntPtr listener)
        {
            if (listener != IntPtr.Zero)
                (((GCHandle)listener).Target as ICommunicator).OnCommunicatorDeviceIdLoaded();
        }
        #endregion Native Callbacks

        /// <summary>
        /// Zero means the native object was never created or has already been released.
        /// </summary>
        private bool CheckNativePointer ()
        {
            return nativeRef != IntPtr.Zero;
        }

		/// <summary>
		/// Other modules use this pointer when they are constructed. So build them after this
		/// object, and never after Release.
		/// </summary>
		internal IntPtr GetRef()
		{
			AdSystem.Assert (CheckNativePointer (), "Communicator is not initialised!");
			return nativeRef;
		}

		private IntPtr nativeRef = IntPtr.Zero;
		#endregion			
	}
}
