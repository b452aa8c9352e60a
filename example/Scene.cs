using System;
using System.Collections.Generic;
using DALLERO.Traffic;
using DALLERO.Traffic.Road;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The engine's part: the objects with their components wired as the inspector would, the
    /// agents at the entries, and the fixed steps.
    /// </summary>
    public class Scene : IDisposable
    {
        readonly FGraphDataHolder m_holder;
        readonly FTraffic m_traffic;
        readonly FSimulator m_simulator;
        readonly FTrafficLightDefault m_light;
        readonly List<Car> m_cars = new List<Car>();
        readonly List<Walker> m_walkers = new List<Walker>();
        float m_time;

        /// <summary>
        /// Creates the traffic object, then a light over the connectors leaving the first vehicle lane.
        /// </summary>
        public Scene(FGraphDataHolder holder)
        {
            m_holder = holder;
            GameObject traffic = new GameObject("Traffic");
            traffic.SetActive(false);
            m_traffic = traffic.AddComponent<FTraffic>();
            m_traffic.dataHolder = holder;
            m_simulator = traffic.AddComponent<FSimulator>();
            m_simulator.Reset();
            traffic.SetActive(true);

            GameObject light = new GameObject("Light");
            light.SetActive(false);
            m_light = light.AddComponent<FTrafficLightDefault>();
            if (graph.vehicleLaneCount > 0)
            {
                foreach (FIVehicleConnector connector in graph.GetVehicleLane(0).nextConnectors)
                    m_light.AddConnector(connector);
            }
            light.SetActive(true);
        }

        public FIGraphData graph { get { return m_holder.data; } }
        public FTraffic traffic { get { return m_traffic; } }
        public FSimulator simulator { get { return m_simulator; } }
        public FTrafficLightDefault light { get { return m_light; } }
        public List<Car> cars { get { return m_cars; } }
        public List<Walker> walkers { get { return m_walkers; } }

        /// <summary>
        /// Simulated seconds.
        /// </summary>
        public float time { get { return m_time; } }

        /// <summary>
        /// Builds the small map: two vehicle lanes side by side, a lane end with a turning and a
        /// straight connector, and a pedestrian lane across the road joined to a sidewalk.
        /// </summary>
        public static void BuildMap(FIGraphData graph)
        {
            FIVehicleLane left = graph.CreateVehicleLane(V(0, 0), V(0, 100));
            FIVehicleLane right = graph.CreateVehicleLane(V(3.5f, 0), V(3.5f, 100));
            left.laneRight = right;
            right.laneLeft = left;
            FIVehicleLane ahead = graph.CreateVehicleLane(V(0, 112), V(0, 170));
            FIVehicleLane side = graph.CreateVehicleLane(V(12, 112), V(70, 112));
            Join(graph, left, ahead, V(0, 100), V(0, 106), V(0, 112));
            Join(graph, left, side, V(0, 100), V(0, 104), V(4, 110), V(12, 112));

            FIPedeLane crossing = graph.CreateLane(V(-6, 50), V(10, 50));
            FIPedeLane sidewalk = graph.CreateLane(V(10, 54), V(10, 90));
            FIPedeConnector corner = graph.CreateConnector(V(10, 50), V(11, 52), V(10, 54));
            corner.laneFrom = crossing;
            corner.laneTo = sidewalk;
            crossing.AddNextConnector(corner);
            sidewalk.AddPrevConnector(corner);
            corner.bezierHandle = Handle(corner);

            graph.Invalidate();
            graph.Validate();
            graph.Finalization(new FProgress());
        }

        /// <summary>
        /// Links a vehicle connector through the points from one lane to another.
        /// </summary>
        public static FIVehicleConnector Join(FIGraphData graph, FIVehicleLane from, FIVehicleLane to, params Vector3[] points)
        {
            FIVehicleConnector connector = graph.CreateVehicleConnector(points);
            connector.laneFrom = from;
            connector.laneTo = to;
            from.AddNextConnector(connector);
            to.AddPrevConnector(connector);
            connector.bezierHandle = Handle(connector);
            return connector;
        }

        static FBezier Handle(FIConnector connector)
        {
            FISpline s = connector.spline;
            return new FBezier(s.GetStart(), s.GetEnd(), s.GetStart() - s.GetStartForward(), s.GetEnd() - s.GetEndForward());
        }

        public static Vector3 V(float x, float z)
        {
            return new Vector3(x, 0, z);
        }

        /// <summary>
        /// A car at every vehicle entry and a walker at every pedestrian entry, facing its rotation.
        /// </summary>
        public void Spawn()
        {
            for (int i = 0; i < graph.vehicleEntryCount; i++)
            {
                FIEntry entry = graph.GetVehicleEntry(i);
                AddCar(entry.position, entry.forward * Vector3.forward);
            }
            for (int i = 0; i < graph.pedeEntryCount; i++)
            {
                FIEntry entry = graph.GetPedeEntry(i);
                AddWalker(entry.position, entry.forward * Vector3.forward);
            }
        }

        public Car AddCar(Vector3 position, Vector3 forward)
        {
            Car car = new Car(m_simulator, position, forward);
            m_cars.Add(car);
            m_simulator.AddTrafficVehicle(car, position);
            return car;
        }

        public Walker AddWalker(Vector3 position, Vector3 forward)
        {
            Walker walker = new Walker(m_simulator, position, forward);
            m_walkers.Add(walker);
            m_simulator.AddTrafficPede(walker, position);
            return walker;
        }

        /// <summary>
        /// One fixed step of the host.
        /// </summary>
        public void Step()
        {
            m_simulator.SendMessage("FixedUpdate");
            m_time += Time.deltaTime;
        }

        /// <summary>
        /// Runs fixed steps for the simulated seconds.
        /// </summary>
        public void Run(float seconds)
        {
            for (int i = Mathf.CeilToInt(seconds / Time.deltaTime); i > 0; i--)
                Step();
        }

        /// <summary>
        /// Destroys the components, as the engine does when the scene closes.
        /// </summary>
        public void Dispose()
        {
            UnityEngine.Object.Destroy(m_light);
            UnityEngine.Object.Destroy(m_simulator);
            UnityEngine.Object.Destroy(m_traffic);
        }
    }
}
