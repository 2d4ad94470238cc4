using System;
namespace Cyritor.Bim.Ifc
{public enum IfcUnitName : Int32 {Unknown = 0,Ampere = 1,Becquerel = 2,Candela = 3,Coulomb = 4,Cubic_Metre = 5,Degree_Celsius = 6,Farad = 7,Gram = 8,Gray = 9,Henry = 10,Hertz = 11,Joule = 12,Kelvin = 13,Lumen = 14,Lux = 15,Metre = 16,Mole = 17,Newton = 18,Ohm = 19,Pascal = 20,Radian = 21,Second = 22,Siemens = 23,Sievert = 24,Square_Metre = 25,Steradian = 26,Tesla = 27,Volt = 28,Watt = 29,Weber = 30,Foot = 31,Square_Foot = 32}}
