namespace Cyritor.Interfaces;

/// <summary>
/// Hides small or far objects while the culling runs.
/// </summary>
internal interface ICullingService
{
    bool Enabled { get; set; }
}
