/*
 * Key-value settings read from ConstData.Instance.Setting by Id, with typed helpers that fall back
 * to a default when the key is missing or its value is empty.
 */
using System;

namespace Melvator.Data
{
    public class SettingData
    {
        public SettingData()
        {
        }

        public string Id { get; set; }

        public string Value { get; set; }

        public string RelatedMasterCategory { get; set; }

        public static string GetSettingValue(string key, string defaultValue = null) {
            var setting = ConstData.Instance.Setting;
            SettingData data;
            if (setting.TryGetValue(key, out data)) {
                return data.Value;
            }
            return defaultValue;
        }

        public static int GetSettingValueAsInteger(string key, int defaultValue)
        {
            var value = GetSettingValue(key);
            if (value == null) return defaultValue;
            if (value.Equals(string.Empty)) return defaultValue;
            // A value that is set but is not an integer, such as "1.5", makes int.Parse throw
            // instead of returning the default.
            return int.Parse(value);
        }

        public static float GetSettingValueAsFloat(string key, float defaultValue)
        {
            var value = GetSettingValue(key);
            if (value == null) return defaultValue;
            if (value.Equals(string.Empty)) return defaultValue;
            // Invariant culture keeps "0.5" parsing as 0.5 even where the locale uses a comma for
            // decimals.
            return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
