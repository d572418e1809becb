/*
 * Shows exactly one of three indicator icons, or none, chosen by the given state; the component
 * adds no other state.
 */
using UnityEngine;
using static ShopMelvator;
using Melvator.Types;
using Melvator.Data;
using Melvator.Action;

namespace Melvator.UI.Screen
{
public class MelvatorIndicator : FacilityIndicator {
	
	public GameObject IconLevel;
	public GameObject IconEnergy;
	public GameObject IconNormalReward;
	
	/// <summary>
	/// Every icon is set each call, so calling again with a new state switches icons without any
	/// reset.
	/// </summary>
	public void InitIndicator(MelvatorIndicatorState state)
	{
		IconLevel.SetActive(state == MelvatorIndicatorState.LevelUp);
		IconEnergy.SetActive(state == MelvatorIndicatorState.EnergyLack);
		IconNormalReward.SetActive(state == MelvatorIndicatorState.NormalReward);
	}
}
}
