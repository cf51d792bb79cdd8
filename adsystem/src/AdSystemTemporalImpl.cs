/*
 * Wraps a native ad library through P/Invoke. Parameters builds a native key/value configuration
 * object. Points binds a native points module to a managed IPoints listener. Saves answers every
 * call with fixed values and never calls native code. Parameters and Points each keep an IntPtr to
 * their native object, check it with AdSystem.Assert before each use, and zero it in Release, so
 * any call after Release trips the assert.
 */
using System;
using System.Runtime.InteropServices;

namespace adsystem
{
	public class Parameters
	{
		public enum ELogLevels
		{
			NONE,
			BASIC,
			DETAILED,
			ALL
		};

		/// <summary>
		/// Values are distinct powers of two, so modules combine into a bit mask, e.g. BANNERS |
		/// VIDEO = 2 + 8192 = 8194; ANY is -1, which has every bit set in two's complement, and
		/// NONE is the empty mask.
		/// </summary>
		public enum EModule
		{
			ANY = -1,
			NONE = 0,
			ADVERTISERS = 1,
			BANNERS = 2,
			COMMUNICATOR = 4,
			DLC = 8, EVENTS = 16,
			FRIENDS = 32,
			INTERSTITIALS = 64,
			DORTAREX_INTERSTITIAL = 128,
			DORTAREX_OFFERWALL = 256,
			OFFERS = 512,
			OFFERWALLS = 1024,
			POINTS = 2048,
			SAVES = 4096,
			VIDEO = 8192
		};

		/// <summary>
		/// Each key packs a group number above the low byte and an index in the low byte, e.g.
		/// CHARTBOOST_SIGNATURE = (6 &lt;&lt; 8) + 2 = 1538. In provider groups, index 0 is the
		/// FLAGS key.
		/// </summary>
		public enum EKey
		{
			ADCOLONY_APP_ID					= (1 << 8) + 1,
			ADCOLONY_VIDEO_ZONE_ID			= (1 << 8) + 2,
			ADCOLONY_FLAGS					= (1 << 8),

			ADDUPLEX_APP_ID					= (2 << 8) + 1,
			ADDUPLEX_FLAGS					= (2 << 8),

			ADMOB_AD_UNIT_ID				= (3 << 8) + 1,
			ADMOB_FLAGS						= (3 << 8),

			ADWORDS_CONVERSION_ID			= (4 << 8) + 1,
			ADWORDS_LABEL					= (4 << 8) + 2,
			ADWORDS_VALUE					= (4 << 8) + 3,
			ADWORDS_FLAGS					= (4 << 8),

			AMAZON_APP_KEY					= (5 << 8) + 1,
			AMAZON_FLAGS					= (5 << 8),

			CHARTBOOST_ID					= (6 << 8) + 1,
			CHARTBOOST_SIGNATURE			= (6 << 8) + 2,
			CHARTBOOST_FLAGS				= (6 << 8),

			FLURRY_APP_ID					= (7 << 8) + 1,
			FLURRY_API_KEY					= (7 << 8) + 2,
			FLURRY_AD_SPACE					= (7 << 8) + 3,
			FLURRY_FLAGS					= (7 << 8),

			IAD_FLAGS						= (8 << 8),

			INMOBI_APP_ID					= (9 << 8) + 1,
			INMOBI_PLACEMENT_ID				= (9 << 8) + 2,
			INMOBI_FLAGS					= (9 << 8),

			MILLENNIAL_APP_ID				= (10 << 8) + 1,
			MILLENNIAL_FLAGS				= (10 << 8),

			DORTAREX_FLAGS				= (11 << 8),

			SPONSORPAY_APP_ID				= (12 << 8) + 1,
			SPONSORPAY_FLAGS				= (12 << 8),

			TAPJOY_SDK_KEY					= (13 << 8) + 1,
			TAPJOY_INTERSTITIAL_NAME		= (13 << 8) + 2,
			TAPJOY_OFFERWALL_NAME			= (13 << 8) + 3,
			TAPJOY_FLAGS					= (13 << 8),

			TUNE_ADVERTISER_ID				= (14 << 8) + 1,
			TUNE_CONVERSATION_KEY			= (14 << 8) + 2,
			TUNE_FLAGS						= (14 << 8),
			/// <summary>
			/// TUNE_CONVERSION_KEY and TUNE_CONVERSATION_KEY both equal (14 &lt;&lt; 8) + 2 = 3586,
			/// so the native side receives the same key for either name.
			/// </summary>
			TUNE_CONVERSION_KEY = (14 << 8) + 2,

			/// <summary>
			/// From group 258 on, index 0 is an ordinary setting, not a FLAGS key.
			/// </summary>
			COMMUNICATOR_APP_ID				= (258 << 8),
			COMMUNICATOR_SECRET_KEY			= (258 << 8) + 1,
			COMMUNICATOR_LANGUAGE			= (258 << 8) + 2,

			DLC_MIN_VERSION					= (259 << 8),
			DLC_MAX_VERSION					= (259 << 8) + 1,
			DLC_FILES_PATH					= (259 << 8) + 2,

			DORTAREXINTERSTITIALS_LANGUAGES = (263 << 8),

			DORTAREXOFFERWALL_MARKET_ID	= (264 << 8),

