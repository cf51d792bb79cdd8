/*
 * Builds a native key-value dictionary from C# so that it can be passed as one handle to native
 * calls. Dictionary<T> owns that handle from construction until Release, which zeroes it so that
 * any later call fails its assert; DictionaryNative holds the imported functions it calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace adsystem
{
  internal class Dictionary<T>
  {
    public Dictionary()
    {
      nativeRef = DictionaryNative.Dictionary_Dictionary();
    }

    public void Release()
    {
      AdSystem.Assert(CheckNativePointer(), "Dictionary object instance is not initialised!");
      DictionaryNative.Dictionary_Release(nativeRef);
      nativeRef = IntPtr.Zero;
    }

    public void Add(string key, T value)
    {
      AdSystem.Assert(CheckNativePointer(), "Dictionary object instance is not initialised!");

      // Only string and int values reach the native side, and for any other T nothing is added.
      // The map is rebuilt on each call, and only the lambda for T runs, so the int cast never
      // sees a non-int value.
      Dictionary<Type, Action> availableTypes = new Dictionary<Type, Action>() {
        {typeof(string), () => DictionaryNative.Dictionary_Add_String (nativeRef, key, value as string)},
        {typeof(int), () => DictionaryNative.Dictionary_Add_Integer (nativeRef, key, (int) (value as int?))}
      };

      Action method;
      if (availableTypes.TryGetValue(typeof(T), out method))
        method();
      else
        AdSystem.Assert(CheckNativePointer(), string.Format("Dictionary doesent support {0} type!", typeof(T).ToString()));
    }


    /// <summary>
    /// The handle stays valid only until Release.
    /// </summary>
    public IntPtr GetRef()
    {
      AdSystem.Assert(CheckNativePointer(), "Dictionary object instance is not initialised!");
      return nativeRef;
    }

    private bool CheckNativePointer()
    {
      return nativeRef != IntPtr.Zero;
    }

    private IntPtr nativeRef = IntPtr.Zero;
  }

  /// <summary>
  /// The native calls of Dictionary&lt;T&gt;, which a generic class may not declare.
  /// </summary>
  internal static class DictionaryNative
  {
    [DllImport(AdSystem.DLL_FILE_NAME)]
    internal static extern IntPtr Dictionary_Dictionary();

    [DllImport(AdSystem.DLL_FILE_NAME)]
    internal static extern void Dictionary_Release(IntPtr instance);

    [DllImport(AdSystem.DLL_FILE_NAME)]
    internal static extern void Dictionary_Add_String(IntPtr instance, string key, string value);

    [DllImport(AdSystem.DLL_FILE_NAME)]
    internal static extern void Dictionary_Add_Integer(IntPtr instance, string key, int value);
  }
}
