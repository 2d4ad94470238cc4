using System;
namespace Cyritor.Bim.Ifc.Engine
{public enum EngiType : Int64 {GlobalId = 13}}
