using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around an aggregate of real values, read like IntegerCollection.
/// </summary>
public class RealCollection : ValueCollection<double>
{
  public RealCollection(
      Model model,
      long handle
    )
    : base(model, handle)
  {
  }

  public override double Get(
      long index
    )
  {
    double value = 0;
    EngiGetAggrElement(Handle, index, SdaiType.Real, out value);
    return value;
  }
}
