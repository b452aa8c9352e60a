/*
 * Moves one simulated pedestrian along the walkway graph and decides each frame whether it walks
 * or waits. Update finds the nearest point on the current path, steers toward the next spline
 * point, and hops from lane to connector and back at path ends. It then records the walker as an
 * AIStagnation on its path and on close neighbouring paths. LateUpdate, for walkers that are not
 * player-controlled, reads those records to make the walker stand idle when another walker blocks
 * it. The query methods read the same records to report walkers ahead, behind or nearby.
 */
using DALLERO.Traffic.AI;
using DALLERO.Traffic.Road;
using System.Collections.Generic;
using UnityEngine;

namespace DALLERO.Traffic
{
    /// <summary>
    /// DALLERO simulation for pede
    /// </summary>
    sealed internal class FSimulatePede : FSimulate
    {
        /// <summary>
        /// Countdown in seconds before a controlled walker that has strayed from its path may be
        /// snapped to the nearest path again.
        /// </summary>
        private float nextFindTime = 0;
        public FSimulatePede(FIGraphData graph)
            : base(graph)
        {
            // The state object must be a PedeState, because simulatePedeState casts simulateState
            // to that type.
            simulatePedeState = new PedeState();
        }
        /// <summary>
        /// Typed view over the base AI slot; it yields null if the stored AI is not an FIPede.
        /// </summary>
        public FIPede simulatePede { get { return simulateAI as FIPede; } set { simulateAI = value; } }

        public PedeState simulatePedeState { get { return simulateState as PedeState; } set { simulateState = value; } }

