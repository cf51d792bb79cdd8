using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using adsystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The test class is every listener itself, so heard records callbacks in arrival order. Tests run
/// one at a time because the files and the ad system instance are shared by the process.
/// </summary>
public class AdSystemTests : ICommunicator, IPoints, IOffers, IDortarexOfferwall, IDisposable
{
	// The stand-in reads its files from the process environment, which Environment.SetEnvironmentVariable does not reach on Linux.
	[DllImport("libc")] static extern int setenv(string name, string value, int overwrite);

	readonly List<string> heard = new List<string>();
	/// <summary>
	/// The cloud file holds what the service answers, line by line. The sent file collects what the
	/// binding told the service.
	/// </summary>
	readonly string cloud = Path.GetTempFileName(), sent = Path.GetTempFileName();
	bool acceptPoints;
	Parameters parameters = new Parameters();
	Communicator communicator;

	public AdSystemTests()
	{
		setenv("ADSYSTEM_CLOUD", cloud, 1);
		setenv("ADSYSTEM_SENT", sent, 1);
		AdSystem.CreateAdSystemInstance(100);
		// Each ad line gives the texture type, path, link, title and description. b has the
		// Default texture, c an empty link (two spaces) and d a malformed link, so only a is
		// built.
		File.WriteAllLines(cloud, new[] { "device DEV-9", "testmode", "offer 7 2 3600 Double coins", "offernext 3 120", "offersexpired", "points gems 50 1",
			"ad 1 a.png https://example.com/a Racer A racing game", "ad 0 b.png https://example.com/b Plain Default texture", "ad 2 c.png  Nolink No link",
			"ad 1 d.png not-a-link Bad Malformed link" });
	}

	public void Dispose() { File.Delete(cloud); File.Delete(sent); }

	void Start(bool withAppId = true, Action beforeStart = null)
	{
		if (withAppId) parameters.Set(Parameters.EKey.COMMUNICATOR_APP_ID, "app42");
		communicator = new Communicator(this, parameters);
		// Wrappers created here exist before Start, so they hear the offers and points in the
		// answer.
		beforeStart?.Invoke();
		communicator.Start();
	}

	/// <summary>
	/// Drains until a pass delivers nothing. Callbacks arrive only from here, on the test's thread.
	/// </summary>
	void Run() { while (AdSystem.ExecuteCallbacks() > 0) { } }

	void ICommunicator.OnCommunicatorResponseReceived() { heard.Add("received"); }
	void ICommunicator.OnCommunicatorResponseReceiveFailed() { heard.Add("failed"); }
	void ICommunicator.OnCommunicatorDeviceIdLoaded() { heard.Add("device"); }
	bool IPoints.OnPointsReceived(string name, int count, int type) { heard.Add($"points {name} {count} {type}"); return acceptPoints; }
	void IOffers.OnOffersUpdate(int id, int type, int timeLeft, string data) { heard.Add($"offer {id} {type} {timeLeft} {data}"); }
	void IOffers.OnOffersUpdateNext(int type, int timeUntilStart) { heard.Add($"next {type} {timeUntilStart}"); }
	void IOffers.OnOffersExpired() { heard.Add("expired"); }
	void IDortarexOfferwall.OnDortarexOfferwallLoaded(int count) { heard.Add($"loaded {count}"); }
	void IDortarexOfferwall.OnDortarexOfferwallLoadFailed() { heard.Add("load failed"); }

	[Fact]
	public void StartIsAnsweredWithAnAppIdAndRefusedWithout()
	{
		Start(withAppId: false);
		Run();
		Assert.Equal(new[] { "failed" }, heard);
		// The server time stays -1 when the start was refused.
		Assert.Equal(-1, communicator.GetServerTime());

		heard.Clear();
		Start();
		Run();
		Assert.Equal(new[] { "received", "device" }, heard);
		Assert.Equal("DEV-9", communicator.GetDeviceID());
		Assert.True(communicator.IsTestMode());
		// The server time must be within five of the local time stamp and not after it.
		Assert.InRange(communicator.GetServerTime(), communicator.GetTimeStamp() - 5, communicator.GetTimeStamp());
	}

