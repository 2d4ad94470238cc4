using System.Collections;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// The attributes of an item by name, each value read by the type its entity declares:
/// an Item, a collection, a number, a bool or else the text.
/// </summary>
public struct AttributeCollection : IEnumerable<KeyValuePair<string, object>>
{
  public AttributeCollection(
      Item item
    )
  {
    Item = item;
  }

  public Item Item { get; private set; }

  public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
  {
    foreach (var argument in Item.Entity.Arguments)
    {
      yield return new KeyValuePair<string, object>(argument.Name, GetValue(argument.Name, argument.Type));
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  private object GetValue(
      string name,
      SdaiType type
    )
  {
    switch (type)
    {
      case SdaiType.Instance:
        return Core.SdaiGetInstanceAttrBN(Item, name);
      case SdaiType.Aggr:
        return Core.SdaiGetAggrAttrBN(Item, name);
      case SdaiType.Integer:
        return Core.SdaiGetIntAttrBN(Item, name);
      case SdaiType.Real:
        return Core.SdaiGetRealAttrBN(Item, name);
      case SdaiType.Boolean:
        return Core.SdaiGetBoolAttrBN(Item, name);
      default:
        return Core.SdaiGetStringAttrBN(Item, name);
    }
  }
}
