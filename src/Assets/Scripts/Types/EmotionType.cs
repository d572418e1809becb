namespace Melvator.Types
{
    /// <summary>
    /// An emotion a Melvator shows over its head (the prefab Melvator/MelvatorEmotion/{name}). FarmMelvator also parses
    /// the names of its idle actions (Absentminded ... Fear) into this type, so every such action has a member here.
    /// </summary>
    public enum EmotionType
    {
        Absentminded,
        Sleep,
        Tension,
        Flash,
        Flash2,
        Curious,
        Flush,
        Love,
        Happy,
        Fear,
        Angry,
        Bighappy,
        Sad,
        Smiles,
        Surprise,
    }
}
