/*
 * Resolves localized text by key from two tables filled from JSON shaped as locale → (key → text).
 * InitGameScript fills a single-locale table for one chosen locale, while InitGameScriptAllLocales
 * fills per-locale tables whose entries are looked up as "locale|key". TryGet uses the
 * single-locale table whenever it holds any entry and falls back to the per-locale tables only
 * when it is empty. A miss never throws; it yields a visible "!_" marker string instead. The Item,
 * Facility and MissionTypeText helpers build keys such as "Item.<id>" or "Mission.Type.<number>"
 * and pass names and counts into Format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Data;
using Melvator.Util;
using Melvator.Types;
using System.Text;
using LanneRo.Convert;

public static class L
{
	public static string Locale { get; set; }

	/// <summary>
	/// Single-locale table, read first by TryGet and rebuilt by each InitGameScript call that finds
	/// its locale.
	/// </summary>
	static Dictionary<string, string> _GameScriptDict = new Dictionary<string, string>();
	/// <summary>
	/// Per-locale tables keyed by locale code; TryGet reads them only while the single-locale table
	/// is empty.
	/// </summary>
	static Dictionary<string, Dictionary<string, string>> _GameScriptDictAll = new Dictionary<string, Dictionary<string, string>>();
	/// <summary>
	/// Tip texts for one locale, replaced entirely by each InitTipScript call whose JSON contains
	/// that locale.
	/// </summary>
	public static List<string> _TipScriptList = new List<string>();
	
	public static void InitGameScriptAllLocales(string json)
	{
		Dictionary<string, Dictionary<string, string>> dictionary = GetDictionary(json);
		foreach (KeyValuePair<string, Dictionary<string, string>> item in dictionary)
		{
			string locale = item.Key;
			if (!_GameScriptDictAll.ContainsKey(locale))
			{
				_GameScriptDictAll[locale] = new Dictionary<string, string>();
			}
			// Existing entries win, so only keys not yet stored for this locale are added. For
			// example, with "A"="x" stored and the JSON bringing "A"="y" and "B"="z", the result
			// holds A=x and B=z.
			_GameScriptDictAll[locale] = _GameScriptDictAll[locale].Concat(item.Value.Where(x => !_GameScriptDictAll[locale].ContainsKey(x.Key))).ToDictionary(k => k.Key, v => v.Value);
		}
	}
	
	public static void InitGameScript(string locale, string json)
	{
		Dictionary<string, Dictionary<string, string>> i18n = GetDictionary(json);
		if (i18n.ContainsKey(locale))
		{
			// Here the new JSON wins: its entries for the locale are taken, and old entries
			// survive only for keys it lacks. JSON without this locale leaves the table unchanged.
			_GameScriptDict = i18n[locale].Concat(_GameScriptDict.Where(pair => !i18n[locale].ContainsKey(pair.Key))).ToDictionary(k => k.Key, v => v.Value);
		}
	}
	
	public static void InitTipScript(string locale, string json)
	{
		Dictionary<string, Dictionary<string, string>> GameScriptDict = GetDictionary(json);
		if (GameScriptDict.ContainsKey(locale))
		{
			// Only the values are kept, in the dictionary's enumeration order; the keys are
			// dropped.
			_TipScriptList = GetDictionary(json)[locale].Values.ToList();
		}
	}
	
	/// <summary>
	/// Null, empty or unparseable JSON all give an empty dictionary, so the Init methods then add
	/// nothing.
	/// </summary>
	static Dictionary<string, Dictionary<string, string>> GetDictionary(string json)
	{
		if (!string.IsNullOrEmpty(json))
		{
			try
			{
				return JsonConverter.ToObject<Dictionary<string, Dictionary<string, string>>>(json);
			}
			catch
			{
			}
		}
		return new Dictionary<string, Dictionary<string, string>>();
	}
	
	public static bool TryGet(string key, out string value, bool escape = true)
	{
		// While this table has any entry, keys are used verbatim, so a "locale|key" string is
		// looked up as-is here and misses.
		if (_GameScriptDict != null && _GameScriptDict.Count > 0)
		{
			if (!_GameScriptDict.ContainsKey(key))
			{
				value = string.Format("!_{0}", key);
				return false;
			}
			value = _GameScriptDict[key];
			if(escape)
			{
				// Turns the two-character sequence backslash-n stored in the data into a real line
				// break.
				value = value.Replace("\\n", "\n");
			}
			return true;
		}

		if (_GameScriptDictAll != null && _GameScriptDictAll.Count > 0)
		{
			// Only the first two '|' parts are used. For "ja|Item.5" the locale is "ja" and the
			// key "Item.5"; a miss returns "!_Item.5", without the locale.
			string[] splitKeys = key.Split('|');
			if (splitKeys.Length < 2)
			{
				value = string.Format("!_{0}", key);
				return false;
			}
			string locale = splitKeys[0];
			key = splitKeys[1];
			if (!_GameScriptDictAll.ContainsKey(locale) || !_GameScriptDictAll[locale].ContainsKey(key))
			{
				value = string.Format("!_{0}", key);
				return false;
			}
			value = _GameScriptDictAll[locale][key];
			if(escape)
			{
				value = value.Replace("\\n", "\n");
			}
			return true;
		}

		// Reached when both tables are empty, such as before any Init call.
		value = "!!_NULL";
		return false;
	}

	/// <summary>
	/// The miss marker is returned as the text itself, so callers always get a displayable string.
	/// </summary>
	public static string Get(string key, bool escape = true)
	{
		string ret;
		TryGet(key, out ret, escape);
		return ret;
	}

	public static string Format(string key, params object[] args)
	{
		string format;
		if (TryGet(key, out format, true))
		{
			// The stored text is a composite format string, so its placeholders must fit the
			// arguments passed.
			return string.Format(format, args);
		}

		List<string> tmpLista = new List<string>();
		if (args != null)
		{
			foreach (var item in args)
			{
				tmpLista.Add(item.ToString());
			}
		}

		// On a miss, shows the marker followed by the arguments; Format("X", 3, "a") gives "!_X,
		// 3, a".
		return string.Format("{0}, {1}", format, string.Join(", ", tmpLista.ToArray()));
	}

	public static string Item(string dataId)
	{
		if (string.IsNullOrEmpty(dataId))
		{
			return string.Empty;
		}

		ItemMappingData mappingData;
		// A mapped id shares another item's text: it is swapped for IdMapped before the key is
		// built. Empty ids return empty without any lookup.
		if (ConstData.Instance.ItemMapping.TryGetValue(dataId, out mappingData))
		{
			dataId = mappingData.IdMapped;
		}
		string key = string.Format("{0}.{1}", "Item", dataId);
		return Get(key);
	}
	
	public static string Facility(string dataId)
	{
		string key = string.Format("{0}.{1}", "Facility", dataId);
		return Get(key);
	}

	public static string Item(string locale, string dataId)
	{
		if (string.IsNullOrEmpty(dataId))
		{
			return string.Empty;
		}

		ItemMappingData mappingData;
		if (ConstData.Instance.ItemMapping.TryGetValue(dataId, out mappingData))
		{
			dataId = mappingData.IdMapped;
		}
		// The "locale|" prefix resolves only through the per-locale tables, that is, while the
		// single-locale table is empty; otherwise Get returns a marker like "!_ja|Item.x".
		string key = string.Format("{0}|{1}.{2}", locale, "Item", dataId);
		return Get(key);
	}
	
	public static string Facility(string locale, string dataId)
	{
		string key = string.Format("{0}|{1}.{2}", locale, "Facility", dataId);
		return Get(key);
	}
	
	public static string MissionTypeText(MissionType missionType, string paramId, int count)
	{
		// The key starts as "Mission.Type.<enum number>" and branches below may append suffixes;
		// the text receives the item or facility name as {0} and the count as {1} unless noted.
		// Example: ItemGather of a food whose facility is the juicer yields
		// "Mission.Type.<n>.Food.<JuicerId>".
		StringBuilder keySB = new StringBuilder(string.Format("{0}.{1}", "Mission.Type", (int)missionType));

		if (missionType == MissionType.ItemGather)
		{
			ItemData itemData;
			if (ConstData.Instance.Item.TryGetValue(paramId, out itemData))
			{
				if (itemData.Type == ItemType.LivestockProduct || itemData.Type == ItemType.Melvator)
				{
					// The enum name is appended, such as ".Melvator"; item types not handled here
					// keep the base key.
					keySB.AppendFormat(".{0}", itemData.Type);
				}
				else if (itemData.Type == ItemType.Food)
				{
					keySB.AppendFormat(".{0}", itemData.Type);
					if (itemData.FacilityId.Equals(Define.JuicerId))
					{
						keySB.AppendFormat(".{0}", Define.JuicerId);
					}
				}
			}

			return Format(keySB.ToString(), Item(paramId), count);
		}
		else if (missionType == MissionType.LivestockBuy || missionType == MissionType.FruitTreeBuy)
		{
			return Format(keySB.ToString(), Facility(paramId), count);
		}
		else if (missionType == MissionType.DestroyObstacle)
		{
			if (paramId == Define.ObstacleTreeId || paramId == Define.ObstacleBushId)
			{
				// Tree and bush obstacles share one ".Tree" text.
				keySB.Append(".Tree");
			}

			return Format(keySB.ToString(), Facility(paramId), count);
		}
		else if (missionType == MissionType.HappySecondApplyTime)
		{
			// Only the count, rendered by Timer.ToString, is passed, as {0}.
			return Format(keySB.ToString(), Timer.ToString(count));
		}
		else if (missionType == MissionType.ItemProduce)
		{
			ItemData itemData;
			if (ConstData.Instance.Item.TryGetValue(paramId, out itemData))
			{
				if (itemData.Type == ItemType.Vegetable)
				{
					keySB.AppendFormat(".{0}", itemData.Type);
				}
			}

			return Format(keySB.ToString(), Item(paramId), count);
		}
		else if (missionType == MissionType.ItemRequest)
		{
			return Format(keySB.ToString(), Item(paramId), count);
		}
		else if (missionType == MissionType.FacilityCount || missionType == MissionType.LivestockCount)
		{
			return Format(keySB.ToString(), Facility(paramId), count);
		}
		else if (missionType == MissionType.LivestockFeed)
		{
			return Format(keySB.ToString(), Item(paramId), count);
		}
		else if (missionType == MissionType.WarehouseExpand)
		{
			if (string.IsNullOrEmpty(paramId))
			{
				// With no target, the ".Any" key is used and the count becomes {0}.
				return Format(keySB.Append(".Any").ToString(), count);
			}
			return Format(keySB.ToString(), Facility(paramId), count);
		}
		else if (missionType == MissionType.RepairFacility)
		{
			return Format(keySB.ToString(), Facility(paramId), count);
		}
		else if (missionType == MissionType.MelvatorFeed)
		{
			if (string.IsNullOrEmpty(paramId))
			{
				return Format(keySB.Append(".Any").ToString(), count);
			}
			return Format(keySB.ToString(), Facility(paramId), count);
		}

		// Mission types not handled above get the base key with the count as {0}.
		return Format(keySB.ToString(), count);
	}
}
