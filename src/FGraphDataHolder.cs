/*
 * Asset that serializes one graph data object, created empty with the asset, and exposes it
 * through a getter-only interface property.
 */
using UnityEngine;
using DALLERO.Traffic.Road;

namespace DALLERO.Traffic {
    [System.Serializable]
    public class FGraphDataHolder : ScriptableObject {
        public FIGraphData data { get { return m_data; } }

        [SerializeField]
        [HideInInspector]
        private FGraphData m_data = new FGraphData();
    }
}
