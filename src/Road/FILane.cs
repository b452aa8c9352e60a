using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FLane interface: base of the pedestrian and vehicle lanes.
	/// </summary>
	public interface FILane : FIPathLine, FIRoadObject
	{
	}

}
