using UnityEngine;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FIGraph interface for pede and vehicle road.
	/// </summary>
	public interface FIGraph
	{
		/// <summary>
		/// Gets the object by I.
		/// </summary>
		/// <returns>
		/// The object by I.
		/// </returns>
		/// <param name='ID'>
		/// I.
		/// </param>
		FIRoadObject GetObjectByID (int ID);
		
		/// <summary>
		/// Gets the object by name.
		/// </summary>
		/// <returns>
		/// The object by name.
		/// </returns>
		/// <param name='name'>
		/// Name.
		/// </param>
		FIRoadObject GetObjectByName (string name);
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DALLERO.Traffic.Road.FIGraph"/> edit flag.
		/// </summary>
		/// <value>
		/// <c>true</c> if edit flag; otherwise, <c>false</c>.
		/// </value>
		bool editFlag { get; set; }

		/// <summary>
		/// Gets or sets the road mask.
		/// </summary>
		/// <value>
		/// The road mask.
		/// </value>
		LayerMask roadMask { get; set; }

		/// <summary>
		/// Finalization the specified buildProgress.
		/// </summary>
		/// <param name='buildProgress'>
		/// Build progress.
		/// </param>
		void Finalization (FProgress buildProgress);
		
		/// <summary>
		/// Validate this instance.
		/// </summary>
		void Validate ();
		
		/// <summary>
		/// Invalidate this instance.
		/// </summary>
		void Invalidate ();
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update ();
		
		/// <summary>
		/// Clear this instance.
		/// </summary>
		void Clear ();
		
		/// <summary>
		/// Adapts the points.
		/// </summary>
		void AdaptPoints ();
		
		/// <summary>
		/// Saves the xml.
		/// </summary>
		/// <param name='filename'>
		/// Filename.
		/// </param>
		/// <param name='buildProgress'>
		/// Build progress.
		/// </param>
		void SaveXml (string filename, FProgress buildProgress);
		
		/// <summary>
		/// Loads the xml.
		/// </summary>
		/// <param name='filename'>
		/// Filename.
		/// </param>
		/// <param name='buildProgress'>
		/// Build progress.
		/// </param>
		void LoadXml (string filename, FProgress buildProgress);
	}

}