	[Fact]
	public void WhatTheBindingTellsTheServiceReachesTheSentFile()
	{
		parameters.Set(Parameters.EKey.COMMUNICATOR_LANGUAGE, "de");
		Start();
		var events = new Events(communicator, parameters);
		events.SendEvent("level_start");
		events.SendEvent("buy", new Dictionary<string, string> { { "item", "sword" }, { "price", "30" } });
		events.SendEvent(12, 3);
		events.SetStoreLocale("de_DE");
		communicator.SetLanguage("fr");
		communicator.ReportError("no store", true);
		AdSystem.OnApplicationPause(true);
		AdSystem.OnApplicationQuit();
		events.Release();
		// The language goes out at Start, before any event. Each later call appends one line in
		// call order, with true written as 1.
		Assert.Equal(new[] { "language de", "event level_start", "event buy item=sword price=30", "event 12 3", "locale de_DE", "language fr",
			"error 1 no store", "pause 1", "quit" }, File.ReadAllLines(sent));
	}

	[Fact]
	public void OffersAndPointsReachTheirListenersAndTheAnswerComesBack()
	{
		// A wrapper on a communicator that never started must hear nothing, so each offer appears
		// only once below.
		var elsewhere = new Offers(new Communicator(null, parameters), this);
		Offers offers = null;
		Points points = null;
		Start(beforeStart: () => { offers = new Offers(communicator, this); points = new Points(communicator, this); });
		acceptPoints = true;
		Run();
		Assert.Equal(new[] { "received", "device", "offer 7 2 3600 Double coins", "next 3 120", "expired", "points gems 50 1" }, heard);
		// The listener's true answer is reported back as taken; the false answer below is reported
		// as refused.
		Assert.Equal(new[] { "points gems 50 1 taken" }, File.ReadAllLines(sent));
		elsewhere.Release();
		offers.Release();
		points.Release();

		acceptPoints = false;
		Start(beforeStart: () => points = new Points(communicator, this));
		Run();
		Assert.Equal(new[] { "points gems 50 1 taken", "points gems 50 1 refused" }, File.ReadAllLines(sent));
		points.Release();
	}

	[Fact]
	public void TheOfferwallBuildsItsAdsAndRefusesDefaultTexturesAndEmptyOrMalformedLinks()
	{
		Start();
		var offerwall = new DortarexOfferwall(communicator, this, parameters);
		Run();
		offerwall.RefreshAdsList();
		Run();
		// The loaded count includes refused ads: 4 loaded, but only index 0 is built. Index 4 is
		// out of range and also gives null.
		Assert.Equal("loaded 4", heard[heard.Count - 1]);
		Assert.Equal(4, offerwall.GetAdCount());
		var ad = offerwall.GetAdByIndex(0);
		Assert.Equal(("Racer", "A racing game", "a.png", ETextureTypes.PNG, "https://example.com/a"),
			(ad.GetTitle(), ad.GetDescription(), ad.GetPath(), ad.GetTextureType(), ad.GetLink().OriginalString));
		Assert.Null(offerwall.GetAdByIndex(1));
		Assert.Null(offerwall.GetAdByIndex(2));
		Assert.Null(offerwall.GetAdByIndex(3));
		Assert.Null(offerwall.GetAdByIndex(4));
		offerwall.Release();
	}

	[Fact]
	public void CallbacksStillArriveAfterACollection()
	{
		Offers offers = null;
		Start(beforeStart: () => offers = new Offers(communicator, this));
		var offerwall = new DortarexOfferwall(communicator, this, parameters);
		// Collections run between setup and delivery, so the delegates handed to the native side
		// must stay reachable.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Run();
		offerwall.RefreshAdsList();
		Run();
		Assert.Equal(new[] { "received", "device", "offer 7 2 3600 Double coins", "next 3 120", "expired", "loaded 4" }, heard);
		offers.Release();
		offerwall.Release();
	}

	[Fact]
	public void ACallAfterReleaseHitsTheAssertionAndGoesOn()
	{
		Start();
		communicator.Release();
		var output = new StringWriter();
		var console = Console.Out;
		// The assertion writes its message to standard output and execution goes on, so the output
		// is captured instead of expecting an exception.
		Console.SetOut(output);
		try { communicator.Start(); }
		finally { Console.SetOut(console); }
		Assert.Contains("Message: Communicator is not initialised!", output.ToString());
		Run();
		// After release nothing is delivered, not even a failure.
		Assert.Empty(heard);
	}
}
