/*
 * Drives one simulated car along a graph of lanes and connectors, choosing its own steering,
 * throttle and brake, or only tracking its path while simulateState.isControl is set. Each frame
 * Update finds the nearest point on the current path and moves on to the next road at the path's
 * last game point. It also posts AIStagnation claims on the car's own path and on nearby paths it
 * may cross. LateUpdate reads those claims back: it steers toward a look-ahead point, sets a
 * target speed from road and turn type, starts lane changes, and lowers throttle or raises brake
 * for held connectors, claims ahead, pedestrians and cars. Both share the route state m_road,
 * m_nextRoad and simulateIndex, while frontVehicle links cars so that two blocking each other can
 * settle which one moves.
 */
using System.Collections.Generic;
using UnityEngine;


using DALLERO.Traffic.AI;
using DALLERO.Traffic.Road;
using Plane = UnityEngine.Plane;

namespace DALLERO.Traffic
{
    sealed internal class FSimulateVehicle : FSimulate
    {
        /// <summary>
        /// The road to enter after the current one: a connector's laneTo, or a connector taken from
        /// a lane's nextConnectors. It is null for a lane with no exits, and LateUpdate then ends
        /// the route once the last game point is reached.
        /// </summary>
        private FIRoadObject m_nextRoad;

        /// <summary>
        /// Typed view of simulateAI; the as cast yields null if the AI held is not an FIVehicle.
        /// </summary>
        public FIVehicle simulateVehicle
        {
            get { return simulateAI as FIVehicle; }
            set { simulateAI = value; }
        }

        /// <summary>
        /// Typed view of simulateState; the constructor stores a VehicleState here so that Update
        /// and LateUpdate can use vehicle fields such as steer, brake and the turn signals.
        /// </summary>
        public VehicleState simulateVehicleState
        {
            get { return simulateState as VehicleState; }
            set { simulateState = value; }
        }

        /// <summary>
        /// Replaces the base state with a VehicleState right after the base constructor runs, so
        /// simulateVehicleState returns that object from the start.
        /// </summary>
        public FSimulateVehicle(FIGraphData graph)
            : base(graph)
        {
            simulateVehicleState = new VehicleState();
        }

        /// <summary>
        /// Snaps to the nearest vehicle path and rebuilds the route from there. A connector
        /// continues to its laneTo, while a lane takes a random entry of nextConnectors, and
        /// m_nextRoad stays null for a lane with none. The controlled branch of Update calls this
        /// when the car strays too far from its path.
        /// </summary>
        public override void ResetPosition(Vector3 position)
        {
            base.ResetPosition(position);

            m_road = graphData.GetNearestVehiclePath(position);
            simulateState.road = m_road;
            m_nextRoad = null;
            if (road is FIVehicleConnector)
            {
                m_nextRoad = (road as FIVehicleConnector).laneTo;
            }
            if (road is FIVehicleLane)
            {
                FIVehicleLane lane = road as FIVehicleLane;
                if (lane.nextConnectors.Length > 0)
                {
                    // Random.Range with int arguments excludes the upper bound, so the index
                    // always falls inside nextConnectors.
                    int index = Random.Range(0, lane.nextConnectors.Length);
                    m_nextRoad = lane.nextConnectors[index];
                }

            }
        }

        public override void ResetSimulate(FIAI ai)
        {
            base.ResetSimulate(ai);
        }

      
        /// <summary>
        /// Set in LateUpdate to the owner of the next claim when that owner is a car, and cleared
        /// in the AI branch of Update. Other cars test whether its frontVehicle points back at them
        /// to detect two cars blocking each other.
        /// </summary>
        public FSimulateVehicle frontVehicle = null;

        /// <summary>
        /// Countdown in seconds between lane-change attempts. LateUpdate lowers it by the frame
        /// time while a claim lies ahead and the car is more than 10 from the lane end, and sets it
        /// back to 3 when it runs out.
        /// </summary>
        private float turnChannelTime = 3;

