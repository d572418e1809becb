// Stand-in for the Igaworks Unity plugin: Adbrix (analytics) and LiveOps (notice popups), static classes
// in the namespace IgaworksUnity.IgaworksUnityWrapper. Analytics calls do nothing; LiveOps never has a
// popup to show.
namespace IgaworksUnity.IgaworksUnityWrapper
{
    public static class Adbrix
    {
        // Reports a purchase of the product.
        public static void buy(string productId)
        {
        }

        // Reports that the player reached a step of the first session.
        public static void firstTimeExperience(string name)
        {
        }

        public static void firstTimeExperience(string name, string param)
        {
        }
    }

    public static class LiveOps
    {
        // Turns the notices (push) on or off.
        public static void enableService(bool enable)
        {
        }

        // Fetches the popups to show; there are none.
        public static void requestPopupResource()
        {
        }

        // Shows the named popup if one was fetched; none ever is.
        public static void showPopUp(string spaceKey)
        {
        }
    }
}
