using FenveLin;
using System;
using System.Collections.Generic;

namespace PrintDll
{
    /// <summary>
    /// The LVItemBuilderManager stores an LVItemBuilder object with a name. 
    /// The CurrentItemBuilder member refers to the current builder (can be set by name).
    /// The names for the two predefined ItemBuilders are LVItemBuilderUIName and LVItemBuilderPrintName.
    /// </summary>
    public static class LVItemBuilderManager
    {
        // Static members
        private static Dictionary<string, LVItemBuilder> _cachedItemBuilder
            = new Dictionary<string, LVItemBuilder>();

        private static LVItemBuilder _currentItemBuilder = null;

        // Public constant members
        public const string LVItemBuilderUIName = "UIItemBuilder";
        public const string LVItemBuilderPrintName = "PrintItemBuilder";

        // Methods
        public static void CreateItemBuilder(string name, LVItemBuilder newItemBuilder)
        {
            // The builder is renamed to the key it is stored under, so Name and key always match.
            newItemBuilder.Name = name;
            // Indexer assignment replaces an existing builder of the same name instead of
            // throwing.
            _cachedItemBuilder[name] = newItemBuilder;

            // The first registered builder becomes current; later ones only through
            // SetCurrentItemBuilder.
            if (CurrentItemBuilder == null)
            {
                _currentItemBuilder = _cachedItemBuilder[name];
            }
        }

        public static LVItemBuilder CurrentItemBuilder
        {
            get
            {
                return _currentItemBuilder;
            }
        }

        public static void SetCurrentItemBuilder(string name)
        {
            // Unknown names throw here and leave the current builder unchanged.
            if (!_cachedItemBuilder.ContainsKey(name))
                throw new ArgumentOutOfRangeException("name: " + name);

            _currentItemBuilder = _cachedItemBuilder[name];
        }

        public static LVItemBuilder GetItemBuilder(string name)
        {
            // Throws KeyNotFoundException for an unknown name rather than returning null.
            return _cachedItemBuilder[name];
        }
        
    }
}
