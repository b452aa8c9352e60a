using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    /// <summary>
    /// Serialized entry point: a position, a rotation and the instance ID of its lane.
    /// </summary>
    [System.Serializable]
    internal class FEntry : FRoadObject,FIEntry
    {
        [UnityEngine.SerializeField]
        private Vector3 m_position;

        [UnityEngine.SerializeField]
        private int m_laneInstanceID;

        /// <summary>
        /// Despite the name, this holds a full rotation, not a direction vector.
        /// </summary>
        [UnityEngine.SerializeField]
        private Quaternion m_forward;

        #region Properties FIEntry
        public UnityEngine.Vector3 position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public UnityEngine.Quaternion forward
        {
            get { return m_forward; }
            set { m_forward = value; }
        }


        public int laneInstanceID
        {
            get { return m_laneInstanceID; }
            set { m_laneInstanceID = value; }
        }
        #endregion
    }
}
