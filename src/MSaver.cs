/*
 * Keeps the game's saved settings and progress as a static string-to-string table, along with a
 * locale table for text lookup. The table is loaded from an encrypted Base64 text file in Awake
 * and rewritten whole by Write. Typed Save methods store every value as a string and set dirty;
 * LateUpdate then writes once in any frame where dirty is set, and pushes stored achievement flags
 * to Steam. The Reset methods delete groups of keys by substring and write at once. Awake must run
 * before any static Save or Get call, since it creates both tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MSaver : MonoBehaviour
{
	public static Dictionary<string, string> values;

	public static Dictionary<string, List<string>> localeTexts;

	public static MSaver instance = null;

	/// <summary>
	/// Cut to 16 characters, which as single-byte UTF-8 give the 16 bytes a 128-bit key takes;
	/// Awake and Write pass the same bytes as the IV too.
	/// </summary>
	public static readonly string KEY = "SAVE_KEY_PLACEHOLDER".Substring(0, 16);

	/// <summary>
	/// Set by every Save call and cleared by LateUpdate, so many saves in one frame lead to a
	/// single Write.
	/// </summary>
	public static bool dirty = false;

	[SerializeField]
	private TextAsset keyFile;

	/// <summary>
	/// Each MSaver makes itself the instance and lives across scenes. It reads back what Write
	/// wrote (no file gives no values) and the locale table in keyFile: one row a key, then the
	/// texts in ELocal order, split by tabs.
	/// </summary>
	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		values = new Dictionary<string, string>();
		string path = Application.persistentDataPath + "/DATA_Ace.dice";
		if (File.Exists(path))
		{
			byte[] bytes = Convert.FromBase64String(File.ReadAllText(path));
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Mode = CipherMode.ECB;
			rijndaelManaged.Padding = PaddingMode.PKCS7;
			rijndaelManaged.KeySize = 128;
			ICryptoTransform transform = rijndaelManaged.CreateDecryptor(Encoding.UTF8.GetBytes(KEY), Encoding.UTF8.GetBytes(KEY));
			string text = Encoding.UTF8.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
			foreach (string line in text.Split('\n'))
			{
				// Splits at the first colon, so values may hold colons but keys may not; lines
				// with no colon or an empty key, such as the empty piece after the last newline,
				// are skipped.
				int colon = line.IndexOf(':');
				if (colon > 0)
				{
					values[line.Substring(0, colon)] = line.Substring(colon + 1);
				}
			}
		}
		localeTexts = new Dictionary<string, List<string>>();
		foreach (string row in keyFile.text.Split('\n'))
		{
			// TrimEnd drops the carriage return of CRLF rows so the last text in a row keeps no
			// trailing return; rows without a tab are skipped.
			string[] cells = row.TrimEnd('\r').Split('\t');
			if (cells.Length > 1)
			{
				localeTexts[cells[0]] = cells.Skip(1).ToList();
			}
		}
	}

	public void Write()
	{
		// Each pair becomes one key:value line, so a value holding a newline would be read back by
		// Awake as separate lines.
		string text = "";
		foreach (KeyValuePair<string, string> value in values)
		{
			text = text + value.Key + ":" + value.Value + "\n";
		}
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.Mode = CipherMode.ECB;
		rijndaelManaged.Padding = PaddingMode.PKCS7;
		rijndaelManaged.KeySize = 128;
		MemoryStream memoryStream = new MemoryStream();
		ICryptoTransform transform = rijndaelManaged.CreateEncryptor(Encoding.UTF8.GetBytes(KEY), Encoding.UTF8.GetBytes(KEY));
		CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		cryptoStream.Write(bytes, 0, bytes.Length);
		// FlushFinalBlock adds the PKCS7 padding, so it must come before the buffer is read or the
		// last block is lost.
		cryptoStream.FlushFinalBlock();
		string contents = Convert.ToBase64String(memoryStream.ToArray());
		cryptoStream.Close();
		memoryStream.Close();
		File.WriteAllText(Application.persistentDataPath + "/DATA_Ace.dice", contents);
	}

	public static void SaveInt(string key, int value)
	{
		values[key] = value.ToString();
		dirty = true;
	}

	public static void SaveString(string key, string value)
	{
		values[key] = value;
		dirty = true;
	}

	public static void SaveBool(string key, bool value)
	{
		values[key] = value.ToString();
		dirty = true;
	}

	public static void SaveFloat(string key, float value)
	{
		values[key] = value.ToString();
		dirty = true;
	}

	/// <summary>
	/// A stored value that is not an integer makes int.Parse throw rather than fall back to the
	/// default; GetBool and GetFloat behave the same way.
	/// </summary>
	public static int GetInt(string key, int defaultValue = 0)
	{
		if (values.ContainsKey(key))
		{
			return int.Parse(values[key]);
		}
		return defaultValue;
	}

	public static string GetString(string key, string defaultValue)
	{
		if (values.ContainsKey(key))
		{
			return values[key];
		}
		return defaultValue;
	}

	public static bool GetBool(string key, bool defaultValue = false)
	{
		if (values.ContainsKey(key))
		{
			return bool.Parse(values[key]);
		}
		return defaultValue;
	}

	public static float GetFloat(string key, float defaultValue)
	{
		if (values.ContainsKey(key))
		{
			return float.Parse(values[key]);
		}
		return defaultValue;
	}

	public void LateUpdate()
	{
		if (dirty)
		{
			dirty = false;
			Write();
		}
		// Flags set by Achievement are mirrored to Steam here; keys are gathered first because
		// SaveBool changes the dictionary being walked.
		if (SteamManager.Initialized)
		{
			List<string> keys = new List<string>();
			// All serves only to visit every key; the delegate always returns true, so it never
			// stops early.
			Enumerable.All(values.Keys, delegate(string x)
			{
				if (x.Contains("ACH_") && GetBool(x, defaultValue: false))
				{
					keys.Add(x);
				}
				return true;
			});
			{
				foreach (string item in keys)
				{
					bool pbAchieved = false;
					// Drops the first four characters, the ACH_ prefix that Achievement adds:
					// ACH_Win becomes Win.
					string achievementName = item.Remove(0, 4);
					SteamUserStats.GetAchievement(achievementName, out pbAchieved);
					// When Steam already has it, the local flag is set false, which sets dirty, so
					// the next frame writes it and it is not sent again.
					if (pbAchieved)
					{
						SaveBool(item, value: false);
						continue;
					}
					SteamUserStats.SetAchievement(achievementName);
					SteamUserStats.StoreStats();
				}
				return;
			}
		}
	}

	public static string GetKey(string value)
	{
		// Returns the input unchanged when it is null, empty or not in the table; otherwise it
		// picks the column for MLocalText.currentLocation, so with that at 1 a row Key, A, B gives
		// B.
		if (string.IsNullOrEmpty(value) || !localeTexts.ContainsKey(value))
		{
			return value;
		}
		return localeTexts[value][(int)MLocalText.currentLocation];
	}

	/// <summary>
	/// Deletes every key containing Chapter{n}_ and writes at once instead of waiting for
	/// LateUpdate; for n = 1 this matches Chapter1_X but not Chapter11_X.
	/// </summary>
	public static void ResetChapter(int chapter)
	{
		List<string> keys = new List<string>();
		Enumerable.All(values.Keys, delegate(string x)
		{
			if (x.Contains($"Chapter{chapter}_"))
			{
				keys.Add(x);
			}
			return true;
		});
		foreach (string item in keys)
		{
			values.Remove(item);
		}
		instance.Write();
	}

	/// <summary>
	/// Like ResetChapter, but keeps the chapter's enemy page count, enemy pages, mana and lose
	/// count keys.
	/// </summary>
	public static void ResetChapterWithoutPage(int chapter)
	{
		List<string> keys = new List<string>();
		Enumerable.All(values.Keys, delegate(string x)
		{
			if (x.Contains($"Chapter{chapter}_") && !x.Contains($"Chapter{chapter}_EnemyPageCount") && !x.Contains($"Chapter{chapter}_EnemyPage_") && !x.Contains($"Chapter{chapter}_Mana") && !x.Contains($"Chapter{chapter}_LoseCount"))
			{
				keys.Add(x);
			}
			return true;
		});
		foreach (string item in keys)
		{
			values.Remove(item);
		}
		instance.Write();
	}

	public void Achievement(string achievement)
	{
		SaveBool("ACH_" + achievement, value: true);
	}

	/// <summary>
	/// Chapter 0 removes nothing; chapter n removes keys with SpecialDice{2n+1} or
	/// SpecialDice{2n+2}, so chapter 1 clears SpecialDice3 and SpecialDice4.
	/// </summary>
	public static void ResetChapterDice(int chapter)
	{
		if (chapter != 0)
		{
			List<string> keys = new List<string>();
			Enumerable.All(values.Keys, delegate(string x)
			{
				if (x.Contains($"SpecialDice{chapter * 2 + 1}"))
				{
					keys.Add(x);
				}
				else if (x.Contains($"SpecialDice{chapter * 2 + 2}"))
				{
					keys.Add(x);
				}
				return true;
			});
			foreach (string item in keys)
			{
				values.Remove(item);
			}
			instance.Write();
		}
	}
}
