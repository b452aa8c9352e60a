/*
 * Drives Example.Scene over small baked maps and checks the simulator end to end. It covers
 * walkers following lanes and connectors, queuing and taking ladder poses, and cars speeding up,
 * signalling, turning, changing lanes and stopping for lights and walkers. It also covers the
 * neighbour queries, the traffic light's stage cycle and debug drawing. Every map goes through
 * NewScene, which invalidates, validates and bakes the graph before the scene opens, because
 * Validate alone does not rebuild stale maps. Agents marked isControl are moved by the test rather
 * than the simulator, which still tracks their state.
 */
using System;
using System.IO;
using DALLERO.Traffic;
using DALLERO.Traffic.AI;
using DALLERO.Traffic.Road;
using Example;
using UnityEngine;
using Xunit;
using static Example.Scene;

namespace Traffic.Tests
{
    /// <summary>
    /// The components joined as the example joins them, with its cars and walkers.
    /// </summary>
    public class SimulationTests
    {
        /// <summary>
        /// Builds and bakes a map, then opens the example's scene on it.
        /// </summary>
        static Scene NewScene(Action<FIGraphData> build)
        {
            // Build first, then Invalidate and Validate so the lookup maps include everything just
            // made, then Finalization to bake entries and near paths. The Scene opens last, on the
            // baked holder.
            FGraphDataHolder holder = ScriptableObject.CreateInstance<FGraphDataHolder>();
            build(holder.data);
            holder.data.Invalidate();
            holder.data.Validate();
            holder.data.Finalization(new FProgress());
            return new Scene(holder);
        }

        static Scene Walkway(out FIPedeLane first, out FIPedeLane second)
        {
            // The build delegate runs inside NewScene, and C# does not allow out parameters inside
            // a lambda. So the lanes are caught in locals and copied out afterwards; TurnRoad and
            // TwoLanes do the same.
            FIPedeLane a = null, b = null;
            Scene scene = NewScene(g =>
            {
                // Lane a is 10 long and b is 8 long, with a gap of 2 bridged by a connector bowed
                // out to x = 0.5. That makes about 20 of walking from (0, 0) to (0, 20).
                a = g.CreateLane(V(0, 0), V(0, 10));
                b = g.CreateLane(V(0, 12), V(0, 20));
                FIPedeConnector c = g.CreateConnector(V(0, 10), V(0.5f, 11), V(0, 12));
                c.laneFrom = a;
                c.laneTo = b;
                a.AddNextConnector(c);
                b.AddPrevConnector(c);
            });
            first = a;
            second = b;
            return scene;
        }

        [Fact]
        public void TrafficComponentValidatesItsMapWhenWokenAndEnabled()
        {
            // The object is inactive when the component is added, which holds back its wake-up.
            // Until activation the graph has not been validated, so the lane's ID is unknown.
            FGraphDataHolder holder = ScriptableObject.CreateInstance<FGraphDataHolder>();
            FIVehicleLane lane = holder.data.CreateVehicleLane(V(0, 0), V(0, 30));
            GameObject go = new GameObject("Traffic");
            go.SetActive(false);
            FTraffic traffic = go.AddComponent<FTraffic>();
            traffic.dataHolder = holder;
            Assert.Null(holder.data.GetObjectByID(lane.instanceID));
            go.SetActive(true);
            Assert.Same(lane, traffic.m_graph.GetObjectByID(lane.instanceID));

            // After a new lane and Invalidate, toggling the object off and on validates again, so
            // enabling also rebuilds the maps.
            FIPedeLane walk = holder.data.CreateLane(V(5, 0), V(5, 30));
            holder.data.Invalidate();
            go.SetActive(false);
            go.SetActive(true);
            Assert.Same(walk, traffic.m_graph.GetObjectByID(walk.instanceID));
            Assert.Equal(FTrafficPedeVersion.Pro, FTraffic.pedeVersion);
            Assert.Equal(FTrafficVehicleVersion.Pro, FTraffic.vehicleVersion);
            UnityEngine.Object.Destroy(traffic);
        }

