using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIPedeLane interface.
	/// </summary>
	public interface FIPedeLane : FILane, FIPathLine, FIRoadObject
	{
		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>
		/// The index.
		/// </value>
		int index { get; set; }
		
		/// <summary>
		/// Revert this instance.
		/// </summary>
		void Revert ();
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
		/// Gets or sets the prev connectors.
		/// </summary>
		/// <value>
		/// The prev connectors.
		/// </value>
		FIPedeConnector[] prevConnectors { get; set; }
		
		/// <summary>
		/// Gets or sets the next connectors.
		/// </summary>
		/// <value>
		/// The next connectors.
		/// </value>
		FIPedeConnector[] nextConnectors { get; set; }
		
		/// <summary>
		/// Adds the prev connector.
		/// </summary>
		/// <param name='connector'>
		/// Connector.
		/// </param>
		void AddPrevConnector (FIPedeConnector connector);
		
		/// <summary>
		/// Removes the prev connector.
		/// </summary>
		/// <param name='connector'>
		/// Connector.
		/// </param>
		void RemovePrevConnector (FIPedeConnector connector);
		
		/// <summary>
		/// Adds the next connector.
		/// </summary>
		/// <param name='connector'>
		/// Connector.
		/// </param>
		void AddNextConnector (FIPedeConnector connector);
		
		/// <summary>
		/// Removes the next connector.
		/// </summary>
		/// <param name='connector'>
		/// Connector.
		/// </param>
		void RemoveNextConnector (FIPedeConnector connector);
	}
}
