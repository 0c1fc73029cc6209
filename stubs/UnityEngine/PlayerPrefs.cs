// Stand-in for the engine's PlayerPrefs: typed string/int/float keys kept in memory, read from a text file at
// first use and written back on Save(). The file is PlayerPrefs.txt in the working folder, or PLAYERPREFS_PATH.
// One key a line: type letter (s, i, f), tab, key, tab, value; backslash, tab, CR and LF are escaped as \\ \t \r \n.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		static string LoadedPath;

		// Reads the file at first use, as the engine does when the program starts.
		static Dictionary<string, object> Store
		{
			get
			{
				if (LoadedPath == null)
				{
					string Env = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
					string P = LoadedPath = Path.GetFullPath(string.IsNullOrEmpty(Env) ? "PlayerPrefs.txt" : Env);
					string[] Lines;
					try
					{
						Lines = File.Exists(P) ? File.ReadAllLines(P, Encoding.UTF8) : new string[0];
					}
					catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
					{
						throw new PlayerPrefsException("Could not read " + P + ": " + e.Message);
					}
					foreach (string Line in Lines)
					{
						string[] Parts = Line.Split('\t');
						if (Parts.Length != 3) continue;
						string Key = Unescape(Parts[1]), Value = Unescape(Parts[2]);
						int I;
						float F;
						if (Parts[0] == "s") Values[Key] = Value;
						else if (Parts[0] == "i" && int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out I)) Values[Key] = I;
						else if (Parts[0] == "f" && float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out F)) Values[Key] = F;
					}
				}
				return Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }

		static string Unescape(string s)
		{
			StringBuilder B = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char C = s[i];
				if (C == '\\' && i + 1 < s.Length)
				{
					char N = s[++i];
					B.Append(N == 't' ? '\t' : N == 'r' ? '\r' : N == 'n' ? '\n' : N);
				}
				else B.Append(C);
			}
			return B.ToString();
		}

		public static void SetString(string key, string value) { Store[key] = value ?? ""; }
		public static void SetInt(string key, int value) { Store[key] = value; }
		public static void SetFloat(string key, float value) { Store[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object V;
			return Store.TryGetValue(key, out V) && V is string ? (string)V : defaultValue;
		}
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object V;
			return Store.TryGetValue(key, out V) && V is int ? (int)V : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object V;
			return Store.TryGetValue(key, out V) && V is float ? (float)V : defaultValue;
		}

		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteAll() { Store.Clear(); }

		// A new run of the program: what was not saved is gone, and the file is read again at first use.
		internal static void Forget()
		{
			Values.Clear();
			LoadedPath = null;
		}

		public static void Save()
		{
			StringBuilder B = new StringBuilder();
			foreach (KeyValuePair<string, object> Pair in Store)
			{
				string Type = Pair.Value is string ? "s" : Pair.Value is int ? "i" : "f";
				string Value = Pair.Value is float ? ((float)Pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(Pair.Value, CultureInfo.InvariantCulture);
				B.Append(Type).Append('\t').Append(Escape(Pair.Key)).Append('\t').Append(Escape(Value)).Append('\n');
			}
			try
			{
				string Dir = Path.GetDirectoryName(LoadedPath);
				if (!string.IsNullOrEmpty(Dir)) Directory.CreateDirectory(Dir);
				string Temp = LoadedPath + ".tmp";
				File.WriteAllText(Temp, B.ToString(), new UTF8Encoding(false));
				File.Move(Temp, LoadedPath, true);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				throw new PlayerPrefsException("Could not write " + LoadedPath + ": " + e.Message);
			}
		}
	}
}
