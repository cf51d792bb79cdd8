/*
 * Stores typed key/value entries and converts them to and from one line of text: a parity digit,
 * then int, float and string sections split by '²', each entry written as key '■' value with '■'
 * between entries. Saving XORs every character with a constant; loading applies the same XOR,
 * checks the parity digit and parses. A file that fails to open, check or parse is replaced by an
 * empty file, which loads as an empty container. FirstRun is set by HH_SaveController, cleared by
 * HH_ProfileController and read only by RecreateFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class HH_SaveDataContainer
{
	public Dictionary<string, int> IntDataEntries = new Dictionary<string, int>();
	public Dictionary<string, float> FloatDataEntries = new Dictionary<string, float>();
	public Dictionary<string, string> StringDataEntries = new Dictionary<string, string>();
	public static bool FirstRun = false;

	/// <summary>
	/// Writes the text without the XOR step.
	/// </summary>
	public void Save(string path)
	{
		try
		{
			// FileMode.Create truncates any existing file; errors are logged, not thrown.
			using (FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				string dataString = ConvertToString(this);
				StreamWriter sw = new StreamWriter(fileStream);
				for (int i = 0; i < dataString.Length; i++)
				{
					sw.Write(dataString[i]);
				}

				sw.Flush();
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	public void SaveAndEncrypt(string path)
	{
		try
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				string dataString = EncryptDecryptString(ConvertToString(this));
				StreamWriter sw = new StreamWriter(fileStream);
				for (int i = 0; i < dataString.Length; i++)
				{
					sw.Write(dataString[i]);
				}

				sw.Flush();
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	/// <summary>
	/// Example: ints {a:1, b:2}, no floats and strings {n:"Ann"} give "a■1■b■2²²n■Ann", prefixed
	/// with its parity digit. Keys and Values are copied from the same dictionary, so their orders
	/// match.
	/// </summary>
	private static string ConvertToString(HH_SaveDataContainer container)
	{
		string result = string.Empty;

		int intCount = container.IntDataEntries.Count;
		int floatCount = container.FloatDataEntries.Count;
		int stringCount = container.StringDataEntries.Count;

		string[] intKeys = new string[intCount];
		string[] floatKeys = new string[floatCount];
		string[] stringKeys = new string[stringCount];

		container.IntDataEntries.Keys.CopyTo(intKeys, 0);
		container.FloatDataEntries.Keys.CopyTo(floatKeys, 0);
		container.StringDataEntries.Keys.CopyTo(stringKeys, 0);

		int[] intValues = new int[intCount];
		float[] floatValues = new float[floatCount];
		string[] stringValues = new string[stringCount];

		container.IntDataEntries.Values.CopyTo(intValues, 0);
		container.FloatDataEntries.Values.CopyTo(floatValues, 0);
		container.StringDataEntries.Values.CopyTo(stringValues, 0);

		for (int i = 0; i < intCount; i++)
		{
			result += intKeys[i];
			result += "■";
			result += intValues[i];
			if (i != intCount - 1) result += "■";
		}

		result += "²";

		for (int i = 0; i < floatCount; i++)
		{
			result += floatKeys[i];
			result += "■";
			// Invariant culture keeps '.' as the decimal point, matching the parse in ParseString.
			result += floatValues[i].ToString(CultureInfo.InvariantCulture);
			if (i != floatCount - 1) result += "■";
		}

		result += "²";

		for (int i = 0; i < stringCount; i++)
		{
			result += stringKeys[i];
			result += "■";
			result += stringValues[i];
			if (i != stringCount - 1) result += "■";
		}

		// The parity is at most 7, a single character, which is why ParseString reads only
		// data[0].
		result = GetComplexStringParity(result).ToString() + result;

		return result;
	}

	/// <summary>
	/// Walks from index 1, flipping between name and value at each '■' and returning to name at
	/// '²', which also moves to the next section; an entry is added each time a value ends and a
	/// name was collected. An empty string yields an empty container.
	/// </summary>
	private static HH_SaveDataContainer ParseString(string data)
	{
		HH_SaveDataContainer cont = new HH_SaveDataContainer();
		string parameterName = string.Empty;
		string parameterValue = string.Empty;
		int curPart = 0;
		bool inName = true;

		if (!string.IsNullOrEmpty(data))
		{
			// A non-digit first character makes int.Parse throw; like the parity exception, it
			// reaches LoadAndDecrypt.
			if (int.Parse(data[0].ToString()) != GetComplexStringParity(data, 1))
			{
				throw new Exception("Parity of this file is not valid!");
			}
		}

		for (int i = 1; i < data.Length; i++)
		{
			char symbol = data[i];
			// The final character is treated as a boundary, since no separator follows the last
			// value.
			if (symbol == '■' || symbol == '²' || i == data.Length - 1)
			{
				if (symbol == '²')
				{
					inName = true;
				}
				else
				{
					inName = !inName;
				}

				if (inName && parameterName != string.Empty)
				{
					// The last character is not followed by a separator, so it is added to the
					// value here, unless it is the section mark that ends a container with no strings.
					if (i == data.Length - 1 && symbol != '²')
					{
						parameterValue += symbol;
					}

					if (curPart == 0)
					{
						// A duplicate key makes Add throw, which also counts as a broken file.
						cont.IntDataEntries.Add(parameterName, int.Parse(parameterValue));
					}
					else if (curPart == 1)
					{
						cont.FloatDataEntries.Add(parameterName,
							float.Parse(parameterValue, CultureInfo.InvariantCulture));
					}
					else
					{
						cont.StringDataEntries.Add(parameterName, parameterValue);
					}

					parameterName = string.Empty;
					parameterValue = string.Empty;
				}

				if (symbol == '²')
				{
					curPart++;
				}
			}
			else
			{
				if (inName)
				{
					parameterName += symbol;
				}
				else
				{
					parameterValue += symbol;
				}
			}
		}

		return cont;
	}

	/// <summary>
	/// Counter i XORs every (1+2i)-th character code into its own accumulator, and bit i of the
	/// result is that accumulator's low bit. For "ab", counter 0 XORs both characters: 97 ^ 98 = 3,
	/// so bit 0 is 1; counters 1 and 2 never reach a character, so the result is 1.
	/// </summary>
	private static int GetComplexStringParity(string data, int startIndex = 0)
	{
		int parityCheckCount = 3;
		int[] outParity = new int[parityCheckCount];
		int[] curBits = new int[parityCheckCount];

		for (int i = 0; i < parityCheckCount; i++)
		{
			outParity[i] = 0;
			curBits[i] = 0;
		}

		int retVal = 0;


		// ParseString passes startIndex 1 to skip the stored digit, so it checks the same
		// characters the writer measured.
		for (int x = startIndex; x < data.Length; x++)
		{
			for (int i = 0; i < parityCheckCount; i++)
			{
				curBits[i] = (curBits[i] + 1) % (1 + 2 * i);
				if (curBits[i] == 0)
				{
					outParity[i] = outParity[i] ^ data[x];
				}
			}
		}

		for (int i = 0; i < parityCheckCount; i++)
		{
			retVal |= (outParity[i] % 2) << i;
		}

		// The value is at most 7, so this keeps it one digit.
		return retVal % 10;
	}

	/// <summary>
	/// Any failure to open, decode or parse deletes and recreates the file, so a damaged file loses
	/// all its data; an exception on the retry propagates.
	/// </summary>
	public static HH_SaveDataContainer LoadAndDecrypt(string path)
	{
		try
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Open))
			{
				return LoadFromText(EncryptDecryptStream(fileStream));
			}
		}
		catch (Exception)
		{
			RecreateFile(path);

			using (FileStream fileStream = new FileStream(path, FileMode.Open))
			{
				return LoadFromText(EncryptDecryptStream(fileStream));
			}
		}
	}

	public static HH_SaveDataContainer LoadFromText(string text)
	{
		return ParseString(text);
	}

	/// <summary>
	/// LoadAndDecrypt calls this without leaveMessage, so on a later run no broken-file message is
	/// left.
	/// </summary>
	public static void RecreateFile(string path, bool leaveMessage = false)
	{
		if (FirstRun)
		{
			HH_UIController.ShowLanguageScreen();
		}
		else
		{
			if (leaveMessage)
			{
				HH_UIController.LeaveMessage(HH_Constants.ProfileFileBrokenText);
			}
		}

		if (HH_UIController.Instance)
			HH_UIController.Instance.ShowWaitedMessage();

		Debug.Log("Recreating the file at " + path);

		if (File.Exists(path))
		{
			File.Delete(path);
		}

		// Leaves an empty file, which parses to an empty container.
		StreamWriter sw = File.CreateText(path);
		sw.Close();
	}

	public static string EncryptDecryptStream(Stream stream)
	{
		if (!stream.CanRead)
		{
			Debug.LogError("stream.CanRead = false");
			return null;
		}

		stream.Seek(0, SeekOrigin.Begin);
		StreamReader sr = new StreamReader(stream);
		string original = string.Empty;
		// Lines are joined without their line breaks.
		while (!sr.EndOfStream)
		{
			original += sr.ReadLine();
		}

		string adjusted = string.Empty;

		for (int i = 0; i < original.Length; i++)
		{
			// XOR with the same constant undoes itself, so this one method both scrambles and
			// restores text, keeping its length.
			adjusted += (char) (original[i] ^ 129);
		}

		return adjusted;
	}

	/// <summary>
	/// String form of the same XOR, used when saving.
	/// </summary>
	public static string EncryptDecryptString(string input)
	{
		string adjusted = string.Empty;

		for (int i = 0; i < input.Length; i++)
		{
			adjusted += (char) (input[i] ^ 129);
		}

		return adjusted;
	}
}