        public override void Update()
        {
            // With no current road there is nothing to follow, so neither the base update nor the
            // path search runs.
            if (road == null) return;
            base.Update();
            FIPathLine path = road as FIPathLine;
            pathDistance = float.PositiveInfinity;
            int pathIndex = 0;
            // pathIndex is the nearest spline point, and pathDistance is how far the walker is
            // from the path.
            pathPosition = path.GetNearst(simulateState.position, out pathDistance, out pathIndex);
            nextFindTime -= Time.deltaTime;
            // A controlled walker more than 2 units off its path is reassigned to the nearest
            // pedestrian path, at most once every two seconds.
            if (simulateState.isControl && pathDistance > 2 && nextFindTime < 0)
            {
                // Inside this branch nextFindTime is always negative, so the cooldown is reset to
                // 2 seconds.
                nextFindTime = nextFindTime < 0 ? 2f : nextFindTime;
                ResetPosition(simulateState.position);
                path = road as FIPathLine;
                pathPosition = path.GetNearst(simulateState.position, out pathDistance, out pathIndex);
            }

            Vector3 nextPosition = Vector3.zero; //下一个点
            // The walker heads for the spline point after the nearest one, unless the nearest is
            // the last point.
            if (pathIndex < path.spline.pointCountGame - 1)
            {
                nextPosition = path.spline.GetGamePoint(pathIndex + 1);
            }

            // At the last point the walker moves to the next path: a lane leads to one of its
            // connectors, and a connector leads to its target lane.
            if (pathIndex == path.spline.pointCountGame - 1)
            {
                if (path is FIPedeLane)
                {
                    FIPedeLane pLane = path as FIPedeLane;
                    // A lane with no outgoing connectors ends the walk: the walker stops and the
                    // AI is told through OnEndOfPath.
                    if (pLane.nextConnectors.Length == 0)
                    {
                        simulateState.forward = Vector3.zero;
                        simulateAI.OnEndOfPath();
                        return;
                    }
                    // The outgoing connector is picked at random, so walkers spread across
                    // branches; with 3 connectors, Range(0, 3) returns 0, 1 or 2.
                    int random = Random.Range(0, pLane.nextConnectors.Length);
                    FIPedeConnector connect = pLane.nextConnectors[random];
                    // The road is set in both the state and the m_road field, so road and
                    // simulateState.road agree for the rest of this frame.
                    simulateState.road = connect;
                    m_road = connect;
                    pathIndex = 0;
                    nextPosition = connect.spline.GetStart();
                    pathPosition = nextPosition;
                }

                if (path is FIPedeConnector)
                {
                    FIPedeConnector pConnect = path as FIPedeConnector;
                    FIPedeLane lane = pConnect.laneTo;
                    simulateState.road = lane;
                    m_road = lane;
                    pathIndex = 0;
                    nextPosition = lane.spline.GetStart();
                    pathPosition = nextPosition;
                }

            }
            // The direction is not normalized, so its length is the distance to the target point.
            simulateState.forward = nextPosition - simulateState.position;

            // simulateIndex is the key LateUpdate and the neighbour queries use to find this
            // walker's record.
            simulateIndex = pathIndex;
            path = road as FPathLine;
            // A controlled walker 3 or more units off the path registers nothing, so the other
            // walkers do not wait for it.
            if (!(simulateState.isControl && pathDistance >= 3)) //如果距离道路大于这个值，避免与正常的行人冲撞
            {
                AIStagnation _st = new AIStagnation(road, simulateIndex, this, simulatePedeState.position, pathPosition, pathDistance);
                path.AddStagnation(_st);
            }

            /*******************************相邻赛道**********************/
            FIPathLine[] nears = path.nearPath;
            // The walker is also registered on each neighbouring path it is within 3 units of, so
            // walkers on that path can see it as an obstacle.
            for (int j = 0; j < nears.Length; j++)
            {
                FIPathLine _path = nears[j];
                float _pathDistance = float.PositiveInfinity;
                int _pathIndex = 0;
                Vector3 _position = _path.GetNearst(simulatePedeState.position, out _pathDistance, out _pathIndex);
                if (_pathDistance < 3)
                {
                    // Neighbour matches at the first spline point are skipped.
                    if (_pathIndex == 0) continue;
                    AIStagnation _st2 = new AIStagnation(_path, _pathIndex, this, simulatePedeState.position, _position, _pathDistance);
                    _path.AddStagnation(_st2);
                }
            }

            /*******************************相邻赛道**********************/
            //处理角度
            //根据角度，改行人姿势
            float angle = Vector3.Angle(simulatePedeState.forward, Vector3.up);
            // The angle between the heading and world up selects the pose: for example, a heading
            // of (0,1,1) gives 45 degrees and an up-ladder pose, a flat heading gives 90 and no
            // ladder, and under 75 or over 105 degrees means climbing or descending.
            simulatePedeState.ladder = PedeState.Ladder.None;
            if (angle < 75) simulatePedeState.ladder = PedeState.Ladder.UpLadder;
            if (angle > 105) simulatePedeState.ladder = PedeState.Ladder.DownLadder;
            // Update always starts the walker walking, and LateUpdate may then switch it to idle.
            simulatePedeState.ani = PedeState.PedeAnimation.Walk;
        }
        //每次处理前调用
        public override void BeforeUpdate()
        {
            base.BeforeUpdate();
        }

