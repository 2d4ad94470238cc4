using System.Collections;
using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of plain values, read like IntegerCollection; Get reads one element.
/// </summary>
public abstract class ValueCollection<T> : IEnumerable<T>, ICollection
{
  protected ValueCollection(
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

  public abstract T Get(
      long index
    );

  public IEnumerator<T> GetEnumerator()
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
