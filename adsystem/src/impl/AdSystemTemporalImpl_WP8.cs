/*
 * Gives each ad system type a body that does nothing. Constructors ignore their arguments, void
 * methods are empty, and each value-returning method returns a fixed false, 0, null or -1. Only
 * DortarexOfferwallAd holds data, which its getters return. Both AdSystem factory methods return
 * null, so callers must cope with having no instance.
 */
using System;
using System.Collections.Generic;
using EKey = adsystem.Parameters.EKey;

namespace adsystem.impl
{
	public class Advertisers
	{
		public Advertisers(Communicator communicator, impl.Parameters parameters) {}
		public void Release() {}
	};
	
	public sealed class Banners
	{
		public Banners(Communicator communicator, IBanners listener, impl.Parameters parameters) {}
		public void Release() {}
		public void Show() {}
		public void Hide() {}
		public bool AllowedToShow() { return false; }
	};
	
	public sealed class Communicator
	{
		/// <summary>
		/// Here Parameters means impl.Parameters, the same class that other constructors name with
		/// the impl prefix.
		/// </summary>
		public Communicator(ICommunicator iCommunicator, Parameters config) {}
		
		public void Release() {}
		public void Start() {}
		
		public bool IsTestMode() { return false; }
		public long GetTimeStamp() { return 0; }
		public long GetServerTime() { return 0; }
		public string GetDeviceID() { return null; }
		public void SetLanguage(string lang) {}
		public void ReportError(string message, bool block) {}
	};
	
	public class DLC
	{
		public DLC(Communicator communicator, IDLC idlc, Parameters config) {}
		public void Release() {}
		/// <summary>
		/// Every int-returning DLC method returns -1, and the Friends request methods do the same.
		/// </summary>
		public int UpdateDlcFile(string name, bool forceUpdate) { return -1; }
		public int UpdateDlcFile(string originalName, string customName, bool forceUpdate) { return -1; }
		public void CancelDlcUpdate(int id) {}
		public bool DlcFileExists(string name) { return false; }
		public int DlcFileUpToDate(string name) { return -1; }
		public int DlcFileUpToDate(string originalName, string customName) { return -1; }
		public int DlcFileSize(string name) { return -1; }
		public static string GetPathToDlcFolder() { return null; }
	};
	
	public sealed class Events
	{
		public Events(Communicator communicator, impl.Parameters parameters) {}
		public void Release() {}
		public void SendEvent(string ev) {}
		public void SendEvent(string ev, IDictionary<string, string> parameters) {}
		public void SendEvent(int ev, int count) {}
		public void SetStoreLocale(string locale) {}
	};
	
	public class Friends
	{
		public Friends(Communicator communicator, IFriends iFriends) {}
		public void Release() {}
		public void SetId(int type, string id) {}
		public void UnsetId(int type) {}
		public int InviteFriends(int type, string[] ids, int pointsType) { return -1; }
		public void SetProgress(byte[] data) {}
		public int RequestFriendsProgress(string[] friendIds) { return -1; }
	};
	
	public class DortarexInterstitial
	{
		public DortarexInterstitial(Communicator communicator, IDortarexInterstitial iDortarexInterstitial, Parameters config) {}
		public void Release() {}
		public bool Show() { return false; }
		public void Hide() {}
		public bool ShowCustom() { return false; }
		public void HideCustom() {}
		public void SetButtonTexts(string install, string noThanks) {}
	};
	
	public sealed class DortarexOfferwallAd
	{
		/// <summary>
		/// These fields are internal, so code in this assembly can fill an ad. Nothing here assigns
		/// them, so a new instance reports null strings, a null link and the zero ETextureTypes
		/// value.
		/// </summary>
		internal string gameTitle;
		internal string gameDescription;
		internal string texturePath;
		internal ETextureTypes textureType;
		internal Uri link;
		
		public DortarexOfferwallAd() {}
		public string GetTitle() { return gameTitle; }
		public string GetDescription() { return gameDescription; }
		public string GetPath() { return texturePath; }
		public ETextureTypes GetTextureType() { return textureType; }
		public Uri GetLink() { return link; }
	};
	
	public sealed class DortarexOfferwall
	{
		public DortarexOfferwall(Communicator communicator, IDortarexOfferwall iDortarexOfferwall, Parameters parameters) {}
		public void Release() {}
		/// <summary>
		/// Returns null for any index and a count of 0, so a loop from 0 to GetAdCount() never
		/// calls GetAdByIndex.
		/// </summary>
		public DortarexOfferwallAd GetAdByIndex(int index) { return null;}
		public int GetAdCount() { return 0; }
		public void RefreshAdsList() {}
	};
	
	public sealed class Offers
	{
		public Offers(Communicator communicator, IOffers iOffers) {}
		public void Release() {}
	};
	
	public class Parameters
	{
		public Parameters() {}
		public void Set(EKey key, string value) {}
		public void Set(EKey key, int value) {}
	};
	
	public sealed class Points
	{
		public Points(Communicator communicator, IPoints iPoints) {}
		public void Release() {}
	};
	
	public class Saves
	{
		public Saves(Communicator communicator, ISaves iSaves) {}
		public void Release() {}
		
		public bool IsPlayerSet() { return false; }
		public bool IsConflictPending() { return false; }
		public bool IsSavePending() { return false; }
		public void SetPlayerId(string newPid) {}
		public void UnsetPlayerId() {}
		public string GetDeviceId() { return null; }
		public long GetTimestamp() { return 0; }
		public byte[] Read() { return null; }
		public void Write(byte[] saveData) {}
		public void ResolveConflict(int conflictId, byte[] resolvedData, bool local, bool conflictPreserve) {}
		public void Flush() {}
	};
	
	public class AdSystem
	{
		/// <summary>
		/// The private constructor leaves the factory methods as the only way to get an instance,
		/// and both of them return null.
		/// </summary>
		private AdSystem(int callbacksCount) {}
		
		public static AdSystem CreateAdSystemInstance(int callbacksCount) { return null; }
		
		public static AdSystem GetAdSystemInstance() { return null; }
		
		public void SetApplicationCanvasId(string canvasId) {}
		
		public void SetBannersCanvasId(string canvasId) {}

		/// <summary>
		/// Returns 0 without running anything.
		/// </summary>
		public int ExecuteCallbacks() { return 0; }
		
		public void ApplicationLaunching() {}
		
		public void ApplicationActivated() {}
		
		public void ApplicationDeactivated() {}
		
		public void ApplicationClosing() {}
	};
}
