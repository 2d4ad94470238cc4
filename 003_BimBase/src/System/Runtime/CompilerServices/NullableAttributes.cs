using System;

namespace System.Runtime.CompilerServices
{
  /// <summary>
  /// Documents nullability flags of constructs.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
  internal sealed partial class NullableAttribute : Attribute
  {
    /// <summary>Flags of the construct.</summary>
    public readonly byte[] NullableFlags;

    /// <summary>
    /// Documents nullability flags of constructs.
    /// </summary>
    /// <param name="nullableFlag">0 none, 1 not null, 2 nullable</param>
    public NullableAttribute(byte nullableFlag)
    {
      // A single flag is stored as a one-element array, so readers handle both constructors the
      // same way.
      NullableFlags = new[] { nullableFlag };
    }

    /// <summary>
    /// Documents nullability flags of constructs.
    /// </summary>
    /// <param name="nullableFlags">Bit flags. 0 none, 1 not null, 2 nullable</param>
    public NullableAttribute(byte[] nullableFlags)
    {
      // The array is kept as given, one flag per position in the nested type.
      NullableFlags = nullableFlags;
    }
  }

  /// <summary>
  /// Documents nullability flags of constructs.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
  internal sealed partial class NullableContextAttribute : Attribute
  {
    /// <summary>Flag of the scope.</summary>
    public readonly byte Flag;

    /// <summary>
    /// Documents nullability flags of constructs.
    /// </summary>
    /// <param name="nullableFlag">0 none, 1 not null, 2 nullable</param>
    public NullableContextAttribute(byte nullableFlag)
    {
      // This flag applies to every member in the marked scope that has no flag of its own.
      Flag = nullableFlag;
    }
  }
}
