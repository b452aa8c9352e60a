using UnityEngine;
using System;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIPathLine interface.
	/// </summary>
	public interface FIPathLine : FIRoadObject
	{
		/// <summary>
		/// Gets the spline.
		/// </summary>
		/// <value>
		/// The spline.
		/// </value>
		FISpline	spline { get; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DALLERO.Traffic.Road.FIPathLine"/> traffic select.
		/// </summary>
		/// <value>
		/// <c>true</c> if traffic select; otherwise, <c>false</c>.
		/// </value>
		bool 		trafficSelect { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DALLERO.Traffic.Road.FIPathLine"/> traffic light.
		/// </summary>
		/// <value>
		/// <c>true</c> if traffic light; otherwise, <c>false</c>.
		/// </value>
		bool 		trafficLight { get; set; }

		/// <summary>
		/// Gets the distance.
		/// </summary>
		/// <returns>
		/// The distance.
		/// </returns>
		/// <param name='position'>
		/// Position.
		/// </param>
		float GetDistance (Vector3 position);
		/// <summary>
		/// Gets the nearst point.
		/// </summary>
		/// <returns>
		/// The nearst point.
		/// </returns>
		/// <param name='position'>
		/// Position.
		/// </param>
		Vector3 GetNearstPoint (Vector3 position);
		/// <summary>
		/// Gets the nearst index.
		/// </summary>
		/// <returns>
		/// The nearst index.
		/// </returns>
		/// <param name='position'>
		/// Position.
		/// </param>
		int GetNearstIndex (Vector3 position);
		/// <summary>
		/// Gets the nearst.
		/// </summary>
		/// <returns>
		/// The nearst.
		/// </returns>
		/// <param name='position'>
		/// Position.
		/// </param>
		/// <param name='distance'>
		/// Distance.
		/// </param>
		/// <param name='index'>
		/// Index.
		/// </param>
		Vector3 GetNearst (Vector3 position, out float distance, out int index);

		/// <summary>
		/// Gets or sets the near path.
		/// </summary>
		/// <value>
		/// The near path.
		/// </value>
		FIPathLine[] nearPath { get; set; }
		
		#region AIStagnation
		
		/// <summary>
		/// Adds the stagnation zones.
		/// </summary>
		/// <param name='ais'>
		/// Ais.
		/// </param>
		void AddStagnation (DALLERO.Traffic.AI.AIStagnation ais);
		
		/// <summary>
		/// Finds the stagnation.
		/// </summary>
		/// <returns>
		/// The stagnation.
		/// </returns>
		/// <param name='key'>
		/// Key.
		/// </param>
		DALLERO.Traffic.AI.AIStagnation FindStagnation (int key);

		/// <summary>
		/// Draws the AI stagnation zones.
		/// </summary>
		void DrawAIStagnation ();
		
		/// <summary>
		/// Ises the there AI stagnation.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if there AI stagnation was ised, <c>false</c> otherwise.
		/// </returns>
		/// <param name='point'>
		/// Point.
		/// </param>
		/// <param name='distance'>
		/// Distance.
		/// </param>
		bool isThereAIStagnation (Vector3 point, float distance);
		
		#endregion
		
		/// <summary>
		/// Can the entry.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if entry was caned, <c>false</c> otherwise.
		/// </returns>
		/// <param name='point'>
		/// Point.
		/// </param>
		/// <param name='distance'>
		/// Distance.
		/// </param>
		bool CanEntry (Vector3 point, float distance);

		/// <summary>
		/// Is prev.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if 
		/// prev was ised, <c>false</c> otherwise.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		bool isPrev (FIPathLine path);

		/// <summary>
		/// Is next.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if next was ised, <c>false</c> otherwise.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		bool isNext (FIPathLine path);

	}

}
