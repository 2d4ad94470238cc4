using System;
namespace Cyritor.Bim.Ifc
{public enum IfcLogical : Int32 {False = 0,True = 1,Unknown = 2}}
