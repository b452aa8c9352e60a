/*
 * Declares a delegate that takes an FProgress, and an edition enum whose values 1, 3 and 7 nest
 * bitwise.
 */
#pragma warning disable 0067, 0168, 0219, 0414

using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic
{
	public delegate void ProgressMove (FProgress progress);	
			
	public enum FTrafficPedeVersion: int
	{	          
		None = 0,
		Lite = 1,
		Std = 3,
		Pro = 7,
	}

}
