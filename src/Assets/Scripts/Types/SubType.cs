namespace Melvator.Types
{
    public enum SubType
    {
        RandomBox_Normal,
        RandomBox_Premium,
        RandomBox_Green,
        RandomBox_Halloween,
        RandomBox_WhiteDay,
        Affect_AddHappySecondCnt,
        Treasure,
    }
}
