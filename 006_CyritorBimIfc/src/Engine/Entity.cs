using System;

namespace Cyritor.Bim.Ifc.Engine;


/// <summary>
/// Represents an SDAI entity instance in the Model.
/// </summary>
public struct Entity : IEquatable<Entity>
{

  public Entity(
      Model model,
      long handle
    )
  {
    Model = model;
    Handle = handle;
  }

  /// <summary>
  /// Gets the parent Model of the entity.
  /// </summary>
  public Model Model { get; private set; }

  /// <summary>
  /// Gets the SDAI handle of the entity.
  /// </summary>
  /// <remarks>
  /// This handle can be passed to SDAI.dll functions to access entity instance data.
  /// </remarks>
  public long Handle { get; private set; }

  /// <summary>
  /// Gets a collection of entities of this type in the model. 
  /// </summary>
  public ItemCollection Items
  {
    get
    {
      // The extent is fetched from the engine on every read, and each read returns a new
      // ItemCollection over that extent.
      long aggregateInst = Core.SdaiGetEntityExtent(Model, this);
      return new ItemCollection(Model, aggregateInst);
    }
  }

  /// <summary>
  /// Gets the parent of the entity.
  /// </summary>
  public Entity Parent
  {
    get
    {
      return new Entity(Model, Core.EngiGetEntityParent(Handle));
    }
  }

  /// <summary>
  /// Gets the name of the entity type as a string.
  /// </summary>
  public string TypeName
  {
    get
    {
      return Core.EngiGetEntityName(Handle);
    }
  }

  /// <summary>
  /// Gets the name of the entity type as an IfcType enumeration member.
  /// </summary>
  public IfcType Type
  {
    get
    {
      return GetEntityType(Core.EngiGetEntityName(Handle));
    }
  }

  /// <summary>
  /// Gets the collection of arguments of the entity.
  /// </summary>
  public ArgumentCollection Arguments => new ArgumentCollection(this);

  /// <summary>
  /// Gets the IfcType enumeration member from the specified type name string.
  /// </summary>
  public static IfcType GetEntityType(
      string name
    )
  {
    var result = IfcType.Unknown;
    // Parsing ignores case, so "IFCWALL" and "IfcWall" give the same member.
    Enum.TryParse(name, true, out result);
    return result;
  }

  /// <summary>
  /// Gets the name of the entity type as a string.
  /// </summary>
  public override string ToString()
  {
    return TypeName;
  }

  /// <summary>
  /// Lets an Entity be passed wherever an engine handle is expected, as in the extent call above.
  /// </summary>
  public static implicit operator long(
      Entity entity
    )
  {
    return entity.Handle;
  }

  public override bool Equals(
      object? obj
    )
  {
    if (obj is Entity)
    {
      var other = (Entity)obj;
      // Routes through == so that every equality path uses the one handle comparison.
      return (other == this);
    }
    return false;
  }

  public bool Equals(
      Entity other
    )
  {
    // Only the handle is compared; Model is not considered.
    return (other.Handle == this.Handle);
  }

  public override int GetHashCode()
  {
    // Hashes the handle alone so that equal entities always hash alike.
    return Handle.GetHashCode();
  }

  public static bool operator ==(
      Entity left,
      Entity right
    )
  {
    return left.Equals(right);
  }

  public static bool operator !=(
      Entity left,
      Entity right
    )
  {
    return !(left == right);
  }
}
