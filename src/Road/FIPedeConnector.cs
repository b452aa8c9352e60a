using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIPedeConnector interface.
	/// </summary>
	public interface FIPedeConnector : FIConnector, FIPathLine, FIRoadObject
	{
		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>
		/// The index.
		/// </value>
		int index { get; set; }
		
		/// <summary>
		/// Remove the specified pointIndex.
		/// </summary>
		/// <param name='pointIndex'>
		/// Point index.
		/// </param>
		void Remove (int pointIndex);
		/// <summary>
		/// Add the specified pointIndex and position.
		/// </summary>
		/// <param name='pointIndex'>
		/// Point index.
		/// </param>
		/// <param name='position'>
		/// Position.
		/// </param>
		void Add (int pointIndex, Vector3 position);
		
		/// <summary>
		/// Gets or sets the lane from.
		/// </summary>
		/// <value>
		/// The lane from.
		/// </value>
		FIPedeLane laneFrom { get; set; }
		
		/// <summary>
		/// Gets or sets the lane to.
		/// </summary>
		/// <value>
		/// The lane to.
		/// </value>
		FIPedeLane laneTo { get; set; }
	}

}
