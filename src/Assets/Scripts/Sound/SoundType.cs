namespace Melvator.Sound
{
    /// <summary>
    /// The two channels of SoundManager, switched on and off apart in the options.
    /// </summary>
    public enum SoundType
    {
        E_BGM_TYPE,
        E_EFFECT_TYPE,
    }
}
