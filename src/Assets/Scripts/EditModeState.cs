/// <summary>
/// The edit mode the farm is in (EditModeMgr): placing floors, arranging the landscape, or not editing.
/// </summary>
public enum EditModeState
{
    None,
    LandScape,
    Floor,
}