        /// <summary>
        /// Target speed for the current road. On a connector it blends the next lane's maxSpeed
        /// minus 5 toward a turn-dependent speed, weighted by the sine of the angle between the
        /// car's heading and the connector's end heading. On a lane it blends toward the speed of
        /// the coming connector as the lane end nears. Any other road gives 0.
        /// </summary>
        private float CalcSpeedByRoad()
        {
            if (m_road is FIVehicleConnector)
            {
                FIVehicleConnector connector = m_road as FIVehicleConnector;
                FIVehicleLane lane = m_nextRoad as FIVehicleLane;
                float angle = Vector3.Angle(simulateVehicleState.forward, connector.spline.GetEndForward());   //转弯角度 0~180 

                float discount = Mathf.Sin(angle * Mathf.PI / 180);     //弧长比

                float needSpeed = lane.maxSpeed - 5;

                // Back turns take entry 0 and left or right turns take entry 1 of
                // FSimulator.m_connectorMaxSpeed; each turn value matches only one of these
                // checks.
                if (connector.turn == TurnForward.leftBack || connector.turn == TurnForward.rightBack)
                    needSpeed = FSimulator.m_connectorMaxSpeed[0];
                if (connector.turn == TurnForward.leftTurn || connector.turn == TurnForward.rightTurn)
                    needSpeed = FSimulator.m_connectorMaxSpeed[1];
                if (connector.turn == TurnForward.none)
                {
                    // A straight connector slows by the cosine of its own angle: with maxSpeed 50
                    // and an angle of 60 this gives 45 × 0.5 = 22.5.
                    needSpeed = (lane.maxSpeed - 5) * Mathf.Cos(connector.angle * Mathf.PI / 180);
                }

                // The sine weight is 0 when the car already heads along the connector's end and 1
                // at a right angle. A heading 30 degrees off gives 0.5, so the example above
                // yields Lerp(45, 22.5, 0.5) = 33.75.
                return Mathf.Lerp(lane.maxSpeed - 5, needSpeed, discount);
            }
            else
                if (m_road is FIVehicleLane)
                {
                    FIVehicleLane lane = m_road as FIVehicleLane;
                    // With no next road, the lane's own limit minus 5 applies along its whole
                    // length.
                    if (m_nextRoad == null) return lane.maxSpeed - 5;

                    // m_nextRoad is read as a connector here, because a lane's next road is chosen
                    // from its nextConnectors.
                    FIVehicleConnector connector = m_nextRoad as FIVehicleConnector;
                    // start is the slowing window, 10 more than maxSpeed in value; end is the
                    // straight-line distance left to the lane end.
                    float start = lane.maxSpeed + 10;
                    float end = Vector3.Distance(simulateVehicleState.position, lane.spline.GetEnd());
                    float needSpeed = lane.maxSpeed - 5;
                    if (connector.turn == TurnForward.leftBack || connector.turn == TurnForward.rightBack)
                        needSpeed = FSimulator.m_connectorMaxSpeed[0];
                    if (connector.turn == TurnForward.leftTurn || connector.turn == TurnForward.rightTurn)
                        needSpeed = FSimulator.m_connectorMaxSpeed[1];
                    // A connector with a traffic light caps the approach at 40, and trafficSelect
                    // drops the target to 0 so the car slows to a stop before it.
                    if (connector.trafficLight)
                    {
                        needSpeed = Mathf.Min(needSpeed, 40);
                        if (connector.trafficSelect) needSpeed = 0;
                    }
                    // The weight is the distance left over the window, clamped to 0..1. With
                    // maxSpeed 50, 30 left of a 60 window gives 0.5, so a stop target yields
                    // Lerp(0, 45, 0.5) = 22.5, and anything farther than 60 keeps the full 45.
                    return Mathf.Lerp(needSpeed, lane.maxSpeed - 5, Mathf.Clamp01(end / start));
                }
                else
                    return 0;
        }

        /// <summary>
        /// Steering look-ahead that grows with speed: a car of length 4 at speed 30 looks 4 + 1 + 2
        /// = 7 ahead.
        /// </summary>
        private float CalcSteerDistance(float speed, float wheelDistance)
        {

            return wheelDistance + 1f + speed / 30f * 2f;
        }

        /// <summary>
        /// Walks the game points from simulateIndex, summing segment lengths until the look-ahead
        /// distance is passed, and steers toward that point with that segment's forward. If the
        /// current path runs out first and a next road exists, the walk continues into it from its
        /// first point with the sum kept. If neither walk passes the distance, the target stays at
        /// the current path's end and end heading.
        /// </summary>
        private float CalcSteer()
        {
            FIPathLine path = road as FIPathLine;
            Vector3 forward = path.spline.GetEndForward();
            Vector3 position = path.spline.GetEnd();
            float distance = CalcSteerDistance(simulateVehicleState.speed, simulateVehicleState.length);
            float length = 0;
            for (int i = simulateIndex; i < path.spline.pointCountGame - 1; i++)
            {
                length += Vector3.Distance(path.spline.GetGamePoint(i), path.spline.GetGamePoint(i + 1));
                if (length > distance)
                {
                    forward = path.spline.GetForward(i);
                    position = path.spline.GetGamePoint(i);
                    break;
                }
            }

            if (m_nextRoad != null && length < distance)
            {
                path = m_nextRoad as FIPathLine;
                for (int i = 0; i < path.spline.pointCountGame - 1; i++)
                {
                    length += Vector3.Distance(path.spline.GetGamePoint(i), path.spline.GetGamePoint(i + 1));
                    if (length > distance)
                    {
                        forward = path.spline.GetForward(i);
                        position = path.spline.GetGamePoint(i);
                        break;
                    }
                }
            }

            return CalcSteer(simulateVehicleState.position,
                simulateVehicleState.forward,
                position,
                forward,
                simulateVehicleState.length);
        }

        /// <summary>
        /// Turns the offset between the car and a target pose into a steer value in -1..1. Both
        /// poses are pushed wheelDistance along their headings; if those points are under 0.1
        /// apart, only the heading difference counts. Otherwise the car aims at a point 5 past the
        /// target along its heading. The flat yaw difference is mapped to -180..180, divided by 35
        /// and negated, so 17.5 degrees gives -0.5 and 35 or more saturates at -1.
        /// </summary>
        private float CalcSteer(Vector3 formPosition, Vector3 from, Vector3 toPosition, Vector3 to, float wheelDistance)
        {
            float len = Vector3.Distance(formPosition + from * wheelDistance, toPosition + to * wheelDistance);

            if (len < 0.1f)
            {
                from.y = 0;
                to.y = 0;
                Quaternion q = Quaternion.FromToRotation(from, to);
                float offect = q.eulerAngles.y < 180 ? q.eulerAngles.y : q.eulerAngles.y - 360;
                return -Mathf.Clamp(offect / 35, -1, 1);
            }
            else
            {
                from.y = 0;
                to = (toPosition + to.normalized * 5) - formPosition;
                to.y = 0;
                Quaternion q = Quaternion.FromToRotation(from, to);
                float offect = q.eulerAngles.y < 180 ? q.eulerAngles.y : q.eulerAngles.y - 360;
                return -Mathf.Clamp(offect / 35, -1, 1);
            }
        }

