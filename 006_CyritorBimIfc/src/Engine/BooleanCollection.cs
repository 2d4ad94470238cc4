using System.Collections;
using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of boolean values, read like IntegerCollection.
/// </summary>
public struct BooleanCollection : IEnumerable<bool>, ICollection
{
  public BooleanCollection(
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

  public bool Get(
      long index
    )
  {
    long value = 0;
    EngiGetAggrElement(Handle, index, SdaiType.Boolean, out value);
    return value != 0;
  }

  public IEnumerator<bool> GetEnumerator()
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
