using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic.AI
{
    /// <summary>
    /// 交通对象状态
    /// </summary>
    public class VehicleState : AIState {
        public bool isReverse = false;      //是否倒转车辆方向
        public bool isTurnChannel = false;  //是否需要大转向

        public bool isJayWalking = false;   //是否人行道
        public float speed;
        /// <summary>
        /// 车辆加速度
        /// </summary>
        public float accel;
        /// <summary>
        /// 车辆方向
        /// </summary>
        public float steer;
        /// <summary>
        /// 车辆刹车
        /// </summary>
        public float brake;
        /// <summary>
        /// 车辆手刹
        /// </summary>
        public float handbrake;
        /// <summary>
        /// 车辆左转向灯
        /// </summary>
        public float leftSingle;
        /// <summary>
        /// 车辆右转向灯
        /// </summary>
        public float rightSingle;

        public float doubleSingle;


        public float weight;

        /// <summary>
        /// Copies base state plus the control inputs and signals. isReverse, isTurnChannel,
        /// isJayWalking and weight are not copied.
        /// </summary>
        public void SetState(VehicleState state) {
            base.SetState(state);
            accel = state.accel;
            brake = state.brake;
            doubleSingle = state.doubleSingle;
            handbrake = state.handbrake;
            leftSingle = state.leftSingle;
            rightSingle = state.rightSingle;
            speed = state.speed;
            steer = state.steer;
        }
    }
}
