using Cyritor.DataObjects.Mapped;

namespace VisoIfcImporter.Interfaces;

/// <summary>
/// Turns an IFC file into the viewer's model.
/// </summary>
internal interface IIfcImportService
{
    /// <summary>
    /// Reads the file and maps its nodes, shapes and styles into the data service.
    /// </summary>
    Task<ModelFile> ImportIfcFile(string filePath);
}
