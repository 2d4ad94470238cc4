using System;
namespace Cyritor.Bim.Ifc
{public enum SdaiType : Int64 {Adb = 1,Aggr = 2,Binary = 3,Boolean = 4,Enum = 5,Instance = 6,Integer = 7,Logical = 8,Real = 9,String = 10,Unicode = 11,Expressstring = 12,Magic0 = 0,Magic38 = 38,SelectType = 38}}
