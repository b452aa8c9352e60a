using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FConnector interface.
	/// </summary>
	public interface FIConnector : FIPathLine, FIRoadObject
	{
		/// <summary>
		/// Settable, unlike the get-only spline inherited from FIPathLine.
		/// </summary>
		FBezier bezierHandle { get; set; }		
	}

}