        [Fact]
        public void WalkerFollowsLanesAndConnectorsToTheEndOfItsPath()
        {
            FIPedeLane a, b;
            using (Scene scene = Walkway(out a, out b))
            {
                // other is removed before any step. It must stay where it was put and must be
                // absent from walker's near list.
                Walker walker = scene.AddWalker(V(0, 0), Vector3.forward);
                Walker other = scene.AddWalker(V(0, 15), Vector3.forward);
                scene.simulator.RemoveTrafficPede(other);
                scene.simulator.AddTrafficPede(walker, V(0, 1));
                bool onConnector = false;
                // The loop is capped at 1000 steps. At every step the walker must be walking, and
                // at some step its road must be the connector.
                for (int i = 0; i < 1000 && !walker.ended; i++)
                {
                    scene.Step();
                    onConnector |= walker.state.road is FIPedeConnector;
                    Assert.Equal(PedeState.PedeAnimation.Walk, walker.state.ani);
                }
                Assert.True(onConnector);
                Assert.True(walker.ended);
                Assert.True(Vector3.Distance(walker.position, V(0, 20)) < 0.6f);
                // About 20 of path in 12 to 16 of scene time means a pace of roughly 1.25 to 1.7
                // per unit of time.
                Assert.InRange(scene.time, 12f, 16f);
                Assert.Equal(V(0, 15), other.position);
                Assert.Empty(scene.simulator.GetNearPedes(walker));
            }
        }

        [Fact]
        public void WalkerBehindAnotherOrOnItsSpotStandsIdle()
        {
            FIPedeLane a, b;
            using (Scene scene = Walkway(out a, out b))
            {
                // back starts 0.5 behind front, and same shares front's spot. After one step only
                // front walks, and back has not moved.
                Walker front = scene.AddWalker(V(0, 5), Vector3.forward);
                Walker back = scene.AddWalker(V(0, 4.5f), Vector3.forward);
                Walker same = scene.AddWalker(V(0, 5), Vector3.forward);
                scene.Step();
                Assert.True(front.walking);
                Assert.False(back.walking);
                Assert.False(same.walking);
                Assert.Equal(V(0, 4.5f), back.position);
                // Once front pulls ahead, back walks too, keeping a gap of at least 1.
                scene.Run(3);
                Assert.True(back.walking);
                Assert.True(Vector3.Distance(front.position, back.position) >= 1);
            }
        }

        [Theory]
        [InlineData(8f, PedeState.Ladder.UpLadder)]
        [InlineData(-8f, PedeState.Ladder.DownLadder)]
        [InlineData(1f, PedeState.Ladder.None)]
        public void WalkerOnASlopeTakesALadderPose(float rise, PedeState.Ladder expected)
        {
            // A lane 4 long that rises by rise. A rise of 8 is a slope of about 63 degrees and
            // gives the up pose, -8 gives the down pose, and 1, about 14 degrees, gives none.
            using (Scene scene = NewScene(g => g.CreateLane(V(0, 0), new Vector3(0, rise, 4))))
            {
                Walker walker = scene.AddWalker(V(0, 0), Vector3.forward);
                scene.Step();
                Assert.Equal(expected, walker.state.ladder);
            }
        }

        [Fact]
        public void ControlledWalkerFarFromItsPathIsSnappedToTheNearest()
        {
            FIPedeLane a, b;
            using (Scene scene = Walkway(out a, out b))
            {
                // isControl leaves the walker where the test puts it; the simulator only reassigns
                // its road.
                Walker walker = scene.AddWalker(V(0, 2), Vector3.forward);
                walker.isControl = true;
                scene.Step();
                Assert.Same(a, scene.simulator.GetPedeState(walker).road);
                // (2.5, 16) is 2.5 beside b and past a's end, so the road switches to b while the
                // position stays as set.
                walker.position = V(2.5f, 16);
                scene.Step();
                Assert.Same(b, scene.simulator.GetPedeState(walker).road);
                Assert.Equal(V(2.5f, 16), walker.position);
            }
        }

