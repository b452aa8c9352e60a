using DALLERO.Traffic;
using DALLERO.Traffic.AI;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the game's cars and walkers share: where they are, which way they face, and who
    /// controls them.
    /// </summary>
    public abstract class Agent
    {
        protected readonly FSimulator m_simulator;
        protected Vector3 m_position;
        protected Vector3 m_forward;
        protected bool m_ended;

        /// <summary>
        /// True for an agent the player moves: the simulator then only follows it.
        /// </summary>
        public bool isControl;

        protected Agent(FSimulator simulator, Vector3 position, Vector3 forward)
        {
            m_simulator = simulator;
            m_position = position;
            m_forward = forward.normalized;
        }

        public Vector3 position { get { return m_position; } set { m_position = value; } }
        public Vector3 forward { get { return m_forward; } set { m_forward = value; } }

        /// <summary>
        /// True once the simulator told it its path ended and it left.
        /// </summary>
        public bool ended { get { return m_ended; } }

        /// <summary>
        /// Fills the state the simulator reads each step.
        /// </summary>
        protected void Fill(AIState state, Vector3 velocity, float length, float width)
        {
            state.isControl = isControl;
            state.position = m_position;
            state.forward = m_forward;
            state.velocity = velocity;
            state.length = length;
            state.width = width;
        }
    }
}
