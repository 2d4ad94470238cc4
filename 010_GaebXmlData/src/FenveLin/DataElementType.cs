/*
 * Bit flags for document element kinds, one bit each from Position (1) to LotGrp (256), so one
 * value can combine kinds.
 */
namespace FenveLin {
	using System;
	using System.Xml;
	using System.Xml.Serialization;
	using GaebXmlData;

	[Flags]
	[System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
	public enum DataElementType
	{
		None = 0,
		Position = 1 << 0,
		Structure = 1 << 1,
		TopStructure = 1 << 2,
		HeaderInfo = 1 << 3,
		Preface = 1 << 4,
		Trailer = 1 << 5,
		SignatureLine = 1 << 6,
		StructureRemark = 1 << 7,
        LotGrp = 1 << 8
    }
}