        [Fact]
        public void WalkersAtALaneEndPickEachNextConnector()
        {
            FIPedeConnector left = null, right = null;
            using (Scene scene = NewScene(g =>
            {
                FIPedeLane a = g.CreateLane(V(0, 0), V(0, 10));
                left = g.CreateConnector(V(0, 10), V(-5, 15));
                right = g.CreateConnector(V(0, 10), V(5, 15));
                a.AddNextConnector(left);
                a.AddNextConnector(right);
            }))
            {
                // Thirty walkers wait at the lane end, so both connectors show up among their
                // choices without resting on any single pick.
                for (int i = 0; i < 30; i++)
                    scene.AddWalker(V(0, 10), Vector3.forward);
                scene.Step();
                Assert.Contains(scene.walkers, w => scene.simulator.GetPedeState(w).road == left);
                Assert.Contains(scene.walkers, w => scene.simulator.GetPedeState(w).road == right);
            }
        }

        /// <summary>
        /// A straight lane of 80 with a right turn onto a dead-end lane.
        /// </summary>
        static Scene TurnRoad(out FIVehicleLane lane, out FIVehicleConnector turn)
        {
            FIVehicleLane a = null;
            FIVehicleConnector c = null;
            Scene scene = NewScene(g =>
            {
                // The connector runs from (0, 80) through (0, 84) and (4, 90) to the side lane's
                // start at (12, 92), turning from +z to +x.
                a = g.CreateVehicleLane(V(0, 0), V(0, 80));
                FIVehicleLane side = g.CreateVehicleLane(V(12, 92), V(60, 92));
                c = Scene.Join(g, a, side, V(0, 80), V(0, 84), V(4, 90), V(12, 92));
            });
            lane = a;
            turn = c;
            return scene;
        }

        [Fact]
        public void CarSpeedsUpSignalsSlowsTurnsAndLeavesAtTheDeadEnd()
        {
            FIVehicleLane lane;
            FIVehicleConnector turn;
            using (Scene scene = TurnRoad(out lane, out turn))
            {
                Car car = scene.AddCar(V(0, 1), Vector3.forward);
                float top = 0, atTurn = 0;
                bool signalled = false;
                // The connector speed table is swapped for {5, 12} and put back after the loop.
                float[] turnSpeeds = FSimulator.connectorMaxSpeed;
                FSimulator.connectorMaxSpeed = new float[] { 5, 12 };
                for (int i = 0; i < 3000 && !car.ended; i++)
                {
                    scene.Step();
                    // Speeds are multiplied by 3.6, the factor from metres per second to km/h,
                    // before they are compared.
                    top = Mathf.Max(top, car.speed * 3.6f);
                    // While the car is still on the straight, a right signal must appear at some
                    // step and the left one never. atTurn keeps the last speed before z reaches
                    // 80.
                    if (car.position.z < 80)
                    {
                        signalled |= car.state.rightSingle > 0;
                        Assert.Equal(0f, car.state.leftSingle);
                        atTurn = car.speed * 3.6f;
                    }
                    // At every step the car stays within 1.5 of the lane or the connector, unless
                    // it is already past x = 11 on the side lane.
                    Assert.True(lane.GetDistance(car.position) < 1.5f || turn.GetDistance(car.position) < 1.5f || car.position.x > 11);
                }
                FSimulator.connectorMaxSpeed = turnSpeeds;
                Assert.True(car.ended);
                // The car reaches a top speed of 40 to 46 km/h and enters the turn at 8 to 16
                // km/h. It ends near the side lane's end, facing +x within 10 degrees.
                Assert.InRange(top, 40f, 46f);
                Assert.InRange(atTurn, 8f, 16f);
                Assert.True(signalled);
                Assert.True(Vector3.Distance(car.position, V(60, 92)) < 1.5f);
                Assert.True(Vector3.Angle(car.forward, Vector3.right) < 10);
            }
        }

