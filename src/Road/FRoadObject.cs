using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    /// <summary>
    /// Serialized object of the road graph: an instance ID and a name. Paths and connectors
    /// override Validate to restore their links from IDs.
    /// </summary>
    [System.Serializable]
    internal abstract class FRoadObject : FIRoadObject
    {
        [UnityEngine.SerializeField]
        private int m_instanceID;

        /// <summary>
        /// Empty, not null, by default: Validate leaves out objects with an empty name.
        /// </summary>
        [UnityEngine.SerializeField]
        private string m_instanceName = "";

        public int instanceID
        {
            get { return m_instanceID; }
        }

        public string instanceName
        {
            get { return m_instanceName; }
            set { m_instanceName = value; }
        }

        /// <summary>
        /// Sets the instance ID.
        /// </summary>
        public void Create(int id)
        {
            m_instanceID = id;
        }

        public virtual void Validate(FIGraph data)
        {
        }

        public virtual void Invalidate(FIGraph data)
        {
        }
    }
}
