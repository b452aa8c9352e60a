/*
 * Vehicle lane graph node that stores its prior and next connectors and its left and right
 * neighbour lanes twice: as serialized integer instance IDs and as unserialized live references.
 * The public setters keep the ID copies in step whenever references change. Validate goes the
 * other way, rebuilding every reference from the IDs through the graph lookup, so it must run
 * after deserialization before the references are read. The speed limits returned are clamped by
 * global simulator limits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace DALLERO.Traffic.Road
{
	[Serializable]
	internal sealed class FVehicleCustomEntry:FEntry{
	}

	[Serializable]
	internal sealed class FVehicleEntry:FEntry{

	}

	[Serializable]
	internal sealed class FVehicleLane:FLane,FIVehicleLane
	{
		#region Vehicle Data

		[SerializeField]
		int m_index = -1;
		public int index
		{
			set
			{
				m_index = value;
			}
			get
			{
				return m_index;
			}
		}

		[SerializeField]
		float m_width = 3.5f;
		public float Width
		{
			set
			{
				m_width = value;
			}
			get
			{
				return m_width;
			}
		}

		public FIPathLine path
		{
			get
			{
				return this;
			}
		} 

		/// <summary>
		/// Serialized form of prevConnectors; assigning it directly leaves the reference array
		/// stale until Validate runs.
		/// </summary>
		[SerializeField]
		int[] m_prevConnectorsID = new int[]{};
		internal int[] prevConnectorsID
		{
			get
			{
				return m_prevConnectorsID;
			}
			set
			{
				m_prevConnectorsID = value;
			}
		}
		/// <summary>
		/// Unity does not serialize this private field without SerializeField, so after loading it
		/// stays empty until Validate.
		/// </summary>
		FIVehicleConnector[] m_prevConnectors = new FIVehicleConnector[]{};
		public FIVehicleConnector[] prevConnectors
		{
			set
			{
				// A null value is stored as an empty array, so the getter never returns null and
				// the loops below always have an array to walk.
				this.m_prevConnectors = (value!=null) ? value : new FIVehicleConnector[]{};
				this.m_prevConnectorsID = new int[this.m_prevConnectors.Length];
				for (int j=0;j<m_prevConnectorsID.Length;j++){
					// Null entries are recorded as -1, so connectors {A(7), null} become IDs {7,
					// -1}.
					m_prevConnectorsID[j] = (m_prevConnectors[j]!=null) ? m_prevConnectors[j].instanceID : -1;
				}
			}
			get
			{
				return this.m_prevConnectors;
			}
		}
	
		[SerializeField]
		int[] m_nextConnectorsID = new int[]{};
		internal int[] nextConnectorsID
		{
			get
			{
				return m_nextConnectorsID;
			}
			set
			{
				m_nextConnectorsID = value;
			}
		}
		FIVehicleConnector[] m_nextConnectors = new FIVehicleConnector[]{};
		public FIVehicleConnector[] nextConnectors
		{
			set
			{
				// Mirrors prevConnectors: null becomes empty and the ID array is rebuilt to the
				// same length.
				this.m_nextConnectors = (value!=null) ? value : new FIVehicleConnector[]{};
				this.m_nextConnectorsID = new int[this.m_nextConnectors.Length];
				for (int j=0;j<m_nextConnectorsID.Length;j++){
					m_nextConnectorsID[j] = (m_nextConnectors[j]!=null) ? m_nextConnectors[j].instanceID : -1;
				}
			}
			get
			{
				return this.m_nextConnectors;
			}
		}

		#endregion

		#region Lane Property
		
		[SerializeField]
		int m_laneLeftID = -1;
		internal int laneLeftID
		{
			get
			{
				return m_laneLeftID;
			}
			set
			{
				m_laneLeftID = value;
			}
		}
		FIVehicleLane m_laneLeft = null;
		public FIVehicleLane laneLeft
		{
			get
			{
				return m_laneLeft;
			}
			set
			{
				m_laneLeft = value;
				// -1 marks that there is no left neighbour.
				m_laneLeftID = (m_laneLeft!=null) ? m_laneLeft.instanceID : -1;
			}
		}
		[SerializeField]
		int m_laneRightID = -1;
		internal int laneRightID
		{
			get
			{
				return m_laneRightID;
			}
			set
			{
				m_laneRightID = value;
			}
		}
		FIVehicleLane m_laneRight = null;
		public FIVehicleLane laneRight
		{
			get
			{
				return m_laneRight;
			}
			set
			{
				m_laneRight = value;
				m_laneRightID = (m_laneRight!=null) ? m_laneRight.instanceID : -1;
			}
		}
		
		[SerializeField]
		float m_maxSpeed = 50;
		public float maxSpeed 
		{
			get
			{
				// The lane limit cannot exceed the global one: global 40 and lane 50 give 40.
				return Mathf.Min(FSimulator.m_laneMaxSpeed,m_maxSpeed);
			}
			set
			{
				m_maxSpeed = value;
			}
		}
		
		[SerializeField]
		float m_minSpeed = 0;
		public float minSpeed
		{
			get
			{
				// The lane minimum cannot go below the global one: global 5 and lane 0 give 5.
				return Mathf.Max(FSimulator.m_laneMinSpeed,m_minSpeed);
			}
			set
			{
				m_minSpeed = value;
			}
		}
		#endregion
	
		public FVehicleLane ()
		{

		}

		public FVehicleLane (
			params Vector3[] pts)
		{
			this.spline.SetPoints(pts);
		}

		#region Custom
		public void Revert ()
		{
			this.spline.Reverse();
		}

		public  void Remove (int pointIndex)
		{
			this.spline.Remove(pointIndex);
		}

		public  void Add (int pointIndex,
			Vector3 position)
		{
			this.spline.Add(pointIndex,position);
		}

		public void AddPrevConnector(FIVehicleConnector connector)
		{
			// Builds a one-longer copy with the connector appended, then assigns through the
			// setter so the ID array is regenerated; duplicates are not checked.
			FIVehicleConnector[] connectors = new FIVehicleConnector[prevConnectors.Length+1];
			Array.Copy(prevConnectors,connectors,prevConnectors.Length);
			connectors[connectors.Length-1] = connector;
			prevConnectors = connectors;
		}
		
		public void RemovePrevConnector(FIVehicleConnector connector)
		{
			// The connector must appear exactly once: the new array is sized one shorter. If the
			// connector is missing, the copy runs past the end. If it appears twice, the last slot
			// stays null.
			FIVehicleConnector[] connectors = new FIVehicleConnector[prevConnectors.Length-1];
			int index=0;
			foreach(FIVehicleConnector conn in prevConnectors)
			{
				// == on interface types is reference equality, so only that exact instance is
				// skipped.
				if (connector==conn) continue;
				connectors[index++]=conn;
			}
			prevConnectors = connectors;
		}
		
		public void AddNextConnector(FIVehicleConnector connector)
		{
			FIVehicleConnector[] connectors = new FIVehicleConnector[nextConnectors.Length+1];
			Array.Copy(nextConnectors,connectors,nextConnectors.Length);
			connectors[connectors.Length-1] = connector;
			nextConnectors = connectors;
		}
		
		public void RemoveNextConnector(FIVehicleConnector connector)
		{
			FIVehicleConnector[] connectors = new FIVehicleConnector[nextConnectors.Length-1];
			int index=0;
			foreach(FIVehicleConnector conn in nextConnectors)
			{
				if (connector==conn) continue;
				connectors[index++]=conn;
			}
			nextConnectors = connectors;
		}
		#endregion

		#region Validate
		public override void Validate(FIGraph data)
		{
			// Rebuilds live references from the serialized IDs; an entry becomes null when the
			// looked-up object is not an FIVehicleConnector.
			m_prevConnectors = new FIVehicleConnector[m_prevConnectorsID.Length];
			for(int j=0;j<m_prevConnectors.Length;j++)
			{
				m_prevConnectors[j] = data.GetObjectByID(m_prevConnectorsID[j]) as FIVehicleConnector;
			}
			m_nextConnectors = new FIVehicleConnector[m_nextConnectorsID.Length];
			for(int j=0;j<m_nextConnectors.Length;j++)
			{
				m_nextConnectors[j] = data.GetObjectByID(m_nextConnectorsID[j]) as FIVehicleConnector;
			}
			// Neighbour lanes are resolved the same way, so an ID of -1 or a non-lane object gives
			// null.
			m_laneLeft = data.GetObjectByID(m_laneLeftID) as FIVehicleLane;
			m_laneRight = data.GetObjectByID(m_laneRightID) as FIVehicleLane;
	
			base.Validate(data);
		}
		#endregion

		#region Query

		public override bool isNext (FIPathLine path)
		{
			foreach(FIVehicleConnector connector in this.nextConnectors)
			{
				// Matches by reference, so the path counts as next only if it is one of this
				// lane's own next connector instances.
				if(connector == path) return true;
			}
			return false;
		}
		
		public override bool isPrev (FIPathLine path)
		{
			foreach(FIVehicleConnector connector in this.prevConnectors)
			{
				if(connector == path) return true;
			}
			return false;
		}
		#endregion
	
	}


}