        [Fact]
        public void CarStopsBeforeARedConnectorAndGoesOnGreen()
        {
            FIVehicleLane lane;
            FIVehicleConnector turn;
            using (Scene scene = TurnRoad(out lane, out turn))
            {
                // Control makes the red state hold. The car from z = 40 must stop between 70 and
                // 80, before the connector at 80, and must finish after the light turns green.
                scene.light.isControl = true;
                scene.light.SetState(TrafficState.Red);
                Car car = scene.AddCar(V(0, 40), Vector3.forward);
                scene.Run(20);
                Assert.True(car.speed < 0.1f);
                Assert.InRange(car.position.z, 70f, 80f);
                scene.light.SetState(TrafficState.Green);
                scene.Run(20);
                Assert.True(car.ended);
            }
        }

        /// <summary>
        /// Two lanes side by side, the right one the left's laneRight, the left one turning onto a
        /// third past a light.
        /// </summary>
        static Scene TwoLanes(out FIVehicleLane left, out FIVehicleLane right)
        {
            FIVehicleLane a = null, b = null;
            Scene scene = NewScene(g =>
            {
                a = g.CreateVehicleLane(V(0, 0), V(0, 200));
                b = g.CreateVehicleLane(V(3.5f, 0), V(3.5f, 200));
                a.laneRight = b;
                b.laneLeft = a;
                Scene.Join(g, a, g.CreateVehicleLane(V(14, 220), V(60, 220)), V(0, 200), V(0, 210), V(6, 218), V(14, 220));
            });
            left = a;
            right = b;
            return scene;
        }

        [Fact]
        public void CarKeepsItsDistanceThenChangesToTheFreeLane()
        {
            FIVehicleLane left, right;
            using (Scene scene = TwoLanes(out left, out right))
            {
                // blocker is controlled, so it stays at z = 60 while car closes in from z = 30.
                Car blocker = scene.AddCar(V(0, 60), Vector3.forward);
                blocker.isControl = true;
                Car car = scene.AddCar(V(0, 30), Vector3.forward);
                scene.Run(2.5f);
                // car must keep behind, below 52, and stay on the left lane at x = 0.
                Assert.True(car.position.z < 52);
                Assert.Equal(0f, car.position.x, 2);
                scene.Run(2);
                // Next it signals right, with a value between 1 and 3.9, and is marked as changing
                // lanes. Six later the signal and the flag are off, and the car is on the right
                // lane past the blocker.
                Assert.InRange(car.state.rightSingle, 1f, 3.9f);
                Assert.True(scene.simulator.GetVehicleState(car).isTurnChannel);
                scene.Run(6);
                Assert.True(car.state.rightSingle <= 0);
                Assert.False(scene.simulator.GetVehicleState(car).isTurnChannel);
                Assert.True(right.GetDistance(car.position) < 0.5f);
                Assert.True(car.position.z > 70);
            }
        }

        [Fact]
        public void CarStopsForAWalkerAheadThenGoesOn()
        {
            FIVehicleLane lane = null;
            using (Scene scene = NewScene(g =>
            {
                lane = g.CreateVehicleLane(V(0, 0), V(0, 200));
                g.CreateLane(V(-6, 60), V(6, 60));
            }))
            {
                // The walker is controlled, so it stands on the crossing at z = 60 until removed.
                // The car must wait 5 to 15 short of it, then move on past 65 once the walker is
                // gone.
                Walker walker = scene.AddWalker(V(0, 60), Vector3.right);
                walker.isControl = true;
                Car car = scene.AddCar(V(0, 20), Vector3.forward);
                scene.Run(30);
                Assert.True(car.speed < 0.1f);
                Assert.InRange(car.position.z, 45f, 55f);
                scene.simulator.RemoveTrafficPede(walker);
                scene.Run(6);
                Assert.True(car.position.z > 65);
            }
        }

