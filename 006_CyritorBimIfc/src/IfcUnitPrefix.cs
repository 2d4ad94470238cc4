using System;
namespace Cyritor.Bim.Ifc
{public enum IfcUnitPrefix : Int32 {None = 0,Unknown = 1,Exa = 2,Peta = 3,Tera = 4,Giga = 5,Mega = 6,Kilo = 7,Hecto = 8,Deca = 9,Deci = 10,Centi = 11,Milli = 12,Micro = 13,Nano = 14,Pico = 15,Fempto = 16,Atto = 17}}