			ADSYSTEM_LOG_LEVEL				= (512 << 8),
		};
		
		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern IntPtr Parameters_Parameters();
		
		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern void Parameters_Release(IntPtr instance);
		
		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern void Parameters_SetInt(IntPtr instance, int key, int value);
		
		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern void Parameters_SetString(IntPtr instance, int key, string value);
		
		/// <summary>
		/// Zero means there is no native object, either because the native constructor returned
		/// zero or because Release has run; CheckNativePointer tests exactly this.
		/// </summary>
		private IntPtr nativeRef = IntPtr.Zero;
		
		public Parameters()
		{
			nativeRef = Parameters_Parameters();
		}
		
		public void Release()
		{
			AdSystem.Assert(CheckNativePointer(), "Parameters instance is not created!");
			Parameters_Release(nativeRef);
			// Clearing the pointer makes a later Set, GetRef or second Release fail the assert.
			nativeRef = IntPtr.Zero;
		}
		
		public void Set(EKey key, int value)
		{
			AdSystem.Assert(CheckNativePointer(), "Parameters instance is not created!");
			Parameters_SetInt(nativeRef, (int)key, value);
		}
		
		public void Set(EKey key, string value)
		{
			AdSystem.Assert(CheckNativePointer(), "Parameters instance is not created!");
			Parameters_SetString(nativeRef, (int)key, value);
		}

		internal IntPtr GetRef()
		{
			AdSystem.Assert(CheckNativePointer(), "Parameters instance is not created!");
			return nativeRef;
		}
		
		private bool CheckNativePointer()
		{
			return (nativeRef != IntPtr.Zero);
		}
	};

	public class Points
	{
		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern void Points_Callbacks(AdSystemOnPointsReceived c1);

		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern IntPtr Points_Points(IntPtr communicator, IntPtr listener);
		
		[DllImport(AdSystem.DLL_FILE_NAME)]
		private static extern void Points_Release(IntPtr instance);

		private IntPtr nativeRef = IntPtr.Zero;
		/// <summary>
		/// Null when no listener was given. Otherwise it holds a GCHandle that keeps the listener
		/// reachable, and its IntPtr form is what the native side passes back to the callback.
		/// </summary>
		private GCHandle? listenerRef;

		public Points(Communicator communicator, IPoints listener)
		{
			listenerRef = (listener == null) ? (GCHandle?)null : GCHandle.Alloc(listener);
			// A null listener is sent as IntPtr.Zero, which makes the callback return false.
			nativeRef = Points_Points(communicator.GetRef(), listenerRef.HasValue ? (IntPtr)listenerRef.Value : IntPtr.Zero);
		}
		
		/// <summary>
		/// Registers the shared native callback once, before the first instance is constructed; the
		/// static field keeps it alive for as long as the native side may call it.
		/// </summary>
		static Points()
		{
			Points_Callbacks(onPointsReceived);
		}
		/// <summary>
		/// Field initializers run before the static constructor body, so this delegate is already
		/// assigned when it is registered above.
		/// </summary>
		private static readonly AdSystemOnPointsReceived onPointsReceived = AdSystemOnPointsReceived;

		/// <summary>
		/// Reverse P/Invoke under Mono ahead-of-time compilation needs a static method tagged with
		/// its delegate type. For that reason, the listener is found by turning the pointer
		/// argument back into the GCHandle made in the constructor.
		/// </summary>
		[AOT.MonoPInvokeCallback (typeof (AdSystemOnPointsReceived))]
		private static bool AdSystemOnPointsReceived(IntPtr listener, string name, int count, int type)
		{
			return (listener != IntPtr.Zero) ? (((GCHandle)listener).Target as IPoints).OnPointsReceived(name, count, type) : false;
		}
		
		public void Release()
		{
			AdSystem.Assert(CheckNativePointer(), "Points module is not initialised!");
			// The native module is released before the handle is freed, so the native side never
			// holds a handle value that has already been freed.
			Points_Release(nativeRef);
			
			if (listenerRef.HasValue) listenerRef.Value.Free();
			listenerRef = null;
			nativeRef = IntPtr.Zero;
		}
		
		public void Check()
		{
			AdSystem.Assert(CheckNativePointer(), "Points module is not initialised!");
		}
		
		private bool CheckNativePointer()
		{
			return (nativeRef != IntPtr.Zero);
		}
	};

	public class Saves
	{
		public Saves(Communicator communicator, ISaves listener)
		{
		}
		
		public void Release()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		}
		
		public bool IsPlayerSet()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
			return false;
		}
		
		public bool IsConflictPending()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
			return false;
		}
		
		public bool IsSavePending()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
			return false;
		}
		
		public void SetPlayerId(string newPid)
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		}
		
		public void UnsetPlayerId()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		}
		
		public string GetDeviceId()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
			return null;
		}
		
		public long GetTimestamp()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
			return 0;
		}
		
		public byte[] Read()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
			return null;
		}
		
		public void Write(byte[] saveData)
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		}
		
		public void ResolveConflict(int conflictId, byte[] resolvedData, bool local, bool conflictPreserve)
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		}
		
		public void Flush()
		{
			AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		}
		
		/// <summary>
		/// Saves holds no native object, so this check always returns true, every assert in the
		/// class passes, and each method just returns its fixed value.
		/// </summary>
		private bool CheckNativePointer()
		{
			return (true);
		}
	};
}
