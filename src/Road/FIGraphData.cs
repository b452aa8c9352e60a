using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIGraphData interface.
	/// </summary>
	public interface FIGraphData : FIGraph
	{		
		/// <summary>
		/// Determines whether this instance can entry to game.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance can game entry the specified entry distance; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='entry'>
		/// Entry.
		/// </param>
		/// <param name='distance'>
		/// Distance.
		/// </param>
		bool CanGameEntry (FIEntry entry, float distance);
		
		/// <summary>
		/// Debugs the road.
		/// </summary>
		/// <param name='tag'>
		/// Tag.
		/// </param>
		/// <param name='roadname'>
		/// Roadname.
		/// </param>
		void DebugRoad (string tag, string roadname);
		
		/// <summary>
		/// Gets the pede lane count.
		/// </summary>
		int pedeLaneCount { get; }
		
		
		/// <summary>
		/// Creates the lane.
		/// </summary>
		/// <returns>
		/// The lane.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		FIPedeLane CreateLane (params Vector3[] pos); 
		
		/// <summary>
		/// Gets the lane.
		/// </summary>
		/// <returns>
		/// The lane.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		FIPedeLane GetPedeLane (int index);
		
		/// <summary>
		/// Removes the lane.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		void RemoveLane (int index);		
		
		/// <summary>
		/// Reverts the lane.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		void RevertLane (int index);		
		
		//count
		int pedeConnectorCount { get; }
		
		
		/// <summary>
		/// Creates the connector.
		/// </summary>
		/// <returns>
		/// The connector.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		FIPedeConnector CreateConnector (params Vector3[] pos);
		
		/// <summary>
		/// Gets the connector.
		/// </summary>
		/// <returns>
		/// The connector.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		FIPedeConnector GetPedeConnector (int index);
		
		/// <summary>
		/// Removes the connector.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		void RemoveConnector (int index);
				
		//count
		int pedeEntryCount { get; }
		
		//entries
		FIEntry GetPedeEntry (int index);
		
		/// <summary>
		/// Gets the pede entries in the radius.
		/// </summary>
		/// <param name='point'>
		/// Point.
		/// </param>
		/// <param name='radius'>
		/// Radius.
		/// </param>
		FIEntry[] GetPedeEntryInRadius (Vector3 point, float radius);
		/// <summary>
		/// Takes a band from minRadius to maxRadius instead of the single radius used by
		/// GetPedeEntryInRadius.
		/// </summary>
		FIEntry[] GetPedeEntryOnRadius (Vector3 point, float minRadius, float maxRadius);
			
		//custom
		int CreatePedeCustomEntry (Vector3 postion, Quaternion rotation);
		/// <summary>
		/// Custom entries have their own count and index range, apart from pedeEntryCount and
		/// GetPedeEntry, so an index from one list does not address the other.
		/// </summary>
		void RemovePedeCustomEntry (int index);
		int pedeCustomEntryCount { get; }
		/// <summary>
		/// Index is counted against pedeCustomEntryCount, not pedeEntryCount.
		/// </summary>
		FIEntry GetCustomPedeEntry (int index);
		/// <summary>
		/// Empties only the custom pedestrian entry list; ClearPede is a separate call.
		/// </summary>
		void ClearPedeCustomEntry ();
		
		/// <summary>
		/// Pedestrian counterpart of ClearVehicle; the two sides are cleared by separate calls.
		/// </summary>
		void ClearPede ();
		
		/// <summary>
		/// Gets the nearest pede path.
		/// </summary>
		/// <returns>
		/// The nearest pede path.
		/// </returns>
		/// <param name='position'>
		/// Position.
		/// </param>
		FIPathLine GetNearestPedePath (Vector3 position);

		#region Vehicle
		
		//count
		int vehicleLaneCount { get; }
		
		/// <summary>
		/// Creates the lane.
		/// </summary>
		/// <returns>
		/// The lane.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		FIVehicleLane CreateVehicleLane (params Vector3[] pos); 
		
		/// <summary>
		/// Gets the lane.
		/// </summary>
		/// <returns>
		/// The lane.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		FIVehicleLane GetVehicleLane (int index);
		
		/// <summary>
		/// Removes the lane.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		void RemoveVehicleLane (int index);
		
		/// <summary>
		/// Reverts the lane.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		void RevertVehicleLane (int index);
		
		//count
		int vehicleConnectorCount { get; }
		
		/// <summary>
		/// Creates the connector.
		/// </summary>
		/// <returns>
		/// The connector.
		/// </returns>
		/// <param name='pos'>
		/// Position.
		/// </param>
		FIVehicleConnector CreateVehicleConnector (params Vector3[] pos);
		
		/// <summary>
		/// Gets the connector.
		/// </summary>
		/// <returns>
		/// The connector.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		FIVehicleConnector GetVehicleConnector (int index);
		
		/// <summary>
		/// Removes the connector.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		void RemoveVehicleConnector (int index);
		
		//count
		int vehicleEntryCount { get; }
		
		//entries
		FIEntry GetVehicleEntry (int index);
		
		/// <summary>
		/// Gets the vehicle entries in the radius.
		/// </summary>
		/// <param name='point'>
		/// Point.
		/// </param>
		/// <param name='radius'>
		/// Radius.
		/// </param>
		FIEntry[] GetVehicleEntryInRadius (Vector3 point, float radius);
		/// <summary>
		/// Takes a band from minRadius to maxRadius instead of the single radius used by
		/// GetVehicleEntryInRadius.
		/// </summary>
		FIEntry[] GetVehicleEntryOnRadius (Vector3 point, float minRadius, float maxRadius);
		
		//custom
		int CreateVehicleCustomEntry (Vector3 postion, Quaternion rotation);
		/// <summary>
		/// Custom vehicle entries keep their own count and index range, separate from
		/// vehicleEntryCount and GetVehicleEntry.
		/// </summary>
		void RemoveVehicleCustomEntry (int index);
		int vehicleCustomEntryCount { get; }
		/// <summary>
		/// Index is counted against vehicleCustomEntryCount, not vehicleEntryCount.
		/// </summary>
		FIEntry GetCustomVehicleEntry (int index);
		/// <summary>
		/// Empties only the custom vehicle entry list; ClearVehicle is a separate call.
		/// </summary>
		void ClearVehicleCustomEntry ();
		
		/// <summary>
		/// Vehicle counterpart of ClearPede; each side is cleared on its own.
		/// </summary>
		void ClearVehicle ();
		
		/// <summary>
		/// Gets the nearest vehicle path.
		/// </summary>
		/// <returns>
		/// The nearest vehicle path.
		/// </returns>
		/// <param name='position'>
		/// Position.
		/// </param>
		FIPathLine GetNearestVehiclePath (Vector3 position);
				
		#endregion
		
	}
	
	
}
