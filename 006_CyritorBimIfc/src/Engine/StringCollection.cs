using System.Collections;
using System.Runtime.InteropServices;
using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of string values, read like IntegerCollection.
/// </summary>
public struct StringCollection : IEnumerable<string>, ICollection
{
  public StringCollection(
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

  public string Get(
      long index
    )
  {
    IntPtr value = IntPtr.Zero;
    // Unicode is requested so the pointer can be decoded as UTF-16.
    EngiGetAggrElement(Handle, index, SdaiType.Unicode, out value);
    return Marshal.PtrToStringUni(value);
  }

  public IEnumerator<string> GetEnumerator()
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
