using System;

namespace Cyritor.Shared.Interfaces.Dto;

/// <summary>
/// Interface for DTOs that carry an identifier and a time stamp.
/// </summary>
public interface IGetDto
{
    /// <summary>
    /// Identifier; TimeStamp travels alongside it.
    /// </summary>
    public string Id { get; set; }

    public DateTime TimeStamp { get; set; }
}
