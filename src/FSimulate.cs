/*
 * Abstract base for one simulated traffic object. It holds a graph, an AI and a shared AIState.
 * ResetSimulate assigns the AI. Each tick, BeforeUpdate passes the state to the AI's GetState and
 * LateUpdate passes it to SetState, with subclasses overriding Update and ResetPosition in
 * between.
 */
using UnityEngine;
using DALLERO.Traffic.Road;
using DALLERO.Traffic.AI;

namespace DALLERO.Traffic{
	public abstract class FSimulate 
	{
		FIGraphData m_graphData = null;
		FIAI m_ai = null;
		/// <summary>
		/// Shared with the AI on each tick; it stays null unless assigned through simulateState.
		/// </summary>
		AIState m_state = null;

		protected FIRoadObject m_road = null;
		public FIRoadObject road{get{return m_road;}}

		public Vector3 frontIntersection = Vector3.zero;
		protected int  simulateIndex = 0;
		public Vector3 pathPosition = Vector3.zero;
		public float pathDistance = 0f;


		public FSimulate(FIGraphData graph)
		{
			this.m_graphData = graph;
		}
		public FIGraphData graphData
		{
			get
			{
				return m_graphData;
			}
		}
		
		public FIAI simulateAI
		{
			get
			{
				return m_ai;
			}
			set
			{
				m_ai = value;
			}
		}

		public AIState simulateState
		{
			get
			{
				return m_state;
			}
			set
			{
				m_state = value;
			}
		}

		public virtual void ResetPosition(Vector3 position)
		{

		}

		public virtual void ResetSimulate(FIAI ai)
		{
			this.simulateAI = ai;
		}

		public virtual void Update()
		{

		}

		public virtual void BeforeUpdate()
		{
			// simulateAI must already be set, for example by ResetSimulate, or this call throws a
			// NullReferenceException.
			simulateAI.GetState(this.m_state);
		}

		public virtual void LateUpdate()
		{
			simulateAI.SetState(this.m_state);
		}


	}
}
