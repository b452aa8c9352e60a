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

        [UnityEngine.SerializeField]
        private int m_index;

        [UnityEngine.SerializeField]
        private int m_splineIndex;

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

        /// <summary>
        /// Number of the entry in creation order, set when the map is baked.
        /// </summary>
        public int index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        /// <summary>
        /// Game point of its lane that the entry stands on.
        /// </summary>
        public int splineIndex
        {
            get { return m_splineIndex; }
            set { m_splineIndex = value; }
        }
    }
}
