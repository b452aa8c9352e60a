/*
 * Walker reports its position and velocity to the simulator and then moves at a fixed pace along
 * the forward the simulator hands back, only while the returned animation is Walk.
 */
using DALLERO.Traffic;
using DALLERO.Traffic.AI;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The game's walker: walks 1.4 m/s along the forward the simulator gives while it is told to walk.
    /// </summary>
    public class Walker : Agent, FIPede
    {
        const float Pace = 1.4f;

        readonly PedeState m_state = new PedeState();

        public Walker(FSimulator simulator, Vector3 position, Vector3 forward)
            : base(simulator, position, forward)
        {
        }

        public PedeState state { get { return m_state; } }

        public bool walking { get { return m_state.ani == PedeState.PedeAnimation.Walk; } }

        public void GetState(AIState state)
        {
            // A walker that is standing still reports zero velocity.
            Fill(state, walking ? m_forward * Pace : Vector3.zero, 0.5f, 0.5f);
        }

        public void SetState(AIState state)
        {
            m_state.SetState(state as PedeState);
            // A zero forward is skipped, so the walker keeps its last heading.
            if (!walking || m_state.forward == Vector3.zero)
                return;
            m_forward = m_state.forward.normalized;
            // At 0.02 s a step, the walker moves 0.028 m each step.
            m_position = m_position + m_forward * (Pace * Time.deltaTime);
        }

        public void OnEndOfPath()
        {
            // ended is set before the walker is removed from the simulator.
            m_ended = true;
            m_simulator.RemoveTrafficPede(this);
        }
    }
}
