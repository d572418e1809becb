/// <summary>
/// Temp group info.
/// 
/// use Temporary Zone Data (Aggragate)
/// </summary>
public class TempGroupInfo
{
	public int RootRow = -1; // start row of Temporary Zone Data Group
	public int RootCol = -1;	// start col of Temporary Zone Data Group
	public int GroupLength = -1; // size for Temporary Zone Data Group  
	

	public TempGroupInfo()
	{
	}

	/// <summary>
	/// Determines whether this instance is valid .
	/// </summary>
	public bool IsValid()
	{
		// Only the root position decides validity. GroupLength is not checked.
		if (RootRow == -1 && RootCol == -1)
		{
			return false;
		}
		return true;
	}
}
