/*
 * Extends the shared state with a pedestrian's height, its Idle or Walk animation and its ladder
 * direction. Its SetState overload copies the base fields through AIState.SetState, then these
 * three, so isControl, transform and name still stay as they were.
 */
using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic.AI
{
    /// <summary>
    /// 手动控制对象的状态
    /// </summary>
    public class PedeState : AIState
    {
        public float height;

        public enum PedeAnimation {
            Idle,
            Walk,
        }

        public enum Ladder
        {
            None,
            UpLadder,
            DownLadder,
        }

        public PedeAnimation ani;
        public Ladder ladder;

        /// <summary>
        /// Copies base state plus height, animation and ladder.
        /// </summary>
        public void SetState(PedeState state)
        {
            base.SetState(state);
            height = state.height;
            ani = state.ani;
            ladder = state.ladder;
        }
          
    }
}
