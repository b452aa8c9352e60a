using UnityEngine;

namespace DALLERO.Traffic.AI
{
	/// <summary>
	/// FTrafficPede AI
	/// </summary>
	public interface FIAI
	{
		/// <summary>
		/// Sets the state.
		/// </summary>
		/// <param name='state'>
		/// State.
		/// </param>
		void SetState (AIState state);		
		
		/// <summary>
		/// Gets the state.
		/// </summary>
		/// <param name='state'>
		/// State.
		/// </param>
		void GetState (AIState state);
		
		/// <summary>
		/// Raises the end of path event.
		/// </summary>
		void OnEndOfPath ();
	}

}
