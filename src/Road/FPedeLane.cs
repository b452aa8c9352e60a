/*
 * Pedestrian lane that records the connectors before and after it. Each list is kept as runtime
 * references and as a serialized ID array. The list setters rebuild the IDs, the add and remove
 * methods build new arrays and assign them through those setters, and Validate rebuilds the
 * references from the IDs before calling the base Validate. Point edits and reversal are passed to
 * the spline, which resamples after each change.
 */
using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal sealed class FPedeLane : FLane,FIPedeLane
    {
        [UnityEngine.SerializeField]
        private int m_index = -1;


        [UnityEngine.SerializeField]
        private int[] m_prevConnectorsID = new int[0];

        /// <summary>
        /// Not serialized; Validate rebuilds this and m_nextConnectors from their ID arrays.
        /// </summary>
        private FIPedeConnector[] m_prevConnectors = new FIPedeConnector[0];

        [UnityEngine.SerializeField]
        private int[] m_nextConnectorsID = new int[0];

        private FIPedeConnector[] m_nextConnectors = new FIPedeConnector[0];

        #region DALLERO.Traffic.Road.FPedeLane
        public int index
        {
            get { return m_index; }
            set { m_index = value; }
        }

        /// <summary>
        /// Sets the raw IDs only; the references follow at the next Validate.
        /// </summary>
        internal int[] prevConnectorsID
        {
            get { return m_prevConnectorsID; }
            set { m_prevConnectorsID = value; }
        }


        internal int[] nextConnectorsID
        {
            get { return m_nextConnectorsID; }
            set { m_nextConnectorsID = value; }
        }
        #endregion

        #region FIPedeLane
        public FIPedeConnector[] prevConnectors
        {
            get { return m_prevConnectors; }
            set
            {
                // Null becomes an empty list, and null entries are saved as ID -1.
                m_prevConnectors = value != null ? value : new FIPedeConnector[0];
                m_prevConnectorsID = new int[m_prevConnectors.Length];
                for (int i = 0; i < m_prevConnectorsID.Length; i++)
                {
                    m_prevConnectorsID[i] = m_prevConnectors[i] != null ? m_prevConnectors[i].instanceID : -1;
                }
            }
        }

        public FIPedeConnector[] nextConnectors
        {
            get { return m_nextConnectors; }
            set
            {
                m_nextConnectors = value != null ? value : new FIPedeConnector[0];
                m_nextConnectorsID = new int[m_nextConnectors.Length];
                for (int i = 0; i < m_nextConnectorsID.Length; i++)
                {
                    m_nextConnectorsID[i] = m_nextConnectors[i] != null ? m_nextConnectors[i].instanceID : -1;
                }
            }
        }
        #endregion

        public FPedeLane()
        {

        }

        public FPedeLane(params Vector3[] pts)
        {
            spline.SetPoints(pts);
        }

        #region FIPedeLane
        /// <summary>
        /// Reverses the edit points and resamples the curve; the previous and next connector lists
        /// are not swapped.
        /// </summary>
        public void Revert()
        {
            spline.Reverse();
        }

        public void Remove(int pointIndex)
        {
            spline.Remove(pointIndex);
        }

        public void Add(int pointIndex, Vector3 position)
        {
            spline.Add(pointIndex, position);
        }

        /// <summary>
        /// Appends without checking for duplicates, unlike AddNearPath.
        /// </summary>
        public void AddPrevConnector(FIPedeConnector connector)
        {
            FIPedeConnector[] conn = new FIPedeConnector[prevConnectors.Length + 1];
            Array.Copy(prevConnectors, conn, prevConnectors.Length);
            conn[conn.Length - 1] = connector;
            prevConnectors = conn;
        }

        /// <summary>
        /// The connector must be present exactly once. If it is absent, copying n items into n - 1
        /// slots throws IndexOutOfRangeException, and on an empty list the size of -1 throws. If it
        /// is present twice, the last slot is left null.
        /// </summary>
        public void RemovePrevConnector(FIPedeConnector connector)
        {
            FIPedeConnector[] conn = new FIPedeConnector[prevConnectors.Length - 1];
            int id = 0;
            foreach (FIPedeConnector c in prevConnectors)
            {
                if (connector == c)
                    continue;

                conn[id++] = c;
            }

            prevConnectors = conn;
        }

        public void AddNextConnector(FIPedeConnector connector)
        {
            FIPedeConnector[] conn = new FIPedeConnector[nextConnectors.Length + 1];
            Array.Copy(nextConnectors, conn, nextConnectors.Length);
            conn[conn.Length - 1] = connector;
            nextConnectors = conn;
        }

        /// <summary>
        /// Same rule as RemovePrevConnector: the connector must be in the list exactly once.
        /// </summary>
        public void RemoveNextConnector(FIPedeConnector connector)
        {
            FIPedeConnector[] conn = new FIPedeConnector[nextConnectors.Length - 1];
            int id = 0;
            foreach (FIPedeConnector c in nextConnectors)
            {
                if (connector == c)
                    continue;

                conn[id++] = c;
            }

            nextConnectors = conn;
        }

        /// <summary>
        /// Connector references are restored first, then the base class restores near paths;
        /// unresolved IDs leave null slots.
        /// </summary>
        public override void Validate(FIGraph data)
        {
            m_prevConnectors = new FIPedeConnector[m_prevConnectorsID.Length];
            for (int i = 0; i < m_prevConnectors.Length; i++)
            {
                m_prevConnectors[i] = data.GetObjectByID(m_prevConnectorsID[i]) as FIPedeConnector;
            }

            m_nextConnectors = new FIPedeConnector[m_nextConnectorsID.Length];
            for (int i = 0; i < m_nextConnectors.Length; i++)
            {
                m_nextConnectors[i] = data.GetObjectByID(m_nextConnectorsID[i]) as FIPedeConnector;
            }

            base.Validate(data);
        }

        public override bool isNext(FIPathLine path)
        {
            // Matched by reference identity against the connector objects.
            foreach (FIPedeConnector pc in nextConnectors)
            {
                if (pc == path)
                    return true;
            }
            return false;
        }

        public override bool isPrev(FIPathLine path)
        {
            foreach (FIPedeConnector pc in prevConnectors)
            {
                if (pc == path)
                    return true;
            }
            return false;
        }
        #endregion
    }
}
