// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, kept in playerprefs.json under
// Application.persistentDataPath, read on first use and written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_File;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (s_Values != null && file == s_File) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					try
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								JsonElement v = p.Value.GetProperty("v");
								if (p.Value.GetProperty("t").GetString() == "int") s_Values[p.Name] = v.GetInt32();
								else s_Values[p.Name] = v.GetString();
							}
					}
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message); }
				}
				return s_Values;
			}
		}

		static void Write()
		{
			Dictionary<string, object> values = Values;
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
				{
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> kv in values)
					{
						w.WriteStartObject(kv.Key);
						if (kv.Value is int) { w.WriteString("t", "int"); w.WriteNumber("v", (int)kv.Value); }
						else { w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); }
						w.WriteEndObject();
					}
					w.WriteEndObject();
				}
				File.WriteAllBytes(s_File, ms.ToArray());
			}
		}

		static void Set(string key, object value)
		{
			if (key == null) throw new ArgumentNullException("key");
			Values[key] = value;
			// Every change is written to the file at once, where Unity keeps changes in memory
			// until Save is called or the application quits.
			Write();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return key != null && Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static void DeleteKey(string key)
		{
			if (key != null && Values.Remove(key)) Write();
		}

		public static void Save() { Write(); }
	}
}