        /// <summary>
        /// Normal brake. A zero target always gives full brake 1, and a target at or above the
        /// speed gives 0. Otherwise it is 0.1 plus up to 0.3 over a 3-unit excess: speed 20 toward
        /// 18 gives 0.1 + 0.3 × 2/3 = 0.3, with 0.4 as the most.
        /// </summary>
        private float CalcBrake(float speed, float needspeed)
        {
            if (needspeed == 0) return 1f;
            if (speed <= needspeed) return 0;
            return Mathf.Clamp01((speed - needspeed) / 3) * 0.3f + 0.1f;
        }

        /// <summary>
        /// Harder ramp used for pedestrians and mutual blocking. A zero target gives 1; otherwise
        /// the brake rises to 0.8 at an excess of 2, so a car one unit too fast gets 0.4.
        /// </summary>
        private float CalcEmergencyExBrake(float speed, float needspeed)
        {
            if (needspeed == 0) return 1f;
            if (speed <= needspeed) return 0;
            return Mathf.Clamp01((speed - needspeed) / 2) * 0.8f;
        }


        /// <summary>
        /// Slower ramp that reaches 0.7 at an excess of 10, so 5 too fast gives 0.35. Most callers
        /// pass a target of 0, which returns full brake 1 at any speed.
        /// </summary>
        private float CalcEmergencyBrake(float speed, float needspeed)
        {
            if (needspeed == 0) return 1f;
            if (speed <= needspeed) return 0;
            return Mathf.Clamp01((speed - needspeed) / 10) * 0.7f;
        }

        /// <summary>
        /// Throttle equals the shortfall, clamped to 1: speed 24.5 toward 25 gives 0.5. A target of
        /// 0 gives 0 for any non-negative speed, so taking the min with it cuts throttle.
        /// </summary>
        private float CalcAccel(float speed, float needspeed)
        {
            if (speed >= needspeed) return 0;
            return Mathf.Clamp01(needspeed - speed);
        }

