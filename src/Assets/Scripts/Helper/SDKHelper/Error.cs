namespace Melvator.Helper.SDKHelper
{
    /// <summary>
    /// An error that the SDK or the store answers.
    /// </summary>
    public class Error
    {
        public int code;
        public string message;
    }
}
