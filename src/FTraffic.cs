/*
 * Holds the scene's reference to the graph data asset and validates that data whenever the
 * component awakes or is enabled, in edit mode as well as play mode. It also reports fixed
 * pedestrian and vehicle feature versions.
 */
using DALLERO.Traffic.Road;
using UnityEngine;
using DALLERO.Traffic;

[ExecuteInEditMode]
[AddComponentMenu("")]
public class FTraffic : MonoBehaviour {
    [SerializeField]
    private FGraphDataHolder m_graphDataHolder;
    /// <summary>
    /// Reads through the holder without a null check, so the holder must be assigned.
    /// </summary>
    public FIGraphData m_graph { get { return m_graphDataHolder.data; } }
    public FGraphDataHolder dataHolder { get { return m_graphDataHolder; } set { m_graphDataHolder = value; } }

    public  void OnEnable()
    {
        if (m_graphDataHolder!=null)
        {
            m_graphDataHolder.data.Validate();
        }
    }

    public  void OnDisable()
    {
    }
    void Awake() {
        if (m_graphDataHolder != null) {
            m_graphDataHolder.data.Validate();
        }
    }

    #region 版本控制
    /// <summary>
    /// Both versions are fixed at Pro.
    /// </summary>
    public static FTrafficPedeVersion pedeVersion
    {
        get
        {
            // Version: PRO
            FTrafficPedeVersion version = FTrafficPedeVersion.Pro;
            return version;
        }
    }
    public static FTrafficVehicleVersion vehicleVersion
    {
        get
        {
            // Version: PRO
            FTrafficVehicleVersion version = FTrafficVehicleVersion.Pro;
            return version;
        }
    }
    #endregion
}
