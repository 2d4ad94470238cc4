using System;
namespace Cyritor.Bim.Ifc
{public enum IfcType : Int32 {Unknown = 0,IfcProduct = 1,IfcProject = 2,IfcNamedUnit = 3,IfcSite = 4,IfcSpace = 5,IfcOpeningElement = 6,IfcRelSpaceBoundary = 7,IfcFeatureElement = 8,IfcElementComponent = 9,IfcFurnishingElement = 10,IfcVirtualElement = 11,IfcElementAssembly = 12,IfcDistributionElement = 13,IfcTransportElement = 14,IfcElectricalElement = 15,IfcEquipmentElement = 16,IfcReinforcingElement = 17}}
