namespace adsystem
{
	using UnityEngine;
	using System.Linq;


	/// <summary>
	/// This class is part of the Adsystem's functionarily. 
	/// It allows you to download files after the package was already released. 
	/// </summary>
	public class DLC
	{
		/// <summary>
		/// Placeholder: nothing is downloaded or kept, and the methods below return fixed values.
		/// </summary>
		public DLC (Communicator communicator, IDLC listener, Parameters parameters)
		{
		}

		/// <summary>
		/// Releases dortarex DLC. Once this method is called - this object is not valid.
		/// </summary>
		public void Release ()
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
		}

		/// <summary>
		/// Updates DLC file in the folder. Returns token.
		/// </summary>
		/// <returns>The DLC file.</returns>
		/// <param name="name">Name of the file.</param>
		/// <param name="forceUpdate">If set to <c>true</c> - removes the existing file, and downloads a new one. If set to <c>false</c> - compares local and online version, and skips the files with the same version.</param>
		public int UpdateDlcFile (string name, bool forceUpdate)
		{
			// This overload saves the file under the same name it has on the server.
			return UpdateDlcFile (name, name, forceUpdate);
		}

		/// <summary>
		/// Updates the DLC file locally that is saved under originalName and that is saving it as customName.
		/// Returns token.
		/// </summary>
		/// <returns>The DLC file.</returns>
		/// <param name="originalName">Original name of the file.</param>
		/// <param name="customName">Custom name of the file.</param>
		/// <param name="forceUpdate">If set to <c>true</c> - removes the existing file, and downloads a new one. If set to <c>false</c> - compares local and online version, and skips the files with the same version.</param>
		public int UpdateDlcFile (string originalName, string customName, bool forceUpdate)
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
			// Always returns token 0, so every call hands back the same token.
			return 0;
		}

		/// <summary>
		/// Cancels the DLC file updating. If you are going to cancel you should call this method.
		/// </summary>
		/// <param name="id">Token received on a fresh start of the update.</param>
		public void CancelDlcUpdate (int id)
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
		}

		/// <summary>
		/// This method allows you to check if file exists, so you can check if you have file with that name inside persistent storage folder.
		/// </summary>
		/// <returns><c>true</c>, if file exists was DLCed, <c>false</c> when file do not exists.</returns>
		/// <param name="name">Name of a file in persistant data folder.</param>
		public bool DlcFileExists (string name)
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
			// Always false, so no file is ever reported as present.
			return false;
		}

		/// <summary>
		/// Checks if dlc'ed file is the same as latest version on the server, this method can be used instead of DlcFileExists for a hard checking.
		/// </summary>
		/// <returns>0 if file is not up to date and -1 if up to date</returns>
		/// <param name="name">Name of a file in persistant data folder.</param>
		public int DlcFileUpToDate (string name)
		{
			return DlcFileUpToDate (name, name);
		}

		/// <summary>
		/// Checks if the file is up to date, when original name is different from the name you want to save file as.
		/// </summary>
		/// <returns>0 if file is not up to date and -1 if up to date</returns>
		/// <param name="originalName">Original name of the file.</param>
		/// <param name="customName">Custom name of the file.</param>
		public int DlcFileUpToDate (string originalName, string customName)
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
			// Always -1, which the summary defines as up to date, so callers never trigger an
			// update from this check.
			return -1;
		}

		/// <summary>
		/// Gets size of a file.
		/// </summary>
		/// <returns>Size of a file in bytes, -1 if file does not exist.</returns>
		/// <param name="name">Name of a file.</param>
		public int DlcFileSize (string name)
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
			// Always -1, which the summary defines as file not found.
			return -1;
		}

		/// <summary>
		/// Use this method if you want to get path to current persistent folder variable on your device.
		/// </summary>
		public string GetPathToDlcFolder ()
		{
			AdSystem.Assert (CheckNativePointer (), "DLC module is not initialised!");
			// Returns an empty string, not a folder path.
			return string.Empty;
		}

		#region Native methods
		private bool CheckNativePointer ()
		{
			return true;
		}
		#endregion
	}
}
