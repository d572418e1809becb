/*
 * Holds the app version as one integer, major * 10000 + minor * 100 + build, stored in one of
 * three fields chosen by DeployTarget. The dotted string, the parts and an AppVersion snapshot are
 * derived from it. Both accessors of NumericVersion read DeployTarget, so changing it between a
 * write and a read makes them hit different fields.
 */
using Melvator;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator
{
	public static class Version
	{
		private static int NumericVersionKakao = 11315;
		private static int NumericVersionGlobal = 11400;
		private static int NumericVersionGlobalPub = 7;
		public static OSType OSType = OSType.Android;
		public static Melvator.Types.DeployTarget DeployTarget = Melvator.Types.DeployTarget.PRODUCTION_GLOBAL;
		public static string BundleIdentifier = "com.ixtelin.gqlton";

		/// <summary>
		/// The two global-pub targets share one field, the two global targets share another, and
		/// every other target uses the third.
		/// </summary>
		public static int NumericVersion
		{
			get
			{
				if (DeployTarget == Melvator.Types.DeployTarget.PRODUCTION_GLOBAL_PUB || DeployTarget == Melvator.Types.DeployTarget.QA_GLOBAL_PUB)
				{
					return NumericVersionGlobalPub;
				}
				else if (DeployTarget == Melvator.Types.DeployTarget.PRODUCTION_GLOBAL || DeployTarget == Melvator.Types.DeployTarget.QA_GLOBAL)
				{
					return NumericVersionGlobal;
				}
				else
				{
					return NumericVersionKakao;
				}
			}
			set
			{
				if (DeployTarget == Melvator.Types.DeployTarget.PRODUCTION_GLOBAL_PUB || DeployTarget == Melvator.Types.DeployTarget.QA_GLOBAL_PUB)
				{
					NumericVersionGlobalPub = value;
				}
				else if (DeployTarget == Melvator.Types.DeployTarget.PRODUCTION_GLOBAL || DeployTarget == Melvator.Types.DeployTarget.QA_GLOBAL)
				{
					NumericVersionGlobal = value;
				}
				else
				{
					NumericVersionKakao = value;
				}
			}
		}

		public static string StringVersion()
		{
			// For example, 10203 gives major 1, minor 2 and build 3, so "1.2.3".
			return string.Format("{0}.{1}.{2}", MajorVersion, MinorVersion, BuildVersion);
		}

		private static int MajorVersion
		{
			get
			{
				return NumericVersion / 10000; 
			}
		}

		private static int MinorVersion
		{
			get
			{
				return NumericVersion / 100 % 100;
			}
		}

		public static int BuildVersion
		{
			get
			{
				return (NumericVersion) % 100;
			}
		}

		public static int SignificantVersion
		{
			get
			{
				// Drops the build part: 10203 becomes 10200.
				return NumericVersion / 100 * 100; 
			}
		}

		public static AppVersion ToAppVersion()
		{
			var appVersion = new AppVersion()
			{
				DeployTarget = DeployTarget,
				OSType = OSType,
				Version = NumericVersion
			};

			return appVersion;
		}

		public static void IncreaseBuildVersion()
		{
			// Adds one to the whole number, so build 99 carries into the minor part: 10299 becomes
			// 10300.
			NumericVersion++;
		}

		public static void UpdateBuildVersion(string newVersion)
		{
			var strVersions = newVersion.Split('.');
			// A string without exactly three dot-separated parts leaves the version unchanged.
			// Non-numeric parts make int.Parse throw.
			if (strVersions == null || strVersions.Length != 3)
			{
				return;
			}

			int major = int.Parse(strVersions[0]);
			int minor = int.Parse(strVersions[1]);
			int build = int.Parse(strVersions[2]);

			// Parts of 100 or more carry into the next part; for example, "1.2.150" stores 10350.
			NumericVersion = (major * 10000) + (minor * 100) + (build);
		}

		/// <summary>
		/// Editor, dev and QA targets count as development builds, while CBT and production targets
		/// do not. Any other value throws.
		/// </summary>
		public static bool IsDevelopmentBuild(Melvator.Types.DeployTarget deployTarget)
		{
			switch (deployTarget)
			{
				case Melvator.Types.DeployTarget.EDITOR:
				case Melvator.Types.DeployTarget.DEV:
				case Melvator.Types.DeployTarget.QA:
				case Melvator.Types.DeployTarget.QA_GLOBAL:
				case Melvator.Types.DeployTarget.QA_GLOBAL_PUB:
					return true;
				case Melvator.Types.DeployTarget.CBT:
				case Melvator.Types.DeployTarget.PRODUCTION:
				case Melvator.Types.DeployTarget.PRODUCTION_GLOBAL:
				case Melvator.Types.DeployTarget.PRODUCTION_GLOBAL_PUB:
					return false;
				default:
					throw new System.Exception(string.Format("DeployTarget is unexpected {0}", deployTarget));
			}
		}
	}
}
