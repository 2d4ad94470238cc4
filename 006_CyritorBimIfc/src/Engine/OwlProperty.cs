using System.Runtime.InteropServices;

namespace Cyritor.Bim.Ifc.Engine
{
    /// <summary>
    /// One property of an OwlInstance; its type and values are read from the engine on access.
    /// </summary>
    public struct OwlProperty
    {
        /// <summary>
        /// The engine's property types; DOUBLEARY is a double property that does not hold exactly
        /// one value.
        /// </summary>
        public enum OwlPropertyType : long
        {
            INSTANCE = 1,
            BOOLEAN = 2,
            STRING = 3,
            DOUBLE = 5,
            DOUBLEARY = 6
        }

        public OwlProperty(OwlInstance instance, long handle)
        {
            Instance = instance;
            Handle = handle;
        }

        public OwlInstance Instance { get; private set; }

        public long Handle { get; private set; }

        public OwlPropertyType Type
        {
            get
            {
                var type = (OwlPropertyType)Core.GetPropertyType(Handle);
                if (type == OwlPropertyType.DOUBLE && GetValues(out _) != 1)
                    return OwlPropertyType.DOUBLEARY;
                return type;
            }
        }

        /// <summary>
        /// OwlInstance[] for INSTANCE, double[] for DOUBLEARY, otherwise the single double, bool or
        /// string; null for a type not listed or a missing value.
        /// </summary>
        public object Value
        {
            get
            {
                IntPtr values;
                long card;
                switch (Type)
                {
                    case OwlPropertyType.INSTANCE:
                        Core.GetObjectProperty(Instance.Handle, Handle, out values, out card);
                        var handles = new long[card];
                        if (card > 0)
                            Marshal.Copy(values, handles, 0, (int)card);
                        return handles.Select(h => new OwlInstance(h)).ToArray();
                    case OwlPropertyType.DOUBLEARY:
                        card = GetValues(out values);
                        var doubles = new double[card];
                        if (card > 0)
                            Marshal.Copy(values, doubles, 0, (int)card);
                        return doubles;
                    case OwlPropertyType.DOUBLE:
                        GetValues(out values);
                        return Marshal.PtrToStructure<double>(values);
                    case OwlPropertyType.BOOLEAN:
                        return GetValues(out values) > 0 ? Marshal.ReadByte(values) != 0 : null;
                    case OwlPropertyType.STRING:
                        // Strings come as UTF-16, since the model switches the engine to Unicode.
                        return GetValues(out values) > 0 ? Marshal.PtrToStringUni(Marshal.ReadIntPtr(values)) : null;
                    default:
                        return null;
                }
            }
        }

        private long GetValues(out IntPtr values)
        {
            Core.GetDatatypeProperty(Instance.Handle, Handle, out values, out var card);
            return card;
        }
    }
}
