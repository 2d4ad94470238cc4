using System;
using System.Collections;
using System.Collections.Generic;
using static Cyritor.Bim.Ifc.Engine.Core;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A wrapper around the IEE SAA library integer collection type.
/// </summary>
/// <remarks>
/// Provides convenient access to the contents of the referenced collection.
/// </remarks>
public struct IntegerCollection : IEnumerable<long>, IEnumerable, ICollection, IEquatable<IntegerCollection>
{

  public IntegerCollection(
      Model model,
      long handle
    )
  {
    Model = model;
    Handle = handle;
  }

  /// <summary>
  /// Gets the aggregate instance SDAI handle of the collection.
  /// </summary>
  /// <remarks>
  /// This handle can be used in calls to the SDAI.dll methods.
  /// </remarks>
  public long Handle { get; private set; }

  /// <summary>
  /// Gets the parent model of the collection.
  /// </summary>
  public Model Model { get; private set; }

  /// <summary>
  /// Gets the number of integer values in the collection.
  /// </summary>
  public long Count => Handle != 0 ? SdaiGetMemberCount(Handle) : 0;

  /// <summary>
  /// Gets the elements of the collections by their index.
  /// </summary>
  public long this[long index]
  {
    get
    {
      return Get(index);
    }
  }

  /// <summary>
  /// Gets the integer value at the specified index.
  /// </summary>
  public long Get(
      long index
    )
  {
    long value = 0;
    // The value is read as an integer. Valid indices run from 0 to Count - 1, and no bounds check
    // is made here.
    EngiGetAggrElement(this, index, SdaiType.Integer, out value);
    return value;
  }

  /// <summary>
  /// Gets an enumerator to help in iteration of the collection contents.
  /// </summary>
  public IEnumerator<long> GetEnumerator()
  {
    // Count is re-read on every pass, so each step makes another engine call. A zero handle gives
    // Count 0 and yields nothing.
    for (long i = 0; i < Count; i++)
    {
      yield return Get(i);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  /// <summary>
  /// Lets the collection be passed as its handle, as in the element read in Get.
  /// </summary>
  public static implicit operator long(
      IntegerCollection collection
    )
  {
    return collection.Handle;
  }

  /// <summary>
  /// Gets the contents of the aggregate as a string.
  /// </summary>
  public override string ToString()
  {
    // Enumerates every value, so values 3 and 7 give "[3, 7]" and an empty collection gives "[]".
    return "[" + String.Join(", ", this) + "]";
  }

  public override bool Equals(
      object? obj
    )
  {
    if (obj is IntegerCollection)
    {
      var other = (IntegerCollection)obj;
      return (other == this);
    }
    return false;
  }

  public bool Equals(
      IntegerCollection other
    )
  {
    // Compares handles, not contents, so equal values under different handles are unequal.
    return other.Handle == this.Handle;
  }

  public override int GetHashCode()
  {
    return Handle.GetHashCode();
  }

  public static bool operator ==(
      IntegerCollection left,
      IntegerCollection right
    )
  {
    return left.Equals(right);
  }

  public static bool operator !=(
      IntegerCollection left,
      IntegerCollection right
    )
  {
    return !(left == right);
  }

}
