using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// A collection of items.
/// </summary>
public struct ItemCollection : IEnumerable<Item>, ICollection, IEquatable<ItemCollection>, IReadOnlyList<Item>
{
    /// <summary>
    /// Create a new SDAI aggregate instance.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="handle">The SDAI instance handle.</param>
    public ItemCollection(Model model, long handle)
    {
        // A handle of 0 stands for a NULL aggregate, and Count then reports 0 without calling the
        // engine.
        Model = model;
        Handle = handle;
    }

    /// <summary>
    /// Gets the SDAI instance handle.
    /// </summary>
    public long Handle { get; private set; }

    /// <summary>
    /// Gets the owning model.
    /// </summary>
    public Model Model { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is NULL ($).
    /// </summary>
    public bool IsNull => Handle == 0;

    /// <summary>
    /// Gets the number of items in the aggregate.
    /// </summary>
    public long Count => Handle == 0
        ? 0
        : Core.SdaiGetMemberCount(Handle);

    /// <summary>
    /// The cast is unchecked, so a member count above int.MaxValue would wrap to a negative number.
    /// </summary>
    int IReadOnlyCollection<Item>.Count => (int)Count!;

    /// <inheritdoc/>
    public Item this[int index] => Get(index);

    /// <inheritdoc/>
    public Item this[long index] => Get(index);

    /// <summary>
    /// Implicit conversion from <see cref="ItemCollection"/> to <see langword="long"/>.
    /// </summary>
    /// <param name="collection">The collection instance.</param>
    /// <returns>The instance handle.</returns>
    public static implicit operator long(ItemCollection collection) => collection.Handle;

    /// <summary>
    /// IEquatable.
    /// </summary>
    public static bool operator ==(ItemCollection left, ItemCollection right) => left.Equals(right);

    /// <summary>
    /// IEquatable.
    /// </summary>
    public static bool operator !=(ItemCollection left, ItemCollection right) => !(left == right);

    /// <summary>
    /// Gets a element by its index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>Returns the item at the specified index.</returns>
    public Item Get(long index)
    {
        // The engine's status result is discarded, so the returned item wraps whatever handle the
        // engine wrote out.
        _ = Core.EngiGetAggrElement(Handle, index, SdaiType.Instance, out long pInstance);
        return new Item(Model, pInstance);
    }

    /// <summary>
    /// IEnumerable GetEnumerator implementation.
    /// </summary>
    public IEnumerator<Item> GetEnumerator()
    {
        // Count is read from the engine on every iteration, and a NULL aggregate yields no items.
        for (int i = 0; i < Count; i++)
        {
            yield return Get(i);
        }
    }

    /// <summary>
    /// See <see cref="IEnumerable.GetEnumerator"/>.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// See <see cref="object.ToString()"/>.
    /// </summary>
    public override string ToString()
    {
        // Each element is formatted by Item.ToString, which reads GlobalId and type name from the
        // engine per element.
        return "[" + string.Join(", ", this) + "]";
    }

    /// <summary>
    /// IEquatable.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is ItemCollection aggr)
        {
            return aggr == this;
        }

        return false;
    }

    /// <summary>
    /// IEquatable.
    /// </summary>
    public bool Equals(ItemCollection other)
    {
        // Only the handle is compared, so collections from different models with the same handle
        // are equal.
        return Handle == other.Handle;
    }

    /// <summary>
    /// IEquatable.
    /// </summary>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
