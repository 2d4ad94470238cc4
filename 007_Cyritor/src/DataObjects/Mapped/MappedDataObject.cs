/*
 * Base for mapped objects, carrying a string Id annotated as never null.
 */
using System.Diagnostics.CodeAnalysis;
using Cyritor.Interfaces;

namespace Cyritor.DataObjects.Mapped;

public abstract class MappedDataObject : IMappedDataObject
{
    public string Id { [return: NotNull] get; [param: DisallowNull] set; } = null!;
}
