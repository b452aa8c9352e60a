#pragma warning disable 0067, 0168, 0219, 0414

using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic
{
	/// <summary>
	/// Vehicle edition enum in which each value's bits include every lower value's bits.
	/// </summary>
	public enum FTrafficVehicleVersion: int
	{	
		None = 0,
		Lite = 1,
		Std = 3,		
		Pro = 7,
	}

}
