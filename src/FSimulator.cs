/*
 * Runs the traffic simulation for a scene. Pedestrians and vehicles are registered with a
 * position, and each gets its own simulation object bound to the graph data of the assigned
 * FTraffic component. Every physics step advances the graph data, drives all simulations through
 * three phases in order, and ticks registered traffic lights once per elapsed second. Queries for
 * neighbours, state and road membership look up an object's simulation and return null, an empty
 * array or false when the object is not registered. A static instance is published on Awake and
 * cleared on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using DALLERO.Traffic.Road;
using DALLERO.Traffic.AI;

namespace DALLERO.Traffic {
    /// <summary>
    /// 所有道路模拟AI控制。
    /// 
    /// 需要一个地图导航对象，描述交通地图：<see cref="DALLERO.Traffic.Road.FGraphData"/>
    /// </summary>
    [AddComponentMenu("")]
    public class FSimulator :MonoBehaviour {
        /// <summary>
        /// Source of graphData. Awake removes this component when it is not assigned, and Reset
        /// fills it from the scene.
        /// </summary>
        [SerializeField]
        private FTraffic traffic;

        /// <summary>
        /// Set by the most recently awakened simulator and set to null when any simulator is
        /// destroyed, so it is null while none exists.
        /// </summary>
        public static FSimulator Instance { get { return m_instance; } }
        public static FSimulator m_instance = null;

        public bool DebugSwitch = false;

        /// <summary>
        /// 自动模拟AI对象
        /// </summary>
        private Dictionary<FIPede, FSimulatePede> m_simulatePedeIndex = new Dictionary<FIPede, FSimulatePede>();
        /// <summary>
        /// 手动控制对象
        /// </summary>
        private Dictionary<FIVehicle, FSimulateVehicle> m_simulateVehicleIndex = new Dictionary<FIVehicle, FSimulateVehicle>();

        /// <summary>
        /// Lights ticked by CalcTrafficTick; AddTrafficLight keeps the entries unique.
        /// </summary>
        private List<FTrafficLight> m_trafficLights = new List<FTrafficLight>();

        /// <summary>
        /// 交通最大速度：km/h
        /// 是道路速度计算基础
        /// </summary>
        public static float laneMaxSpeed { get { return m_laneMaxSpeed; } set { m_laneMaxSpeed = value; } }

        /// <summary>
        /// 交通最小速度：km/h
        /// 是道路速度计算基础
        /// </summary>
        public static float laneMinSpeed { get { return m_laneMinSpeed; } set { m_laneMinSpeed = value; } }

        /// <summary>
        /// These are static, so the values are shared by every simulator and are not reset when one
        /// is destroyed.
        /// </summary>
        public static float m_laneMaxSpeed = 120.0f;
        public static float m_laneMinSpeed = 5.0f;

        /// <summary>
        /// Setting connectorMaxSpeed replaces this array reference, while writing into the returned
        /// array changes the shared values directly.
        /// </summary>
        public static float[] m_connectorMaxSpeed= new float[] { 5, 25 };
        /// <summary>
        /// 交通最大速度：km/h
        /// 是连接路最大转弯速度参照
        /// </summary>
        public static float[] connectorMaxSpeed { get { return m_connectorMaxSpeed; } set { m_connectorMaxSpeed = value; } }

        /// <summary>
        /// Reads through traffic and its data holder with no null checks.
        /// </summary>
        public FIGraphData graphData { get { return traffic.dataHolder.data; } }

        /// <summary>
        /// The instance is published before the check, so a simulator without traffic still becomes
        /// Instance until Destroy runs OnDestroy and clears it.
        /// </summary>
        void Awake() {
            m_instance = this;

            if (traffic == null) {
                Destroy(this);
                return;
            }
        }

        void OnDestroy() {

            m_instance = null;
        }

        #region 行人AI
        /// <summary>
        /// 添加一个行人
        /// </summary>
        /// <param name="pede"></param>
        /// <param name="position"></param>
        public void AddTrafficPede( FIPede pede, Vector3 position) {

            int MAX_PEDES=int.MaxValue;

            if (m_simulatePedeIndex.Count <= MAX_PEDES) 
            {
                // Registering an already known pedestrian only moves its existing simulation; its
                // state is not rebuilt.
                if (m_simulatePedeIndex.ContainsKey(pede))
                {
                    m_simulatePedeIndex[pede].ResetPosition(position);
                }
                else
                {
                    // A new simulation is bound to the current graph data and reset for the
                    // pedestrian before its position is set, then indexed by the pedestrian.
                    FSimulatePede sim = new FSimulatePede(graphData);
                    sim.ResetSimulate(pede);
                    sim.ResetPosition(position);
                    m_simulatePedeIndex.Add(pede, sim);
                }
            }
        }
        /// <summary>
        /// 删除一个行人
        /// </summary>
        public void RemoveTrafficPede(FIPede pede) {
            // Removing an unknown pedestrian does nothing.
            if (m_simulatePedeIndex.ContainsKey(pede)) {
                m_simulatePedeIndex.Remove(pede);
            }
        }

        /// <summary>
        /// 获取所有行人
        /// </summary>
        /// <returns></returns>
        internal List<FSimulatePede> GetSimulatePedes() {
            // Returns a fresh list, so callers can change it without touching the registry, though
            // the simulations in it are shared.
            List<FSimulatePede> pedes = new List<FSimulatePede>();
            foreach (FSimulatePede pede in m_simulatePedeIndex.Values) {
                pedes.Add(pede);
            }
            return pedes;
        }

        /// <summary>
        /// 获取指定行人
        /// </summary>
        private FSimulatePede GetSimulatePede(FIPede pede) {
            if (m_simulatePedeIndex.ContainsKey(pede))
                return m_simulatePedeIndex[pede];
            else
                return null;
        }
        /// <summary>
        /// 获取相对行人情况
        /// </summary>
        public FIPede GetPrevPede(FIPede pede) {
            // Null when the pedestrian is not registered; otherwise whatever its simulation
            // reports.
            FSimulatePede sim = GetSimulatePede(pede);
            if (sim != null)
                return sim.GetPrevPede();
            else
                return null;
        }

        /// <summary>
        /// 获取相对行人情况
        /// </summary>
        public FIPede GetNextPede(FIPede pede) {
            FSimulatePede sim = GetSimulatePede(pede);
            if (sim != null)
                return sim.GetNextPede();
            else
                return null;
        }

        /// <summary>
        /// 获取行人状态
        /// </summary>
        public PedeState GetPedeState(FIPede pede) {
            FSimulatePede sim = GetSimulatePede(pede);
            if (sim != null)
                return sim.simulatePedeState;
            else
                return null;
        }


        /// <summary>
        /// An unregistered pedestrian gets an empty array rather than null, and
        /// GetNearPedesByDistance below does the same.
        /// </summary>
        public FIPede[] GetNearPedes(FIPede pede) {
            var sim = GetSimulatePede(pede);
            if (sim != null)
                return sim.GetNearPedesByRoad();
            else
                return new FIPede[] { };
        }

        public FIPede[] GetNearPedesByDistance(FIPede pede, float distance) {
            var sim = GetSimulatePede(pede);
            if (sim != null)
                return sim.GetNearPedesByDistance(distance);
            else
                return new FIPede[] { };
        }



        /// <summary>
        /// False when either pedestrian is unregistered. Two registered pedestrians whose
        /// simulations both have a null road compare as the same road.
        /// </summary>
        public bool isSameRoad(FIPede pede, FIPede another) {
            FSimulatePede sim = GetSimulatePede(pede);
            FSimulatePede anotherSim = GetSimulatePede(another);
            return sim != null && anotherSim != null && sim.road == anotherSim.road;
        }
        #endregion

        #region 交通模拟AI
        /// <summary>
        /// 添加一个交通模拟AI对象
        /// </summary>
        /// <param name="vehicle">交通AI对象</param>
        /// <param name="position">位置</param>
        public void AddTrafficVehicle(FIVehicle vehicle, Vector3 position) {

            int MAX_VEHICLES=int.MaxValue;

            if (m_simulateVehicleIndex.Count <= MAX_VEHICLES) {
                // As with pedestrians, an existing vehicle is only repositioned, while a new one
                // gets a simulation that is reset for it and then positioned.
                if (m_simulateVehicleIndex.ContainsKey(vehicle)) {
                    m_simulateVehicleIndex[vehicle].ResetPosition(position);
                } else {
                    FSimulateVehicle sim = new FSimulateVehicle(graphData);
                    sim.ResetSimulate(vehicle);
                    sim.ResetPosition(position);
                    m_simulateVehicleIndex.Add(vehicle, sim);
                }
            }
        }
        /// <summary>
        /// 删除一个交通模拟AI对象
        /// </summary>
        public void RemoveTrafficVehicle(FIVehicle vehicle) {
            if (m_simulateVehicleIndex.ContainsKey(vehicle)) {
                m_simulateVehicleIndex.Remove(vehicle);
            }
        }

        /// <summary>
        /// 检查指定位置是否可允许玩家登记
        /// </summary>
        public bool CanGameEntry( Vector3 position, float distance) {
            // Checks only vehicle simulations, not pedestrians. It returns false as soon as one
            // lies strictly closer than distance, for example a vehicle 4.9 away with distance 5,
            // and returns true when no vehicles are registered.
            foreach (var sim in m_simulateVehicleIndex.Values) {
                if (Vector3.Distance(sim.simulateState.position, position) < distance)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 获取指定车辆
        /// </summary>
        private FSimulateVehicle GetSimulateVehicle(FIVehicle vehicle) {
            if (m_simulateVehicleIndex.ContainsKey(vehicle))
                return m_simulateVehicleIndex[vehicle];
            else
                return null;
        }
        /// <summary>
        /// 获取相对车辆情况
        /// </summary>
        public FIVehicle GetPrevVehicle(FIVehicle vehicle) {
            FSimulateVehicle sim = GetSimulateVehicle(vehicle);
            if (sim != null)
                return sim.GetPrevVehicle();
            else
                return null;
        }

        /// <summary>
        /// 获取相对车辆情况
        /// </summary>
        public FIVehicle GetNextVehicle(FIVehicle vehicle) {
            FSimulateVehicle sim = GetSimulateVehicle(vehicle);
            if (sim != null)
                return sim.GetNextVehicle();
            else
                return null;
        }

        /// <summary>
        /// 获取车辆状态
        /// </summary>
        public VehicleState GetVehicleState(FIVehicle vehicle) {
            FSimulateVehicle sim = GetSimulateVehicle(vehicle);
            if (sim != null)
                return sim.simulateVehicleState;
            else
                return null;
        }

        /// <summary>
        /// 获取所有车辆
        /// </summary>
        /// <returns></returns>
        internal List<FSimulateVehicle> GetSimulateVehicles() {
            // Same snapshot behaviour as GetSimulatePedes.
            List<FSimulateVehicle> vehicles = new List<FSimulateVehicle>();
            foreach (FSimulateVehicle vehicle in m_simulateVehicleIndex.Values) {
                vehicles.Add(vehicle);
            }
            return vehicles;
        }

        public FIVehicle[] GetNearVehicles(FIVehicle vehicle) {
            var sim = GetSimulateVehicle(vehicle);
            if (sim != null)
                return sim.GetNearVehiclesByRoad();
            else
                return new FIVehicle[] { };
        }

        public FIVehicle[] GetNearVehiclesByDistance(FIVehicle vehicle, float distance) {
            var sim = GetSimulateVehicle(vehicle);
            if (sim != null)
                return sim.GetNearVehiclesByDistance(distance);
            else
                return new FIVehicle[] { };
        }



        /// <summary>
        /// Same rules as the pedestrian overload, comparing the vehicles' current roads.
        /// </summary>
        public bool isSameRoad(FIVehicle vehicle, FIVehicle another) {
            FSimulateVehicle sim = GetSimulateVehicle(vehicle);
            FSimulateVehicle anotherSim = GetSimulateVehicle(another);
            return sim != null && anotherSim != null && sim.road == anotherSim.road;
        }
        #endregion


        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; it links an
        /// FTraffic found in the scene, or null when there is none.
        /// </summary>
        public void Reset() {
            traffic = FindObjectOfType(typeof(FTraffic)) as FTraffic;
        }


        public void AddTrafficLight(FTrafficLight light) {
            int MAX_TRAFFICLIGHTS=int.MaxValue;

            if (m_trafficLights.Count <= MAX_TRAFFICLIGHTS) {
                // Adding a light twice has no effect, so each light ticks at most once per elapsed
                // second.
                if (!m_trafficLights.Contains(light)) {
                    m_trafficLights.Add(light);
                }
            }
        }

        public void RemoveTrafficLight(FTrafficLight light) {
            if (m_trafficLights.Contains(light)) {
                m_trafficLights.Remove(light);
            }
        }

        /// <summary>
        /// Seconds accumulated from Time.deltaTime, which returns the fixed timestep when read from
        /// FixedUpdate. curSecond is the rounded-up whole second last reached.
        /// </summary>
        float curTickTime = 0;
        int curSecond = 0;
        void CalcTrafficTick() {
            // Lights tick when the rounded-up time changes. From 0.98 plus a 0.04 step to 1.02,
            // CeilToInt goes from 1 to 2, giving one tick. At the start, 0 rounds to 0 and the
            // first step reaches 1, so lights tick on the first call. A step spanning several
            // seconds still ticks only once.
            int pre = Mathf.CeilToInt(curTickTime);
            curTickTime += Time.deltaTime;
            curSecond = Mathf.CeilToInt(curTickTime);
            if (pre != curSecond) {

                foreach (FTrafficLight tl in m_trafficLights)
                    tl.Tick();
            }
        }

        /// <summary>
        /// 虚拟模拟定时器
        /// </summary>
        void FixedUpdate() {

            // The graph data is advanced before any simulation uses it in this step.
            graphData.Update();
            #region Before
            // Each phase iterates a copy of the keys and runs all pedestrians before all vehicles,
            // and every simulation finishes one phase before any starts the next.
            foreach (FIPede pede in new List<FIPede>(m_simulatePedeIndex.Keys)) {
                m_simulatePedeIndex[pede].BeforeUpdate();
            }

            foreach (FIVehicle vehicle in new List<FIVehicle>(m_simulateVehicleIndex.Keys)) {
                m_simulateVehicleIndex[vehicle].BeforeUpdate();
            }
            #endregion
            #region Update
            foreach (FIPede pede in new List<FIPede>(m_simulatePedeIndex.Keys)) {
                m_simulatePedeIndex[pede].Update();
            }

            foreach (FIVehicle vehicle in new List<FIVehicle>(m_simulateVehicleIndex.Keys)) {
                m_simulateVehicleIndex[vehicle].Update();
            }
            #endregion
            #region LateUpdate
            foreach (FIPede pede in new List<FIPede>(m_simulatePedeIndex.Keys)) {
                m_simulatePedeIndex[pede].LateUpdate();
            }

            foreach (FIVehicle vehicle in new List<FIVehicle>(m_simulateVehicleIndex.Keys)) {
                m_simulateVehicleIndex[vehicle].LateUpdate();
            }
            #endregion


            // Lights change only after every simulation has finished its LateUpdate for this step.
            CalcTrafficTick();
        }

        /// <summary>
        /// Draws nothing unless DebugSwitch is on.
        /// </summary>
        void OnDrawGizmos() {
            if (!DebugSwitch) return;

            Gizmos.color = Color.cyan;
            foreach (FSimulatePede sim in m_simulatePedeIndex.Values) {
                // Manually controlled pedestrians are drawn only while pathDistance is below 3.
                // All others always show their path position as a cyan sphere.
                if (sim.simulateState.isControl && !(sim.pathDistance < 3))
                    continue;
                Gizmos.DrawSphere(sim.pathPosition, 0.3f);
            }

            foreach (FSimulateVehicle sim in m_simulateVehicleIndex.Values) {
                if (sim.road == null)
                    continue;

                Gizmos.color = Color.red;
                // Each vehicle with a road calls DrawAIStagnation in red on that road, cast to
                // FIPathLine, and on each of its nearPath entries.
                FIPathLine path = sim.road as FIPathLine;


                path.DrawAIStagnation();
                foreach (FIPathLine nearPath in path.nearPath) {

                    nearPath.DrawAIStagnation();
                }


                Gizmos.color = Color.blue;
                // A zero frontIntersection counts as none and is not drawn. The blue line runs 100
                // units along the vehicle's forward direction.
                if (sim.frontIntersection != Vector3.zero)
                    Gizmos.DrawSphere(sim.frontIntersection, 0.3f);


                Gizmos.DrawLine(sim.simulateState.position, sim.simulateState.position + sim.simulateState.forward * 100);
            }
        }
    }
}