        [Fact]
        public void ControlledCarIsFlaggedAndSnappedToItsLane()
        {
            FIVehicleLane left, right;
            using (Scene scene = TwoLanes(out left, out right))
            {
                // Facing -z on lanes running +z, the controlled car is flagged as reversing.
                Car car = scene.AddCar(V(0, 50), -Vector3.forward);
                car.isControl = true;
                scene.Step();
                // state is the same object for the rest of the test, and later asserts read it
                // after each step, so the simulator updates it in place.
                VehicleState state = scene.simulator.GetVehicleState(car);
                Assert.True(state.isReverse);
                Assert.False(state.isTurnChannel);

                // At x = 3.2 the car is 0.3 from the right lane and 3.2 from the left. It counts
                // as changing lanes with a right signal of 4. behind, still on the left lane, then
                // has no car ahead of it.
                Car behind = scene.AddCar(V(0, 40), Vector3.forward);
                behind.isControl = true;
                car.forward = Vector3.forward;
                car.position = V(3.2f, 60);
                scene.Step();
                Assert.False(state.isReverse);
                Assert.True(state.isTurnChannel);
                Assert.Equal(4f, state.rightSingle);
                Assert.Null(scene.simulator.GetPrevVehicle(behind));
                // A fresh car on the right lane is on the same road as car.
                Assert.True(scene.simulator.isSameRoad(car, scene.AddCar(V(3.5f, 100), Vector3.forward)));

                // At x = 40, far from both lanes, the lane-change flag clears and the road stays
                // the right lane.
                car.position = V(40, 60);
                scene.Step();
                Assert.False(state.isTurnChannel);
                Assert.Same(right, state.road);

                Assert.False(state.isJayWalking);
                // (6, 218) lies on the connector leaving the left lane; there isJayWalking is set
                // and the connector becomes the road.
                car.position = V(6, 218);
                scene.Step();
                Assert.True(state.isJayWalking);
                Assert.Same(left.nextConnectors[0], state.road);
            }
        }

        [Fact]
        public void VehicleQueriesSeeTheCarsAroundAndAhead()
        {
            using (Scene scene = NewScene(g =>
            {
                // Lane a ends at 40 and b starts at 70, joined by a straight connector, so c2 at
                // 45 and c3 at 60 are on the connector.
                FIVehicleLane a = g.CreateVehicleLane(V(0, 0), V(0, 40));
                FIVehicleLane b = g.CreateVehicleLane(V(0, 70), V(0, 100));
                Scene.Join(g, a, b, V(0, 40), V(0, 55), V(0, 70));
            }))
            {
                // Every car is controlled so it holds its place, and gone is removed before the
                // step.
                Car c0 = scene.AddCar(V(0, 10), Vector3.forward);
                Car c1 = scene.AddCar(V(0, 30), Vector3.forward);
                Car c2 = scene.AddCar(V(0, 45), Vector3.forward);
                Car c3 = scene.AddCar(V(0, 60), Vector3.forward);
                Car gone = scene.AddCar(V(0, 90), Vector3.forward);
                foreach (Car car in scene.cars)
                    car.isControl = true;
                scene.simulator.RemoveTrafficVehicle(gone);
                scene.Step();
                FSimulator sim = scene.simulator;
                // GetPrevVehicle gives the car ahead, even across road boundaries, and
                // GetNextVehicle gives the car behind. c0, the rearmost, has none behind.
                Assert.Same(c1, sim.GetPrevVehicle(c0));
                Assert.Same(c2, sim.GetPrevVehicle(c1));
                Assert.Same(c3, sim.GetPrevVehicle(c2));
                Assert.Same(c0, sim.GetNextVehicle(c1));
                Assert.Null(sim.GetNextVehicle(c0));
                Assert.Equal(V(0, 30), sim.GetVehicleState(c1).position);
                Assert.Null(sim.GetVehicleState(gone));
                // The near list of c1 holds only c0, the other car on lane a. By distance 16 it
                // holds c2, 15 ahead on the connector.
                Assert.Equal(new FIVehicle[] { c0 }, sim.GetNearVehicles(c1));
                Assert.Empty(sim.GetNearVehicles(gone));
                Assert.Equal(new FIVehicle[] { c2 }, sim.GetNearVehiclesByDistance(c1, 16));
                Assert.True(sim.isSameRoad(c0, c1));
                Assert.False(sim.isSameRoad(c1, c2));
                Assert.False(sim.isSameRoad(c0, gone));
                // At (0, 50) c2 is 5 away, inside 6, so the entry is refused. (0, 90) is free
                // because gone was removed.
                Assert.False(sim.CanGameEntry(V(0, 50), 6));
                Assert.True(sim.CanGameEntry(V(0, 90), 6));
            }
        }

