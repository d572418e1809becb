/*
 * Data shapes for static routing configuration, each with a helper that builds the file name it is
 * stored under. Client entries are matched against the running OS and version number. ServerInfo
 * carries a server's URL, maintenance state and messages, and the version thresholds for mandatory
 * and recommended updates. ServerList holds the known server ids. The stage variants of the file
 * names add ".stage" before ".json".
 */
using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Util.StaticRoutes
{
	public class ClientRouteFlags
	{
		public ClientRouteFlags() { }
		public string ServerType { get; set; }
		public bool Disabled { get; set; }
		public bool UpdateMandatory { get; set; }
		public bool UpdateRecommended { get; set; }
	}

	public class Client
	{
		public static ICompareHelper<Client> PriorityCompareHelper = new CompareHelper<Client>().AddField<int>(m => m.Priority)
																								.AddField<long>(m => m.Id);
		public long Id { get; set; }
		public int Priority { get; set; }
		public List<OSType> OS { get; set; }
		public Range Version { get; set; }
		public Dictionary<string, object> Flags { get; set; }

		public string GetFileName(DeployTarget deployTarget, bool stage)
		{
			if (!stage)
			{
				return $"StaticRoutes.Client.{deployTarget}.json";
			}
			return $"StaticRoutes.Client.{deployTarget}.stage.json";
		}

		public bool Match(OSType os, int version)
		{
			// Both conditions must hold: the OS must be listed and the version must lie inside the
			// inclusive Range; a NullRange never matches.
			return OS.Contains(os) && Version.Contains(version);
		}
	}

	public class ServerInfo
	{
		public ServerInfo() { }
		public string Id { get; set; }
		public string Url { get; set; }
		public bool Maintenance { get; set; }
		public string MaintenanceMessage { get; set; }
		public Dictionary<string, string> MaintenanceMessageLocalization { get; set; }
		public int MinimumVersion { get; set; }
		public int UpdateRecommendVersion { get; set; }
		public string UpdateUrl { get; set; }
		public string GameDataVersion { get; set; }
		public List<string> WhiteList { get; set; }

		public static string GetFileName(string id, bool stage = false)
		{
			if (!stage)
			{
				return $"config/StaticRoute.Server.{id}.json";
			}
			return $"config/StaticRoute.Server.{id}.stage.json";
		}
		
		public string StringVersion()
		{
			// Versions are packed as major×10000 + minor×100 + patch, so 10203 reads as 1.2.3;
			// minor and patch each span 0 to 99.
			var major = this.UpdateRecommendVersion / 10_000;
			var minor = (this.UpdateRecommendVersion / 100) % 100;
			var patch = this.UpdateRecommendVersion % 100;

			return $"{major}.{minor}.{patch}";
		}
	}

	public class ServerList
	{
		public ServerList()
		{
			ServerIds = new List<string>();
		}

		public List<string> ServerIds { get; set; }

		public static string GetName()
		{
			return $"config/StaticRoute.ServerIdList.json";
		}
	}
}
