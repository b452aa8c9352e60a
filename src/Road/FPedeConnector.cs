/*
 * Pedestrian connector that records which pedestrian lane it leaves from and which it leads to.
 * Each link is held as a runtime reference and as a serialized instance ID, where -1 means none.
 * The setters update both, and Validate rebuilds the references from the IDs after loading, then
 * lets the base class resolve near paths. Point edits go to the spline, which resamples itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal sealed class FPedeConnector : FConnector,FIPedeConnector
    {
        [UnityEngine.SerializeField]
        private int m_index = -1;

        #region Lane
        [UnityEngine.SerializeField]
        private int m_laneFromID = -1;

        /// <summary>
        /// Not serialized; Validate restores it from m_laneFromID.
        /// </summary>
        private FIPedeLane m_laneFrom = null;

        [UnityEngine.SerializeField]
        private int m_laneToID = -1;

        private FIPedeLane m_laneTo = null;

        #region FIPedeConnector
        public int index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        /// <summary>
        /// Sets the raw ID only; the reference changes at the next Validate.
        /// </summary>
        internal int laneFromID
        {
            get { return m_laneFromID; }
            set { m_laneFromID = value; }
        }

        internal int laneToID
        {
            get { return m_laneToID; }
            set { m_laneToID = value; }
        }


        public FIPedeLane laneFrom
        {
            get { return m_laneFrom; }
            set
            {
                // The value is cast with as, so an FIPedeLane that is not an FPedeLane is stored
                // as null with ID -1.
                m_laneFrom = value as FPedeLane;
                m_laneFromID = m_laneFrom != null ? m_laneFrom.instanceID : -1;
            }
        }

        public FIPedeLane laneTo
        {
            get { return m_laneTo; }
            set
            {
                m_laneTo = value as FPedeLane;
                m_laneToID = m_laneTo != null ? m_laneTo.instanceID : -1;
            }
        }
        #endregion

        #endregion
        public FPedeConnector()
        {

        }

        public FPedeConnector(params Vector3[] pts)
        {
            // The points are copied into the spline and game points are built at once.
            spline.SetPoints(pts);
        }

        #region FPedeConnector
        public void Remove(int pointIndex)
        {
            spline.Remove(pointIndex);
        }

        public void Add(int pointIndex, Vector3 position)
        {
            spline.Add(pointIndex, position);
        }

        public override void Invalidate(FIGraph data)
        {
            base.Invalidate(data);
        }

        public override void Validate(FIGraph data)
        {
            // data must be an FIGraphData, because lookups go through the cast result; unresolved
            // IDs give null lanes.
            FIGraphData gd = data as FIGraphData;
            m_laneFrom = gd.GetObjectByID(m_laneFromID) as FIPedeLane;
            m_laneTo = gd.GetObjectByID(m_laneToID) as FIPedeLane;
            base.Validate(data);
        }

        public override bool isNext(FIPathLine path)
        {
            // Reference equality with the linked lane.
            return laneTo == path;
        }

        public override bool isPrev(FIPathLine path)
        {
            return laneFrom == path;
        }
        #endregion
    }
}