        /// <summary>
        /// A light with lamps, set as the inspector would set them.
        /// </summary>
        class LampLight : FTrafficLight
        {
            /// <summary>
            /// Assigns one lamp object per colour straight to the light's lamp arrays.
            /// </summary>
            public void SetLamps(GameObject red, GameObject yellow, GameObject green)
            {
                m_redLamps = new GameObject[] { red };
                m_yellowLamps = new GameObject[] { yellow };
                m_greenLamps = new GameObject[] { green };
            }
        }

        [Fact]
        public void LightCyclesItsStagesEachSimulatedSecondAndStopsItsConnectors()
        {
            FIVehicleLane lane;
            FIVehicleConnector turn;
            using (Scene scene = TurnRoad(out lane, out turn))
            {
                // The scene's own light is switched off so only this light drives the connector.
                // The lamps and the light's object start inactive, so the light wakes only after
                // its lamps and connector are set.
                scene.light.gameObject.SetActive(false);
                GameObject red = new GameObject("red"), yellow = new GameObject("yellow"), green = new GameObject("green");
                red.SetActive(false);
                yellow.SetActive(false);
                green.SetActive(false);
                GameObject go = new GameObject("Lamps");
                go.SetActive(false);
                LampLight light = go.AddComponent<LampLight>();
                light.SetLamps(red, yellow, green);
                // Adding the same connector twice keeps a single entry.
                light.AddConnector(turn);
                light.AddConnector(turn);
                Assert.Equal(1, light.length);
                // Activation ties the light to the scene's simulator and marks the connector as
                // having a light.
                go.SetActive(true);
                Assert.Same(scene.simulator, light.simulator);
                Assert.True(turn.trafficLight);
                light.Refresh();

                System.Collections.Generic.List<TrafficState> stages = new System.Collections.Generic.List<TrafficState>();
                System.Collections.Generic.List<int> steps = new System.Collections.Generic.List<int>();
                // Records each stage change and how many steps each stage lasted. trafficSelect
                // must be set in every stage except Green. After the first change, the red lamp
                // must be on only in Red and the green lamp only in Green.
                for (int i = 0; i < 50 * 50; i++)
                {
                    scene.Step();
                    if (stages.Count == 0 || stages[stages.Count - 1] != light.activeStageType)
                    {
                        stages.Add(light.activeStageType);
                        steps.Add(0);
                    }
                    steps[steps.Count - 1]++;
                    Assert.Equal(light.activeStageType != TrafficState.Green, turn.trafficSelect);
                    if (stages.Count > 1)
                    {
                        Assert.Equal(light.activeStageType == TrafficState.Red, red.activeSelf);
                        Assert.Equal(light.activeStageType == TrafficState.Green, green.activeSelf);
                    }
                }
                Assert.Equal(new[] { TrafficState.RedToGreenYellow, TrafficState.Green, TrafficState.GreenToRedYellow, TrafficState.Red, TrafficState.RedToGreenYellow, TrafficState.Green }, stages);
                // The first recorded stage may be partial, so durations come from stages 1 to 4.
                // Steps times Time.deltaTime, rounded, give 20 for green, 3 for yellow, 20 for red
                // and 3 for yellow.
                Assert.Equal(new[] { 20, 3, 20, 3 }, steps.GetRange(1, 4).ConvertAll(n => (int)Math.Round(n * Time.deltaTime)));

                // Done twice: hold red under control, then release. Within 1250 steps the stage
                // must move on from the held one and pass through more than one type.
                for (int round = 0; round < 2; round++)
                {
                    light.isControl = true;
                    light.SetState(TrafficState.Red);
                    scene.Run(2);
                    Assert.Equal(TrafficState.Red, light.activeStageType);
                    Assert.True(turn.trafficSelect);
                    light.isControl = false;
                    Stage held = light.activeStage;
                    System.Collections.Generic.HashSet<TrafficState> cycled = new System.Collections.Generic.HashSet<TrafficState>();
                    for (int i = 0; i < 50 * 25; i++)
                    {
                        scene.Step();
                        cycled.Add(light.activeStageType);
                        Assert.Equal(light.activeStageType != TrafficState.Green, turn.trafficSelect);
                    }
                    Assert.NotSame(held, light.activeStage);
                    Assert.True(cycled.Count > 1);
                }

                light.isControl = true;
                light.SetState(TrafficState.Red);
                scene.Run(2);
                Assert.Equal(TrafficState.Red, light.activeStageType);
                Assert.True(turn.trafficSelect);

                // Deactivating the light releases the connector and stops its cycle; it stays red
                // even with control off.
                go.SetActive(false);
                Assert.False(turn.trafficSelect);
                light.isControl = false;
                scene.Run(2);
                Assert.Equal(TrafficState.Red, light.activeStageType);

                // Connector list handling: remove, contains, add and clear.
                light.RemoveConnector(turn);
                Assert.False(light.ContainsConnector(turn));
                light.AddConnector(turn);
                light.ClearConnector();
                Assert.Equal(0, light.length);
                UnityEngine.Object.Destroy(light);
            }
        }