        /// <summary>
        /// 需要在原来的速度上，处理后面的行人阻碍
        /// </summary>
        public override void LateUpdate()
        {
            // Only walkers that are not player-controlled yield to others, and only they reach
            // base.LateUpdate.
            if (!simulateState.isControl)
            {
                //这个道路上的行人，找到最近的一个
                FPathLine path = road as FPathLine;
                // The record at this walker's index tells who holds that spot, and the next record
                // along the path is the walker ahead of it.
                AIStagnation pathSt = path.FindStagnation(simulateIndex);    //找到这个道路上的
                AIStagnation prevSt = GetPrevStagnation();  //找到上一个应该先走的行人

                // If another walker holds the record at this index, this walker stands idle for
                // the frame.
                if (pathSt.simultate != this)   //先进入的行人
                {
                    simulatePedeState.ani = PedeState.PedeAnimation.Idle;
                }
                else
                {
                    //处理相邻赛道导致堵车问题
                    if (prevSt == null)
                    {
                        // With nobody ahead on this path and the walker within 2 units of its end,
                        // the first record on the following path stands in as the walker ahead, so
                        // crowds at junctions are handled.
                        if (Vector3.Distance(pathSt.simultate.simulateState.position, path.spline.GetEnd()) < 2)
                        {
                            if (path is FIPedeLane)
                            {
                                FIPedeLane plane = path as FIPedeLane;
                                float minDistance = float.PositiveInfinity;
                                // Among the outgoing connectors, the one whose first record is
                                // nearest this lane's end wins.
                                foreach (FIPedeConnector connector in plane.nextConnectors)
                                {
                                    FPathLine cPath = connector as FPathLine;
                                    if (cPath.m_stagnations.Count > 0)
                                    {
                                        var min = cPath.m_stagnations.Values[0];
                                        float nowDistance = Vector3.Distance(path.spline.GetEnd(), min.simultate.simulateState.position);
                                        if (nowDistance < minDistance)
                                        {
                                            minDistance = nowDistance;
                                            prevSt = min;
                                        }
                                    }
                                }
                            }

                            if (path is FIPedeConnector)
                            {
                                FIPedeConnector plane = path as FIPedeConnector;
                                FPathLine cPath = plane.laneTo as FPathLine;
                                if (cPath.m_stagnations.Count > 0) prevSt = cPath.m_stagnations.Values[0];
                            }
                        }
                    }




                    if (prevSt != null)    //非先进入的行人
                    {
                        // The nearer of the other walker's position and its path point is used, so
                        // a walker that has strayed still blocks at its path point.
                        float distance1 = Vector3.Distance(simulateState.position, prevSt.simultate.simulateState.position);
                        float distance2 = Vector3.Distance(simulateState.position, prevSt.pathPosition);
                        float pDistance = Mathf.Min(distance1, distance2);
                        // Waiting needs the other walker within 2 units of this one, and either it
                        // or its path point within 1 unit.
                        if (distance1 < 2) //对面走过来的行人
                        {
                            if (pDistance < 1f)
                            {
                                //如果两个行人处于同一赛道或者相邻赛道
                                if (!(road != prevSt.simultate.road && !(road as FPathLine).isNext(prevSt.simultate.road as FPathLine)))
                                {
                                    simulatePedeState.ani = PedeState.PedeAnimation.Idle;
                                }
                                else
                                {
                                    //判断，两者是否是面对面走
                                    float distance_1 = (prevSt.simultate.road as FPathLine).GetDistance(pathSt.simultate.simulateState.position);
                                    // Each road measures the other walker's distance to itself,
                                    // and the walker whose position lies farther from the other's
                                    // road gives way.
                                    float distance_2 = (pathSt.simultate.road as FPathLine).GetDistance(prevSt.simultate.simulateState.position);
                                    if (distance_1 > distance_2)
                                    {
                                        simulatePedeState.ani = PedeState.PedeAnimation.Idle;
                                    }
                                }
                            }
                        }
                    }
                }

                base.LateUpdate();
            }
        }
        public override void ResetPosition(Vector3 position)
        {
            // After the base reset, the road becomes the pedestrian path nearest to the given
            // position.
            base.ResetPosition(position);
            m_road = graphData.GetNearestPedePath(position);
            simulateState.road = m_road;
        }

        /// <summary>
        /// 获取同一条赛道，前一个行人
        /// </summary>
        /// <returns></returns>
        private AIStagnation GetPrevStagnation()
        {
            // Returns the record just after this walker's key in its path's records, which
            // LateUpdate treats as the walker that goes first, or null if there is none.
            AIStagnation st = null;
            FPathLine path = road as FPathLine;
            int index = path.m_stagnations.IndexOfKey(simulateIndex);
            if (index + 1 < path.m_stagnations.Count) st = path.m_stagnations.Values[index + 1];
            return st;
        }

