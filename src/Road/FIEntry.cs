/*
 * A road object that gives an entry point its position, rotation and lane ID.
 */
using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIEntry interface
	/// </summary>
	public interface FIEntry : FIRoadObject
	{
		#region FIEntry variables
		
		Vector3 position { get; set; }
		
		/// <summary>
		/// Holds a rotation, not a direction vector.
		/// </summary>
		Quaternion forward { get; set; }
		
		int laneInstanceID { get; set; }
		
		#endregion
	}

}
