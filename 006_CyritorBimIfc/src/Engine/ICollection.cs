using System;
namespace Cyritor.Bim.Ifc.Engine
{public interface ICollection : System.Collections.IEnumerable{Int64 Count{ get;}Int64 Handle{ get;}Cyritor.Bim.Ifc.Engine.Model Model{ get;}}}
