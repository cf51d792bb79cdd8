// Uses the ad system as a game would: dotnet run -- APP_ID LANGUAGE < events.txt
// Each input line is sent as an event: a name, then optional key=value pairs.
using System;
using System.Collections.Generic;
using adsystem;

class Listener : ICommunicator, IPoints, IOffers, IDortarexOfferwall
{
	public bool Answered;
	public void OnCommunicatorResponseReceived() { Answered = true; Console.WriteLine("response received"); }
	public void OnCommunicatorResponseReceiveFailed() { Answered = true; Console.WriteLine("response receive failed"); }
	public void OnCommunicatorDeviceIdLoaded() { Console.WriteLine("device id loaded"); }
	public bool OnPointsReceived(string name, int count, int type) { Console.WriteLine($"points {name} {count} {type}"); return true; }
	public void OnOffersUpdate(int id, int type, int timeLeft, string data) { Console.WriteLine($"offer {id} {type} {timeLeft} {data}"); }
	public void OnOffersUpdateNext(int type, int timeUntilStart) { Console.WriteLine($"next offer {type} in {timeUntilStart}"); }
	public void OnOffersExpired() { Console.WriteLine("offers expired"); }
	public void OnDortarexOfferwallLoaded(int count) { Console.WriteLine($"offerwall loaded {count}"); }
	public void OnDortarexOfferwallLoadFailed() { Console.WriteLine("offerwall load failed"); }
}

static class Program
{
	static void Main(string[] args)
	{
		var listener = new Listener();
		AdSystem.CreateAdSystemInstance(16);
		var parameters = new Parameters();
		if (args.Length > 0) parameters.Set(Parameters.EKey.COMMUNICATOR_APP_ID, args[0]);
		if (args.Length > 1) parameters.Set(Parameters.EKey.COMMUNICATOR_LANGUAGE, args[1]);
		var communicator = new Communicator(listener, parameters);
		var events = new Events(communicator, parameters);
		var offers = new Offers(communicator, listener);
		var points = new Points(communicator, listener);
		var offerwall = new DortarexOfferwall(communicator, listener, parameters);

		// Starts the communicator, then the unnumbered loop below calls ExecuteCallbacks with no
		// time limit until OnCommunicatorResponseReceived or OnCommunicatorResponseReceiveFailed
		// sets Answered.
		communicator.Start();
		while (!listener.Answered) AdSystem.ExecuteCallbacks();
		// Once an answer has arrived, this drains the callbacks still queued. It stops at the
		// first call that returns zero, so the device id and times printed next are read after
		// those callbacks have run.
		while (AdSystem.ExecuteCallbacks() > 0) { }
		Console.WriteLine($"device id: {communicator.GetDeviceID()}, test mode: {communicator.IsTestMode()}");
		Console.WriteLine($"time stamp: {communicator.GetTimeStamp()}, server time: {communicator.GetServerTime()}");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// RemoveEmptyEntries drops repeated spaces and blank lines. A single word is sent as
			// an event with no pairs, so "purchase item=sword price=3" sends purchase with
			// item=sword and price=3.
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words.Length == 1) { events.SendEvent(words[0]); continue; }
			var pairs = new Dictionary<string, string>();
			for (int i = 1; i < words.Length; i++)
			{
				// The split is at the first '=' only, so "a=b=c" gives key a the value "b=c". A
				// word with no '=' gets an empty value, and a repeated key keeps its last value.
				var pair = words[i].Split('=', 2);
				pairs[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
			}
			events.SendEvent(words[0], pairs);
		}

		offerwall.RefreshAdsList();
		while (AdSystem.ExecuteCallbacks() > 0) { }
		// A null from GetAdByIndex is printed as refused rather than dereferenced.
		for (int i = 0; i < offerwall.GetAdCount(); i++)
		{
			var ad = offerwall.GetAdByIndex(i);
			Console.WriteLine(ad == null ? $"ad {i}: refused" : $"ad {i}: {ad.GetTitle()} - {ad.GetDescription()} ({ad.GetTextureType()} {ad.GetPath()}) {ad.GetLink()}");
		}

		// Release runs in the reverse order of construction, so the objects built on the
		// communicator and parameters are released before them.
		offerwall.Release();
		points.Release();
		offers.Release();
		events.Release();
		communicator.Release();
		parameters.Release();
	}
}