        /// <summary>
        /// Per-frame path tracking and claim posting, skipped entirely while road is null. The AI
        /// branch advances along the route and claims space. The isControl branch works out from
        /// the car's position which lane it is on, detects lane changes and snaps back to the
        /// nearest path when the car strays off.
        /// </summary>
        public override void Update()
        {
            if (road == null) return;

            base.Update();
            // isReverse and isJayWalking are cleared every frame and set again only in the
            // controlled branch.
            simulateVehicleState.isReverse = false;
            simulateVehicleState.isJayWalking = false;
            if (!simulateState.isControl)
            {
                FIPathLine path = road as FIPathLine;

                pathDistance = float.PositiveInfinity;
                int index = 0;
                // Speed squared over 20, a speed-dependent reach: 5 at speed 10.
                float lenght = simulateState.velocity.magnitude * simulateState.velocity.magnitude / 20;

                frontIntersection = Vector3.zero;

                // GetNearst returns the nearest point on the path and gives its distance and
                // game-point index through out parameters; the start value of pathDistance is
                // overwritten.
                pathPosition = path.GetNearst(simulateState.position, out pathDistance, out index);

                simulateIndex = index;

                // Reaching the last game point moves the car onto m_nextRoad at index 0 and picks
                // the road after it, the same way ResetPosition does. Without a next road the car
                // stays on that point, and LateUpdate then ends the route.
                if (index == path.spline.pointCountGame - 1)
                {
                    if (m_nextRoad != null)
                    {
                        m_road = m_nextRoad;
                        simulateIndex = 0;

                        if (m_road is FIVehicleConnector)
                        {
                            FIVehicleConnector b = m_road as FIVehicleConnector;
                            m_nextRoad = b.laneTo;
                        }
                        if (m_road is FIVehicleLane)
                        {
                            FIVehicleLane b = m_road as FIVehicleLane;
                            if (b.nextConnectors.Length > 0)
                            {
                                int next = Random.Range(0, b.nextConnectors.Length);
                                m_nextRoad = b.nextConnectors[next];
                            }                               
                            else
                                m_nextRoad = null;

                            // Entering a lane clears the turn signals that LateUpdate set near the
                            // end of the previous lane.
                            simulateVehicleState.leftSingle = 0;
                            simulateVehicleState.rightSingle = 0;
                        }
                    }
                }
                // road is read again so that the claim goes on the path the car holds after any
                // switch above.
                path = road as FIPathLine;
                // Claims the car's own index on its path. LateUpdate finds this claim through
                // FindStagnation, and finds the claim after it through GetPrevStagnation.
                AIStagnation ownStagnation = new AIStagnation(road, simulateIndex, this, simulateVehicleState.position, pathPosition, pathDistance);
                path.AddStagnation(ownStagnation);

                 
                // Claims room on neighbouring paths the car may reach, as well as its own.
                FIPathLine[] nears = path.nearPath;
                for (int i = 0; i < nears.Length; i++)
                {
                    FIPathLine p = nears[i];
                    float d = float.PositiveInfinity;
                    int id = 0;
                    Vector3 pos = p.GetNearst(simulateVehicleState.position, out d, out id);

                    // Local direction of the neighbour at the nearest point, falling back to its
                    // end heading at the last point.
                    Vector3 forward = p.spline.GetEndForward();

                    if (id + 1 < p.spline.pointCountGame)
                    {
                        Vector3[] points = p.spline.GetGamePoints();
                        forward = points[id + 1] - points[id];
                    }

                    float angle = Vector3.Angle(forward, simulateVehicleState.forward);

                    float genH = lenght * 3 + 2 * simulateVehicleState.length;
                    float width = 2.5f;
                    // The reach is genH scaled by the sine of the angle between the paths, plus
                    // the 2.5 width scaled by its cosine. A parallel path is claimed only within
                    // 2.5 and a crossing one within genH, which at speed 10 and length 4 is 15 + 8
                    // = 23.
                    if (d < genH * Mathf.Sin(angle * Mathf.PI / 180) + Mathf.Abs(width * Mathf.Cos(angle * Mathf.PI / 180)))
                    {
                        // A nearest point at index 0 is never claimed.
                        if (id == 0) continue;
                        // The plane's normal is the car's heading, so GetSide is true for points
                        // ahead. Points behind are claimed only within |2 cos angle| plus twice
                        // the length.
                        Plane plan = new Plane(simulateVehicleState.forward, simulateVehicleState.position);
                        if (plan.GetSide(pos) || d < Mathf.Abs(2 * Mathf.Sin((angle + 90) * Mathf.PI / 180)) + simulateVehicleState.length * 2)
                        {
                            AIStagnation stagnation = new AIStagnation(p, id, this, simulateVehicleState.position, pos, d);
                            p.AddStagnation(stagnation);
                        }
                    }
                }
                // During a lane change the car also blocks the lane it came from: a left move
                // claims laneRight and a right move claims laneLeft, within its length plus 2. The
                // signal counters run down in seconds, and the change ends when both have run out.
                if (path is FIVehicleLane && simulateVehicleState.isTurnChannel)
                {
                    if (simulateVehicleState.leftSingle > 0)
                        simulateVehicleState.leftSingle -= Time.deltaTime;
                    if (simulateVehicleState.rightSingle > 0)
                        simulateVehicleState.rightSingle -= Time.deltaTime;

                    if (simulateVehicleState.leftSingle <= 0 && simulateVehicleState.rightSingle <= 0)
                        simulateVehicleState.isTurnChannel = false;

                    FIVehicleLane lane = path as FIVehicleLane;
                    if (simulateVehicleState.leftSingle > 0 && lane.laneRight != null)
                    {
                        float d = 0;
                        int id = 0;
                        Vector3 pt = lane.laneRight.GetNearst(simulateVehicleState.position, out d, out id);
                        if (d < simulateVehicleState.length + 2)
                        {
                            AIStagnation stagnation = new AIStagnation(lane.laneRight, id, this, simulateVehicleState.position, pt, d);
                            lane.laneRight.AddStagnation(stagnation);
                        }
                    }
                    if (simulateVehicleState.rightSingle > 0 && lane.laneLeft != null)
                    {
                        float d = 0;
                        int id = 0;
                        Vector3 pt = lane.laneLeft.GetNearst(simulateVehicleState.position, out d, out id);
                        if (d < simulateVehicleState.length + 2)
                        {
                            AIStagnation stagnation = new AIStagnation(lane.laneLeft, id, this, simulateVehicleState.position, pt, d);
                            lane.laneLeft.AddStagnation(stagnation);
                        }
                    }
                }

                // Cleared here and assigned again in LateUpdate only when a car's claim is found
                // next on the path.
                frontVehicle = null;
            }          
            else
            {
                // In the controlled branch the car's position decides the road, so the route
                // follows where the car is driven.
                FIPathLine path = road as FIPathLine;

                pathPosition = path.GetNearst(simulateState.position, out pathDistance, out simulateIndex);

                // Lane-change state is rebuilt from position every frame, so the signals stay on
                // only while the car sits between lanes.
                simulateVehicleState.isTurnChannel = false;
                simulateVehicleState.leftSingle = 0;
                simulateVehicleState.rightSingle = 0;
                if (path is FIVehicleLane)
                {
                    FIVehicleLane lane = path as FIVehicleLane;
                    // More than sqrt((2W/3)² + 1) off centre, about 2.54 for width 3.5, the
                    // neighbour lanes are checked. A neighbour within sqrt((W/3)² + 1), about
                    // 1.54, becomes the road. If both neighbours are that close the right lane
                    // wins, because it is assigned second.
                    if (pathDistance > Mathf.Sqrt(lane.Width * 2.0f / 3 * lane.Width * 2.0f / 3 + 1))
                    {
                        float lD = float.MaxValue;
                        if (lane.laneLeft != null)
                        {
                            lD = lane.laneLeft.GetDistance(simulateState.position);
                        }
                        float rD = float.MaxValue;
                        if (lane.laneRight != null)
                        {
                            rD = lane.laneRight.GetDistance(simulateState.position);
                        }
                        float width = Mathf.Sqrt(lane.Width / 3.0f * lane.Width / 3.0f + 1);
                        if (lD < width)
                        {
                            simulateVehicleState.isTurnChannel = true;
                            simulateVehicleState.leftSingle = 4;
                            m_road = lane.laneLeft;
                        }
                        if (rD < width)
                        {
                            simulateVehicleState.isTurnChannel = true;
                            simulateVehicleState.rightSingle = 4;
                            m_road = lane.laneRight;
                        }
                        // On a switch, the nearest point is measured on the new lane and its first
                        // connector, not a random one, becomes the next road.
                        if (simulateVehicleState.isTurnChannel)
                        {
                            FIVehicleLane laneN = m_road as FIVehicleLane;
                            path = laneN;
                            pathPosition = laneN.GetNearst(simulateState.position, out pathDistance, out simulateIndex);

                            if (laneN.nextConnectors.Length > 0)
                            {
                                m_nextRoad = laneN.nextConnectors[0];
                            }
                            else
                                m_nextRoad = null;
                        }
                    }

                    // More than sqrt(W² + 1) off, about 3.64 for width 3.5, and not changing lane,
                    // the car is snapped to the nearest vehicle path and measured again there. If
                    // that path is a connector, isJayWalking mirrors its trafficLight.
                    if (pathDistance > Mathf.Sqrt(lane.Width * lane.Width + 1) && !simulateVehicleState.isTurnChannel)
                    {
                        ResetPosition(simulateState.position);
                        path = road as FIPathLine;
                        pathPosition = path.GetNearst(simulateState.position, out pathDistance, out simulateIndex);
                        if (path is FIConnector)
                        {
                            simulateVehicleState.isJayWalking = path.trafficLight;
                        }
                    }


                }
                else
                {
                    // Off a lane, the allowed offset is a fixed 3.5.
                    if (pathDistance > 3.5f)
                    {
                        ResetPosition(simulateState.position);
                        path = road as FIPathLine;
                        pathPosition = path.GetNearst(simulateState.position, out pathDistance, out simulateIndex);
                    }
                }

                // The car's own claim is posted only within 5 of the path, so a car driven well
                // away holds no place in the path's order.
                if (pathDistance < 5)
                {
                    AIStagnation ownStagnation = new AIStagnation(road, simulateIndex, this, simulateVehicleState.position, pathPosition, pathDistance);
                    path.AddStagnation(ownStagnation);
                }

                // Neighbour claims work as in the AI branch, with the same reach rules.
                float lenght = simulateState.velocity.magnitude * simulateState.velocity.magnitude / 20;

                FIPathLine[] nears = path.nearPath;
                for (int i = 0; i < nears.Length; i++)
                {
                    FIPathLine p = nears[i];
                    float d = float.PositiveInfinity;
                    int id = 0;
                    Vector3 pos = p.GetNearst(simulateVehicleState.position, out d, out id);

                    Vector3 forward = p.spline.GetEndForward();

                    if (id + 1 < p.spline.pointCountGame)
                    {
                        Vector3[] points = p.spline.GetGamePoints();
                        forward = points[id + 1] - points[id];
                    }

                    float angle = Vector3.Angle(forward, simulateVehicleState.forward);

                    float genH = lenght * 3 + 2 * simulateVehicleState.length;
                    float width = 2.5f;
                    if (d < genH * Mathf.Sin(angle * Mathf.PI / 180) + Mathf.Abs(width * Mathf.Cos(angle * Mathf.PI / 180)))
                    {
                        if (id == 0) continue;
                        Plane plan = new Plane(simulateVehicleState.forward, simulateVehicleState.position);
                        if (plan.GetSide(pos) || d < Mathf.Abs(2 * Mathf.Sin((angle + 90) * Mathf.PI / 180)) + simulateVehicleState.length * 2)
                        {
                            AIStagnation stagnation = new AIStagnation(p, id, this, simulateVehicleState.position, pos, d);
                            p.AddStagnation(stagnation);
                        }
                    }
                }

                // A heading 90 degrees or more away from the path direction at the current index
                // marks the car as reversing.
                float angle1 = Vector3.Angle(simulateState.forward, path.spline.GetForward(simulateIndex));
                simulateVehicleState.isReverse = angle1 < 90 ? false : true;
            }
        }

