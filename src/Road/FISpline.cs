using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FISpline interface.
	/// </summary>
	public interface FISpline
	{
		/// <summary>
		/// Interp the specified t.
		/// </summary>
		/// <param name='t'>
		/// T.
		/// </param>
		Vector3 Interp (float t);

		/// <summary>
		/// Gets the property of the length.
		/// </summary>
		/// <value>
		/// The length.
		/// </value>
		float	length { get; }
		
		/// <summary>
		/// Gets the number of point count.
		/// </summary>
		/// <value>
		/// The point count.
		/// </value>
		int 	pointCount { get; }
		
		/// <summary>
		/// Gets the number of the point count game. For interpolate that is a relevant method of AI of FTrafficVehicle, will add the 3 first and the 3 last sections to the current line 
		/// </summary>
		/// <value>
		/// The point count game.
		/// </value>
		int 	pointCountGame { get; }

		/// <summary>
		/// Sets the points.
		/// </summary>
		/// <param name='points'>
		/// Points.
		/// </param>
		void SetPoints (Vector3[] points);

		/// <summary>
		/// Gets the points.
		/// </summary>
		/// <returns>
		/// The points without 2 start and 2 stop points.
		/// </returns>
		Vector3[] GetPoints ();
		
		/// <summary>
		/// Gets the game points.
		/// </summary>
		/// <returns>
		/// The game points with 2 start and 2 stop points.
		/// </returns>
		Vector3[] GetGamePoints ();

		/// <summary>
		/// Gets the point.
		/// </summary>
		/// <returns>
		/// The point, the index don't plus 2 for ignore 2 start and 2 stop points.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		Vector3 GetPoint (int index);
		
		/// <summary>
		/// Gets the game point.
		/// </summary>
		/// <returns>
		/// The game point, the index will be incremented for include 2 start and 2 stop points.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		Vector3 GetGamePoint (int index);
		
		/// <summary>
		/// Sets the point.
		/// </summary>
		/// <param name='index'>
		/// Index.
		/// </param>
		/// <param name='point'>
		/// Point.
		/// </param>
		void SetPoint (int index, Vector3 point);
		
		/// <summary>
		/// Reverse this instance.
		/// </summary>
		void Reverse ();

		/// <summary>
		/// Build this instance.
		/// </summary>
		void Build ();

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
		/// Gets the start.
		/// </summary>
		/// <returns>
		/// The start.
		/// </returns>
		Vector3 GetStart ();

		/// <summary>
		/// Gets the end.
		/// </summary>
		/// <returns>
		/// The end.
		/// </returns>
		Vector3 GetEnd ();

		/// <summary>
		/// Sets the start.
		/// </summary>
		/// <param name='start'>
		/// Start.
		/// </param>
		void SetStart (Vector3 start);

		/// <summary>
		/// Sets the end.
		/// </summary>
		/// <param name='end'>
		/// End.
		/// </param>
		void SetEnd (Vector3 end);

		/// <summary>
		/// Gets the start forward.
		/// </summary>
		/// <returns>
		/// The start forward.
		/// </returns>
		Vector3 GetStartForward ();

		/// <summary>
		/// Gets the end forward.
		/// </summary>
		/// <returns>
		/// The end forward.
		/// </returns>
		Vector3 GetEndForward ();
		
		/// <summary>
		/// Gets the forward.
		/// </summary>
		/// <returns>
		/// The forward.
		/// </returns>
		/// <param name='index'>
		/// Index.
		/// </param>
		Vector3 GetForward (int index);
		
		/// <summary>
		/// Gets the graph forward area.
		/// </summary>
		/// <returns>
		/// The graph forward area.
		/// </returns>
		/// <param name='width'>
		/// Width.
		/// </param>
		Vector3[] GetGraphForwardArea (float width);
		
		/// <summary>
		/// Gets the graph link area.
		/// </summary>
		/// <returns>
		/// The graph link area.
		/// </returns>
		/// <param name='width'>
		/// Width.
		/// </param>
		Vector3[] GetGraphLinkArea (float width);

	}

}
