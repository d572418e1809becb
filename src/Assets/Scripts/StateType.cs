/// <summary>
/// An animation state of a livestock unit; its name is the state played (FarmUnit.PlayAni) and the key of the frames of
/// a 2D unit (FarmUnit2DInfo).
/// </summary>
public enum StateType
{
    Idle1,
    Idle2,
    Walk,
    Hungry,
}
