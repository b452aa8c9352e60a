/*
 * Base behaviour for road path lines built on a spline. Near paths are held twice: as object
 * references for runtime use, and as serialized instance IDs that survive saving. The nearPath
 * setter rewrites the ID array, and Validate rebuilds the references from the IDs through the
 * graph, so after loading, Validate must run before nearPath is read. Nearest-point queries search
 * the spline's sampled game points. AIStagnation records are kept per index and decide whether a
 * point may be used as an entry.
 */
using DALLERO.Traffic.AI;
using System.Collections.Generic;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal abstract class FPathLine : FRoadObject, FIPathLine
    {
        /// <summary>
        /// Runtime-only flags: NonSerialized keeps them out of saved data, so they are false again
        /// after a load.
        /// </summary>
        [System.NonSerialized]
        private bool m_trafficSelect = false;

        [System.NonSerialized]
        private bool m_trafficLight = false;

        [UnityEngine.SerializeField]
        private FSpline m_spline = new FSpline();

        /// <summary>
        /// Serialized mirror of m_nearPath, one ID per entry; -1 stands for a null entry.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] m_nearPathID = new int[0];

        /// <summary>
        /// Not serialized; Validate rebuilds it from m_nearPathID.
        /// </summary>
        private FIPathLine[] m_nearPath = new FIPathLine[0];

 

        /// <summary>
        /// One record per AIStagnation.index, sorted by that key; AddStagnation decides which
        /// record is kept.
        /// </summary>
        public SortedList<int, AIStagnation> m_stagnations = new SortedList<int, AIStagnation>();

        #region FIPathLine
        public FIPathLine[] nearPath
        {
            get { return m_nearPath; }
            set
            {
                // Null becomes an empty array, and the ID array is rebuilt at the same length, so
                // the two arrays stay paired index by index.
                m_nearPath = value != null ? value : new FIPathLine[0];
                m_nearPathID = new int[m_nearPath.Length];
                for (int i = 0; i < m_nearPathID.Length; i++)
                {
                    m_nearPathID[i] = m_nearPath[i] != null ? m_nearPath[i].instanceID : -1;
                }
            }
        }

        public void AddNearPath(FIPathLine path)
        {

            // Duplicates are found by reference equality and ignored, so a path appears at most
            // once when added this way.
            foreach (FIPathLine n in m_nearPath)
            {
                if (path == n) return;
            }

            FIPathLine[] p = new FIPathLine[m_nearPath.Length + 1];
            m_nearPath.CopyTo(p, 0);
            p[p.Length - 1] = path;
            // Assigned through the property rather than the field so the ID array is updated too.
            nearPath = p;
        }

        public override void Validate(FIGraph data)
        {
            // Sized from the saved IDs; an ID the graph cannot resolve, or an object that is not
            // an FIPathLine, leaves a null slot.
            m_nearPath = new FIPathLine[m_nearPathID.Length];
            for (int i = 0; i < m_nearPath.Length; i++)
            {
                m_nearPath[i] = data.GetObjectByID(m_nearPathID[i]) as FIPathLine;
            }
            base.Validate(data);
        }

        public FISpline spline
        {
            get { return m_spline; }
            // The value is cast with as, so an FISpline that is not an FSpline is stored as null.
            internal set { m_spline = value as FSpline; }
        }

        internal int[] nearPathID
        {
            get { return m_nearPathID; }
            set { m_nearPathID = value; }
        }

        public bool trafficSelect
        {
            get { return m_trafficSelect; }
            set { m_trafficSelect = value; }
        }

        public bool trafficLight
        {
            get { return m_trafficLight; }
            set { m_trafficLight = value; }
        }

        #endregion

        #region Get
        /// <summary>
        /// GetDistance, GetNearstIndex and GetNearstPoint each run GetNearst and return one of its
        /// three results.
        /// </summary>
        public float GetDistance(Vector3 position)
        {
            float distance = float.PositiveInfinity;
            int index = 0;
            GetNearst(position, out distance, out index);
            return distance;
        }

        public int GetNearstIndex(Vector3 position)
        {
            float distance = float.PositiveInfinity;
            int index = 0;
            GetNearst(position, out distance, out index);
            return index;
        }

        public Vector3 GetNearstPoint(Vector3 position)
        {
            float distance = float.PositiveInfinity;
            int index = 0;
            return GetNearst(position, out distance, out index);
        }

        /// <summary>
        /// Exhaustive scan over every game point. With no game points it returns Vector3.zero,
        /// index 0 and an infinite distance.
        /// </summary>
        public Vector3 GetNearst_(Vector3 position, out float distance, out int index)
        {
            distance = float.PositiveInfinity;
            index = 0;
            Vector3 p = Vector3.zero;

            for (int i = 0; i < spline.pointCountGame; i++)
            {
                Vector3 g = spline.GetGamePoints()[i];
                float dist = Vector3.Distance(position, g);
                if (distance > dist)
                {
                    distance = dist;
                    p = g;
                    index = i;
                }
            }
            return p;
        }


        /// <summary>
        /// Two-pass search. A coarse pass samples every d-th game point, with d = floor(sqrt(n -
        /// 1)); a fine pass then scans every point within d of the best sample, and the result is
        /// the closest point in that window. Example with n = 101: d = 10, the samples are 0, 10,
        /// ..., 100, and if 40 wins, points 30 to 50 are scanned. Ties keep the earlier point
        /// because the comparison is strict.
        /// </summary>
        public Vector3 GetNearst(Vector3 position, out float distance, out int index)
        {
            distance = float.PositiveInfinity;
            index = 0;
            Vector3 p = Vector3.zero;
            int t = Mathf.FloorToInt(Mathf.Sqrt(spline.pointCountGame - 1));
            int d = t;
            bool max = false;
            for (int i = 0; i <= t; i++)
            {
                Vector3 g = spline.GetGamePoints()[i * d];
                float dist = Vector3.Distance(position, g);
                if (distance > dist)
                {
                    distance = dist;
                    p = g;
                    index = (i * d);
                    // Records whether the best sample is the last one, t * d, which can lie well
                    // before the final point.
                    max = i == t;
                }
            }


            int st = Mathf.Clamp(index - d, 0, spline.pointCountGame - 1);
            int en = Mathf.Clamp(index + d, 0, spline.pointCountGame - 1);
            // Example with n = 9: d = 2 and the samples are 0, 2, 4. If 4 wins, 4 + 2 = 6 would
            // skip points 7 and 8, so the window is stretched to the last point.
            en = max == true ? spline.pointCountGame - 1 : en;

            for (int i = st; i <= en; i++)
            {
                Vector3 g = spline.GetGamePoints()[i];
                float dist = Vector3.Distance(position, g);
                if (distance > dist)
                {
                    distance = dist;
                    p = g;
                    index = i;
                }
            }

            return p;
        }


        #endregion

        #region Validate


        /// <summary>
        /// Keeps the record with the smaller distance for each index; on a tie the existing record
        /// stays.
        /// </summary>
        public void AddStagnation(AIStagnation ais)
        {
            if (m_stagnations.ContainsKey(ais.index))
            {
                m_stagnations[ais.index] = m_stagnations[ais.index].distance <= ais.distance ? m_stagnations[ais.index] : ais;
            }
            else
                m_stagnations[ais.index] = ais;
        }

        /// <summary>
        /// Returns null when no record has that key.
        /// </summary>
        public AIStagnation FindStagnation(int key)
        {
            if (m_stagnations.ContainsKey(key))
                return m_stagnations[key];
            else
                return null;
        }

        #endregion

        #region Virtual 

        /// <summary>
        /// By default no path counts as next or previous; subclasses override this with their own
        /// links.
        /// </summary>
        public virtual bool isNext(FIPathLine path)
        {
            return false;
        }

        public virtual bool isPrev(FIPathLine path)
        {
            return false;
        }

        #endregion

        #region Static
        /// <summary>
        /// Outside the editor this always returns infinity. In the editor it compares every game
        /// point of one line with every game point of the other, so the cost is the product of the
        /// two point counts. An empty spline also gives infinity.
        /// </summary>
        public static float Distance(FIPathLine first, FPathLine second)
        {
            if (!Application.isEditor)
                return float.PositiveInfinity;

            float distance = float.PositiveInfinity;

            foreach (Vector3 v1 in first.spline.GetGamePoints())
            {
                foreach (Vector3 v2 in second.spline.GetGamePoints())
                {
                    float d = Vector3.Distance(v1, v2);
                    distance = distance > d ? d : distance;
                }
            }
            return distance;
        }
        #endregion



        #region AIS Static
        public bool isThereAIStagnation(Vector3 point, float distance)
        {
            foreach (AIStagnation ais in m_stagnations.Values)
            {
                // Strictly less than: a stagnation exactly distance away does not count.
                if (Vector3.Distance(point, ais.position) < distance)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Refuses points within 15 units of the first or last edit point, and points near any
        /// recorded stagnation. GetStart and GetEnd read edit points, not game points.
        /// </summary>
        public bool CanEntry(Vector3 point, float distance)
        {
            if (Vector3.Distance(point, spline.GetEnd()) < 15f)
                return false;

            if (Vector3.Distance(point, spline.GetStart()) < 15f)
                return false;



            return !isThereAIStagnation(point, distance);
        }


        public void DrawAIStagnation()
        {
            foreach (AIStagnation ais in m_stagnations.Values)
            {
                // Draws at pathPosition, not at the position used by the distance checks; Gizmos
                // calls only take effect inside a gizmo drawing callback.
                Gizmos.DrawSphere(ais.pathPosition, 0.3f);
            }
        }
        #endregion

    }
}
