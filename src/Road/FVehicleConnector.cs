/*
 * Vehicle connector that records which vehicle lane it leaves from and which it leads to, along
 * with a turn direction and an angle. Each lane link is held as a runtime reference and as a
 * serialized instance ID, where -1 means none. The setters keep the two in step, and Validate
 * restores the references from the IDs through the graph before the base class restores near
 * paths. Point edits go to the spline, which resamples after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal sealed class FVehicleConnector : FConnector, FIVehicleConnector
    {
        [UnityEngine.SerializeField]
        private int m_index = -1;

        #region Lane
        [UnityEngine.SerializeField]
        private int m_laneFromID = -1;

        /// <summary>
        /// Not serialized; Validate restores it from m_laneFromID.
        /// </summary>
        private FIVehicleLane m_laneFrom = null;

        [UnityEngine.SerializeField]
        private int m_laneToID = -1;

        private FIVehicleLane m_laneTo = null;

        #region FIVehicleConnector
        public int index
        {
            get { return m_index; }
            set { m_index = value; }
        }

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


        public FIVehicleLane laneFrom
        {
            get { return m_laneFrom; }
            set
            {
                // The value is cast with as, so an FIVehicleLane that is not an FVehicleLane is
                // stored as null with ID -1.
                m_laneFrom = value as FVehicleLane;
                m_laneFromID = m_laneFrom != null ? m_laneFrom.instanceID : -1;
            }
        }

        public FIVehicleLane laneTo
        {
            get { return m_laneTo; }
            set
            {
                m_laneTo = value as FVehicleLane;
                m_laneToID = m_laneTo != null ? m_laneTo.instanceID : -1;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Serialized, and defaults to TurnForward.none until it is set.
        /// </summary>
        [UnityEngine.SerializeField]
        private TurnForward m_turn = TurnForward.none;

        /// <summary>
        /// Returns this same object, typed as FIPathLine.
        /// </summary>
        public FIPathLine path
        {
            get { return this; }
        }

        public TurnForward turn
        {
            get { return m_turn; }
            set { m_turn = value; }
        }

        [UnityEngine.SerializeField]
        private float m_angle = 0;

        public float angle
        {
            get { return m_angle; }
            set { m_angle = value; }
        }


        public FVehicleConnector()
        {

        }

        public FVehicleConnector(params UnityEngine.Vector3[] pts)
        {
            // The points are copied into the spline and game points are built at once.
            spline.SetPoints(pts);
        }

        #region FVehicleConnector
        public void Remove(int pointIndex)
        {
            spline.Remove(pointIndex);
        }

        public void Add(int pointIndex, UnityEngine.Vector3 position)
        {
            spline.Add(pointIndex, position);
        }
        #endregion

        public override void Invalidate(FIGraph data)
        {
            base.Invalidate(data);
        }

        public override void Validate(FIGraph data)
        {
            // Unlike FPedeConnector, lookups go directly through data without a cast; unresolved
            // IDs give null lanes.
            m_laneFrom = data.GetObjectByID(m_laneFromID) as FIVehicleLane;
            m_laneTo = data.GetObjectByID(m_laneToID) as FIVehicleLane;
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
    }
}
