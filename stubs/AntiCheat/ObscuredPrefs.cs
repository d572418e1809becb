// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: the values are kept, unencrypted, through
// UnityEngine.PlayerPrefs (ints as ints; longs and byte arrays as text).
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static long GetLong(string key)
        {
            return GetLong(key, 0L);
        }

        public static long GetLong(string key, long defaultValue)
        {
            long value;
            return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        // Answers an empty array when the key is not set, as the toolkit does with its default arguments.
        public static byte[] GetByteArray(string key)
        {
            string text = PlayerPrefs.GetString(key, "");
            if (text.Length == 0)
            {
                return new byte[0];
            }
            try
            {
                return Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return new byte[0];
            }
        }

        public static void SetByteArray(string key, byte[] value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(value ?? new byte[0]));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
