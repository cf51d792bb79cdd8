/*
 * Declares the listener interfaces a caller implements to hear from the ad system: communicator
 * responses and device id loading, points received, timed offers, and the offerwall's load result;
 * the seven other interfaces have no members. Each AdSystem delegate mirrors one listener method
 * with an IntPtr listener handle first, the shape in which the native side calls back, plus one
 * delegate that builds an offerwall ad from a texture type, path, link, title and description and
 * returns a handle.
 */
namespace adsystem
{
	using System;

	/// <summary>
	/// Listeners that the library's caller implements, and the callbacks that the native side
	/// calls with a listener's handle.
	/// </summary>
	public interface ICommunicator
	{
		void OnCommunicatorResponseReceived ();
		void OnCommunicatorResponseReceiveFailed ();
		void OnCommunicatorDeviceIdLoaded ();
	}

	public interface IPoints
	{
		bool OnPointsReceived (string name, int count, int type);
	}

	public interface IOffers
	{
		void OnOffersUpdate (int id, int type, int timeLeft, string data);
		void OnOffersUpdateNext (int type, int timeUntilStart);
		void OnOffersExpired ();
	}

	public interface IDortarexOfferwall
	{
		void OnDortarexOfferwallLoaded (int count);
		void OnDortarexOfferwallLoadFailed ();
	}

	public interface IBanners {}
	public interface IDLC {}
	public interface IDortarexInterstitial {}
	public interface IFriends {}
	public interface IInterstitials {}
	public interface IOfferwalls {}
	public interface ISaves {}

	public enum ETextureTypes
	{
		Default,
		PNG,
		JPG
	}

	public delegate void AdSystemOnCommunicatorResponseReceived (IntPtr listener);
	public delegate void AdSystemOnCommunicatorResponseReceiveFailed (IntPtr listener);
	public delegate void AdSystemOnCommunicatorDeviceIdLoaded (IntPtr listener);
	public delegate bool AdSystemOnPointsReceived (IntPtr listener, string name, int count, int type);
	public delegate void AdSystemOnOffersUpdate (IntPtr listener, int id, int type, int timeLeft, string data);
	public delegate void AdSystemOnOffersUpdateNext (IntPtr listener, int type, int timeUntilStart);
	public delegate void AdSystemOnOffersExpired (IntPtr listener);
	public delegate void AdSystemOnDortarexOfferwallLoaded (IntPtr listener, int count);
	public delegate void AdSystemOnDortarexOfferwallLoadFailed (IntPtr listener);
	/// <summary>
	/// textureType is passed as a plain int; ETextureTypes declares Default, PNG and JPG as 0, 1
	/// and 2.
	/// </summary>
	public delegate IntPtr AdSystemDortarexOfferwallAdBuild (int textureType, string texturePath, string link, string gameTitle, string gameDescription);
}
