namespace Melvator
{
    public enum MelvatorState
    {
        normal,
        Idle,
        Rest,
        Adventure,
    }
}
