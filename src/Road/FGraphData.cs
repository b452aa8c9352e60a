/*
 * Holds a traffic road network in eight serialized lists, plus one lookup map keyed by instance ID
 * and one keyed by name. The lists cover pedestrian and vehicle lanes, their connectors, generated
 * entry points and hand-placed custom entries. Editing calls create and remove lanes and
 * connectors and keep each list's index fields matching list positions. Finalization then links
 * nearby paths, generates spaced entry points along lanes and classifies vehicle connector turns.
 * SaveXml and LoadXml write and read all lists as one XML tree, and LoadXml ends by calling
 * Validate. Validate rebuilds both maps from the lists, so ID and name lookups only see objects
 * present at the last rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.IO;
using System.Globalization;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// Only the lists and the road mask are marked for serialization; the maps and flags are
	/// rebuilt or reset at run time.
	/// </summary>
	[System.Serializable]
	sealed class FGraphData : FIGraphData, FIGraph {
		/// <summary>
		/// Rejects a candidate pedestrian entry point when an already generated entry on the same
		/// lane is strictly closer than mindistance. Entries on other lanes are ignored, so two
		/// parallel lanes can each get an entry at the same spot. A point exactly mindistance away
		/// is accepted.
		/// </summary>
		private bool CanPedeEntry(Vector3 point,FIPedeLane lane,float mindistance,List<FPedeEntry> entrys) {
			foreach(FPedeEntry entry in entrys) {
				if(lane.instanceID == entry.laneInstanceID)
					if(Vector3.Distance(point,entry.position) < mindistance)
						return false;
			}
			return true;
		}
		/// <summary>
		/// There is no lane check here, so any custom entry blocks candidates on every lane within
		/// mindistance.
		/// </summary>
		private bool CanPedeCustomEntry(Vector3 point,float mindistance,List<FPedeCustomEntry> entrys) {
			foreach(FPedeCustomEntry entry in entrys) {
				if(Vector3.Distance(point,entry.position) < mindistance)
					return false;
			}
			return true;
		}

		/// <summary>
		/// The line is found through the ID map, so it must have been registered by Validate; the
		/// spacing test itself is left to the line's CanEntry.
		/// </summary>
		public bool CanGameEntry(FIEntry entry, float distance)
		{
			FIPathLine line = GetObjectByID(entry.laneInstanceID) as FIPathLine;
			return line.CanEntry(entry.position, distance);
		}

		/// <summary>
		/// Writes a root FTraffic element holding a version string, the road mask, then the
		/// pedestrian and vehicle sections. LoadXml reads them back by the same element names, so
		/// renaming a tag here needs the matching change there. The section writers move progress
		/// from 0.2 to 0.7 along the way.
		/// </summary>
		public void SaveXml(string filename, FProgress buildProgress) {
			buildProgress.enable = true;
			buildProgress.progress = 0.0f;
			XmlDocument document = new XmlDocument();
			document.CreateXmlDeclaration("1.0","utf-8","yes");
			
			XmlElement root = document.CreateElement("FTraffic");
			document.AppendChild(root);
			
			XmlElement version = document.CreateElement("version");			
			// LoadXml only reads the lists when the version text equals this exact string, so
			// changing it makes existing files load as empty graphs.
			version.InnerText = "1.0.0.4";
			root.AppendChild(version);

			XmlElement roadMask = document.CreateElement("RoadMask");
			// The mask is stored as its integer bit value in the invariant culture, matching the
			// int.Parse in LoadXml.
			roadMask.InnerText = this.roadMask.value.ToString(CultureInfo.InvariantCulture);
			root.AppendChild(roadMask);
			buildProgress.progress = 0.1f;
		
			root.AppendChild(SaveXMLPede(document,buildProgress));
			
			root.AppendChild(SaveXMLVehicle(document,buildProgress));
			
			document.Save(filename);
			buildProgress.progress = 1.0f;
			buildProgress.enable = false;
		}
		
		/// <summary>
		/// Each list is written in list order as one child element per item: connectors, then
		/// lanes, generated entries and custom entries. Both entry kinds share one entry writer.
		/// </summary>
		private XmlElement SaveXMLPede(XmlDocument document,FProgress buildProgress) {
			XmlElement pede = document.CreateElement("pede");
			
			XmlElement connectors = document.CreateElement("pedeConnectors");
			pede.AppendChild(connectors);
			foreach(FPedeConnector connector in m_pedeConnectors) {
				XmlElement line = document.CreateElement("PedeConnector");
				connectors.AppendChild(line);
				FTrafficXML.WriteFPedeConnectorTOXML(connector,line);
			}
			buildProgress.progress = 0.2f;
			XmlElement lanes = document.CreateElement("pedeLanes");
			pede.AppendChild(lanes);
			foreach(FPedeLane lane in m_pedeLanes) {
				XmlElement line = document.CreateElement("PedeLane");
				lanes.AppendChild(line);
				FTrafficXML.WriteFPedeLaneTOXML(lane,line);
			}
			buildProgress.progress = 0.3f;
			XmlElement pedeEntrys = document.CreateElement("pedeEntrys");
			pede.AppendChild(pedeEntrys);
			foreach(FPedeEntry entry in m_pedeEntrys) {
				XmlElement line = document.CreateElement("PedeEntry");
				pedeEntrys.AppendChild(line);
				FTrafficXML.WriteFEntryTOXML(entry,line);
			}
			XmlElement customEntrys = document.CreateElement("CustomEntrys");
			pede.AppendChild(customEntrys);
			foreach(FPedeCustomEntry entry in m_pedeCustomEntrys) {
				XmlElement line = document.CreateElement("CustomEntry");
				customEntrys.AppendChild(line);
				FTrafficXML.WriteFEntryTOXML(entry,line);
			}
			buildProgress.progress = 0.4f;
			return pede;
		}
		
		/// <summary>
		/// Mirrors SaveXMLPede for the vehicle lists, moving progress from 0.5 to 0.7. Both
		/// sections name their custom child CustomEntrys and are kept apart only by their parent
		/// element.
		/// </summary>
		private XmlElement SaveXMLVehicle(XmlDocument document,FProgress buildProgress) {
			XmlElement vehicle = document.CreateElement("vehicle");
			
			XmlElement connectors = document.CreateElement("vehicleConnectors");
			vehicle.AppendChild(connectors);
			foreach(FVehicleConnector connector in m_vehicleConnectors) {
				XmlElement line = document.CreateElement("VehicleConnector");
				connectors.AppendChild(line);
				FTrafficXML.WriteFVehicleConnectorTOXML(connector,line);
			}
			buildProgress.progress = 0.5f;
			XmlElement lanes = document.CreateElement("vehicleLanes");
			vehicle.AppendChild(lanes);
			foreach(FVehicleLane lane in m_vehicleLanes) {
				XmlElement line = document.CreateElement("VehicleLane");
				lanes.AppendChild(line);
				FTrafficXML.WriteFVehicleLaneTOXML(lane,line);
			}
			buildProgress.progress = 0.6f;
			XmlElement vehicleEntrys = document.CreateElement("vehicleEntrys");
			vehicle.AppendChild(vehicleEntrys);
			foreach(FVehicleEntry entry in m_vehicleEntrys) {
				XmlElement line = document.CreateElement("VehicleEntry");
				vehicleEntrys.AppendChild(line);
				FTrafficXML.WriteFEntryTOXML(entry,line);
			}
			XmlElement customEntrys = document.CreateElement("CustomEntrys");
			vehicle.AppendChild(customEntrys);
			foreach(FVehicleCustomEntry entry in m_vehicleCustomEntrys) {
				XmlElement line = document.CreateElement("CustomEntry");
				customEntrys.AppendChild(line);
				FTrafficXML.WriteFEntryTOXML(entry,line);
			}
			buildProgress.progress = 0.7f;
			return vehicle;
		}
		
		/// <summary>
		/// Clear empties every list and map before reading, so a failed or partial load leaves the
		/// graph empty or partly filled rather than holding the old data. The road mask is not
		/// touched by Clear and keeps its old value when the version check fails.
		/// </summary>
		public void LoadXml(string filename,FProgress buildProgress) {
			buildProgress.enable = true;
			buildProgress.progress = 0.0f;
			Clear();
			
			XmlDocument document = new XmlDocument();
			// With no resolver set, external resources referenced by the document are not fetched
			// during Load.
			document.XmlResolver = null;
			document.Load(filename);
			XmlNode root = document.SelectSingleNode("FTraffic");
			
			XmlNode version = root.SelectSingleNode("version");
			buildProgress.progress = 0.1f;
			// Any other version text skips all content and leaves the cleared lists empty;
			// Validate still runs below.
			if(version.InnerText == "1.0.0.4") {
				XmlNode roadMask = root.SelectSingleNode("RoadMask");
				m_roadMask.value = int.Parse(roadMask.InnerText, CultureInfo.InvariantCulture);
				LoadXMLPede(root,buildProgress);
				LoadXMLVehicle(root,buildProgress);
			}
			
			buildProgress.progress = 0.8f;
			// Resetting the flag forces Validate to rebuild the maps from the freshly loaded lists
			// instead of returning early.
			isValide = false;
			Validate();
			buildProgress.progress = 1.0f;
			buildProgress.enable = false;
		}
		
		/// <summary>
		/// Reads nodes in the order SaveXMLPede wrote them. The connector, lane and entry sections
		/// must exist, while a missing CustomEntrys section just leaves the custom list empty.
		/// Objects are only appended here; they reach the ID and name maps later through Validate.
		/// </summary>
		public void LoadXMLPede(XmlNode root,FProgress buildProgress) {
			XmlNode pede = root.SelectSingleNode("pede");
			
			XmlNode connectors = pede.SelectSingleNode("pedeConnectors");
			foreach(XmlNode node in connectors.SelectNodes("PedeConnector")) {
				FPedeConnector connector = new FPedeConnector();
				FTrafficXML.WriteFPedeConnectorByXML(connector,node as XmlElement);
				m_pedeConnectors.Add(connector);
			}
			
			buildProgress.progress = 0.2f;
			
			XmlNode lanes = pede.SelectSingleNode("pedeLanes");
			foreach(XmlNode node in lanes.SelectNodes("PedeLane")) {
				FPedeLane lane = new FPedeLane();
				FTrafficXML.WriteFPedeLaneByXML(lane,node as XmlElement);
				m_pedeLanes.Add(lane);
			}
			buildProgress.progress = 0.3f;
			XmlNode entrys = pede.SelectSingleNode("pedeEntrys");
			foreach(XmlNode node in entrys.SelectNodes("PedeEntry")) {
				FPedeEntry entry = new FPedeEntry();
				FTrafficXML.WriteFEntryByXML(entry,node as XmlElement);				
				m_pedeEntrys.Add(entry);
			}
			XmlNode customEntrys = pede.SelectSingleNode("CustomEntrys");
			if(customEntrys != null) {
				foreach(XmlNode node in customEntrys.SelectNodes("CustomEntry")) {
					FPedeCustomEntry entry = new FPedeCustomEntry();
					FTrafficXML.WriteFEntryByXML(entry,node as XmlElement);
					m_pedeCustomEntrys.Add(entry);
				}
			}
			buildProgress.progress = 0.4f;
		}
		
		/// <summary>
		/// Same pattern as LoadXMLPede for the vehicle section, with progress going from 0.5 to
		/// 0.7.
		/// </summary>
		public void LoadXMLVehicle(XmlNode root,FProgress buildProgress) {
			XmlNode vehicle = root.SelectSingleNode("vehicle");
			
			XmlNode connectors = vehicle.SelectSingleNode("vehicleConnectors");
			foreach(XmlNode node in connectors.SelectNodes("VehicleConnector")) {
				FVehicleConnector connector = new FVehicleConnector();
				FTrafficXML.WriteFVehicleConnectorByXML(connector,node as XmlElement);
				m_vehicleConnectors.Add(connector);
			}
			buildProgress.progress = 0.5f;
			XmlNode lanes = vehicle.SelectSingleNode("vehicleLanes");
			foreach(XmlNode node in lanes.SelectNodes("VehicleLane")) {
				FVehicleLane lane = new FVehicleLane();
				FTrafficXML.WriteFVehicleLaneByXML(lane,node as XmlElement);
				m_vehicleLanes.Add(lane);
			}
			buildProgress.progress = 0.6f;
			XmlNode entrys = vehicle.SelectSingleNode("vehicleEntrys");
			foreach(XmlNode node in entrys.SelectNodes("VehicleEntry")) {
				FVehicleEntry entry = new FVehicleEntry();
				FTrafficXML.WriteFEntryByXML(entry,node as XmlElement);				
				m_vehicleEntrys.Add(entry);
			}
			XmlNode customEntrys = vehicle.SelectSingleNode("CustomEntrys");
			if(customEntrys != null) {
				foreach(XmlNode node in customEntrys.SelectNodes("CustomEntry")) {
					FVehicleCustomEntry entry = new FVehicleCustomEntry();
					FTrafficXML.WriteFEntryByXML(entry,node as XmlElement);
					m_vehicleCustomEntrys.Add(entry);
				}
			}
			buildProgress.progress = 0.7f;
		}
		/// <summary>
		/// Layer mask used by the downward raycasts in AdaptPoints; it is also saved and loaded
		/// with the XML.
		/// </summary>
		public LayerMask roadMask {
			get {
				return m_roadMask;
			}
			set {
				m_roadMask = value;
			}
		}
		/// <summary>
		/// Only the ID map is updated; a name map entry for the object stays until the next
		/// Validate rebuilds that map.
		/// </summary>
		public void RemoveRoadObject(FIRoadObject roadobject) {
			if(m_id2ObjectMap.ContainsKey(roadobject.instanceID))
				m_id2ObjectMap.Remove(roadobject.instanceID);
		}
		
		/// <summary>
		/// Indexer assignment, so a second object with the same instance ID replaces the first
		/// instead of throwing.
		/// </summary>
		public void AddRoadObject(FIRoadObject roadobject) {
			m_id2ObjectMap[roadobject.instanceID] = roadobject;
		}

		#region IFGraph 成员
		/// <summary>
		/// Not serialized, so it starts false after loading; each Create method sets it once
		/// something is added.
		/// </summary>
		[System.NonSerialized]
		private bool m_editFlag = false;

		public bool editFlag {
			get {
				return m_editFlag;
			}
			set {
				m_editFlag = value;
			}
		}

		/// <summary>
		/// Snaps every path line's points onto geometry in roadMask. Each point is raised 2 units
		/// and a ray of unlimited length is cast straight down; on a hit the point moves to the hit
		/// position, and on a miss it is kept. Example: a point at height 1 above a surface at 2.5
		/// casts from 3, hits at 2.5, and moves up 1.5. Only objects in the ID map are visited, so
		/// Validate must have run first.
		/// </summary>
		public void AdaptPoints() {
			foreach(FIRoadObject item in m_id2ObjectMap.Values) {
				if(item is FIPathLine) {
					FIPathLine line = item as FIPathLine;
					Vector3[] points = line.spline.GetPoints();
					for(int i = 0;i < points.Length;i ++) {
						Vector3 pos = points[i] + Vector3.up * 2.0f;
						Ray ray = new Ray(pos,-Vector3.up);
						RaycastHit hit;
						if(Physics.Raycast(ray,out hit,float.PositiveInfinity,(int)roadMask)) {
							points[i] = hit.point;
						}
					}
					line.spline.SetPoints(points);
				}
			}
		}


		public void Finalization(FProgress buildProgress) {
			// first find nearby line each other and connect them
			buildProgress.enable = true;
			buildProgress.progress = 0.0f;
			// Clears existing near links first, so the links after this method come only from the
			// pairing pass below.
			foreach(FIRoadObject item in m_id2ObjectMap.Values) {
				if(item is FPathLine)
					(item as FPathLine).nearPath = null;
			}
			buildProgress.progress = 0.2f;
			// Each unordered pair of ID map objects is compared once because j starts at i+1, so
			// the cost grows with the square of the object count. Non-FPathLine objects and direct
			// predecessor or successor pairs are skipped. Any other pair closer than 5 units is
			// linked in both directions.
			for(int i = 0;i < m_id2ObjectMap.Count;i ++) {
				for(int j = i+1;j < m_id2ObjectMap.Count;j ++) {
					// SortedList.Values is indexed in ascending ID order, so pairs follow instance
					// IDs, not list order.
					FIRoadObject obj1 = m_id2ObjectMap.Values[i],obj2 = m_id2ObjectMap.Values[j];
					if(obj1 is FPathLine && obj2 is FPathLine) {
						FPathLine line1 = obj1 as FPathLine,line2 = obj2 as FPathLine;
						if(line1.isPrev(line2) || line1.isNext(line2)) continue;
						float distance = FPathLine.Distance(line1,line2);
						if(distance < 5.0f) {
							line1.AddNearPath(line2);
							line2.AddNearPath(line1);
						}
					}
				}
				// Maps the outer loop onto progress 0.2 to 0.5; for example, i = 50 of 100 objects
				// gives 0.2 + 0.5 * 0.3 = 0.35.
				buildProgress.progress = 0.2f + (float)i / m_id2ObjectMap.Count * 0.30f;
			}

			//create pede entry
			float minDistance = 5.0f;
			m_pedeEntrys.Clear();
			int Num = 0;
			// Walks every game point of each lane in order and keeps a point only when no kept
			// entry on the same lane and no custom entry lies within 5 units. Example: with game
			// points every 2 units, entries land at 0, 6 and 12, because the points at 2 and 4 are
			// closer than 5 to the entry at 0.
			foreach(FPedeLane lane in m_pedeLanes) {
				for(int i = 0;i < lane.spline.pointCountGame;i ++) {
					Vector3 point = lane.spline.GetGamePoint(i);
					if(CanPedeEntry(point,lane,minDistance,m_pedeEntrys) && CanPedeCustomEntry(point,minDistance,m_pedeCustomEntrys) ) {
						FPedeEntry entry = new FPedeEntry();
						// Each generated entry takes its own hash code as its ID.
						entry.Create(entry.GetHashCode());
						entry.position = point;
						entry.forward = Quaternion.LookRotation(lane.spline.GetForward(i));
						entry.laneInstanceID = lane.instanceID;
						entry.splineIndex = i;
						// Num runs across all lanes and only counts kept points, so index equals
						// the entry's position in m_pedeEntrys.
						entry.index = Num++;
						m_pedeEntrys.Add(entry);
					}
				}
			}

			buildProgress.progress = 0.8f;

			//create car entry
			minDistance = 10.0f;
			m_vehicleEntrys.Clear();

			foreach(FVehicleLane lane in m_vehicleLanes) {
				for(int i = 0;i < lane.spline.pointCountGame;i ++) {
					Vector3 point = lane.spline.GetGamePoint(i);
					if(CanVehicleEntry(point,lane,minDistance,m_vehicleEntrys) && CanVehicleCustomEntry(point,minDistance,m_vehicleCustomEntrys) ) {
						FVehicleEntry entry = new FVehicleEntry();
						entry.Create(entry.GetHashCode());
						entry.position = point;
						entry.forward = Quaternion.LookRotation(lane.spline.GetForward(i));
						entry.laneInstanceID = lane.instanceID;
						// Unlike pedestrian entries, no spline index or list index is set here.
						m_vehicleEntrys.Add(entry);
					}
				}
			}

			// Classifies each vehicle connector by the angle between its first and last forward
			// directions. Above 135 degrees it counts as a reversal, above 45 as a turn, otherwise
			// as straight. Example: a connector starting toward +z and ending toward +x measures
			// 90 degrees, so it is a turn.
			foreach(FVehicleConnector connector in m_vehicleConnectors) {
				connector.angle = Vector3.Angle(connector.spline.GetForward(0),connector.spline.GetForward(connector.spline.pointCountGame - 1));
				if(connector.angle > 135.0f) {
					// This rotation takes +z to +x, a 90 degree turn about the up axis. The plane
					// normal therefore points to the right of the connector's start direction, and
					// the plane passes through its start point.
					Quaternion q = Quaternion.FromToRotation(Vector3.forward,Vector3.right);
					Plane plane = new Plane(q * connector.spline.GetForward(0),connector.spline.GetStart());
					// The probe point lies 100 units past the end along the end direction, so its
					// side reflects where the connector leads rather than small offsets of the end
					// point. The positive side is the right side.
					if(plane.GetSide(connector.spline.GetEnd() + connector.spline.GetEndForward() * 100.0f))
						connector.turn = TurnForward.rightBack;
					else connector.turn = TurnForward.leftBack;
				} else if(connector.angle > 45.0f) {
					Quaternion q = Quaternion.FromToRotation(Vector3.forward,Vector3.right);
					Plane plane = new Plane(q * connector.spline.GetForward(0),connector.spline.GetStart());
					// Example: starting at the origin toward +z gives a normal of +x. An end
					// heading +x pushes the probe to large positive x, so the connector becomes
					// rightTurn.
					if(plane.GetSide(connector.spline.GetEnd() + connector.spline.GetEndForward() * 100.0f))
						connector.turn = TurnForward.rightTurn;
					else connector.turn = TurnForward.leftTurn;
				} else connector.turn = TurnForward.none;
			}
			buildProgress.progress = 1.0f;
			buildProgress.enable = false;
		}


		/// <summary>
		/// Logs fields of the object registered under roadname, which must be in the name map built
		/// by Validate. An object matching several of the interfaces below gets each matching block
		/// logged.
		/// </summary>
		public void DebugRoad(string tag, string roadname)
		{
			FIRoadObject obj = GetObjectByName(roadname);
			Debug.Log(tag + "-name:" + obj.instanceName);
			if (obj is FIEntry)
			{
				FIEntry entry = obj as FIEntry;
				Debug.Log(tag + "-lane ID:" + entry.laneInstanceID);
			}


			if (obj is FIPathLine)
			{
				FIPathLine line = obj as FIPathLine;
				Debug.Log(tag + "-nearpath length:" + line.nearPath.Length);
				for (int i = 0; i < line.nearPath.Length; ++i)
				{
					FIPathLine nearline = line.nearPath[i];
					Debug.Log(string.Format("{0} -nearpath + {1}: {2}", tag, i, nearline));

				}
				Debug.Log(tag + "-trafficLight:" + line.trafficLight);
				Debug.Log(tag + "-trafficSelect:" + line.trafficSelect);

				if(line is FIPedeConnector)
				{
					FIPedeConnector cnect = line as FIPedeConnector;
					Debug.Log(tag + "-laneFrom:" + cnect.laneFrom);

					Debug.Log(tag + "-laneTo:" + cnect.laneTo);
				}

				if (line is FIPedeLane)
				{
					FIPedeLane pl = line as FIPedeLane;
					Debug.Log(tag + "-prevConnectors length:" + pl.prevConnectors.Length);
					Debug.Log(tag + "-nextConnectors length:" + pl.nextConnectors.Length);
				}


				if (line is FIVehicleConnector)
				{
					FIVehicleConnector cnect = line as FIVehicleConnector;
					Debug.Log(tag + "-laneFrom:" + cnect.laneFrom);

					Debug.Log(tag + "-laneTo:" + cnect.laneTo);
				}

				if (line is FIVehicleLane)
				{
					FIVehicleLane pl = line as FIVehicleLane;
					Debug.Log(tag + "-prevConnectors length:" + pl.prevConnectors.Length);
					Debug.Log(tag + "-nextConnectors length:" + pl.nextConnectors.Length);
				}
			}
		}

		/// <summary>
		/// Empties both maps and all eight lists; roadMask, editFlag and isValide are left
		/// unchanged.
		/// </summary>
		public void Clear() {
			m_name2ObjectMap.Clear();
			m_id2ObjectMap.Clear();
			ClearPede();
			ClearVehicle();
		}

		/// <summary>
		/// Not serialized, so after deserialization the first Validate call always rebuilds.
		/// </summary>
		[System.NonSerialized]
		private bool isValide = false;

		/// <summary>
		/// Returns early until Invalidate or LoadXml clears the flag. All objects from every list
		/// are registered before any lane or connector is validated against this graph, so at that
		/// point the ID map is complete.
		/// </summary>
		public void Validate() {
			if(isValide) return;
			isValide = true;
			// Rebuilding only from the lists drops any objects added through AddRoadObject that
			// are not in a list.
			m_id2ObjectMap.Clear();
			for(int i = 0;i < m_pedeLanes.Count;i ++) {
				FPedeLane item = m_pedeLanes[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_pedeConnectors.Count;i ++) {
				FPedeConnector item = m_pedeConnectors[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_pedeEntrys.Count;i ++) {
				FPedeEntry item = m_pedeEntrys[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_pedeCustomEntrys.Count;i ++) {
				FPedeCustomEntry item = m_pedeCustomEntrys[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_vehicleLanes.Count;i ++) {
				FVehicleLane item = m_vehicleLanes[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_vehicleConnectors.Count;i ++) {
				FVehicleConnector item = m_vehicleConnectors[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_vehicleEntrys.Count;i ++) {
				FVehicleEntry item = m_vehicleEntrys[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_vehicleCustomEntrys.Count;i ++) {
				FVehicleCustomEntry item = m_vehicleCustomEntrys[i];
				AddRoadObject(item);
			}

			for(int i = 0;i < m_pedeLanes.Count;i ++) {
				FPedeLane item = m_pedeLanes[i];
				item.Validate(this);
			}

			for(int i = 0;i < m_pedeConnectors.Count;i ++) {
				FPedeConnector item = m_pedeConnectors[i];
				item.Validate(this);
			}

			for(int i = 0;i < m_vehicleLanes.Count;i ++) {
				FVehicleLane item = m_vehicleLanes[i];
				item.Validate(this);
			}

			for(int i = 0;i < m_vehicleConnectors.Count;i ++) {
				FVehicleConnector item = m_vehicleConnectors[i];
				item.Validate(this);
			}

			// Names are indexed last, from the ID map, and empty names are skipped. When two
			// objects share a name, the one with the higher ID wins, because Values is iterated in
			// ascending key order.
			m_name2ObjectMap.Clear();
			foreach(FIRoadObject item in m_id2ObjectMap.Values) {
				if(item.instanceName != "")
					m_name2ObjectMap[item.instanceName] = item;
			}
		}
		
		public void Invalidate() {
			isValide = false;
		}

		/// <summary>
		/// Unknown IDs return null rather than throwing.
		/// </summary>
		public FIRoadObject GetObjectByID(int ID) {
			if(m_id2ObjectMap.ContainsKey(ID))
				return m_id2ObjectMap[ID];
			return null;
		}

		/// <summary>
		/// Returns null for names that are not indexed, including any name added since the last
		/// Validate.
		/// </summary>
		public FIRoadObject GetObjectByName(string name) {
			if(m_name2ObjectMap.ContainsKey(name))
				return m_name2ObjectMap[name];
			return null;
		}

		/// <summary>
		/// Clears the per-frame stagnation list on every lane and connector.
		/// </summary>
		public void Update() {
			foreach(FPedeLane lane in m_pedeLanes) {
				lane.m_stagnations.Clear();
			}
			foreach(FPedeConnector lane in m_pedeConnectors) {
				lane.m_stagnations.Clear();
			}
			foreach(FVehicleLane lane in m_vehicleLanes) {
				lane.m_stagnations.Clear();
			}
			foreach(FVehicleConnector lane in m_vehicleConnectors) {
				lane.m_stagnations.Clear();
			}
		}
		#endregion
		#region IFPedeGraph 成员

		public int pedeConnectorCount {
			get {
				return m_pedeConnectors.Count;
			}
		}

		public int pedeLaneCount {
			get {
				return m_pedeLanes.Count;
			}
		}

		/// <summary>
		/// Builds the lane from the given points, appends it, takes its hash code as ID and
		/// renumbers lane indexes. AddRoadObject is not called here; the ID map only gets the lane
		/// when Validate rebuilds from the lists.
		/// </summary>
		public FIPedeLane CreateLane(params Vector3[] pos) {
			FPedeLane line = new FPedeLane(pos);
			m_pedeLanes.Add(line);
			line.Create(line.GetHashCode());
			UpdateLane();
			if(!editFlag) editFlag = true;
			return line;
		}

		/// <summary>
		/// Out-of-range indexes are ignored. Each attached connector is detached from the lane at
		/// its other end, removed from the list by its stored index and from the ID map. Connector
		/// indexes are renumbered after each removal, so the next stored index matches its list
		/// position again.
		/// </summary>
		public void RemoveLane(int index) {
			if(index >= 0 && index < m_pedeLanes.Count) {
				FIPedeLane line = m_pedeLanes[index];
				foreach(FIPedeConnector connector in line.prevConnectors) {
					connector.laneFrom.RemoveNextConnector(connector);
					m_pedeConnectors.RemoveAt(connector.index);
					RemoveRoadObject(connector);
					UpdateConnector();
				}
				foreach(FIPedeConnector connector in line.nextConnectors) {
					connector.laneTo.RemovePrevConnector(connector);
					m_pedeConnectors.RemoveAt(connector.index);
					RemoveRoadObject(connector);
					UpdateConnector();
				}
				m_pedeLanes.RemoveAt(index);
				RemoveRoadObject(line);
				UpdateLane();
			}
		}

		//change the spline direction to opposite.
		public void RevertLane(int index) {
			// Goes through the clamping getter, so an out-of-range index reverts the first or last
			// lane.
			FIPedeLane revertLine = GetPedeLane(index);
			revertLine.Revert();
		}

		/// <summary>
		/// Clamps instead of failing: with 3 lanes, index -1 returns lane 0 and index 7 returns
		/// lane 2. Null is returned only when the list is empty.
		/// </summary>
		public FIPedeLane GetPedeLane(int index) {
			if(m_pedeLanes.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_pedeLanes.Count - 1);
			return m_pedeLanes[index];
		}
		/// <summary>
		/// Keeps each lane's index equal to its list position, which index-based removal relies on.
		/// </summary>
		private void UpdateLane() {
			for(int i = 0;i < m_pedeLanes.Count;i ++) {
				FIPedeLane item = m_pedeLanes[i];
				item.index = i;
			}
		}

		/// <summary>
		/// Same steps as CreateLane, applied to the pedestrian connector list.
		/// </summary>
		public FIPedeConnector CreateConnector(params Vector3[] pos) {
			FPedeConnector line = new FPedeConnector(pos);
			m_pedeConnectors.Add(line);
			line.Create(line.GetHashCode());
			UpdateConnector();
			if(!editFlag) editFlag = true;
			return line;
		}

		public FIPedeConnector GetPedeConnector(int index) {
			if(m_pedeConnectors.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_pedeConnectors.Count - 1);
			return m_pedeConnectors[index];
		}

		/// <summary>
		/// Unhooks the connector from both its lanes before removing it from the list and the ID
		/// map, then renumbers the remaining connectors.
		/// </summary>
		public void RemoveConnector(int index) {
			if(index >= 0 && index < m_pedeConnectors.Count) {
				FIPedeConnector line = m_pedeConnectors[index];
				line.laneFrom.RemoveNextConnector(line);
				line.laneTo.RemovePrevConnector(line);
				m_pedeConnectors.RemoveAt(index);
				RemoveRoadObject(line);
				UpdateConnector();
			}
		}

		/// <summary>
		/// Renumbers connector indexes to list positions; RemoveLane calls it after every single
		/// connector removal.
		/// </summary>
		public void UpdateConnector() {
			for(int i = 0;i < m_pedeConnectors.Count;i ++) {
				FIPedeConnector item = m_pedeConnectors[i];
				item.index = i;
			}
		}

		#endregion
		#region IFPedeGraph 成员

		public FIEntry GetPedeEntry(int index) {
			if(m_pedeEntrys.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_pedeEntrys.Count - 1);
			return m_pedeEntrys[index];
		}

		public int pedeEntryCount {
			get {
				return m_pedeEntrys.Count;
			}
		}

		/// <summary>
		/// Linear scan with a strict comparison, so an entry exactly at radius is excluded.
		/// </summary>
		public FIEntry[] GetPedeEntryInRadius(Vector3 point,float radius) {
			List<FIEntry> entrys = new List<FIEntry>();
			foreach(FIEntry entry in m_pedeEntrys) {
				if(Vector3.Distance(point,entry.position) < radius)
					entrys.Add(entry);
			}
			return entrys.ToArray();
		}

		/// <summary>
		/// Both bounds are exclusive: with min 5 and max 10, entries at distances 5 and 10 are left
		/// out and one at 7 is included.
		/// </summary>
		public FIEntry[] GetPedeEntryOnRadius(Vector3 point,float minRadius,float maxRadius) {
			List<FIEntry> entrys = new List<FIEntry>();
			foreach(FIEntry entry in m_pedeEntrys) {
				float dis = Vector3.Distance(point,entry.position);
				if(dis < maxRadius && dis > minRadius)
					entrys.Add(entry);
			}
			return entrys.ToArray();
		}

		/// <summary>
		/// Returns the new entry's list index, which shifts if an earlier custom entry is later
		/// removed. No lane ID is set, and during Finalization the entry blocks generated entries
		/// on every lane.
		/// </summary>
		public int CreatePedeCustomEntry(Vector3 postion,Quaternion rotation) {
			FPedeCustomEntry entry = new FPedeCustomEntry();
			entry.Create(entry.GetHashCode());
			entry.position = postion;
			entry.forward = rotation;
			m_pedeCustomEntrys.Add(entry);
			return m_pedeCustomEntrys.Count - 1;
		}
		/// <summary>
		/// Clamped like the getters, so an out-of-range index removes the first or last custom
		/// entry; an empty list is left untouched. The ID map keeps the removed entry until the
		/// next Validate.
		/// </summary>
		public void RemovePedeCustomEntry(int index) {
			if(m_pedeCustomEntrys.Count > 0) {
				index = Mathf.Clamp(index,0,m_pedeCustomEntrys.Count - 1);
				m_pedeCustomEntrys.RemoveAt(index);
			}
		}
		public int pedeCustomEntryCount {
			get {
				return m_pedeCustomEntrys.Count;
			}
		}
		public FIEntry GetCustomPedeEntry(int index) {
			if(m_pedeCustomEntrys.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_pedeCustomEntrys.Count - 1);
			return m_pedeCustomEntrys[index];
		}
		public void ClearPedeCustomEntry() {
			m_pedeCustomEntrys.Clear();
		}
		#endregion
		#region IFPedeGraph Member
		/// <summary>
		/// Only the lists are cleared; the ID and name maps keep the old objects until Validate
		/// rebuilds them.
		/// </summary>
		public void ClearPede() {
			m_pedeConnectors.Clear();
			m_pedeEntrys.Clear();
			m_pedeLanes.Clear();
			m_pedeCustomEntrys.Clear();
		}

		/// <summary>
		/// Lanes are scanned before connectors, and the strict comparison keeps the earlier
		/// candidate on ties, so a lane beats an equally distant connector. Returns null when both
		/// lists are empty.
		/// </summary>
		public FIPathLine GetNearestPedePath(Vector3 position) {
			FIPathLine path = null;
			float dis = float.PositiveInfinity;
			foreach(FPedeLane lane in m_pedeLanes) {
				float d = lane.GetDistance(position);
				if(dis > d) {
					dis = d;
					path = lane;
				}
			}
			foreach(FPedeConnector connector in m_pedeConnectors) {
				float d = connector.GetDistance(position);
				if(dis > d) {
					dis = d;
					path = connector;
				}
			}
			return path;
		}
		#endregion

		#region IFVehicleGraph 成员



		public int vehicleLaneCount {
			get {
				return m_vehicleLanes.Count;
			}
		}

		public int vehicleConnectorCount {
			get {
				return m_vehicleConnectors.Count;
			}
		}

		public int vehicleEntryCount {
			get {
				return m_vehicleEntrys.Count;
			}
		}

		/// <summary>
		/// Same steps as CreateLane, applied to the vehicle lane list.
		/// </summary>
		public FIVehicleLane CreateVehicleLane(params Vector3[] pos) {
			FVehicleLane line = new FVehicleLane(pos);
			m_vehicleLanes.Add(line);
			line.Create(line.GetHashCode());
			UpdateVehicleLane();
			if(!editFlag) editFlag = true;
			return line;
		}

		/// <summary>
		/// Same detach, remove and renumber sequence as RemoveLane, using the vehicle lists.
		/// </summary>
		public void RemoveVehicleLane(int index) {
			if(index >= 0 && index < m_vehicleLanes.Count) {
				FIVehicleLane line = m_vehicleLanes[index];
				foreach(FIVehicleConnector connector in line.prevConnectors) {
					connector.laneFrom.RemoveNextConnector(connector);
					m_vehicleConnectors.RemoveAt(connector.index);
					RemoveRoadObject(connector);
					UpdateVehicleConnector();
				}
				foreach(FIVehicleConnector connector in line.nextConnectors) {
					connector.laneTo.RemovePrevConnector(connector);
					m_vehicleConnectors.RemoveAt(connector.index);
					RemoveRoadObject(connector);
					UpdateVehicleConnector();
				}
				m_vehicleLanes.RemoveAt(index);
				RemoveRoadObject(line);
				UpdateVehicleLane();
			}
		}

		//change the spline direction to opposite.
		public void RevertVehicleLane(int index) {
			FIVehicleLane revertLine = GetVehicleLane(index);
			revertLine.Revert();
		}

		/// <summary>
		/// Clamps like GetPedeLane and returns null only for an empty list.
		/// </summary>
		public FIVehicleLane GetVehicleLane(int index) {
			if(m_vehicleLanes.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_vehicleLanes.Count - 1);
			return m_vehicleLanes[index];
		}
		private void UpdateVehicleLane() {
			for(int i = 0;i < m_vehicleLanes.Count;i ++) {
				FIVehicleLane item = m_vehicleLanes[i];
				item.index = i;
			}
		}

		public FIVehicleConnector CreateVehicleConnector(params Vector3[] pos) {
			FVehicleConnector line = new FVehicleConnector(pos);
			m_vehicleConnectors.Add(line);
			line.Create(line.GetHashCode());
			UpdateVehicleConnector();
			if(!editFlag) editFlag = true;
			return line;
		}

		public FIVehicleConnector GetVehicleConnector(int index) {
			if(m_vehicleConnectors.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_vehicleConnectors.Count - 1);
			return m_vehicleConnectors[index];
		}

		/// <summary>
		/// Same as RemoveConnector, applied to the vehicle connector list.
		/// </summary>
		public void RemoveVehicleConnector(int index) {
			if(index >= 0 && index < m_vehicleConnectors.Count) {
				FIVehicleConnector line = m_vehicleConnectors[index];
				line.laneFrom.RemoveNextConnector(line);
				line.laneTo.RemovePrevConnector(line);
				m_vehicleConnectors.RemoveAt(index);
				RemoveRoadObject(line);
				UpdateVehicleConnector();
			}
		}

		public void UpdateVehicleConnector() {
			for(int i = 0;i < m_vehicleConnectors.Count;i ++) {
				FIVehicleConnector item = m_vehicleConnectors[i];
				item.index = i;
			}
		}

		public FIEntry GetVehicleEntry(int index) {
			if(m_vehicleEntrys.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_vehicleEntrys.Count - 1);
			return m_vehicleEntrys[index];
		}

		/// <summary>
		/// Same strict radius test as GetPedeEntryInRadius, over generated vehicle entries only.
		/// </summary>
		public FIEntry[] GetVehicleEntryInRadius(Vector3 point,float radius) {
			List<FIEntry> entrys = new List<FIEntry>();
			foreach(FIEntry entry in m_vehicleEntrys) {
				if(Vector3.Distance(point,entry.position) < radius)
					entrys.Add(entry);
			}
			return entrys.ToArray();
		}

		/// <summary>
		/// Both bounds are exclusive, as in GetPedeEntryOnRadius.
		/// </summary>
		public FIEntry[] GetVehicleEntryOnRadius(Vector3 point,float minRadius,float maxRadius) {
			List<FIEntry> entrys = new List<FIEntry>();
			foreach(FIEntry entry in m_vehicleEntrys) {
				float dis = Vector3.Distance(point,entry.position);
				if(dis < maxRadius && dis > minRadius)
					entrys.Add(entry);
			}
			return entrys.ToArray();
		}
		#endregion

		#region IFVehicleGraph Member
		public void ClearVehicle() {
			m_vehicleConnectors.Clear();
			m_vehicleEntrys.Clear();
			m_vehicleLanes.Clear();
			m_vehicleCustomEntrys.Clear();
		}

		/// <summary>
		/// Same tie rule as GetNearestPedePath: lanes win over equally distant connectors, and
		/// empty lists give null.
		/// </summary>
		public FIPathLine GetNearestVehiclePath(Vector3 position) {
			FIPathLine path = null;
			float dis = float.PositiveInfinity;
			foreach(FVehicleLane lane in m_vehicleLanes) {
				float d = lane.GetDistance(position);
				if(dis > d) {
					dis = d;
					path = lane;
				}
			}
			foreach(FVehicleConnector connector in m_vehicleConnectors) {
				float d = connector.GetDistance(position);
				if(dis > d) {
					dis = d;
					path = connector;
				}
			}
			return path;
		}
		#endregion

		#region IFVehicleGraph Member

		/// <summary>
		/// Example with mindistance 10: a point 4 units from the lane start is rejected outright. A
		/// point 6 units from both ends passes those checks and is then accepted only if no
		/// same-lane entry lies within 10.
		/// </summary>
		private bool CanVehicleEntry(Vector3 point,FIVehicleLane lane,float mindistance,List<FVehicleEntry> entrys) {
			if(Vector3.Distance(point,lane.spline.GetStart()) < mindistance/2.0f) return false;
			if(Vector3.Distance(point,lane.spline.GetEnd()) < mindistance/2.0f) return false;
			foreach(FVehicleEntry entry in entrys) {
				if(entry.laneInstanceID == lane.instanceID)
					if(Vector3.Distance(point,entry.position) < mindistance)
						return false;
			}
			return true;
		}
		/// <summary>
		/// No lane check, so each vehicle custom entry blocks generated entries on every lane
		/// within mindistance.
		/// </summary>
		private bool CanVehicleCustomEntry(Vector3 point,float mindistance,List<FVehicleCustomEntry> entrys) {
			foreach(FVehicleCustomEntry entry in entrys) {
				if(Vector3.Distance(point,entry.position) < mindistance)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the new entry's list index; no lane ID is set.
		/// </summary>
		public int CreateVehicleCustomEntry(Vector3 postion,Quaternion rotation) {
			FVehicleCustomEntry entry = new FVehicleCustomEntry();
			entry.Create(entry.GetHashCode());			
			entry.position = postion;
			entry.forward = rotation;
			m_vehicleCustomEntrys.Add(entry);
			return m_vehicleCustomEntrys.Count - 1;
		}
		/// <summary>
		/// Clamped, so an out-of-range index removes the first or last entry; nothing happens on an
		/// empty list.
		/// </summary>
		public void RemoveVehicleCustomEntry(int index) {
			if(m_vehicleCustomEntrys.Count > 0) {
				index = Mathf.Clamp(index,0,m_vehicleCustomEntrys.Count - 1);
				m_vehicleCustomEntrys.RemoveAt(index);
			}
		}
		public int vehicleCustomEntryCount {
			get {
				return m_vehicleCustomEntrys.Count;
			}
		}
		public FIEntry GetCustomVehicleEntry(int index) {
			if(m_vehicleCustomEntrys.Count == 0) return null;
			index = Mathf.Clamp(index,0,m_vehicleCustomEntrys.Count - 1);
			return m_vehicleCustomEntrys[index];
		}
		public void ClearVehicleCustomEntry() {
			m_vehicleCustomEntrys.Clear();
		}
		#endregion
		/// <summary>
		/// Serialized with the asset, and also written to and read from the XML.
		/// </summary>
		[SerializeField]
		private LayerMask m_roadMask;
		/// <summary>
		/// Not serialized; Validate rebuilds it from the lists. SortedList keeps keys in ascending
		/// order, which fixes the visiting order in AdaptPoints, Finalization and the name rebuild.
		/// </summary>
		private SortedList<int,FIRoadObject> m_id2ObjectMap = new SortedList<int,FIRoadObject>();
		/// <summary>
		/// Filled only at the end of Validate, from the ID map.
		/// </summary>
		private Dictionary<string,FIRoadObject> m_name2ObjectMap = new Dictionary<string,FIRoadObject>();

		[SerializeField]
		private List<FPedeConnector> m_pedeConnectors = new List<FPedeConnector>();
		[SerializeField]
		private List<FPedeLane> m_pedeLanes = new List<FPedeLane>();
		[SerializeField]
		private List<FPedeEntry> m_pedeEntrys = new List<FPedeEntry>();
		[SerializeField]
		private List<FPedeCustomEntry> m_pedeCustomEntrys = new List<FPedeCustomEntry>();

		[SerializeField]
		private List<FVehicleConnector> m_vehicleConnectors = new List<FVehicleConnector>();
		[SerializeField]
		private List<FVehicleLane> m_vehicleLanes = new List<FVehicleLane>();
		[SerializeField]
		private List<FVehicleEntry> m_vehicleEntrys = new List<FVehicleEntry>();
		[SerializeField]
		private List<FVehicleCustomEntry> m_vehicleCustomEntrys = new List<FVehicleCustomEntry>();
	}
}
