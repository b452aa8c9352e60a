/*
 * Shared state of a simulated object: orientation, position, velocity, footprint and last target
 * road, plus a manual-control flag, a transform and a name. SetState copies the orientation,
 * position, velocity, footprint and road from another state, but leaves isControl, transform and
 * name unchanged.
 */
using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic.AI
{
  public  class AIState
  {
        //<summary>
        //是否是手动控制
        //</summary>
        public bool isControl;

        /// <summary>
        /// 节点
        /// </summary>
        public Transform transform;

        public string name;
        /// <summary>
        /// 方向
        /// </summary>
        public Vector3 forward;

        public Vector3 right;

        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 position;

        public Vector3 velocity;

        /// <summary>
        /// 上一个目标路
        /// </summary>
        public FIRoadObject road;

        public float width;
        public float length;


        public void SetState(AIState state)
        {
            forward = state.forward;
            length = state.length;
            position = state.position;
            right = state.right;
            road = state.road;
            velocity = state.velocity;
            width = state.width;
        } 
    }
}
