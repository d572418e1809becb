/*
 * Describes one config entry that applies to a range of app versions and a list of platforms, with
 * a priority and a dictionary of flags. The extension methods narrow a sequence to the entries
 * matching an OS and a version, order them by Priority, drop entries with no flags, and merge the
 * flags of the remaining entries into one dictionary through MergeWith. The config file path comes
 * from GetFileName.
 */
using Melvator.Types;
using Melvator.Util;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Melvator.Struct
{
    public class AppInfo
    {
        public AppInfo()
        {
        }

        public long Id { get; set; }
        public int Priority { get; set; }
        public Range Versions { get; set; }
        public List<OSType> Platforms { get; set; }
        public Dictionary<string, object> Flags { get; set; }

        public static string GetFileName(DeployTarget deployTarget, bool isStaging = false)
        {
            if (isStaging)
            {
                // The deploy target's enum name goes into the path, and staging adds ".stage"
                // before ".json".
                return string.Format("config/AppInfo_{0}.stage.json", deployTarget);
            }
            else
            {
                return string.Format("config/AppInfo_{0}.json", deployTarget);
            }
        }
    }

    public static class AppInfoExtension
    {
        /// <summary>
        /// A null sequence gives an empty list. Every entry must have non-null Platforms and
        /// Versions, and an entry is kept only when both the OS and the version match.
        /// </summary>
        public static IEnumerable<AppInfo> Filter(this IEnumerable<AppInfo> appInfos, OSType os, int version)
        {
            var result = new List<AppInfo>();

            if (appInfos == null)
            {
                return result;
            }

            foreach (var appInfo in appInfos)
            {
                if (appInfo.Platforms.Contains(os) && appInfo.Versions.Contains(version))
                {
                    result.Add(appInfo);
                }
            }

            return result;
        }

        public static IEnumerable<AppInfo> SortAppInfo(this IEnumerable<AppInfo> appInfos)
        {
            var result = new List<AppInfo>();

            if (appInfos == null)
            {
                return new List<AppInfo>();
            }

            result.AddRange( appInfos);
            result.Sort((x, y) => x.Id.CompareTo(y.Id));
            // The final order is ascending Priority, so lower Priority values come first.
            result.Sort((x, y) => x.Priority.CompareTo(y.Priority));
            return result;
        }

        public static IEnumerable<AppInfo> Trim(this IEnumerable<AppInfo> appInfos)
        {
            var result = new List<AppInfo>();

            if (appInfos == null)
            {
                return result;
            }

            foreach (var appInfo in appInfos)
            {
                // Flags must be non-null; an entry whose Flags dictionary is empty is dropped.
                if (appInfo.Flags.Count > 0)
                {
                    result.Add(appInfo);
                }
            }

            return result;
        }

        public static IEnumerable<AppInfo> Normailze(this IEnumerable<AppInfo> appInfos)
        {
            if (appInfos == null)
            {
                return new List<AppInfo>();
            }

            // Sorting happens before trimming, so the trimmed result keeps the Priority order.
            return appInfos.SortAppInfo().Trim();
        }

        /// <summary>
        /// Entries are merged in the sequence's order, so after Normailze the flags of
        /// higher-Priority-value entries are merged last. How a key clash resolves depends on
        /// MergeWith.
        /// </summary>
        public static Dictionary<string, object> Flatten(this IEnumerable<AppInfo> appInfos)
        {
            var result = new Dictionary<string, object>();

            foreach (var appInfo in appInfos)
            {
                result.MergeWith(appInfo.Flags);
            }

            return result;
        }
    }
}
