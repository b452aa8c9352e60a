/*
 * Runs the traffic code in a console loop. It loads the map from the XML file named on the command
 * line, or builds the small map and saves it to that path when the file is missing, then spawns
 * the agents and steps the scene for the given seconds. After each step it checks every car and
 * walker against per-agent flags, so each event (a car's first turn, a walker reaching a
 * pedestrian connector, an agent leaving) prints only once. A status line prints about every
 * simulated second, and at the end it lists the agents still running.
 */
using System;
using System.Globalization;
using System.IO;
using DALLERO.Traffic;
using DALLERO.Traffic.Road;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The start: plays the engine's and the game's part around the traffic code.
    /// Arguments: [seconds] [map.xml], 60 seconds by default.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The invariant culture makes "1.5" parse the same on any machine; an argument that is
            // not a number throws.
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 60f;
            string map = args.Length > 1 ? args[1] : null;

            FGraphDataHolder holder = ScriptableObject.CreateInstance<FGraphDataHolder>();
            if (map != null && File.Exists(map))
            {
                holder.data.LoadXml(map, new FProgress());
                Console.WriteLine("Loaded " + map);
            }
            else
            {
                Scene.BuildMap(holder.data);
                // A path was given but no file exists there, so the built map is written to it and
                // the next run loads it.
                if (map != null)
                {
                    holder.data.SaveXml(map, new FProgress());
                    Console.WriteLine("Saved the built map to " + map);
                }
            }

            using (Scene scene = new Scene(holder))
            {
                scene.Spawn();
                Console.WriteLine(string.Format("{0} cars and {1} walkers on {2} vehicle and {3} pedestrian lanes", scene.cars.Count, scene.walkers.Count, holder.data.vehicleLaneCount, holder.data.pedeLaneCount));
                // Each car's forward at spawn time is kept as the reference that later turns are
                // measured from.
                Vector3[] heading = new Vector3[scene.cars.Count];
                bool[] turned = new bool[scene.cars.Count];
                // One array serves both kinds of agent: cars use slots 0 up to the car count, and
                // walker i uses slot car count plus i.
                bool[] gone = new bool[scene.cars.Count + scene.walkers.Count];
                bool[] crossed = new bool[scene.walkers.Count];
                for (int i = 0; i < heading.Length; i++)
                    heading[i] = scene.cars[i].forward;

                // With 60 s and 0.02 s steps this gives 3000 steps, and perSecond is 50.
                int steps = Mathf.CeilToInt(seconds / Time.deltaTime);
                int perSecond = Mathf.CeilToInt(1f / Time.deltaTime);
                for (int step = 1; step <= steps; step++)
                {
                    scene.Step();
                    for (int i = 0; i < scene.cars.Count; i++)
                    {
                        Car car = scene.cars[i];
                        // Vector3.Angle is unsigned, so the side of the turn is taken from the
                        // cross product below.
                        if (!turned[i] && !car.ended && Vector3.Angle(heading[i], car.forward) > 60f)
                        {
                            turned[i] = true;
                            // The sign of the cross product's y picks the side. For example,
                            // heading (0,0,1) and forward (1,0,0) give y = 1, reported as right.
                            Console.WriteLine(string.Format("  car {0} turned {1} at {2}", i, Vector3.Cross(heading[i], car.forward).y > 0 ? "right" : "left", car.position));
                        }
                        if (car.ended && !gone[i])
                        {
                            gone[i] = true;
                            Console.WriteLine(string.Format("  car {0} left at the dead end at {1}", i, car.position));
                        }
                    }
                    for (int i = 0; i < scene.walkers.Count; i++)
                    {
                        Walker walker = scene.walkers[i];
                        // This fires the first step the simulator places the walker on a
                        // pedestrian connector.
                        if (walker.state.road is FIPedeConnector && !crossed[i])
                        {
                            crossed[i] = true;
                            Console.WriteLine(string.Format("  walker {0} crossed to the corner at {1}", i, walker.position));
                        }
                        if (walker.ended && !gone[heading.Length + i])
                        {
                            gone[heading.Length + i] = true;
                            Console.WriteLine(string.Format("  walker {0} left at the end of its path at {1}", i, walker.position));
                        }
                    }
                    // This prints once every perSecond steps, which is one simulated second at the
                    // fixed step.
                    if (step % perSecond == 0)
                        Console.WriteLine(Status(scene));
                }

                // scene.time adds deltaTime on each step, so it can pass the requested seconds by
                // up to one step because the step count is rounded up.
                Console.WriteLine("Left after " + scene.time.ToString("F0", CultureInfo.InvariantCulture) + " s:");
                for (int i = 0; i < scene.cars.Count; i++)
                {
                    if (!scene.cars[i].ended)
                        Console.WriteLine(string.Format("  car {0} at {1}, {2:F1} km/h", i, scene.cars[i].position, scene.cars[i].speed * 3.6f));
                }
                for (int i = 0; i < scene.walkers.Count; i++)
                {
                    if (!scene.walkers[i].ended)
                        Console.WriteLine(string.Format("  walker {0} at {1}, {2}", i, scene.walkers[i].position, scene.walkers[i].state.ani));
                }
            }
        }

        /// <summary>
        /// The time, the light's stage, the agents still running and the cars waiting at the light.
        /// </summary>
        static string Status(Scene scene)
        {
            // A running car counts as waiting when it is slower than 0.5 m/s and within 12 m of
            // the start of a light-controlled connector whose trafficSelect is set.
            int cars = 0, waiting = 0, walkers = 0;
            foreach (Car car in scene.cars)
            {
                if (car.ended)
                    continue;
                cars++;
                for (int i = 0; i < scene.graph.vehicleConnectorCount; i++)
                {
                    FIVehicleConnector connector = scene.graph.GetVehicleConnector(i);
                    if (scene.light.ContainsConnector(connector) && connector.trafficSelect && car.speed < 0.5f && Vector3.Distance(car.position, connector.spline.GetStart()) < 12f)
                    {
                        waiting++;
                        // The break stops a car from being counted more than once when it is near
                        // several such connectors.
                        break;
                    }
                }
            }
            foreach (Walker walker in scene.walkers)
            {
                if (!walker.ended)
                    walkers++;
            }
            // The alignment widths keep the columns lined up from one line to the next.
            return string.Format(CultureInfo.InvariantCulture, "t={0,3:F0}s light {1,-16} cars {2,2} (waiting at red {3}), walkers {4,2}", scene.time, scene.light.activeStageType, cars, waiting, walkers);
        }
    }
}
