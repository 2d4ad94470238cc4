using System;
namespace Cyritor.Bim.Ifc.Engine
{public enum Mode : Int32 {UniqueVertex = 0,UniqueIndex = 1,SingleLevelTransform = 2,NestedTransform = 3}}
