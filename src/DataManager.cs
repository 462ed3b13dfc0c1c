using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists of entries kept on the phone in PlayerPrefs, one entry a line under each key, so they last
/// across launches. Entries must not hold newlines.
/// </summary>
public static class DataManager
{
	public static string[] GetBlob(string key)
	{
		string blob = PlayerPrefs.GetString(key, string.Empty);
		if (blob == string.Empty)
		{
			return new string[0];
		}
		return blob.Split('\n');
	}

	public static void AddToBlob(string key, string value)
	{
		List<string> entries = new List<string>(GetBlob(key));
		entries.Add(value);
		PlayerPrefs.SetString(key, string.Join("\n", entries));
	}

	/// <summary>
	/// Takes out the first entry equal to value; nothing happens when there is none.
	/// </summary>
	public static void RemoveFromBlob(string key, string value)
	{
		List<string> entries = new List<string>(GetBlob(key));
		entries.Remove(value);
		PlayerPrefs.SetString(key, string.Join("\n", entries));
	}

	public static bool BlobContains(string key, string value)
	{
		return Array.IndexOf(GetBlob(key), value) >= 0;
	}
}
