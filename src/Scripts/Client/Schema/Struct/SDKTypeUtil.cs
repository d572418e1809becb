/*
 * Chooses the SDK type from the deploy target. It returns DEFAULT when Version.DeployTarget is
 * CBT, and GLOBAL for any other target.
 */
namespace Melvator.Struct
{
    public class SDKTypeUtil
    {
        public SDKTypeUtil()
        {
        }

        public static SDKType GetSdkType()
        {
            if (Version.DeployTarget == Melvator.Types.DeployTarget.CBT)
            {
                return SDKType.DEFAULT;
            }
            return SDKType.GLOBAL;
        }
    }
}
