// Stand-in for the Unity engine (UnityEngine.dll), which can't be had here: the engine's members
// that the project's scripts call, doing the plain work that lets them run.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		// Pauses the editor in Unity; there is no editor here.
		public static void Break() { }
	}
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
