/*
 * Identifies an app build by its deploy target, OS type and version number.
 */
using Melvator.Types;

namespace Melvator.Struct
{
    public class AppVersion
    {
        public AppVersion()
        {
        }
        public DeployTarget DeployTarget { get; set; }
        public OSType OSType { get; set; }
        public int Version { get; set; }
    }
}
