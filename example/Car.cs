using System;
using DALLERO.Traffic;
using DALLERO.Traffic.AI;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The game's car: hands its state to the simulator and moves by the controls it gets back.
    /// </summary>
    public class Car : Agent, FIVehicle
    {
        /// <summary>
        /// Steering angle at full lock, in degrees.
        /// </summary>
        const float MaxSteer = 35f;

        readonly VehicleState m_state = new VehicleState();
        float m_speed;

        public Car(FSimulator simulator, Vector3 position, Vector3 forward)
            : base(simulator, position, forward)
        {
        }

        public VehicleState state { get { return m_state; } }

        /// <summary>
        /// Speed in metres a second.
        /// </summary>
        public float speed { get { return m_speed; } }

        public void GetState(AIState state)
        {
            Fill(state, m_forward * m_speed, 4f, 2f);
            (state as VehicleState).speed = m_speed * 3.6f;
        }

        /// <summary>
        /// Accel and brake change the speed; steer turns the heading, a negative steer to the right.
        /// </summary>
        public void SetState(AIState state)
        {
            m_state.SetState(state as VehicleState);
            float dt = Time.deltaTime;
            m_speed = Mathf.Max(0f, m_speed + (m_state.accel * 3f - m_state.brake * 8f) * dt);
            float yaw = m_speed * dt * (float)Math.Tan(-m_state.steer * MaxSteer * Mathf.PI / 180f) / m_state.length;
            m_forward = new Vector3(m_forward.x * Mathf.Cos(yaw) + m_forward.z * Mathf.Sin(yaw), 0f, m_forward.z * Mathf.Cos(yaw) - m_forward.x * Mathf.Sin(yaw)).normalized;
            m_position = m_position + m_forward * (m_speed * dt);
        }

        public void OnEndOfPath()
        {
            m_ended = true;
            m_simulator.RemoveTrafficVehicle(this);
        }
    }
}
