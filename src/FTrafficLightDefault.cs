using UnityEngine;

namespace DALLERO.Traffic
{
	/// <summary>
	/// Traffic light as the base class makes it: red, yellow and green stages over its connectors.
	/// </summary>
	public class FTrafficLightDefault : FTrafficLight
	{
	}

}
