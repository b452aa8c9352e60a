#pragma warning disable 0618, 0219

using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic
{
	/// <summary>
	/// State of traffic light.
	/// </summary>
	public enum TrafficState : int
	{
		/// <summary>
		/// Red lamp.
		/// </summary>
		Red = 0,

		/// <summary>
		/// Green lamp.
		/// </summary>
		Green = 1,

		/// <summary>
		/// Yellow lamp, when green light finish.
		/// </summary>
		GreenToRedYellow = 2,

		/// <summary>
		/// Yellow lamp, when red light finish.
		/// </summary>
		RedToGreenYellow = 3
	}

	/// <summary>
	/// Stage of traffic light.
	/// </summary>
	[System.Serializable]
	public class Stage
	{
		/// <summary>
		/// Type of lamps. It could be red, green or yellow.
		/// </summary>
		public GameObject[] lamps = new GameObject[0];

		/// <summary>
		/// State of traffic light.
		/// </summary>
		public TrafficState state = TrafficState.Green;
		
		/// <summary>
		/// Cars allow or disallow to pass traffic light.
		/// </summary>
		public bool allowTransit = true;
		
		/// <summary>
		/// Time unit on.
		/// </summary>
		public int onTime = 0;
		
		/// <summary>
		/// Time unit off.
		/// </summary>
		public int offTime = 0;
		
		/// <summary>
		/// Current time unit.
		/// </summary>
		public int currentTime = 0;

		/// <summary>
		/// Cross force time on/off for graphs.
		/// </summary>
		public bool bswitch = false;
		
		public Stage (TrafficState state)
		{
			this.state = state;
			allowTransit = state == TrafficState.Green;
		}
	}

	[ExecuteInEditMode]
	public abstract class FTrafficLight : MonoBehaviour
	{	
		public virtual void OnEnable ()
		{
			if (simulator == null) 
					simulator = FindObjectOfType(typeof(FSimulator)) as FSimulator;
			
			if (simulator == null)
				return;
				
			simulator.graphData.Validate();
				
			var list = new System.Collections.Generic.List<FIConnector> ();
			
			for (var i = 0; i < m_connectorsID.Length; i++) {
				var c = simulator.graphData.GetObjectByID (m_connectorsID [i]) as FIConnector;
				if (c != null) {
					list.Add (c);
				}
			}
			connectors = list.ToArray ();

			CalcStages ();
			
			simulator.AddTrafficLight (this);
			
			foreach (var connector in m_connectors)
				connector.trafficLight = true;
		}

		public virtual void OnDisable ()
		{			 
			if (simulator != null) {
				simulator.RemoveTrafficLight (this);
			}
			
			foreach (var connector in m_connectors) {
				connector.trafficSelect = false;
				connector.trafficLight = false;
			}
		}

		[HideInInspector]
		[SerializeField]
		private int[]
			m_connectorsID = new int[0];

		[SerializeField]
		public FSimulator
			simulator = null;

		[HideInInspector]
		public bool
			isControl = false;

		private FIConnector[]
			m_connectors = new FIConnector[0];

		/// <summary>
		/// Gets or sets the connectors.
		/// </summary>
		/// <value>
		/// The connectors.
		/// </value>
		private FIConnector[]
			connectors {
			get {
				return m_connectors;
			}
			set {
				m_connectors = value != null ? value : new FIConnector[0];
				m_connectorsID = new int[m_connectors.Length];
				for (int i = 0; i < m_connectorsID.Length; i++) {
					m_connectorsID [i] = m_connectors [i] != null ? m_connectors [i].instanceID : -1;
				}
			}
		}

		public int length { get { return m_connectors.Length; } }

		/// <summary>
		/// duration stage red lamp
		/// </summary>
		[SerializeField]
		private int
			m_redTime = 20;
		
		/// <summary>
		/// duration stage yellow lamp
		/// </summary>
		[SerializeField]
		private int
			m_yellowTime = 3;
		
		/// <summary>
		/// duration stage green lamp
		/// </summary>
		[SerializeField]
		private int
			m_greenTime = 20;
		
		/// <summary>
		/// adds stage to switch on yellow lamp before green is coming
		/// </summary>
		[SerializeField]
		private bool
			m_redToGreenYellow = true;

		/// <summary>
		/// adds stage to switch on yellow lamp before red is comming
		/// </summary>
		[SerializeField]
		private bool
			m_greenToRedYellow = true;
		
		/// <summary>
		/// the time shift current stage
		/// </summary>
		[SerializeField]
		private int
			m_shift = 0;
		
		/// <summary>
		/// The red light bulb.
		/// </summary>
		[SerializeField]
		protected GameObject[]
			m_redLamps = new GameObject[0];

		/// <summary>
		/// The yellow light bulb.
		/// </summary>
		[SerializeField]
		protected GameObject[]
			m_yellowLamps = new GameObject[0];
		
		/// <summary>
		/// The green light bulb.
		/// </summary>
		[SerializeField]
		protected GameObject[]
			m_greenLamps = new GameObject[0];

		/// <summary>
		/// Gets the active stage.
		/// </summary>
		/// <value>
		/// The active stage.
		/// </value>
		public Stage activeStage { get { return m_currentStage; } }

		/// <summary>
		/// Gets the state of the active stage.
		/// </summary>
		/// <value>
		/// The state of the active stage.
		/// </value>
		public TrafficState activeStageType { get { return activeStage.state; } }

		/// <summary>
		/// Gets the active stage time.
		/// </summary>
		/// <value>
		/// The active stage time.
		/// </value>
		public int activeStageTime { get { return activeStage.currentTime; } }

		private Stage
			m_currentStage = null;

		private Stage[]
			m_stages = new Stage[0];

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public void Refresh ()
		{
			m_redTime = Mathf.Clamp (m_redTime, 0, m_redTime);
			m_yellowTime = Mathf.Clamp (m_yellowTime, 0, m_yellowTime);
			m_greenTime = Mathf.Clamp (m_greenTime, 0, m_greenTime);
		}

		/// <summary>
		/// Calculates the stages.
		/// </summary>
		private void CalcStages ()
		{		
			var timeOverAll = m_redTime + m_greenTime;
			timeOverAll += m_redToGreenYellow ? m_yellowTime : 0;
			timeOverAll += m_greenToRedYellow ? m_yellowTime : 0;
			
			var countStages = 0;
			countStages += m_redTime > 0 ? 1 : 0;
			countStages += m_greenTime > 0 ? 1 : 0;
			countStages += m_redToGreenYellow ? 1 : 0;
			countStages += m_greenToRedYellow ? 1 : 0;
			
			m_stages = new Stage[countStages];
			
			var count = 0;
			var curShift = m_shift % timeOverAll;	
			var currentStage = 0;
			var offset = 0;
			
			if (m_redTime > 0) {
				m_stages [count] = new Stage (TrafficState.Red);
				m_stages [count].allowTransit = false;
				m_stages [count].lamps = m_redLamps;
				m_stages [count].onTime = m_redTime;
				m_stages [count].offTime = m_greenTime + (m_greenToRedYellow ? m_yellowTime : 0) + (m_redToGreenYellow ? m_yellowTime : 0);

				currentStage = curShift - offset;
				currentStage = (timeOverAll + currentStage) % timeOverAll;
				m_stages [count].currentTime = currentStage < m_redTime ? currentStage : currentStage - m_stages [count].onTime;
				m_stages [count].bswitch = currentStage < m_redTime;
				offset += m_redTime;
				count++;
			}
			
			if (m_greenToRedYellow) {
				m_stages [count] = new Stage (TrafficState.GreenToRedYellow);
				m_stages [count].allowTransit = false;
				m_stages [count].lamps = m_yellowLamps;
				m_stages [count].onTime = m_yellowTime;
				m_stages [count].offTime = m_redTime + m_greenTime + (m_redToGreenYellow ? m_yellowTime : 0);
				
				currentStage = curShift - offset;
				currentStage = (timeOverAll + currentStage) % timeOverAll;
				m_stages [count].currentTime = currentStage < m_yellowTime ? currentStage : currentStage - m_stages [count].onTime;
				m_stages [count].bswitch = currentStage < m_yellowTime;
				offset += m_yellowTime;
				count++;
			}			
			
			if (m_greenTime > 0) {
				m_stages [count] = new Stage (TrafficState.Green);
				m_stages [count].allowTransit = true;
				m_stages [count].lamps = m_greenLamps;
				m_stages [count].onTime = m_greenTime;
				m_stages [count].offTime = m_redTime + (m_greenToRedYellow ? m_yellowTime : 0) + (m_redToGreenYellow ? m_yellowTime : 0);

				currentStage = curShift - offset;
				currentStage = (timeOverAll + currentStage) % timeOverAll;
				m_stages [count].currentTime = currentStage < m_greenTime ? currentStage : currentStage - m_stages [count].onTime;
				m_stages [count].bswitch = currentStage < m_greenTime;
				offset += m_greenTime;
				count++;
			}			
			
			if (m_redToGreenYellow) {
				m_stages [count] = new Stage (TrafficState.RedToGreenYellow);
				m_stages [count].allowTransit = false;
				m_stages [count].lamps = m_yellowLamps;
				m_stages [count].onTime = m_yellowTime;
				m_stages [count].offTime = m_redTime + m_greenTime + (m_greenToRedYellow ? m_yellowTime : 0);
				
				currentStage = curShift - offset;
				currentStage = (timeOverAll + currentStage) % timeOverAll;
				m_stages [count].currentTime = currentStage < m_yellowTime ? currentStage : currentStage - m_stages [count].onTime;
				m_stages [count].bswitch = currentStage < m_yellowTime;
				offset += m_yellowTime;
				count++;
			}	
			
			CalcFirstTick ();
		}

		/// <summary>
		/// Calculates the first tick.
		/// </summary>
		public void CalcFirstTick ()
		{			
			foreach (var stage in m_stages) { 					
				if (stage.currentTime < 1) {
					stage.currentTime = stage.bswitch ? stage.offTime : stage.onTime;
					stage.bswitch = !stage.bswitch;
					if (stage.currentTime < 1) {
						stage.currentTime = stage.bswitch ? stage.offTime : stage.onTime;
						stage.bswitch = !stage.bswitch;
					}
				} 
				if (stage.bswitch)
					m_currentStage = stage;
			}
			TickGraph ();
		}

		/// <summary>
		/// Tick this instance.
		/// </summary>
		public void Tick ()
		{
			if (isControl)
				return;
				
			var prevStage = m_currentStage;

			foreach (var stage in m_stages) {				
				if (stage.currentTime <= 1) {
					stage.currentTime = stage.bswitch ? stage.offTime : stage.onTime;
					stage.bswitch = !stage.bswitch;
					if (stage.currentTime <= 1) {
						stage.currentTime = stage.bswitch ? stage.offTime : stage.onTime;
						stage.bswitch = !stage.bswitch;
					}
				} else
					stage.currentTime--;

				if (stage.bswitch)
					m_currentStage = stage;				
			}

			foreach (var connector in m_connectors) {
				connector.trafficSelect = !activeStage.allowTransit;
			}
			
			if (prevStage != m_currentStage) {
				foreach (var lamp in prevStage.lamps) {
					lamp.SetActive (false);
				}
				foreach (var lamp in m_currentStage.lamps) {
					lamp.SetActive (true);
				}
			}	
			
			TickGraph ();
		}

		/// <summary>
		/// Sets the state.
		/// </summary>
		/// <param name='state'>
		/// State.
		/// </param>
		public void SetState (TrafficState state)
		{			
			m_currentStage = new Stage (state);
			foreach (var connector in m_connectors) {
				connector.trafficSelect = !activeStage.allowTransit;
			}
		}
		
		/// <summary>
		/// add to the connector list by traffic light
		/// </summary>
		public void AddConnector (FIConnector connector)
		{
			if (!ContainsConnector(connector)) {
				FIConnector[] tmpConnectors = new FIConnector[connectors.Length + 1];
				System.Array.Copy(connectors, tmpConnectors, connectors.Length);
				tmpConnectors[tmpConnectors.Length - 1] = connector;
				connectors = tmpConnectors;	
			}
		}

		/// <summary>
		/// remove from the connector list by traffic light
		/// </summary>
		public void RemoveConnector (FIConnector connector)
		{
			if (ContainsConnector(connector)) {
				FIConnector[] tmpConnectors = new FIConnector[connectors.Length - 1];
				var j = 0;
				foreach (var item in connectors) {
					if (connector == item)
						continue;
					tmpConnectors[j++] = item;
				}
				connectors = tmpConnectors;	
			}
		}

		/// <summary>
		/// Containses the connector.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance contains the specified connector; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='connector'>
		/// connector.
		/// </param>
		public bool ContainsConnector (FIConnector connector)
		{
			foreach (var item in connectors) {
				if (item == connector)
					return true;	
			}
			return false;
		}
		
		/// <summary>
		/// clears all connectors by traffic light
		/// </summary>
		public void ClearConnector ()
		{
			connectors = null;
		}
		
		/// <summary>
		/// draws the connector lines between tl
		/// </summary>
		public virtual void TickGraph ()
		{
		}
		
	}

}