        [Fact]
        public void DebugDrawingRunsOverTheAgentsOnlyWhenSwitchedOn()
        {
            using (Scene scene = NewScene(g =>
            {
                g.CreateVehicleLane(V(0, 0), V(0, 80));
                g.CreateLane(V(-5, 20), V(5, 20));
            }))
            {
                scene.AddCar(V(0, 10), Vector3.forward);
                scene.AddWalker(V(0, 20), Vector3.forward);
                scene.Step();
                // OnDrawGizmos is sent directly. With DebugSwitch off it leaves Gizmos.color as
                // set; with it on it leaves the colour blue, showing that drawing ran.
                Gizmos.color = Color.red;
                scene.simulator.SendMessage("OnDrawGizmos");
                Assert.Equal(Color.red, Gizmos.color);
                scene.simulator.DebugSwitch = true;
                scene.simulator.SendMessage("OnDrawGizmos");
                Assert.Equal(Color.blue, Gizmos.color);
            }
        }

        [Fact]
        public void PedestrianQueriesSeeTheWalkersAroundAndAhead()
        {
            FIPedeLane a, b;
            using (Scene scene = Walkway(out a, out b))
            {
                // back, middle and front stand 3 apart on lane a, and far stands on b. All are
                // controlled, so they hold still.
                Walker back = scene.AddWalker(V(0, 2), Vector3.forward);
                Walker middle = scene.AddWalker(V(0, 5), Vector3.forward);
                Walker front = scene.AddWalker(V(0, 8), Vector3.forward);
                Walker far = scene.AddWalker(V(0, 18), Vector3.forward);
                foreach (Walker w in scene.walkers)
                    w.isControl = true;
                scene.Step();
                FSimulator sim = scene.simulator;
                // Prev is the walker ahead and next the one behind; front has none ahead and back
                // none behind.
                Assert.Same(front, sim.GetPrevPede(middle));
                Assert.Same(back, sim.GetNextPede(middle));
                Assert.Null(sim.GetPrevPede(front));
                Assert.Null(sim.GetNextPede(back));
                Assert.Equal(V(0, 5), sim.GetPedeState(middle).position);
                // The near list of middle holds all three others in the order shown. By distance
                // 3.5 it holds only back and front, each 3 away, and by 2 it holds none.
                Assert.Equal(new FIPede[] { back, front, far }, sim.GetNearPedes(middle));
                Assert.Equal(new FIPede[] { back, front }, sim.GetNearPedesByDistance(middle, 3.5f));
                Assert.Empty(sim.GetNearPedesByDistance(middle, 2));
                Assert.True(sim.isSameRoad(back, front));
                Assert.False(sim.isSameRoad(back, far));

                // Removing a walker drops its state, and it no longer shares a road with anyone.
                sim.RemoveTrafficPede(front);
                Assert.Null(sim.GetPedeState(front));
                Assert.False(sim.isSameRoad(back, front));
            }
        }
    }
}