        public override void BeforeUpdate()
        {
            base.BeforeUpdate();
        }

        /// <summary>
        /// AI driving decisions, made from the claims that Update posts; when isControl is set
        /// nothing runs here, not even base.LateUpdate. In order, it ends the route, sets turn
        /// signals, computes steer and road speed, then applies overrides. Each override takes the
        /// larger brake and the smaller accel, so the strictest rule wins. base.LateUpdate runs
        /// only when no early return is taken.
        /// </summary>
        public override void LateUpdate()
        {
            if (!simulateState.isControl)
            {
                FPathLine path = road as FPathLine;

                // Speed squared over 5.88, a braking reach: about 17 at speed 10.
                float brakeLenght = simulateState.velocity.magnitude * simulateState.velocity.magnitude / 5.88f;

#region //判断是否到达路线尾
                // With no next road, the last game point ends the route: OnEndOfPath is called and
                // this frame sets no controls.
                if (m_nextRoad == null && simulateIndex == path.spline.pointCountGame - 1)
                {
                    this.simulateAI.OnEndOfPath();
                    return;
                }

                if (m_nextRoad != null)
                {
                    if (road is FIVehicleLane)
                    {
                        FIVehicleLane _road = road as FIVehicleLane;
                        FIVehicleConnector _nextRoad = m_nextRoad as FIVehicleConnector;
                        // Within 60 game points of the lane end, the signal for the coming
                        // connector is set to 4. Left and left-back turns light the left side,
                        // right and right-back turns light the right side, and the other side is
                        // set to 0.
                        if (_road.spline.pointCountGame - simulateIndex < 60)
                        {
                            simulateVehicleState.leftSingle = _nextRoad.turn == TurnForward.leftTurn || _nextRoad.turn == TurnForward.leftBack ? 4 : 0;
                            simulateVehicleState.rightSingle = _nextRoad.turn == TurnForward.rightTurn || _nextRoad.turn == TurnForward.rightBack ? 4 : 0;
                        }
                    }
                }
#endregion

#region //计算马达结果
                simulateVehicleState.steer = CalcSteer();
                float result = CalcSpeedByRoad();
                simulateVehicleState.brake = CalcBrake(simulateVehicleState.speed, result);
                simulateVehicleState.accel = CalcAccel(simulateVehicleState.speed, result);

                
                // A next connector with trafficSelect set forces full brake and no throttle once
                // its start is closer than the car's length plus 4.
                if(m_nextRoad!=null && m_nextRoad is FIConnector)
                {
                    FIConnector con = m_nextRoad as FIConnector;
                    if (con.trafficSelect)
                    {
                        float distance = Vector3.Distance(con.spline.GetStart(), simulateState.position);
                        if (distance < simulateState.length + 4)
                        {
                            simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyBrake(simulateVehicleState.speed, 0));
                            simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 0));
                        }
                    }
                }

