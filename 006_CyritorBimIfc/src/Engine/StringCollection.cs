using System.Runtime.InteropServices;
using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of string values, read like IntegerCollection.
/// </summary>
public class StringCollection : ValueCollection<string>
{
  public StringCollection(
      Model model,
      long handle
    )
    : base(model, handle)
  {
  }

  public override string Get(
      long index
    )
  {
    IntPtr value = IntPtr.Zero;
    // Unicode is requested so the pointer can be decoded as UTF-16.
    EngiGetAggrElement(Handle, index, SdaiType.Unicode, out value);
    return Marshal.PtrToStringUni(value);
  }
}
