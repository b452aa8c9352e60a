/*
 * Stores road network objects as child elements of a given XML element and restores them from it.
 * Each TOXML method appends the fields its own class adds and then calls the writer for the next
 * class up, ending in WriteFRoadObjectTOXML. Each ByXML method mirrors that chain: it finds the
 * same tag names with SelectSingleNode, parses them and calls the next reader up. The two sides
 * share only tag names and text formats, so renaming a tag or changing a format on one side breaks
 * reading of files written by the other. Children are looked up by name, so their order inside the
 * parent does not matter when reading.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

namespace DALLERO.Traffic.Road
{
	/// <summary>
	/// FTraffic xml writer and parser
	/// </summary>
	class FTrafficXML
	{
		/// <summary>
		/// Last link of every writer chain. It appends instanceID, written in the invariant
		/// culture, and instanceName as plain text, so these are the final two children of any
		/// parent.
		/// </summary>
		public static void WriteFRoadObjectTOXML(FRoadObject temp,  XmlElement parent)
		{
			XmlElement element1=parent.OwnerDocument.CreateElement("instanceID");
			parent.AppendChild(element1);
			element1.InnerText=temp.instanceID.ToString(CultureInfo.InvariantCulture);

			XmlElement element2=parent.OwnerDocument.CreateElement("instanceName");
			parent.AppendChild(element2);
			element2.InnerText=temp.instanceName;
		}
		
		/// <summary>
		/// Reader for the fields written just above. The parsed id is passed to temp.Create rather
		/// than assigned to a field. If either tag is absent, SelectSingleNode returns null and
		/// reading InnerText throws NullReferenceException.
		/// </summary>
		public static void WriteFRoadObjectByXML(FRoadObject temp, XmlElement parent)
		{
			XmlNode element1=parent.SelectSingleNode("instanceID");
			temp.Create(int.Parse(element1.InnerText, CultureInfo.InvariantCulture));
			XmlNode element2=parent.SelectSingleNode("instanceName");
			temp.instanceName=element2.InnerText;
		}
		/// <summary>
		/// Writes the list of nearby path ids as one string. It also writes the spline points one
		/// level down, under Spline/EPoint, and then adds the road object fields.
		/// </summary>
		public static void WriteFPathLineTOXML(FPathLine temp, XmlElement parent)
		{
			XmlElement element = parent.OwnerDocument.CreateElement("nearPathID");
			parent.AppendChild(element);
			element.InnerText = FTrafficUtils.ConvertIntArryTOString(temp.nearPathID);
			
			XmlElement splineElement = parent.OwnerDocument.CreateElement("Spline");
			parent.AppendChild(splineElement);
			
			XmlElement pointsElement = parent.OwnerDocument.CreateElement("EPoint");
			splineElement.AppendChild(pointsElement);
			
			// All spline points go into the text of a single EPoint element, so the reader must
			// take the same two steps down (Spline, then EPoint) to find them.
			pointsElement.InnerText = FTrafficUtils.ConvertVector3ArrayTOString(temp.spline.GetPoints());
			
			WriteFRoadObjectTOXML(temp, parent);
		}
		
		/// <summary>
		/// Restores the neighbour ids and spline points before the base fields. This means Create
		/// runs last, after these values are already set on temp.
		/// </summary>
		public static void WriteFPathLineByXML(FPathLine temp, XmlElement parent)
		{
			XmlNode element1=parent.SelectSingleNode("nearPathID");
			temp.nearPathID = FTrafficUtils.ConvertStringTOIntArray(element1.InnerText);
			
			XmlNode splineElement=parent.SelectSingleNode("Spline");
			XmlNode pointsElement=splineElement.SelectSingleNode("EPoint");
			temp.spline.SetPoints(FTrafficUtils.ConvertStringTOVector3Array(pointsElement.InnerText));
			
			WriteFRoadObjectByXML(temp, parent);
		}

		/// <summary>
		/// Writes the four bezier vectors as St, EN, CT1 and CT2 under one bezierHandle element. It
		/// then continues the chain with the path line fields, including the spline.
		/// </summary>
		public static void WriteFConnectorTOXML(FConnector temp, XmlElement parent)
		{
			XmlElement element1=parent.OwnerDocument.CreateElement("bezierHandle");
			parent.AppendChild(element1);
			
			XmlElement element2=parent.OwnerDocument.CreateElement("St");
			element1.AppendChild(element2);
			element2.InnerText=FTrafficUtils.ConvertVector3TOString(temp.bezierHandle.st);
			
			XmlElement element3=parent.OwnerDocument.CreateElement("EN");
			element1.AppendChild(element3);
			element3.InnerText=FTrafficUtils.ConvertVector3TOString(temp.bezierHandle.en);
			
			XmlElement element4=parent.OwnerDocument.CreateElement("CT1");
			element1.AppendChild(element4);
			element4.InnerText=FTrafficUtils.ConvertVector3TOString(temp.bezierHandle.ctrl1);
			
			XmlElement element5=parent.OwnerDocument.CreateElement("CT2");
			element1.AppendChild(element5);
			element5.InnerText=FTrafficUtils.ConvertVector3TOString(temp.bezierHandle.ctrl2);
			
			WriteFPathLineTOXML(temp, parent);
		}
		
		public static void WriteFConnectorByXML(FConnector temp, XmlElement parent)
		{
			XmlNode element1=parent.SelectSingleNode("bezierHandle");
			XmlNode element2=element1.SelectSingleNode("St");
			XmlNode element3=element1.SelectSingleNode("EN");
			XmlNode element4=element1.SelectSingleNode("CT1");
			XmlNode element5=element1.SelectSingleNode("CT2");
			
			Vector3 st = FTrafficUtils.ConvertStringTOVector3(element2.InnerText);
			Vector3 en = FTrafficUtils.ConvertStringTOVector3(element3.InnerText);
			Vector3 cl1 = FTrafficUtils.ConvertStringTOVector3(element4.InnerText);
			Vector3 cl2 = FTrafficUtils.ConvertStringTOVector3(element5.InnerText);
			// The handle is replaced with a new FBezier built from the parsed values in the order
			// st, en, ctrl1, ctrl2. Each tag has to go back into the argument slot it was written
			// from.
			temp.bezierHandle = new FBezier(st, en, cl1, cl2);
			
			WriteFPathLineByXML(temp, parent);
		}

		/// <summary>
		/// Adds index and the two lane ids, then the connector, path line and road object fields.
		/// The tag names index, laneFrom and laneTo are the same ones the vehicle connector uses.
		/// </summary>
		public static void WriteFPedeConnectorTOXML(FPedeConnector temp, XmlElement parent)
		{
			XmlElement element1 = parent.OwnerDocument.CreateElement("index");
			element1.InnerText = temp.index.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element1);
			XmlElement element2 = parent.OwnerDocument.CreateElement("laneFrom");
			element2.InnerText = temp.laneFromID.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element2);
			XmlElement element3 = parent.OwnerDocument.CreateElement("laneTo");
			element3.InnerText = temp.laneToID.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element3);
			
			WriteFConnectorTOXML(temp, parent);
		}
		
		public static void WriteFPedeConnectorByXML(FPedeConnector temp, XmlElement parent)
		{
			XmlNode element1 = parent.SelectSingleNode("index");
			// int.Parse throws FormatException on empty or non-numeric text and OverflowException
			// when a value does not fit in an int. The same applies to every int.Parse below.
			temp.index = int.Parse(element1.InnerText, CultureInfo.InvariantCulture);
			XmlNode element2 = parent.SelectSingleNode("laneFrom");
			temp.laneFromID = int.Parse(element2.InnerText, CultureInfo.InvariantCulture);
			XmlNode element3 = parent.SelectSingleNode("laneTo");
			temp.laneToID = int.Parse(element3.InnerText, CultureInfo.InvariantCulture);
			
			WriteFConnectorByXML(temp, parent);
		}
		/// <summary>
		/// Full child order for a vehicle connector parent: index, laneFrom, laneTo, turn, angle,
		/// bezierHandle, nearPathID, Spline, instanceID, instanceName.
		/// </summary>
		public static void WriteFVehicleConnectorTOXML(FVehicleConnector temp, XmlElement parent)
		{
			XmlElement element1 = parent.OwnerDocument.CreateElement("index");
			element1.InnerText = temp.index.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element1);
			XmlElement element2 = parent.OwnerDocument.CreateElement("laneFrom");
			element2.InnerText = temp.laneFromID.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element2);
			XmlElement element3 = parent.OwnerDocument.CreateElement("laneTo");
			element3.InnerText = temp.laneToID.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element3);
			
			XmlElement element4 = parent.OwnerDocument.CreateElement("turn");
			// The turn enum is stored as its underlying integer rather than its name. Reordering
			// or renumbering the TurnForward members changes the meaning of files that were
			// already written.
			element4.InnerText=((int)temp.turn).ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element4);
			XmlElement element5 = parent.OwnerDocument.CreateElement("angle");
			// Numbers are written and read in the invariant culture, so a file reads the same
			// whatever the decimal separator of the machine; the same holds for width and the speeds.
			element5.InnerText=temp.angle.ToString(CultureInfo.InvariantCulture);
			parent.AppendChild(element5);
			
			WriteFConnectorTOXML(temp, parent);
		}
		
		public static void WriteFVehicleConnectorByXML(FVehicleConnector temp, XmlElement parent)
		{

			XmlNode element1 = parent.SelectSingleNode("index");
			temp.index = int.Parse(element1.InnerText, CultureInfo.InvariantCulture);
			XmlNode element2 = parent.SelectSingleNode("laneFrom");
			temp.laneFromID = int.Parse(element2.InnerText, CultureInfo.InvariantCulture);
			XmlNode element3 = parent.SelectSingleNode("laneTo");
			temp.laneToID = int.Parse(element3.InnerText, CultureInfo.InvariantCulture);
			
			XmlNode element4 = parent.SelectSingleNode("turn");
			// The cast back to TurnForward accepts any integer, including one that matches no
			// defined member, without throwing.
			temp.turn=(TurnForward)int.Parse(element4.InnerText, CultureInfo.InvariantCulture);
			XmlNode element5 = parent.SelectSingleNode("angle");
			// A float written in the invariant culture, for example 12.5, is read back as 12.5 on
			// any machine.
			temp.angle = float.Parse(element5.InnerText, CultureInfo.InvariantCulture);
			
			WriteFConnectorByXML(temp, parent);
		}
		/// <summary>
		/// A plain lane adds no elements of its own. Its data is just the path line fields:
		/// neighbour ids, spline and road object.
		/// </summary>
		public static void WriteFLaneTOXML(FLane temp, XmlElement parent)
		{

			WriteFPathLineTOXML(temp, parent);
		}
		public static void WriteFLaneByXML(FLane temp, XmlElement parent)
		{

			WriteFPathLineByXML(temp, parent);
		}
		/// <summary>
		/// Writes index and the previous and next connector id lists as single strings, then the
		/// lane chain. Each list is written as one element rather than one element per id.
		/// </summary>
		public static void WriteFPedeLaneTOXML(FPedeLane temp, XmlElement parent)
		{

			XmlElement element1 = parent.OwnerDocument.CreateElement("index");
			parent.AppendChild(element1);
			element1.InnerText = temp.index.ToString(CultureInfo.InvariantCulture);
			XmlElement element2 = parent.OwnerDocument.CreateElement("PrevConnectorID");
			parent.AppendChild(element2);
			element2.InnerText=FTrafficUtils.ConvertIntArryTOString(temp.prevConnectorsID);
			XmlElement element3 = parent.OwnerDocument.CreateElement("NextConnectorID");
			parent.AppendChild(element3);
			element3.InnerText=FTrafficUtils.ConvertIntArryTOString(temp.nextConnectorsID);
			
			WriteFLaneTOXML(temp, parent);
		}
		/// <summary>
		/// The id lists are rebuilt by ConvertStringTOIntArray, which must accept exactly what
		/// ConvertIntArryTOString produced.
		/// </summary>
		public static void WriteFPedeLaneByXML(FPedeLane temp, XmlElement parent)
		{
			XmlNode element1 = parent.SelectSingleNode("index");
			temp.index = int.Parse(element1.InnerText, CultureInfo.InvariantCulture);
			XmlNode element2 = parent.SelectSingleNode("PrevConnectorID");
			temp.prevConnectorsID = FTrafficUtils.ConvertStringTOIntArray(element2.InnerText);
			XmlNode element3 = parent.SelectSingleNode("NextConnectorID");
			temp.nextConnectorsID = FTrafficUtils.ConvertStringTOIntArray(element3.InnerText);

			
			WriteFLaneByXML(temp, parent);
		}
		/// <summary>
		/// Extends the pedestrian lane layout with width, single neighbour lane ids on each side,
		/// and minimum and maximum speed. Width comes from the Width member, while the other fields
		/// are read directly.
		/// </summary>
		public static void WriteFVehicleLaneTOXML(FVehicleLane temp, XmlElement parent)
		{
			
			XmlElement element1 = parent.OwnerDocument.CreateElement("index");
			parent.AppendChild(element1);
			element1.InnerText = temp.index.ToString(CultureInfo.InvariantCulture);
			XmlElement element2 = parent.OwnerDocument.CreateElement("width");
			parent.AppendChild(element2);
			element2.InnerText=temp.Width.ToString(CultureInfo.InvariantCulture);
			XmlElement element3 = parent.OwnerDocument.CreateElement("PrevConnectorID");
			parent.AppendChild(element3);
			element3.InnerText=FTrafficUtils.ConvertIntArryTOString(temp.prevConnectorsID);
			XmlElement element4 = parent.OwnerDocument.CreateElement("NextConnectorID");
			parent.AppendChild(element4);
			element4.InnerText=FTrafficUtils.ConvertIntArryTOString(temp.nextConnectorsID);
			XmlElement element5 = parent.OwnerDocument.CreateElement("LaneLeftID");
			parent.AppendChild(element5);
			// laneLeftID and laneRightID each hold one integer, unlike the connector lists, which
			// hold several.
			element5.InnerText=temp.laneLeftID.ToString(CultureInfo.InvariantCulture);
			XmlElement element6 = parent.OwnerDocument.CreateElement("LaneRightID");
			parent.AppendChild(element6);
			element6.InnerText=temp.laneRightID.ToString(CultureInfo.InvariantCulture);
			XmlElement element7 = parent.OwnerDocument.CreateElement("MinSpeed");
			parent.AppendChild(element7);
			element7.InnerText=temp.minSpeed.ToString(CultureInfo.InvariantCulture);
			XmlElement element8 = parent.OwnerDocument.CreateElement("MaxSpeed");
			parent.AppendChild(element8);
			element8.InnerText=temp.maxSpeed.ToString(CultureInfo.InvariantCulture);
			
			WriteFLaneTOXML(temp, parent);
		}
		public static void WriteFVehicleLaneByXML(FVehicleLane temp, XmlElement parent)
		{
			
			XmlNode element1 = parent.SelectSingleNode("index");
			temp.index = int.Parse(element1.InnerText, CultureInfo.InvariantCulture);
			XmlNode element2 = parent.SelectSingleNode("width");
			// Width is assigned through the same Width member it was read from when writing.
			temp.Width = float.Parse(element2.InnerText, CultureInfo.InvariantCulture);
			XmlNode element3 = parent.SelectSingleNode("PrevConnectorID");
			temp.prevConnectorsID = FTrafficUtils.ConvertStringTOIntArray(element3.InnerText);
			XmlNode element4 = parent.SelectSingleNode("NextConnectorID");
			temp.nextConnectorsID = FTrafficUtils.ConvertStringTOIntArray(element4.InnerText);
			XmlNode element5 = parent.SelectSingleNode("LaneLeftID");
			temp.laneLeftID = int.Parse(element5.InnerText, CultureInfo.InvariantCulture);
			XmlNode element6 = parent.SelectSingleNode("LaneRightID");
			temp.laneRightID = int.Parse(element6.InnerText, CultureInfo.InvariantCulture);
			XmlNode element7 = parent.SelectSingleNode("MinSpeed");
			temp.minSpeed = float.Parse(element7.InnerText, CultureInfo.InvariantCulture);
			XmlNode element8 = parent.SelectSingleNode("MaxSpeed");
			temp.maxSpeed = float.Parse(element8.InnerText, CultureInfo.InvariantCulture);
			
			WriteFLaneByXML(temp, parent);
		}
		
		/// <summary>
		/// An entry jumps straight to the road object fields and skips the path line level. Its
		/// parent therefore has no nearPathID or Spline children, and FEntry must not be read with
		/// a path line reader.
		/// </summary>
		public static void WriteFEntryTOXML(FEntry temp, XmlElement parent)
		{
			XmlElement element1=parent.OwnerDocument.CreateElement("laneInstanceID");
			parent.AppendChild(element1);
			element1.InnerText=temp.laneInstanceID.ToString(CultureInfo.InvariantCulture);
			XmlElement element2=parent.OwnerDocument.CreateElement("Position");
			parent.AppendChild(element2);
			element2.InnerText= FTrafficUtils.ConvertVector3TOString(temp.position);
			XmlElement element3=parent.OwnerDocument.CreateElement("Quaternion");
			parent.AppendChild(element3);
			// The forward member is stored as a full quaternion under the tag Quaternion, not as a
			// direction vector.
			element3.InnerText= FTrafficUtils.ConvertQuaternionTOString(temp.forward);
			
			WriteFRoadObjectTOXML(temp, parent);
		}
		
		/// <summary>
		/// Reads the lane id, position and rotation, and then passes the parent to the base reader.
		/// As in the other readers, Create is called last.
		/// </summary>
		public static void WriteFEntryByXML(FEntry temp, XmlElement parent)
		{
			XmlNode element1=parent.SelectSingleNode("laneInstanceID");
			temp.laneInstanceID=int.Parse(element1.InnerText, CultureInfo.InvariantCulture);
			XmlNode element2=parent.SelectSingleNode("Position");
			temp.position = FTrafficUtils.ConvertStringTOVector3(element2.InnerText);
			XmlNode element3=parent.SelectSingleNode("Quaternion");
			temp.forward = FTrafficUtils.ConvertStringTOQuaternion(element3.InnerText);

			WriteFRoadObjectByXML(temp, parent);
		}
}
}
