using System.Collections;
using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of real values, read like IntegerCollection.
/// </summary>
public struct RealCollection : IEnumerable<double>, ICollection
{
  public RealCollection(
      Model model,
      long handle
    )
  {
    Model = model;
    Handle = handle;
  }

  public long Handle { get; private set; }

  public Model Model { get; private set; }

  public long Count => Handle != 0 ? SdaiGetMemberCount(Handle) : 0;

  public double Get(
      long index
    )
  {
    double value = 0;
    EngiGetAggrElement(Handle, index, SdaiType.Real, out value);
    return value;
  }

  public IEnumerator<double> GetEnumerator()
  {
    for (long i = 0; i < Count; i++)
    {
      yield return Get(i);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }
}
