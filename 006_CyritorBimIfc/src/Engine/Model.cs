/*
 * Wraps a native model handle obtained from Core and routes every setting, save and entity lookup
 * through it, either by Handle or by passing the Model itself through the implicit long
 * conversion. Open sets the handle and Close releases it and resets it to 0, so IsOpen turns false
 * and a second Close does nothing. Scale and Translation are stored here and recombined into one
 * transformation whenever either changes. Header and Entities build a new wrapper on every access.
 */
namespace Cyritor.Bim.Ifc.Engine
{
    public class Model
    {
        /// <summary>
        /// Header item indices of the step file, in the order SetSPFFHeader takes them.
        /// </summary>
        public enum SPF
        {
            MODEL_VIEW_DEFINITION = 0,
            IMPL_LEVEL = 1,
            FILE_NAME = 2,
            TIME_STAMP = 3,
            AUTHOR_NAME = 4,
            ORGANIZATION = 5,
            PREPROCESS_VERSION = 6,
            CREATING_APPLICATION = 7,
            AUTHORIZATION = 8,
            FILE_SCHEMA = 9
        }

        public long Handle
        {
            get;
            private set;
        }

        public bool IsOpen => Handle != 0;

        public double Scale
        {
            get;
            private set;
        } = 1;

        public VectorD3 Translation
        {
            get;
            private set;
        }

        public Header Header => new Header(this);

        public EntityCollection Entities => new EntityCollection(this);

        public Model() 
        {
            // Switches Core's string mode to Unicode on every construction, ahead of the Unicode
            // open and save calls below.
            Core.SetStringUnicode(true);
        }

        public void Open(string path, string schema)
        {
            Handle = Core.SdaiOpenModelBNUnicode(0, path, schema);

            // A zero handle signals failure; Handle stays 0, so IsOpen is still false after the
            // exception.
            if (Handle == 0)
                throw new FileNotFoundException("unable to open file", path);
        }

        public void SaveAs(string path)
        {
            Core.SdaiSaveModelBNUnicode(Handle, path);
        }

        public void Close()
        {
            if(Handle != 0)
            {
                Core.CleanMemory(Handle, 4);
                Core.SdaiCloseModel(Handle);

                Handle = 0;
            }
        }

        public void SetFormat(Format setting)
        {
            Core.SetFormat(this, setting.Value, setting.Mask);
        }

        /// <summary>
        /// Both branches use mask 0x80, so only that bit is named as changing: true passes it set,
        /// false passes it cleared.
        /// </summary>
        public void SetWorldSpace(bool worldSpace)
        {
            if(worldSpace)
                SetFilter(0x80, 0x80);
            else
                SetFilter(0x00, 0x80);
        }

        public void CleanMemmory()
        {
            Core.CleanMemory(Handle, 0);
        }

        public void SetScale(double scale)
        {
            Scale = scale;

            UpdateTransformation();
        }

        internal double[] GetTransformation()
        {
            return Core.GetVertexBufferTransformation(this);
        }

        public void SetTranslation(VectorD3 offset)
        {
            Translation = offset;

            UpdateTransformation();
        }

        private void UpdateTransformation()
        {
            // Both parts are rebuilt from the stored properties, so SetScale keeps the last
            // translation and SetTranslation keeps the last scale.
            var transformation = MatrixD4x4.CreateScale(Scale) * MatrixD4x4.CreateTranslation(Translation);

            // Only the first three columns of each of the four rows are sent, 12 values row by
            // row; the fourth column is left out.
            double[] values = {
                transformation.M11, transformation.M12, transformation.M13,
                transformation.M21, transformation.M22, transformation.M23,
                transformation.M31, transformation.M32, transformation.M33,
                transformation.M41, transformation.M42, transformation.M43
            };

            Core.SetVertexBufferTransformation(this, values);
        }

        public void SetDefaultColor(ColorRgba ambient, ColorRgba diffuse, ColorRgba emissive, ColorRgba specular)
        {
            Core.SetDefaultColor(this, ambient.ColorUInt, diffuse.ColorUInt, emissive.ColorUInt, specular.ColorUInt);
        }

        public void SetDefaultColor(byte r, byte g, byte b)
        {
            var color = new ColorRgba(r, g, b);

            // The same colour fills all four slots.
            SetDefaultColor(color, color, color, color);
        }

        public Entity GetEntity(IfcType entity)
        {
            // The enum value's name is upper-cased, so a value named IfcWall would be looked up as
            // IFCWALL.
            var modelHandle = Core.SdaiGetEntity(Handle, entity.ToString().ToUpperInvariant());

            return new Entity(this, modelHandle);
        }

        public override bool Equals(object? obj)
        {
            // Equality is by handle only, so two different closed models (both Handle 0) compare
            // equal.
            return obj is Model model && model.Handle == Handle;
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }

        private void SetFilter(int setting, int mask)
        {
            Core.SetFilter(this, setting, mask);
        }

        /// <summary>
        /// A null model converts to 0, the same value as a closed one.
        /// </summary>
        public static implicit operator long(Model model) => model?.Handle ?? 0;
    }
}