                #endregion

                // If the claim returned for the car's own index belongs to another simulation, the
                // car gets full brake and no throttle and waits.
                AIStagnation stag = path.FindStagnation(simulateIndex);

                if (stag.simultate != this)
                {
                    simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyBrake(simulateVehicleState.speed, 0));
                    simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 0));
                }
                else
                {
                    // The claim after this car's own, on the path or at the head of the next road;
                    // it feeds the lane-change, pedestrian and vehicle rules below.
                    AIStagnation t = GetPrevStagnation();
                    if (t != null)
                    {
                        //启动变道
                        if (road is FIVehicleLane)
                        {
                            FIVehicleLane lane = road as FIVehicleLane;
                            // Lane changes are tried only more than 10 from the lane end, and at
                            // most once every 3 seconds.
                            if (Vector3.Distance(simulateState.position, lane.spline.GetEnd()) > 10)
                            {
                                turnChannelTime -= Time.deltaTime;
                                if (turnChannelTime < 0)
                                {
                                    turnChannelTime = 3;
                                    // A change happens only when the claim ahead is closer than 2
                                    // × length + brake reach + 20 but farther than length + 2. At
                                    // speed 10 with length 4 that window runs from 6 to about 45.
                                    // The left lane is tried before the right, and each is taken
                                    // only if CanEntry accepts that distance.
                                    float distance = simulateState.length * 2 + brakeLenght + 20;
                                    float d = Vector3.Distance(t.position, simulateVehicleState.position);
                                    if (d < distance && d > simulateState.length + 2)
                                    {
                                        if (lane.laneLeft != null && lane.laneLeft.path.CanEntry(simulateState.position, distance))
                                        {

                                            // The new lane's first connector becomes the next
                                            // road.
                                            m_road = lane.laneLeft;
                                            if (lane.laneLeft.nextConnectors.Length > 0)
                                                m_nextRoad = lane.laneLeft.nextConnectors[0];
                                            else
                                                m_nextRoad = null;

                                            simulateVehicleState.leftSingle = 4;
                                            simulateVehicleState.isTurnChannel = true;
                                            // Either return skips the braking rules below and
                                            // base.LateUpdate for this frame.
                                            return;
                                        }
                                        if (lane.laneRight != null && lane.laneRight.path.CanEntry(simulateState.position, distance))
                                        {
                                            m_road = lane.laneRight;

                                            if (lane.laneRight.nextConnectors.Length > 0)
                                                m_nextRoad = lane.laneRight.nextConnectors[0];
                                            else
                                                m_nextRoad = null;

                                            simulateVehicleState.rightSingle = 4;
                                            simulateVehicleState.isTurnChannel = true;

                                            return;
                                        }
                                    }
                                }

                            }
                        }
                        //行人
                        if (t.simultate is FSimulatePede)
                        {
                            // Reaction reach is speed × 1 plus both lengths plus 1.5, so at speed
                            // 10 with lengths 4 and 0.5 a pedestrian claim within 16 takes effect.
                            float activeTime = (simulateVehicleState.speed * 1) + t.simultate.simulateState.length + simulateVehicleState.length + 1.5f;
                            if (t.distance < activeTime)
                            {                              
                                // stag.simultate is this car here. The target speed is the gap
                                // beyond both lengths plus 1.5, minus 4, clamped to 0..100. A 12
                                // gap with lengths 4 and 0.5 leaves 6, so the target is 2, and any
                                // gap up to 10 means stop.
                                float safeDis = stag.simultate.simulateState.length + t.simultate.simulateState.length + 1.5f;
                                float dis = Vector3.Distance(simulateState.position, t.simultate.simulateState.position);
                                float dis2 = Mathf.Clamp(dis - safeDis, 0, 100);
                                float needSpeed = Mathf.Clamp(dis2 - 4, 0, 100);
                                
                                simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyExBrake(simulateVehicleState.speed, needSpeed));
                                simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, needSpeed));
                            }                          
                        }
                        //车辆
                        if (t.simultate is FSimulateVehicle)
                        {                        
                            // The safe gap is both lengths plus brake reach plus 5, about 30 for
                            // two cars of length 4 at speed 10. It is compared with the smaller of
                            // the distances to the other car and to its path point.
                            float safeDis = stag.simultate.simulateState.length + t.simultate.simulateState.length + brakeLenght + 5;

                            float dis = Vector3.Distance(simulateState.position, t.simultate.simulateState.position);

                            float dis2 = Vector3.Distance(simulateState.position, t.pathPosition);
                            float dis3 = Mathf.Min(dis, dis2);

                            frontVehicle = t.simultate as FSimulateVehicle;


                            if (dis3 < safeDis)
                            {
                                // Inside the safe gap, a car below speed 3 whose front car also
                                // names it as front is in mutual blocking. Their flat headings are
                                // intersected; a zero result means parallel lines and changes
                                // nothing.
                                if (simulateVehicleState.speed < 3 && frontVehicle != null && frontVehicle.frontVehicle == this)
                                {
                                    Vector3 forwardf = simulateVehicleState.forward;
                                    Vector3 forwardb = frontVehicle.simulateVehicleState.forward;
                                    forwardf.y = 0;
                                    forwardb.y = 0;


                                    Vector3 positionf = simulateVehicleState.position;
                                    Vector3 positionb = frontVehicle.simulateVehicleState.position;
                                    positionf.y = 0;
                                    positionb.y = 0;

                                    Vector3 intersection = GetIntersection(positionf, forwardf, positionb, forwardb);

                                    if (intersection != default(Vector3))
                                    {
                                        frontIntersection = intersection;
                                        frontIntersection.y = simulateVehicleState.position.y;

                                        Plane planef = new Plane(forwardf, positionf);
                                        Plane planeb = new Plane(forwardb, positionb);
                                        // Crossing behind this car: the target is 5, which below
                                        // speed 3 adds no brake and does not force throttle to
                                        // zero.
                                        if (!planef.GetSide(intersection))
                                        {
                                            simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyBrake(simulateVehicleState.speed, 5));
                                            simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 5));
                                        }
                                        else
                                            if (planeb.GetSide(intersection))
                                            {
                                                // Crossing ahead of both cars: the distances to it
                                                // are compared, the other car's scaled by the length
                                                // ratio. If this car is relatively nearer it keeps
                                                // target 5; otherwise it stops.
                                                if (Vector3.Distance(positionf, intersection) < Vector3.Distance(positionb, intersection) * simulateVehicleState.length / frontVehicle.simulateVehicleState.length)
                                                {
                                                    simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyBrake(simulateVehicleState.speed, 5));
                                                    simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 5));
                                                }
                                                else
                                                {
                                                    simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyBrake(simulateVehicleState.speed, 0));
                                                    simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 0));
                                                }
                                            }
                                    }
                                }
                                else
                                    if (frontVehicle != null && frontVehicle.frontVehicle == this)
                                    {
                                        Vector3 forwardf = simulateVehicleState.forward;
                                        Vector3 forwardb = frontVehicle.simulateVehicleState.forward;
                                        forwardf.y = 0;
                                        forwardb.y = 0;

                                        Vector3 positionf = simulateVehicleState.position;
                                        Vector3 positionb = frontVehicle.simulateVehicleState.position;
                                        positionf.y = 0;
                                        positionb.y = 0;

                                        Vector3 intersection = GetIntersection(positionf, forwardf, positionb, forwardb);

                                        if (intersection != default(Vector3))
                                        {

                                            if (Vector3.Distance(positionf, intersection) > Vector3.Distance(positionb, intersection) * simulateVehicleState.length / frontVehicle.simulateVehicleState.length)
                                            {
                                                simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyExBrake(simulateVehicleState.speed, 0));
                                                simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 0));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcEmergencyBrake(simulateVehicleState.speed, 0));
                                        simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, 0));
                                    }
                            }
                            else
                                if (dis < safeDis + brakeLenght * 5)
                                {
                                    simulateVehicleState.brake = Mathf.Max(simulateVehicleState.brake, CalcBrake(simulateVehicleState.speed, frontVehicle.simulateVehicleState.speed));
                                    simulateVehicleState.accel = Mathf.Min(simulateVehicleState.accel, CalcAccel(simulateVehicleState.speed, frontVehicle.simulateVehicleState.speed));
                                }


                        }
                    }
                }


                base.LateUpdate();

            }
        }
       

        /// <summary>
        /// Intersects two lines in the XZ plane, each given by a point and a direction, using slope
        /// and intercept with special cases for axis-aligned directions. Parallel lines return the
        /// zero vector, which callers compare against default. The result is rounded to two
        /// decimals with y set to 0: from (0,0,0) along (1,0,1) and from (4,0,0) along (-1,0,1) the
        /// lines meet at (2,0,2).
        /// </summary>
        private Vector3 GetIntersection(Vector3 p0, Vector3 v0, Vector3 p1, Vector3 v1)
        {
            p0.y = 0;
            v0.y = 0;
            p1.y = 0;
            v1.y = 0;

            float x = 0;
            float z = 0;
            // Equals(0) tests for exact zero, so a tiny non-zero x takes the slope path.
            if (v0.x.Equals(0))
            {
                x = p0.x;
                if (v1.x.Equals(0))
                {
                    return default(Vector3);
                }
                else
                {
                    if (v1.z.Equals(0))
                    {
                        z = p1.z;
                    }
                    else
                    {
                        float k1 = v1.z / v1.x;
                        float b1 = p1.z - p1.x * k1;
                        z = k1 * x + b1;
                    }

                }

            }
            else
            {
                if (v0.z.Equals(0))
                {
                    z = p0.z;
                    if (v1.x.Equals(0))
                    {
                        x = p1.x;
                    }
                    else
                    {
                        if (v1.z.Equals(0))
                        {
                            return default(Vector3);
                        }
                        else
                        {
                            float k1 = v1.z / v1.x;
                            float b1 = p1.z - p1.x * k1;
                            x = (z - b1) / k1;
                        }

                    }
                }
                else
                {


                    float k = v0.z / v0.x;
                    float b = p0.z - p0.x * k;

                    if (v1.x.Equals(0))
                    {
                        x = p1.x;
                        z = k * x + b;
                    }
                    else
                    {
                        if (v1.z.Equals(0))
                        {
                            z = p1.z;
                            x = (z - b) / k;
                        }
                        else
                        {
                            float k1 = v1.z / v1.x;
                            float b1 = p1.z - p1.x * k1;
                            // Equal slopes mean parallel or coincident lines, which give no single
                            // point.
                            if (k == k1) return default(Vector3);
                            x = (b - b1) / (k1 - k);
                            z = x * k + b;
                        }
                    }
                }

            }

            x = (float)System.Math.Round(x, 2);
            z = (float)System.Math.Round(z, 2);

            return new Vector3(x, 0, z);
        }

        /// <summary>
        /// Returns the claim just after this car's key on its path or, when none follows, the
        /// lowest claim on the next road. It returns null if neither exists, and its owner may be
        /// any kind of simulation.
        /// </summary>
        private AIStagnation GetPrevStagnation()
        {
            AIStagnation t = null;

            FPathLine path = road as FPathLine;
            int index = path.m_stagnations.IndexOfKey(simulateIndex);

            if (index + 1 < path.m_stagnations.Count)
                t = path.m_stagnations.Values[index + 1];

            if (t == null && m_nextRoad != null)
            {
                FPathLine path2 = m_nextRoad as FPathLine;
                if (path2.m_stagnations.Count > 0)
                    t = path2.m_stagnations.Values[0];
            }

            return t;
        }

        /// <summary>
        /// Like GetPrevStagnation but passes over claims not owned by a vehicle, scanning forward
        /// through this path's list and then the next road.
        /// </summary>
        private AIStagnation GetPrevVehicleStagnation()
        {
            AIStagnation t = null;

            FPathLine path = road as FPathLine;
            int index = path.m_stagnations.IndexOfKey(simulateIndex);

            for (int i = index + 1; i < path.m_stagnations.Count; i++)
            {
                AIStagnation tt = path.m_stagnations.Values[i];
                if (tt.simultate is FSimulateVehicle)
                {
                    t = tt;
                    break;
                }
            }

            if (t == null && m_nextRoad != null)
            {
                FPathLine path2 = m_nextRoad as FPathLine;
                if (path2.m_stagnations.Count > 0)
                {
                    // On the next road the scan runs from the lowest key up, so it yields the
                    // nearest vehicle there.
                    for (int i = 0; i < path2.m_stagnations.Count; i++)
                    {
                        AIStagnation tt = path2.m_stagnations.Values[i];
                        if (tt.simultate is FSimulateVehicle)
                        {
                            t = tt;
                            break;
                        }
                    }
                }
            }

            return t;
        }

        /// <summary>
        /// The AI of that vehicle, or null when there is none.
        /// </summary>
        public FIVehicle GetPrevVehicle()
        {
            AIStagnation stagnation = GetPrevVehicleStagnation();

            if (stagnation != null)
            {
                FSimulateVehicle vehicle = stagnation.simultate as FSimulateVehicle;
                return vehicle.simulateAI as FIVehicle;
            }

            return null;
        }

        /// <summary>
        /// Scans backward from this car's key for the nearest lower-keyed claim owned by a vehicle.
        /// It stays on the current path and finds nothing when IndexOfKey gives 0 or less.
        /// </summary>
        private AIStagnation GetNextVehicleStagnation()
        {
            AIStagnation t = null;

            FPathLine path = road as FPathLine;
            int index = path.m_stagnations.IndexOfKey(simulateIndex);
            if (index > 0)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    AIStagnation tt = path.m_stagnations.Values[i];
                    if (tt.simultate is FSimulateVehicle)
                    {
                        t = tt;
                        break;
                    }
                }
            }
            return t;
        }

        public FIVehicle GetNextVehicle()
        {
            AIStagnation stagnation = GetNextVehicleStagnation();

            if (stagnation != null)
            {
                FSimulateVehicle vehicle = stagnation.simultate as FSimulateVehicle;
                return vehicle.simulateAI as FIVehicle;
            }

            return null;
        }

        /// <summary>
        /// Collects vehicles from every claim on this path and on its nearPath list, leaving this
        /// car out. A vehicle holding claims on several of these paths is listed once per claim.
        /// </summary>
        public FIVehicle[] GetNearVehiclesByRoad()
        {
            FPathLine path = road as FPathLine;

            List<FIVehicle> vehicles = new List<FIVehicle>();

            foreach (AIStagnation stag in path.m_stagnations.Values)
            {
                if (stag.simultate is FSimulateVehicle && stag.simultate != this)
                {
                    vehicles.Add(stag.simultate.simulateAI as FIVehicle);
                }
            }

            FIPathLine[] paths = path.nearPath;
            for (int i = 0; i < paths.Length; i++)
            {
                FPathLine p = paths[i] as FPathLine;
                foreach (AIStagnation stag in p.m_stagnations.Values)
                {
                    if (stag.simultate is FSimulateVehicle && stag.simultate != this)
                    {
                        vehicles.Add(stag.simultate.simulateAI as FIVehicle);
                    }
                }
            }
            return vehicles.ToArray();
        }

        /// <summary>
        /// Every simulated vehicle from FSimulator that is strictly closer than distance to this
        /// car's position.
        /// </summary>
        public FIVehicle[] GetNearVehiclesByDistance(float distance)
        {
            List<FIVehicle> vehicles = new List<FIVehicle>();

            // This vehicle itself is left out, as in GetNearVehiclesByRoad.
            foreach (FSimulateVehicle f in FSimulator.Instance.GetSimulateVehicles())
            {
                if (f != this && distance > Vector3.Distance(f.simulateState.position, simulateState.position))
                    vehicles.Add(f.simulateVehicle);
            }

            return vehicles.ToArray();
        }
    }
}
