/*
 * A vehicle connector joins a laneFrom to a laneTo. It carries a turn kind and an angle, and its
 * points can be added or removed.
 */
using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIVehicleConnector interface
	/// </summary>
	public interface FIVehicleConnector : FIConnector, FIPathLine, FIRoadObject
	{		
		#region FIVehicleConnector variables
		
		int index { get; set; }

		FIPathLine path { get; }
		
		/// <summary>
		/// Holds one of the TurnForward values.
		/// </summary>
		TurnForward turn { get; set; }
		
		float angle { get; set; }
		
		#endregion
		
		#region FIVehicleConnector functions
		
		void Remove (int pointIndex);
		
		void Add (int pointIndex, Vector3 position);
		
		FIVehicleLane laneFrom { get; set; }
		
		FIVehicleLane laneTo { get; set; }
		
		#endregion
	}

}
