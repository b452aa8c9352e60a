using UnityEngine;

namespace DALLERO.Traffic.AI
{
	/// <summary>
	/// A pedestrian the game hands to the simulator; the game implements it.
	/// </summary>
	public interface FIPede : FIAI
	{
	}

}
