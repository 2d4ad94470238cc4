using System;
using Cyritor.Bim.Helper;
#pragma warning disable CA1819 // Properties should not return arrays
#pragma warning disable CA1720 // Identifier contains type name

namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// Reads the file header fields of a Model through Core. Nothing is cached, so each property
    /// read queries Core again. List fields come from GetSPFFHeaders, and single-valued fields take
    /// item 0 from GetSPFFHeader.
    /// </summary>
    public struct Header
    {
        public Header(Model model)
        {
            Model = model;
        }

        public Model Model { get; private set; }

        public string[] ModelViewDefinition
        {
            get => Core.GetSPFFHeaders(Model, (long)Engine.Model.SPF.MODEL_VIEW_DEFINITION);
        }
        public string ImplementationLevel
        {
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.IMPL_LEVEL, 0);
        }
        public string FileName
        {
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.FILE_NAME, 0);
        }
        public DateTime TimeStamp
        {
            // The header string is turned into a DateTime by the AsDateTime helper, so parsing
            // rules and failure behaviour are set there.
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.TIME_STAMP, 0).AsDateTime();
        }
        public string[] AuthorName
        {
            get => Core.GetSPFFHeaders(Model, (long)Engine.Model.SPF.AUTHOR_NAME);
        }
        public string[] Organization
        {
            get => Core.GetSPFFHeaders(Model, (long)Engine.Model.SPF.ORGANIZATION);
        }
        public string PreprocessorVersion
        {
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.PREPROCESS_VERSION, 0);
        }
        public string CreatingApplication
        {
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.CREATING_APPLICATION, 0);
        }
        public string Authorization
        {
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.AUTHORIZATION, 0);
        }
        public string[] FileSchema
        {
            get => Core.GetSPFFHeaders(Model, (long)Engine.Model.SPF.FILE_SCHEMA);
        }
        public string SchemaVersion
        {
            // Reads the first FILE_SCHEMA entry, the same source as FileSchema, and upper-cases it
            // with invariant culture so comparisons do not depend on the current locale.
            get => Core.GetSPFFHeader(Model, (long)Engine.Model.SPF.FILE_SCHEMA, 0).ToUpperInvariant();
        }
    }
}
