using UnityEngine;

namespace DALLERO.Traffic.AI
{
	/// <summary>
	/// A vehicle the game hands to the simulator; the game implements it.
	/// </summary>
	public interface FIVehicle : FIAI
	{
	}

}
