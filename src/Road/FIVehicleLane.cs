/*
 * A vehicle lane is an editable path line with a width and a minimum and maximum speed. It links
 * to a neighbouring lane on the left and on the right, and keeps lists of connectors at both ends.
 */
using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIVehicleLane interface
	/// </summary>
	public interface FIVehicleLane : FILane, FIPathLine, FIRoadObject
	{		
		#region FIVehicleLane  variables
		int index { get; set; }
				
		float Width { get; set; }
		
		FIPathLine path { get; }
		
		#endregion
		
		#region FIVehicleLane functions
		
		void Revert ();
		void Remove (int pointIndex);
		void Add (int pointIndex, Vector3 position);
		
		#endregion
			
		#region FIVehicleLane connect functions
		
		FIVehicleLane laneLeft { get; set; }
		
		FIVehicleLane laneRight { get; set; }
		
		/// <summary>
		/// Each FIVehicleConnector here names its own laneFrom and laneTo, so both sides of a link
		/// should be kept in step.
		/// </summary>
		FIVehicleConnector[] prevConnectors { get; set; }
		
		FIVehicleConnector[] nextConnectors { get; set; }
		
		void AddPrevConnector (FIVehicleConnector connector);
		
		void RemovePrevConnector (FIVehicleConnector connector);
		
		void AddNextConnector (FIVehicleConnector connector);
					
		void RemoveNextConnector (FIVehicleConnector connector);
		
		#endregion
		
		#region FIVehicleLane parametrs

		float maxSpeed { get; set; }
		
		float minSpeed { get; set; }
		
		#endregion
	}

}
