namespace adsystem
{
	using UnityEngine;
	using System.Runtime.InteropServices;

	/// <summary>
	/// AdSystem class.
	/// </summary>
	public static class AdSystem
	{
		#region Native info for DLL.
		/// <summary>
		/// Every DllImport in these files binds to this one library name, and the platform resolves
		/// it to the native plugin when the first call is made.
		/// </summary>
		internal const string DLL_FILE_NAME = "AdSystem_Standalone";
		#endregion

		#region Basic methods.
		private static bool inited = false;
		public static void Assert(bool cond)
		{
			if (!cond) { Fail("Assert failure!"); };
		}

		public static void Assert(bool cond, string message)
		{
			if (!cond) { Fail(message); };
		}

		/// <summary>
		/// Frame 0 is Fail itself, so frame 1 is the Assert overload that called it. File name and
		/// line may be null or 0 when no debug symbols are present.
		/// </summary>
		private static void Fail(string message)
		{
			System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(true);
			System.Diagnostics.StackFrame frame = trace.GetFrame(1);

			string strFail = "Message: " + message;
			strFail += "\nFilename: " + frame.GetFileName();
			strFail += "\nMethod: " + frame.GetMethod();
			strFail += "\nLine: " + frame.GetFileLineNumber();

			// Debug.Break pauses the editor, but execution goes on, so code after a failed Assert
			// still runs.
			Debug.Break();
			Debug.Log(strFail);
		}
		#endregion

		#region AdSystem constructor.
		/// <summary>
		/// No team id is passed. callbacksCount goes unchanged to the native constructor.
		/// </summary>
		public static void CreateAdSystemInstance(int callbacksCount)
		{
			AdSystem_AdSystem(null, callbacksCount);
		}
		[DllImport(DLL_FILE_NAME)]
		private static extern void AdSystem_AdSystem(string teamId, int callbacksCount);
		#endregion

		#region Static methods.
		///  Special method that needs to be called every frame
		public static int ExecuteCallbacks()
		{
			// The returned count comes straight from the native side.
			return AdSystem_ExecuteCallbacks();
		}

		/// Internal method, do not use it.
		[DllImport(DLL_FILE_NAME)]
		private static extern int AdSystem_ExecuteCallbacks();

		/// Special method that needs to be called when the game has been paused.
		public static void OnApplicationPause(bool pauseStatus)
		{
			AdSystem_OnApplicationPause(pauseStatus);
		}

		/// Internal method, do not use it.
		[DllImport(DLL_FILE_NAME)]
		private static extern void AdSystem_OnApplicationPause(bool pauseStatus);

		/// Special method that needs to be called when the game is quitting.
		public static void OnApplicationQuit()
		{
			AdSystem_OnApplicationQuit();
		}

		/// Internal method, do not use it.
		[DllImport(DLL_FILE_NAME)]
		private static extern void AdSystem_OnApplicationQuit();
		#endregion

		#region Banners.
		/// Internal method, do not use it.
		[DllImport(DLL_FILE_NAME)]
		private static extern void AdSystem_SetBannersField(float x, float y, float wd, float ht, int g);
		#endregion
	}
}
