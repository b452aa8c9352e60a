using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FRoadObject interface.
	/// </summary>
	public interface FIRoadObject
	{
		/// <summary>
		/// Gets the instance I.
		/// </summary>
		/// <value>
		/// The instance I.
		/// </value>
		int		instanceID { get; }

		/// <summary>
		/// Gets or sets the name of the instance.
		/// </summary>
		/// <value>
		/// The name of the instance.
		/// </value>
		string 	instanceName { get; set; }
	}

}
