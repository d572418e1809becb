namespace Melvator.Types
{
    public enum MessageType
    {
    }
}
