/*
 * Wraps one engine model for a single IFC file at a time. Opening a file closes any earlier model,
 * then caches every IfcProduct item (subtypes included) and a map from unit type to unit string
 * taken from the project's unit assignment. Item queries walk the entity hierarchy downward from a
 * requested type. Unit scale queries look in the project's units first and then in all named
 * units. GetItems throws EngineException when no model is open, and CloseModel or Dispose releases
 * the model and clears the cached file and items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ifc = Cyritor.Bim.Ifc.Engine;
using System.Linq;
using Cyritor.Bim.Helper;

namespace Cyritor.Bim.Ifc
{
    public class IfcFile : IDisposable
    {

        #region Fields

        private ifc.Model m_model;

        private string m_schemaBasePath;

        #endregion //Fields

        #region Constructor

        public IfcFile(string schemaBasePath = null)
        {
            // Falls back to the application's base directory when no schema path is given.
            m_schemaBasePath = schemaBasePath ?? AppDomain.CurrentDomain.BaseDirectory;
        }

        #endregion //Constructor

        #region Properties

        public string File { get; private set; }

        /// <summary>
        /// Starts at 1.0 and changes only through SetScale, which also passes the value on to the
        /// model.
        /// </summary>
        public double Scale { get; private set; } = 1.0;

        /// <summary>
        /// Read from the model on each access, so it reflects the last SetTranslation call.
        /// </summary>
        public ifc.VectorD3 Offset => m_model.Translation;

        public ifc.Header Header => m_model.Header;

        public bool IsOpen => m_model != null && m_model.IsOpen;

        public ifc.Item[] Items { get; private set; }

        /// <summary>
        /// Maps each unit type in the project's unit assignment to its display string; it is
        /// rebuilt on every OpenModel call.
        /// </summary>
        Dictionary<IfcUnitEnum, string> m_unitMap;

        #endregion

        #region Methods

        public void OpenModel(string path)
        {
            File = path;
            // An earlier model is closed before it is replaced, so only one engine model is held
            // at a time.
            if (m_model != null)
            {
                m_model.Close();
            }
            m_model = new ifc.Model();
            m_model.Open(File, string.Empty);

            // Caches the IfcProduct items, including those of subtype entities, and then builds
            // the unit map, which expects the model to contain an IfcProject.
            Items = GetItems(IfcType.IfcProduct, true);
            m_unitMap = GetUnits();
        }

        public void SaveAs(string path)
        {
            if (m_model == null)
            {
                throw new InvalidOperationException("there is no open model to save");
            }
            m_model.SaveAs(path);
        }

        /// <summary>
        /// Collects the items of the given entity type and, when derived is set, the items of every
        /// entity below it in the hierarchy.
        /// </summary>
        public ifc.Item[] GetItems(IfcType type, bool derived = false)
        {
            if (!IsOpen)
            {
                throw new EngineException("No model data loaded");
            }
            var ientity = m_model.GetEntity(type);

            // A depth-first walk: each popped entity adds its own items, and when derived is set,
            // every entity whose Parent is that entity gets pushed. Children are found by scanning
            // all model entities on each pop.
            Stack<ifc.Entity> ientitys = new Stack<ifc.Entity>();

            ientitys.Push(ientity);
            List<ifc.Item> items = new List<ifc.Item>();
            while (ientitys.Count > 0)
            {
                var entity = ientitys.Pop();
                if (entity.Items.Count != 0)
                {
                    items.AddRange(entity.Items);
                }
                if (derived)
                {
                    foreach (var item in m_model.Entities)
                    {
                        if (item.Parent == entity)
                        {
                            ientitys.Push(item);
                        }
                    }
                }

            }

            return items.ToArray();
        }

        private Dictionary<IfcUnitEnum, string> GetUnits()
        {
            var _IfcClass = GetItems(IfcType.IfcProject, true).FirstOrDefault();
            var _UnitsInCotextColl = _IfcClass.UnitsInContext.Units;

            Dictionary<IfcUnitEnum, string> unitMap = new Dictionary<IfcUnitEnum, string>();

            foreach (var unit in _UnitsInCotextColl)
            {
                // A later unit with the same unit type overwrites an earlier one.
                unitMap[unit.UnitTypeEnum] = SIUnitHelper.GetString(unit.UnitNameEnum, unit.UnitPrefixEnum);
            }

            return unitMap;
        }

        public void SetScale(double scale)
        {
            Scale = scale;
            m_model.SetScale(scale);
        }

        public void SetTranslation(ifc.VectorD3 offset)
        {
            m_model.SetTranslation(offset);
        }

        /// <summary>
        /// Searches the project's own unit assignment first and all named units in the model
        /// second, returning the first match. Throws EngineException when neither search finds a
        /// match.
        /// </summary>
        public double GetScale(IfcUnitEnum unitType, IfcUnitName targetName)
        {
            var _IfcClass = GetItems(IfcType.IfcProject, true).FirstOrDefault();
            var units = _IfcClass.UnitsInContext.Units.ToArray();
            double scale;
            if (GetScale(units, unitType, targetName, out scale))
            {
                return scale;
            }

            var nUnits = GetItems(IfcType.IfcNamedUnit, true);
            if (GetScale(nUnits, unitType, targetName, out scale))
            {
                return scale;
            }

            throw new EngineException($"Conversion of {unitType} to {targetName} not possible");
        }

        public ifc.Item CreateItem(IfcType type)
        {
            // The instance is created by entity name, so the IfcType member's name must match the
            // schema entity name.
            var ptr = ifc.Core.SdaiCreateInstanceBN(m_model, type.ToString());
            var x = new ifc.Item(m_model, ptr);
            return x;
        }

        /// <summary>
        /// Returns a scale for the first unit of the requested type that either is the target unit
        /// itself, giving just its prefix factor, or is a conversion-based unit whose component is
        /// the target. Units that fit neither case are skipped, and the method returns false with a
        /// scale of 1.0 if none fits.
        /// </summary>
        private bool GetScale(ifc.Item[] units, IfcUnitEnum unitType, IfcUnitName targetName, out double scale)
        {
            scale = 1.0;

            foreach (var unit in units)
            {
                if (unit.UnitTypeEnum == unitType)
                {
                    if (unit.UnitNameEnum == targetName)
                    {
                        scale = SIUnitHelper.PrefixFactor(unit.UnitPrefixEnum);
                        return true;
                    }
                    else if (!unit.ConversionFactor.IsNull && !unit.ConversionFactor.UnitComponent.IsNull)
                    {
                        var other = unit.ConversionFactor.UnitComponent;
                        if (other.UnitNameEnum == targetName)
                        {
                            double value;
                            // A conversion value that does not parse as a double causes this unit
                            // to be skipped rather than raising an error.
                            if (double.TryParse(unit.ConversionFactor.ValueComponent, out value))
                            {
                                var otherFactor = SIUnitHelper.PrefixFactor(other.UnitPrefixEnum);
                                // Converts into the unprefixed target; for example 25.4 against a
                                // millimetre component with factor 0.001 gives 0.0254.
                                scale = value * otherFactor;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public string GetUnit(IfcUnitEnum type)
        {
            // Returns null for unit types that the project does not declare.
            if (m_unitMap.ContainsKey(type))
            {
                return m_unitMap[type];
            }
            return null;
        }

        public void CloseModel()
        {
            // The null check lets repeated calls, including the one from Dispose, do nothing
            // beyond clearing the cached properties.
            if (m_model != null)
            {
                m_model.Close();
                m_model = null;
            }
            File = null;
            Items = null;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            CloseModel();
        }
        #endregion
    }
}
