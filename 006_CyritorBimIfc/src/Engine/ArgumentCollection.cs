using System.Collections;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// The arguments of an entity as name and type, read from the engine on each access.
/// </summary>
public struct ArgumentCollection : IEnumerable<(string Name, SdaiType Type)>
{
  public ArgumentCollection(
      Entity entity
    )
  {
    Entity = entity;
  }

  public Entity Entity { get; private set; }

  public long Count => Core.EngiGetEntityNoArguments(Entity);

  public (string Name, SdaiType Type) Get(
      long index
    )
  {
    return (Core.EngiGetEntityArgumentName(Entity, index), Core.EngiGetEntityArgumentType(Entity, index));
  }

  public IEnumerator<(string Name, SdaiType Type)> GetEnumerator()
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
