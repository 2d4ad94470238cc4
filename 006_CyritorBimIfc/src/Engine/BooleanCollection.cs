using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of boolean values, read like IntegerCollection.
/// </summary>
public class BooleanCollection : ValueCollection<bool>
{
  public BooleanCollection(
      Model model,
      long handle
    )
    : base(model, handle)
  {
  }

  public override bool Get(
      long index
    )
  {
    long value = 0;
    EngiGetAggrElement(Handle, index, SdaiType.Boolean, out value);
    return value != 0;
  }
}
