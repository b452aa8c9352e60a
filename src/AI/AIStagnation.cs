/*
 * Holds one obstacle record: the road and index it was found at, the simulation involved, its
 * world position, the matching point on the path and a distance. The constructor only stores these
 * values.
 */
using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic.AI {
    /// <summary>
    /// 障碍数据
    /// </summary>
    public class AIStagnation{
        public Vector3 pathPosition;
        public Vector3 position;

        public int index;
        public FSimulate simultate;
        public FIRoadObject road;

        public float distance;

        public AIStagnation(FIRoadObject road,int index,FSimulate simultate,Vector3 position,Vector3 pathPosition,float distance)
        {
            this.road = road;
            this.index = index;
            this.simultate=simultate;
            this.position = position;
            this.pathPosition = pathPosition;
            this.distance = distance;
        }
            
    }
}
