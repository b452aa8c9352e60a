/*
 * Exercises the road graph through FIGraphData taken from a freshly created FGraphDataHolder. It
 * covers authoring pedestrian and vehicle lanes, connectors and custom entries, then baking them
 * with Validate and Finalization. The baked map is checked for near paths, spawn entries, turn
 * classes, spatial queries, XML save and load, dropping points onto the road, and the ID and name
 * maps. Each test builds its own graph with NewGraph, so no map passes between tests. Several
 * index getters are checked to clamp an out-of-range index to the nearest item, and to return null
 * when the list is empty.
 */
using System;
using System.Globalization;
using System.IO;
using DALLERO.Traffic;
using DALLERO.Traffic.AI;
using DALLERO.Traffic.Road;
using UnityEngine;
using Xunit;
using static Example.Scene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Traffic.Tests
{
    /// <summary>
    /// The road graph, reached as the game reaches it, through the holder asset.
    /// </summary>
    public class GraphTests
    {
        /// <summary>
        /// Each call makes a new holder asset and returns its graph, so every test starts from an
        /// empty map.
        /// </summary>
        static FIGraphData NewGraph()
        {
            return ScriptableObject.CreateInstance<FGraphDataHolder>().data;
        }

        [Fact]
        public void PedestrianNetworkIsAuthored()
        {
            FIGraphData g = NewGraph();
            FIPedeLane a = g.CreateLane(V(0, 0), V(0, 10));
            FIPedeLane b = g.CreateLane(V(0, 12), V(0, 22));
            // The connector has three points; its first and last game points must match the end of
            // a and the start of b, as checked below.
            FIPedeConnector c = g.CreateConnector(V(0, 10), V(1, 11), V(0, 12));
            // Links are set by hand in both directions: the connector's laneFrom and laneTo, and
            // each lane's next or prev list. isNext and isPrev then read them back.
            c.laneFrom = a;
            c.laneTo = b;
            a.AddNextConnector(c);
            b.AddPrevConnector(c);
            Assert.Equal(2, g.pedeLaneCount);
            Assert.Equal(1, g.pedeConnectorCount);
            Assert.Same(b, g.GetPedeLane(1));
            Assert.Same(c, g.GetPedeConnector(0));
            Assert.Equal(V(0, 10), c.spline.GetGamePoint(0));
            Assert.Equal(V(0, 12), c.spline.GetGamePoint(c.spline.pointCountGame - 1));
            Assert.True(c.isNext(b) && c.isPrev(a) && a.isNext(c) && b.isPrev(c));

            // GetPoints is expected to return a copy: writing into the array leaves the lane's
            // start at (0, 0).
            Vector3[] points = a.spline.GetPoints();
            points[0] = V(9, 9);
            Assert.Equal(V(0, 0), a.spline.GetStart());
            // With points (0,0) and (0,10), Add(0, p) puts the new point at index 1. Remove(1)
            // then brings the count back to 2.
            a.Add(0, V(0, 5));
            Assert.Equal(V(0, 5), a.spline.GetPoint(1));
            a.Remove(1);
            Assert.Equal(2, a.spline.pointCount);
            // A one-point lane keeps exactly that point as its game points. Adding a point 0.3
            // away gives exactly two game points and a spline length of 0.3, with no extra samples
            // between them.
            FIPedeLane dot = g.CreateLane(V(5, 0));
            Assert.Equal(new[] { V(5, 0) }, dot.spline.GetGamePoints());
            dot.Add(0, V(5, 0.3f));
            Assert.Equal(new[] { V(5, 0), V(5, 0.3f) }, dot.spline.GetGamePoints());
            Assert.Equal(0.3f, dot.spline.length, 4);
            // Index 2 is the one-point lane. Reverting lane 0 swaps its ends, so a now starts at
            // (0, 10).
            g.RemoveLane(2);
            g.RevertLane(0);
            Assert.Equal(V(0, 10), a.spline.GetStart());

            // Removing lane 0 also removes connector c, which leaves it. It unlinks c from b's
            // prev list and moves b down to index 0.
            g.RemoveLane(0);
            Assert.Equal(1, g.pedeLaneCount);
            Assert.Equal(0, g.pedeConnectorCount);
            Assert.Empty(b.prevConnectors);
            Assert.Equal(0, b.index);

            // This connector both leaves and enters b, so RemoveConnector must clear it from both
            // of b's lists.
            FIPedeConnector d = g.CreateConnector(V(0, 22), V(0, 30));
            d.laneFrom = b;
            d.laneTo = b;
            b.AddNextConnector(d);
            b.AddPrevConnector(d);
            g.RemoveConnector(0);
            Assert.Equal(0, g.pedeConnectorCount);
            Assert.Empty(b.nextConnectors);
            Assert.Empty(b.prevConnectors);

            // After ClearPede the index getter returns null, unlike the clamping that applies to
            // non-empty lists.
            g.ClearPede();
            Assert.Equal(0, g.pedeLaneCount);
            Assert.Null(g.GetPedeLane(0));
        }

        [Fact]
        public void VehicleNetworkIsAuthoredWithSpeedsCappedBySimulator()
        {
            FIGraphData g = NewGraph();
            FIVehicleLane a = g.CreateVehicleLane(V(0, 0), V(0, 30));
            FIVehicleLane b = g.CreateVehicleLane(V(3.5f, 0), V(3.5f, 30));
            FIVehicleLane n = g.CreateVehicleLane(V(0, 40), V(0, 70));
            FIVehicleConnector c = g.CreateVehicleConnector(V(0, 30), V(0, 40));
            c.laneFrom = a;
            c.laneTo = n;
            a.AddNextConnector(c);
            n.AddPrevConnector(c);
            a.laneRight = b;
            b.laneLeft = a;
            a.Width = 3;
            Assert.Equal(3, g.vehicleLaneCount);
            Assert.Equal(1, g.vehicleConnectorCount);
            // Only one connector exists, so index 5 is clamped to 0 and returns c.
            Assert.Same(c, g.GetVehicleConnector(5));
            Assert.Same(b, a.laneRight);
            Assert.Equal(3f, a.Width);

            // The speed properties are read through the simulator's static limits. A stored 50
            // reads as 30 under a cap of 30, and reads as 50 again once the cap is 80. A stored 1
            // reads as 8 under a floor of 8. So the stored value survives and the clamp is applied
            // on each read.
            a.maxSpeed = 50;
            a.minSpeed = 1;
            // These statics are shared by every test, hence the save here and the restore in
            // finally.
            float max = FSimulator.laneMaxSpeed, min = FSimulator.laneMinSpeed;
            try
            {
                FSimulator.laneMaxSpeed = 30;
                FSimulator.laneMinSpeed = 8;
                Assert.Equal(30f, a.maxSpeed);
                Assert.Equal(8f, a.minSpeed);
                FSimulator.laneMaxSpeed = 80;
                Assert.Equal(50f, a.maxSpeed);
            }
            finally
            {
                FSimulator.laneMaxSpeed = max;
                FSimulator.laneMinSpeed = min;
            }

            // Reverting lane 1 swaps its ends, so b now starts at (3.5, 30).
            g.RevertVehicleLane(1);
            Assert.Equal(V(3.5f, 30), b.spline.GetStart());
            // Lane 2 is n, the connector's target; removing it takes c with it and empties a's
            // next list. RemoveVehicleConnector(0) then runs on an empty list and only has to not
            // throw.
            g.RemoveVehicleLane(2);
            Assert.Equal(0, g.vehicleConnectorCount);
            Assert.Empty(a.nextConnectors);
            g.RemoveVehicleConnector(0);
            g.ClearVehicle();
            Assert.Equal(0, g.vehicleLaneCount);
            Assert.Null(g.GetVehicleLane(0));
        }

        [Fact]
        public void CustomEntriesAreKeptWithClampedIndexes()
        {
            FIGraphData g = NewGraph();
            // LookRotation(right) turns +z onto +x, which gives the entries a non-identity
            // rotation to read back.
            Quaternion q = Quaternion.LookRotation(Vector3.right);
            // Each create call returns the new entry's index: 0, then 1.
            Assert.Equal(0, g.CreatePedeCustomEntry(V(1, 1), q));
            Assert.Equal(1, g.CreatePedeCustomEntry(V(2, 2), q));
            // Index 7 is past the two entries and is clamped to the last one. Both the get and the
            // remove therefore act on entry 1, leaving only the entry at (1, 1).
            Assert.Equal(V(2, 2), g.GetCustomPedeEntry(7).position);
            g.RemovePedeCustomEntry(7);
            Assert.Equal(1, g.pedeCustomEntryCount);
            Assert.Equal(V(1, 1), g.GetCustomPedeEntry(0).position);
            g.ClearPedeCustomEntry();
            Assert.Null(g.GetCustomPedeEntry(0));

            Assert.Equal(0, g.CreateVehicleCustomEntry(V(3, 3), q));
            // Index -1 is clamped to entry 0. Its forward.y is compared with the rotation's y, so
            // forward holds the Quaternion given at creation rather than a direction.
            Assert.Equal(q.y, g.GetCustomVehicleEntry(-1).forward.y);
            Assert.Equal(1, g.vehicleCustomEntryCount);
            g.RemoveVehicleCustomEntry(0);
            Assert.Equal(0, g.vehicleCustomEntryCount);
            g.CreateVehicleCustomEntry(V(3, 3), q);
            g.ClearVehicleCustomEntry();
            Assert.Equal(0, g.vehicleCustomEntryCount);
        }

        /// <summary>
        /// Checks every pair of distinct entries whose laneInstanceID matches the lane for a gap of
        /// at least spacing; entries on other lanes are skipped. The cost grows with the square of
        /// the entry count.
        /// </summary>
        static void AssertSpacing(FIEntry[] entries, FIPathLine lane, float spacing)
        {
            foreach (FIEntry e in entries)
            {
                foreach (FIEntry f in entries)
                {
                    if (e != f && e.laneInstanceID == lane.instanceID && f.laneInstanceID == lane.instanceID)
                        Assert.True(Vector3.Distance(e.position, f.position) >= spacing);
                }
            }
        }

        /// <summary>
        /// Copies the graph's entries into an array by calling the getter for indexes 0 to count -
        /// 1.
        /// </summary>
        static FIEntry[] Entries(int count, Func<int, FIEntry> get)
        {
            FIEntry[] e = new FIEntry[count];
            for (int i = 0; i < e.Length; i++)
                e[i] = get(i);
            return e;
        }

        [Fact]
        public void BakeLinksNearPathsPlacesEntriesAndClassifiesTurns()
        {
            // Lanes a and b are 2 apart and far is 50 away; the road ends in one connector that
            // bends from +z toward +x. One custom entry sits on far and one in the middle of the
            // road, to check that baked entries keep clear of them.
            FIGraphData g = NewGraph();
            FIPedeLane a = g.CreateLane(V(0, 0), V(0, 40));
            FIPedeLane b = g.CreateLane(V(2, 0), V(2, 40));
            FIPedeLane far = g.CreateLane(V(50, 0), V(50, 40));
            FIVehicleLane road = g.CreateVehicleLane(V(20, 0), V(20, 60));
            FIVehicleConnector c = g.CreateVehicleConnector(V(20, 60), V(22, 66), V(28, 68));
            c.laneFrom = road;
            road.AddNextConnector(c);
            g.CreatePedeCustomEntry(V(50, 20), Quaternion.LookRotation(Vector3.forward));
            g.CreateVehicleCustomEntry(V(20, 30), Quaternion.LookRotation(Vector3.forward));
            // Validate runs before Finalization so the maps cover the lanes just made.
            // Finalization must leave its progress at 1 and disabled.
            g.Validate();
            FProgress progress = new FProgress();
            g.Finalization(progress);

            Assert.Equal(1f, progress.progress);
            Assert.False(progress.enable);
            // Near paths: a and b see each other, far sees neither, and a road does not count its
            // own connector as near.
            Assert.Contains(b, a.nearPath);
            Assert.Contains(a, b.nearPath);
            Assert.Empty(far.nearPath);
            Assert.DoesNotContain(c, road.nearPath);

            FIEntry[] pede = Entries(g.pedeEntryCount, g.GetPedeEntry);
            // The first baked pedestrian entry sits on a's start. Its rotation keeps +z on +z
            // within 1 degree, matching a's direction.
            Assert.Equal(V(0, 0), pede[0].position);
            Assert.Equal(0f, Vector3.Angle(pede[0].forward * Vector3.forward, Vector3.forward), 1);
            // On each lane the baked entries must be at least 5 apart, yet dense enough that each
            // game point has one within 5.
            foreach (FIPedeLane lane in new FIPedeLane[] { a, b, far })
            {
                AssertSpacing(pede, lane, 5);
                // Dense enough: every game point not near the custom entry is within 5 of an entry.
                for (int i = 0; i < lane.spline.pointCountGame; i++)
                {
                    Vector3 p = lane.spline.GetGamePoint(i);
                    if (Vector3.Distance(p, V(50, 20)) >= 6)
                        Assert.Contains(pede, e => e.laneInstanceID == lane.instanceID && Vector3.Distance(e.position, p) <= 5);
                }
            }
            // No baked entry lands within 5 of the custom pedestrian entry at (50, 20).
            Assert.DoesNotContain(pede, e => Vector3.Distance(e.position, V(50, 20)) < 5);

            FIEntry[] cars = Entries(g.vehicleEntryCount, g.GetVehicleEntry);
            Assert.NotEmpty(cars);
            // Vehicle entries must be at least 10 apart and at least 5 from both road ends, with
            // none within 10 of the custom vehicle entry at (20, 30).
            AssertSpacing(cars, road, 10);
            Assert.All(cars, e => Assert.True(Vector3.Distance(e.position, V(20, 0)) >= 5 && Vector3.Distance(e.position, V(20, 60)) >= 5));
            Assert.DoesNotContain(cars, e => Vector3.Distance(e.position, V(20, 30)) < 10);

            // The connector's heading goes from +z to +x, which is classed as a right turn with an
            // angle between 45 and 135 degrees.
            Assert.Equal(TurnForward.rightTurn, c.turn);
            Assert.InRange(c.angle, 45, 135);
        }

        [Theory]
        [InlineData(TurnForward.none, 1, 9, 1, 12)]
        [InlineData(TurnForward.rightTurn, 3, 9, 6, 9)]
        [InlineData(TurnForward.leftTurn, -3, 9, -6, 9)]
        [InlineData(TurnForward.rightBack, 3, 9, 6, 6, 6, 3, 6, 0)]
        [InlineData(TurnForward.leftBack, -3, 9, -6, 6, -6, 3, -6, 0)]
        public void BakeClassifiesConnectorTurns(TurnForward expected, params int[] xz)
        {
            // Every path starts at the array's default (0, 0, 0), runs up +z through (0,3) and
            // (0,6), then follows the given x, z pairs. With (1,9),(1,12) it only sidesteps and
            // keeps heading +z, so the class is none. Ending on (±6, 9), it heads along ±x, a
            // right or left turn. The four-pair cases end heading -z at x = ±6, turning back.
            FIGraphData g = NewGraph();
            Vector3[] points = new Vector3[3 + xz.Length / 2];
            points[1] = V(0, 3);
            points[2] = V(0, 6);
            for (int i = 0; i < xz.Length / 2; i++)
                points[3 + i] = V(xz[2 * i], xz[2 * i + 1]);
            FIVehicleConnector c = g.CreateVehicleConnector(points);
            // There is no Validate here; Finalization alone has to classify the connector.
            g.Finalization(new FProgress());
            Assert.Equal(expected, c.turn);
        }

        [Fact]
        public void SpawnAndPathQueriesAnswerFromBakedMap()
        {
            // A walkway at x = -10 runs beside a road at x = 0, and the road ends in a connector
            // bending toward +x.
            FIGraphData g = NewGraph();
            FIPedeLane walk = g.CreateLane(V(-10, 0), V(-10, 60));
            FIVehicleLane road = g.CreateVehicleLane(V(0, 0), V(0, 60));
            FIVehicleConnector turn = g.CreateVehicleConnector(V(0, 60), V(0, 64), V(4, 68));
            g.Validate();
            g.Finalization(new FProgress());

            // Nearest-path lookups: (1, 30) is 1 from the road, (3, 67) lies on the bend, and the
            // walkway is the only pedestrian path.
            Assert.Same(road, g.GetNearestVehiclePath(V(1, 30)));
            Assert.Same(turn, g.GetNearestVehiclePath(V(3, 67)));
            Assert.Same(walk, g.GetNearestPedePath(V(0, 30)));
            float distance;
            int index;
            // GetNearst answers with a sampled game point: x is 0, z lies within half a unit of
            // 30, and index names that game point. The distance of 2 is measured from the query to
            // the line.
            Vector3 near = road.GetNearst(V(2, 30), out distance, out index);
            Assert.Equal(0f, near.x);
            Assert.InRange(near.z, 29.5f, 30.5f);
            Assert.Equal(2f, distance, 3);
            Assert.Equal(near, road.spline.GetGamePoint(index));
            Assert.Equal(3f, road.GetDistance(V(3, 45)), 1);

            // An index equal to the count is clamped to the last entry.
            FIEntry last = g.GetVehicleEntry(g.vehicleEntryCount);
            Assert.Same(g.GetVehicleEntry(g.vehicleEntryCount - 1), last);
            // Entries found in a 10.01 radius all lie strictly inside it. GetVehicleEntryOnRadius,
            // with -1 as its middle argument, finds the same number.
            FIEntry[] inRadius = g.GetVehicleEntryInRadius(V(0, 30), 10.01f);
            Assert.All(inRadius, e => Assert.True(Vector3.Distance(e.position, V(0, 30)) < 10.01f));
            Assert.Equal(g.GetVehicleEntryOnRadius(V(0, 30), -1, 10.01f).Length, inRadius.Length);
            // With 0 as the middle argument, the pedestrian OnRadius query finds nothing, while
            // InRadius finds entry 0 at the walkway's start.
            Assert.Empty(g.GetPedeEntryOnRadius(V(-10, 0), 0, 0.01f));
            Assert.Contains(g.GetPedeEntry(0), g.GetPedeEntryInRadius(V(-10, 0), 0.01f));

            // A line refuses an entry within 15 of its ends or near a stagnation.
            Assert.False(road.CanEntry(V(0, 10), 5));
            Assert.False(road.CanEntry(V(0, 50), 5));
            Assert.True(road.CanEntry(V(0, 30), 5));
            // Picks the baked entry near (0, 30), then places a stagnation 4 ahead of it. A check
            // with distance 8 then fails and one with 3 passes. After g.Update the check with 8
            // passes again.
            FIEntry middle = Array.Find(Entries(g.vehicleEntryCount, g.GetVehicleEntry), e => Vector3.Distance(e.position, V(0, 30)) < 6);
            Assert.True(g.CanGameEntry(middle, 8));
            road.AddStagnation(new AIStagnation(road, 60, null, middle.position + V(0, 4), middle.position, 0));
            Assert.False(g.CanGameEntry(middle, 8));
            Assert.True(g.CanGameEntry(middle, 3));
            g.Update();
            Assert.True(g.CanGameEntry(middle, 8));
        }

        [Fact]
        public void XmlRoundTripKeepsTheMap()
        {
            // roadMask -1 and one of each kind of element with non-default values, so every saved
            // field has something to round-trip.
            FIGraphData g = NewGraph();
            g.roadMask = -1;
            FIPedeLane a = g.CreateLane(V(0, 0), V(0, 20));
            FIPedeLane b = g.CreateLane(V(0, 22), V(0, 40));
            FIPedeConnector pc = g.CreateConnector(V(0, 20), V(0, 22));
            pc.laneFrom = a;
            pc.laneTo = b;
            a.AddNextConnector(pc);
            b.AddPrevConnector(pc);
            pc.bezierHandle = new FBezier(V(0, 20), V(0, 22), V(1, 20), V(1, 22));
            FIVehicleLane r = g.CreateVehicleLane(V(10.5f, 0), V(10.5f, 40));
            FIVehicleLane l = g.CreateVehicleLane(V(13, 0), V(13, 40));
            r.laneLeft = l;
            r.Width = 3.5f;
            r.maxSpeed = 40;
            r.instanceName = "road";
            FIVehicleConnector vc = g.CreateVehicleConnector(V(10, 40), V(10, 44), V(14, 48));
            vc.laneFrom = r;
            r.AddNextConnector(vc);
            vc.bezierHandle = new FBezier(V(10, 40), V(14, 48), V(10, 46), V(12, 48));
            g.CreatePedeCustomEntry(V(5, 5), Quaternion.LookRotation(Vector3.right));
            g.CreateVehicleCustomEntry(V(6, 6), Quaternion.LookRotation(Vector3.right));
            // Baking first gives near paths, turn data and entries that the save has to carry.
            g.Validate();
            g.Finalization(new FProgress());
            string file = Path.GetTempFileName();
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                FProgress progress = new FProgress();
                // Saving under sv-SE, whose decimal separator is a comma, and loading under en-US
                // checks that numbers are written independently of the current culture. The
                // caller's culture is restored in finally.
                CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
                g.SaveXml(file, progress);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Assert.Equal(1f, progress.progress);

                FIGraphData h = NewGraph();
                h.LoadXml(file, progress);
                Assert.False(progress.enable);
                // After load, the test compares counts, IDs, points, width, speed, lane links,
                // turn data, Bezier handles, near paths and entries. Links come back as references
                // to objects of the loaded graph h.
                Assert.Equal(-1, h.roadMask.value);
                Assert.Equal(new[] { 2, 1, g.pedeEntryCount, 1 }, new[] { h.pedeLaneCount, h.pedeConnectorCount, h.pedeEntryCount, h.pedeCustomEntryCount });
                Assert.Equal(new[] { 2, 1, g.vehicleEntryCount, 1 }, new[] { h.vehicleLaneCount, h.vehicleConnectorCount, h.vehicleEntryCount, h.vehicleCustomEntryCount });
                FIVehicleLane r2 = h.GetObjectByName("road") as FIVehicleLane;
                Assert.Equal(r.instanceID, r2.instanceID);
                Assert.Equal(r.spline.GetPoints(), r2.spline.GetPoints());
                Assert.Equal(3.5f, r2.Width);
                Assert.Equal(40f, r2.maxSpeed);
                Assert.Same(h.GetVehicleLane(1), r2.laneLeft);
                FIVehicleConnector vc2 = r2.nextConnectors[0];
                Assert.Same(r2, vc2.laneFrom);
                Assert.Equal(vc.turn, vc2.turn);
                Assert.Equal(vc.angle, vc2.angle, 3);
                Assert.Equal(V(12, 48), vc2.bezierHandle.ctrl2);
                FIPedeConnector pc2 = h.GetPedeConnector(0);
                Assert.Same(h.GetPedeLane(0), pc2.laneFrom);
                Assert.Same(pc2, h.GetPedeLane(1).prevConnectors[0]);
                Assert.Equal(V(1, 20), pc2.bezierHandle.ctrl1);
                Assert.Contains(h.GetPedeLane(1), h.GetPedeLane(0).nearPath);
                Assert.Equal(g.GetPedeEntry(3).position, h.GetPedeEntry(3).position);
                Assert.Equal(V(6, 6), h.GetCustomVehicleEntry(0).position);

                // Rewriting the version text in the file makes LoadXml reject it. The graph h,
                // which held the loaded map, ends up empty and with no names.
                File.WriteAllText(file, File.ReadAllText(file).Replace("1.0.0.4", "1.0.0.3"));
                h.LoadXml(file, progress);
                Assert.Equal(0, h.pedeLaneCount + h.vehicleLaneCount + h.pedeEntryCount);
                Assert.Null(h.GetObjectByName("road"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                File.Delete(file);
            }
        }

        [Fact]
        public void AdaptPointsDropsLinesOntoTheRoad()
        {
            FIGraphData g = NewGraph();
            // One vehicle lane lies above the road and one pedestrian lane starts below it.
            FIVehicleLane high = g.CreateVehicleLane(new Vector3(0, 1.5f, 0), new Vector3(0, 3, 20));
            FIPedeLane low = g.CreateLane(new Vector3(5, -3, 0), new Vector3(5, 0.5f, 20));
            g.Validate();
            // With the default roadMask, the call leaves the lane's height unchanged.
            g.AdaptPoints();
            Assert.Equal(1.5f, high.spline.GetStart().y);

            // With roadMask 1, the vehicle lane's ends and game points drop to height 0, and the
            // pedestrian lane's end, 0.5 up, comes down to 0 too.
            g.roadMask = 1;
            g.AdaptPoints();
            Assert.Equal(V(0, 0), high.spline.GetStart());
            Assert.Equal(V(0, 20), high.spline.GetEnd());
            Assert.Equal(0f, high.spline.GetGamePoint(10).y, 4);
            // A point more than 2 below the road keeps its place.
            Assert.Equal(new Vector3(5, -3, 0), low.spline.GetStart());
            Assert.Equal(V(5, 20), low.spline.GetEnd());
        }

        [Fact]
        public void ValidateRebuildsMapsOnlyAfterInvalidate()
        {
            FIGraphData g = NewGraph();
            FIVehicleLane a = g.CreateVehicleLane(V(0, 0), V(0, 30));
            a.instanceName = "main";
            // Validate fills the ID and name maps.
            g.Validate();
            Assert.Same(a, g.GetObjectByID(a.instanceID));
            Assert.Same(a, g.GetObjectByName("main"));

            FIPedeLane p = g.CreateLane(V(10, 0), V(10, 30));
            p.instanceName = "walk";
            // A second Validate does not rebuild them, so the new lane's name stays unknown until
            // Invalidate marks the maps stale.
            g.Validate();
            Assert.Null(g.GetObjectByName("walk"));
            g.Invalidate();
            g.Validate();
            Assert.Same(p, g.GetObjectByID(p.instanceID));
            Assert.Same(p, g.GetObjectByName("walk"));

            // DebugRoad writes to Console, so its output is captured by swapping Console.Out and
            // restoring it in finally. Each written line carries the given tag as a prefix.
            StringWriter log = new StringWriter();
            TextWriter stdout = Console.Out;
            Console.SetOut(log);
            try
            {
                g.DebugRoad("T", "main");
            }
            finally
            {
                Console.SetOut(stdout);
            }
            Assert.Contains("T-name:main", log.ToString());
            Assert.Contains("T-nearpath length:0", log.ToString());
            Assert.Contains("T-nextConnectors length:0", log.ToString());

            // Clear drops both lanes and empties the ID and name maps.
            g.Clear();
            Assert.Null(g.GetObjectByID(a.instanceID));
            Assert.Null(g.GetObjectByName("main"));
            Assert.Equal(0, g.vehicleLaneCount + g.pedeLaneCount);
        }
    }
}