        /// <summary>
        /// 获取同一条赛道，前一个行人
        /// </summary>
        /// <returns></returns>
        private AIStagnation GetPrevPedeStagnation()
        {
            AIStagnation st = null;
            FPathLine path = road as FPathLine;
            int index = path.m_stagnations.IndexOfKey(simulateIndex);
            // Unlike GetPrevStagnation, this skips records whose simulation is not a pedestrian
            // and returns the first one that is.
            for (int i = index + 1; i < path.m_stagnations.Count; i++)
            {
                AIStagnation s = path.m_stagnations.Values[i];
                if (s.simultate is FSimulatePede)
                {
                    st = s;
                    break;
                }
            }

            return st;
        }

        /// <summary>
        /// Returns the AI of that pedestrian, or null if none is found.
        /// </summary>
        public FIPede GetPrevPede()
        {
            AIStagnation s = GetPrevPedeStagnation();
            if (s != null)
            {
                FSimulatePede pede = s.simultate as FSimulatePede;
                return pede.simulateAI as FIPede;
            }
            return null;
        }

        /// <summary>
        /// 获取同赛道后一个行人
        /// </summary>
        /// <returns></returns>
        private AIStagnation GetNextPedeStagnation()
        {
            AIStagnation st = null;
            FPathLine path = road as FPathLine;
            int index = path.m_stagnations.IndexOfKey(simulateIndex);
            // This scans the other way from the previous-pedestrian search, toward lower
            // positions; at position 0 there is nothing behind.
            if (index > 0)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    AIStagnation s = path.m_stagnations.Values[i];
                    if (s.simultate is FSimulatePede)
                    {
                        st = s;
                        break;
                    }
                }
            }

            return st;
        }

        /// <summary>
        /// Returns the AI of the pedestrian behind this one, or null if there is none.
        /// </summary>
        public FIPede GetNextPede()
        {
            AIStagnation s = GetNextPedeStagnation();
            if (s != null)
            {
                FSimulatePede pede = s.simultate as FSimulatePede;
                return pede.simulateAI as FIPede;
            }

            return null;
        }

        //获取附近的行人，同赛道与相邻赛道，赛道需提前设置
        public FIPede[] GetNearPedesByRoad()
        {
            // The records come from the last Update, so this reflects the previous frame's
            // registrations.
            FPathLine path = road as FPathLine;
            List<FIPede> pedes = new List<FIPede>();
            //加入同赛道行人
            foreach (var s in path.m_stagnations.Values)
            {
                if (s.simultate is FSimulatePede && s.simultate != this)
                {
                    pedes.Add(s.simultate.simulateAI as FIPede);
                }
            }

            //加入相邻赛道行人
            FIPathLine[] fs = path.nearPath;
            // The neighbouring paths are cast straight to FPathLine to reach their records.
            for (int i = 0; i < fs.Length; i++)
            {
                FPathLine p = (FPathLine)fs[i];
                foreach (var s in p.m_stagnations.Values)
                {
                    if (s.simultate is FSimulatePede && s.simultate != this)
                    {
                        pedes.Add(s.simultate.simulateAI as FIPede);
                    }
                }
            }

            return pedes.ToArray();
        }
        //获取一定范围内的行人
        public FIPede[] GetNearPedesByDistance(float distance)
        {
            //获取所有行人
            List<FIPede> list = new List<FIPede>();
            // Unlike the road-based query, this checks every pedestrian in the simulator by
            // straight-line distance, whatever path it is on.
            foreach (FSimulatePede pede in FSimulator.Instance.GetSimulatePedes())
            {
                // The comparison is strict, so a walker exactly at the given distance is left out.
                // This walker itself is left out too.
                if (pede != this && distance > Vector3.Distance(pede.simulateState.position, this.simulateState.position)) list.Add(pede.simulatePede);
            }
            return list.ToArray();
        }
    }
}
