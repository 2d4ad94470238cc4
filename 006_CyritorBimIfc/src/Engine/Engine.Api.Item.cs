using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Cyritor.Bim.Ifc.Engine;

/// <summary>
/// An SDAI instance handle with a reference to its model.
/// </summary>
public struct Item : IEquatable<Item>
{
    /// <summary>
    /// Create a new item instance.
    /// </summary>
    /// <param name="model">The model in which the instance is stored.</param>
    /// <param name="handle">The instance handle.</param>
    public Item(Model model, long handle)
    {
        // The handle is not checked. A handle of 0 gives an item whose IsNull is true.
        Model = model;
        Handle = handle;
    }

    /// <summary>
    /// Gets the model.
    /// </summary>
    public Model Model { get; private set; }

    /// <summary>
    /// Gets the SDAI instance handle.
    /// </summary>
    public long Handle { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is NULL ($).
    /// </summary>
    public bool IsNull => Handle == 0;

    /// <summary>
    /// Gets a value indicating whether the entity should be visible.
    /// </summary>
    public bool Visible
    {
        get
        {
            // The type match is exact, so only instances whose own entity is IfcSpace are hidden.
            switch (Type)
            {
                case IfcType.IfcSpace: return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the entity should be rendered.
    /// </summary>
    public bool Render
    {
        get
        {
            switch (Type)
            {
                // Openings and space boundaries are excluded by their exact entity type, not by
                // their representation.
                case IfcType.IfcOpeningElement: // or better check representation identifier
                case IfcType.IfcRelSpaceBoundary:
                    return false;
            }

            return true;
        }
    }

    // helpers

    /// <summary>
    /// Gets the line number of the underlying P21 entity instance.
    /// </summary>
    public long P21Line => Core.InternalGetP21Line(this);

    /// <summary>
    /// Gets the entity.
    /// </summary>
    public Entity Entity
    {
        get
        {
            var type = Core.SdaiGetInstanceType(Model, this);
            return new Entity(Model, type);
        }
    }

    /// <summary>
    /// Gets the IFC entity type name.
    /// </summary>
    public string TypeName => Core.EngiGetEntityName(Core.SdaiGetInstanceType(Model, this));

    /// <summary>
    /// Gets the IFC type.
    /// </summary>
    public IfcType Type => Entity.GetEntityType(Core.EngiGetEntityName(Core.SdaiGetInstanceType(Model, this)));

    /// <summary>
    /// Gets all attributes and their values.
    /// </summary>
    public AttributeCollection Attributes => new AttributeCollection(this);

    /// <summary>
    /// Gets the number of required segments for a circle.
    /// </summary>
    public int CircleSegments
    {
        get
        {
            // The walk starts at this instance's own entity type and climbs one parent at a time.
            // The first listed type met on the way up decides the count, so a more specific case
            // is always seen before a broader one.
            var entity = Entity; // this
            // smaller number of circle segments if it is an element component
            // walk all the way up the tree
            for (; entity.Type != IfcType.IfcProduct; entity = entity.Parent)
            {
                switch (entity.Type)
                {
                    case IfcType.IfcFeatureElement:
                    case IfcType.IfcElementComponent:
                    case IfcType.IfcFurnishingElement:
                    case IfcType.IfcVirtualElement:
                    case IfcType.IfcElementAssembly:
                    case IfcType.IfcDistributionElement:
                    case IfcType.IfcTransportElement:
                    case IfcType.IfcElectricalElement:
                    case IfcType.IfcEquipmentElement:
                        return 12;
                    case IfcType.IfcReinforcingElement:
                        // Reinforcing elements get the coarsest approximation, half of the 12 used
                        // for the other listed kinds.
                        return 6;
                    default:
                        // we got to the root
                        if (entity.Parent == entity)
                        {
                            return 0;
                        }

                        break;
                }
            }

            return 36;
        }
    }

    /// <summary>
    /// Converts the item to an <see cref="OwlInstance"/>.
    /// </summary>
    public OwlInstance OwlInstance
    {
        get
        {
            // Unlike the transform and bounding-box methods, this neither sets world space nor
            // releases memory. The result depends on whatever world-space setting the model
            // already has.
            Core.OwlBuildInstance(Model, this, out var owlInstance);
            return new OwlInstance(owlInstance);
        }
    }

    // properties

    /// <summary>
    /// Gets or sets the global id.
    /// </summary>
    public string GlobalId
    {
        get => Core.SdaiGetStringAttrBN(this, nameof(GlobalId))!;
        set
        {
            // The current value is read back from the engine and compared first, so an unchanged
            // value causes no write. A null value is stored as an empty string.
            if (value != GlobalId)
            {
                Core.SdaiPutAttrBN(this, nameof(GlobalId), SdaiType.Unicode, value ?? string.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description
    {
        get => Core.SdaiGetStringAttrBN(this, nameof(Description))!;
        set
        {
            // Same rule as GlobalId: no write when unchanged, and null is stored as empty.
            if (value != Description)
            {
                Core.SdaiPutAttrBN(this, nameof(Description), SdaiType.Unicode, value ?? string.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name
    {
        get => Core.SdaiGetStringAttrBN(this, nameof(Name))!;
        set
        {
            // Same rule as GlobalId: no write when unchanged, and null is stored as empty.
            if (value != Name)
            {
                Core.SdaiPutAttrBN(this, nameof(Name), SdaiType.Unicode, value ?? string.Empty);
            }
        }
    }

    /// <summary>
    /// Gets the length value.
    /// </summary>
    public double LengthValue => Core.SdaiGetRealAttrBN(this, nameof(LengthValue));

    /// <summary>
    /// Gets the area value.
    /// </summary>
    public double AreaValue => Core.SdaiGetRealAttrBN(this, nameof(AreaValue));

    /// <summary>
    /// Gets the volume value.
    /// </summary>
    public double VolumeValue => Core.SdaiGetRealAttrBN(this, nameof(VolumeValue));

    /// <summary>
    /// Gets the count value.
    /// </summary>
    public long CountValue => Core.SdaiGetIntAttrBN(this, nameof(CountValue));

    /// <summary>
    /// Gets the weight value.
    /// </summary>
    public double WeightValue => Core.SdaiGetRealAttrBN(this, nameof(WeightValue));

    /// <summary>
    /// Gets the time value.
    /// </summary>
    public string TimeValue => Core.SdaiGetStringAttrBN(this, nameof(TimeValue))!;

    /// <summary>
    /// Gets the long name.
    /// </summary>
    public string LongName => Core.SdaiGetStringAttrBN(this, nameof(LongName))!;

    /// <summary>
    /// Gets the nominal value. Use the type specific overload of this method, for example
    /// <code>
    /// string v = property.NominalValueAsString;
    /// </code>
    /// </summary>
    public string NominalValue => Core.SdaiGetStringAttrBN(this, nameof(NominalValue))!;

    /// <summary>
    /// Gets the nominal value.
    /// <code>
    /// bool v = property.NominalValueAsBoolean;
    /// </code>
    /// Returns true if the value is "IfcLogical == TRUE".
    /// </summary>
    public bool NominalValueAsBoolean => Core.SdaiGetStringAttrBN(this, nameof(NominalValue)) == ".T.";

    /// <summary>
    /// Gets the nominal value.
    /// <code>
    /// double v = property.NominalValueAsReal;
    /// </code>
    /// </summary>
    public double NominalValueAsReal => Core.SdaiGetRealAttrBN(this, nameof(NominalValue));

    /// <summary>
    /// Gets the IfcUnit type as string.
    /// </summary>
    public string UnitType => Core.SdaiGetStringAttrBN(this, nameof(UnitType))!;

    /// <summary>
    /// Gets the IfcUnit type as enum.
    /// </summary>
    public IfcUnitEnum UnitTypeEnum => GetEnum(UnitType, IfcUnitEnum.Unknown, IfcUnitEnum.Unknown);

    /// <summary>
    /// Gets the IfcUnit name as enum.
    /// </summary>
    public IfcUnitName UnitNameEnum => GetEnum(Name, IfcUnitName.Unknown, IfcUnitName.Unknown);

    /// <summary>
    /// Gets the IfcUnit prefix as enum.
    /// </summary>
    public IfcUnitPrefix UnitPrefixEnum => GetEnum(Prefix, IfcUnitPrefix.None, IfcUnitPrefix.Unknown);

    /// <summary>
    /// Gets the conversion factor.
    /// </summary>
    public Item ConversionFactor => Core.SdaiGetInstanceAttrBN(this, nameof(ConversionFactor))!;

    /// <summary>
    /// Gets the unit component.
    /// </summary>
    public Item UnitComponent => Core.SdaiGetInstanceAttrBN(this, nameof(UnitComponent))!;

    /// <summary>
    /// Gets the value component.
    /// </summary>
    public string ValueComponent => Core.SdaiGetStringAttrBN(this, nameof(ValueComponent))!;

    /// <summary>
    /// Gets the prefix.
    /// </summary>
    public string Prefix => Core.SdaiGetStringAttrBN(this, nameof(Prefix))!;

    /// <summary>
    /// Gets the layer set name.
    /// </summary>
    public string LayerSetName => Core.SdaiGetStringAttrBN(this, nameof(LayerSetName))!;

    /// <summary>
    /// Gets the representation identifier.
    /// </summary>
    public string RepresentationIdentifier => Core.SdaiGetStringAttrBN(this, nameof(RepresentationIdentifier))!;

    /// <summary>
    /// Gets the application identifier.
    /// </summary>
    public string ApplicationIdentifier => Core.SdaiGetStringAttrBN(this, nameof(ApplicationIdentifier))!;

    /// <summary>
    /// Gets the interior or exterior space indicator.
    /// </summary>
    public string InteriorOrExteriorSpace => Core.SdaiGetStringAttrBN(this, nameof(InteriorOrExteriorSpace))!;

    /// <summary>
    /// Gets the elevation.
    /// </summary>
    public string Elevation => Core.SdaiGetStringAttrBN(this, nameof(Elevation))!;

    /// <summary>
    /// Gets the unit.
    /// </summary>
    public Item Unit => Core.SdaiGetInstanceAttrBN(this, nameof(Unit))!;

    /// <summary>
    /// Gets or sets the relating property definition.
    /// </summary>
    public Item RelatingPropertyDefinition
    {
        get => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingPropertyDefinition))!;
        // Unlike the string setters, instance references are written on every set without
        // comparing to the current value.
        set => Core.SdaiPutAttrBN(this, nameof(RelatingPropertyDefinition), SdaiType.Instance, value);
    }

    /// <summary>
    /// Gets the relating group.
    /// </summary>
    public Item RelatingGroup => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingGroup))!;

    /// <summary>
    /// Gets the relating material.
    /// </summary>
    public Item RelatingMaterial => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingMaterial))!;

    /// <summary>
    /// Gets the associated layer set instance.
    /// </summary>
    public Item ForLayerSet => Core.SdaiGetInstanceAttrBN(this, nameof(ForLayerSet))!;

    /// <summary>
    /// Gets the material.
    /// </summary>
    public Item Material => Core.SdaiGetInstanceAttrBN(this, nameof(Material))!;

    /// <summary>
    /// Gets the relating classification.
    /// </summary>
    public Item RelatingClassification => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingClassification))!;

    /// <summary>
    /// Gets the relating opening element.
    /// </summary>
    /// <returns>The relating opening element.</returns>
    public Item RelatingOpeningElement => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingOpeningElement))!;

    /// <summary>
    /// Gets the related opening element.
    /// </summary>
    public Item RelatedOpeningElement => Core.SdaiGetInstanceAttrBN(this, nameof(RelatedOpeningElement))!;

    /// <summary>
    /// Gets the referenced source.
    /// </summary>
    public Item ReferencedSource => Core.SdaiGetInstanceAttrBN(this, nameof(ReferencedSource))!;

    /// <summary>
    /// Gets the units in context.
    /// </summary>
    public Item UnitsInContext => Core.SdaiGetInstanceAttrBN(this, nameof(UnitsInContext))!;

    /// <summary>
    /// Gets the representation.
    /// </summary>
    public Item Representation => Core.SdaiGetInstanceAttrBN(this, nameof(Representation))!;

    /// <summary>
    /// Gets or sets the owner history.
    /// </summary>
    public Item OwnerHistory
    {
        get => Core.SdaiGetInstanceAttrBN(this, nameof(OwnerHistory))!;
        set => Core.SdaiPutAttrBN(this, nameof(OwnerHistory), SdaiType.Instance, value);
    }

    /// <summary>
    /// Gets the owning application.
    /// </summary>
    public Item OwningApplication => Core.SdaiGetInstanceAttrBN(this, nameof(OwningApplication))!;

    /// <summary>
    /// Gets the relating object.
    /// </summary>
    public Item RelatingObject => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingObject))!;

    /// <summary>
    /// Gets the object placement.
    /// </summary>
    public Item ObjectPlacement => Core.SdaiGetInstanceAttrBN(this, nameof(ObjectPlacement))!;

    /// <summary>
    /// Gets the relative placement.
    /// </summary>
    public Item RelativePlacement => Core.SdaiGetInstanceAttrBN(this, nameof(RelativePlacement))!;

    /// <summary>
    /// Gets the relating type.
    /// </summary>
    public Item RelatingType => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingType))!;

    /// <summary>
    /// Gets the location.
    /// </summary>
    public Item Location => Core.SdaiGetInstanceAttrBN(this, nameof(Location))!;

    /// <summary>
    /// Gets the relating space.
    /// </summary>
    public Item RelatingSpace => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingSpace))!;

    /// <summary>
    /// Gets the relating structure.
    /// </summary>
    public Item RelatingStructure => Core.SdaiGetInstanceAttrBN(this, nameof(RelatingStructure))!;

    /// <summary>
    /// Gets the layer thickness.
    /// </summary>
    public float LayerThickness => (float)Core.SdaiGetRealAttrBN(this, nameof(LayerThickness));

    /// <summary>
    /// Gets the list of materials.
    /// </summary>
    public ItemCollection Materials => Core.SdaiGetInstanceAggrAttrBN(this, nameof(Materials))!;

    /// <summary>
    /// Gets the list of material layers.
    /// </summary>
    public ItemCollection MaterialLayers => Core.SdaiGetInstanceAggrAttrBN(this, nameof(MaterialLayers))!;

    /// <summary>
    /// Gets the list of assigned items.
    /// </summary>
    public ItemCollection AssignedItems => Core.SdaiGetInstanceAggrAttrBN(this, nameof(AssignedItems))!;

    /// <summary>
    /// Gets a list of quantities.
    /// </summary>
    public ItemCollection Quantities => Core.SdaiGetInstanceAggrAttrBN(this, nameof(Quantities))!;

    /// <summary>
    /// Gets a list of properties associated with this item.
    /// </summary>
    public IReadOnlyList<Item> HasProperties
    {
        // The returned ItemCollection is boxed to satisfy IReadOnlyList. Every access reads the
        // aggregate again from the engine.
        get => (IReadOnlyList<Item>)Core.SdaiGetInstanceAggrAttrBN(this, nameof(HasProperties))!;
        // The setter replaces the whole aggregate with the given items; see SetInstanceAggrAttrBN.
        set => SetInstanceAggrAttrBN(nameof(HasProperties), value);
    }

    /// <summary>
    /// Gets a list of associations associated with this item.
    /// </summary>
    public ItemCollection HasAssociations => Core.SdaiGetInstanceAggrAttrBN(this, nameof(HasAssociations))!;

    /// <summary>
    /// Gets a list of items that are defined by this item.
    /// </summary>
    public ItemCollection IsDefinedBy => Core.SdaiGetInstanceAggrAttrBN(this, nameof(IsDefinedBy))!;

    /// <summary>
    /// Gets a list of items that this item is decomposed of.
    /// </summary>
    public ItemCollection Decomposes => Core.SdaiGetInstanceAggrAttrBN(this, nameof(Decomposes))!;

    /// <summary>
    /// Gets a list of items that is decomposed by this item.
    /// </summary>
    public ItemCollection IsDecomposedBy => Core.SdaiGetInstanceAggrAttrBN(this, nameof(IsDecomposedBy))!;

    /// <summary>
    /// Gets a list of items that is filled by this opening item.
    /// </summary>
    public ItemCollection FillsVoids => Core.SdaiGetInstanceAggrAttrBN(this, nameof(FillsVoids))!;

    /// <summary>
    /// Gets a list of openings in this element.
    /// </summary>
    public ItemCollection HasOpenings => Core.SdaiGetInstanceAggrAttrBN(this, nameof(HasOpenings))!;

    /// <summary>
    /// Gets a list of items that are contained in this structure.
    /// </summary>
    public ItemCollection ContainedInStructure => Core.SdaiGetInstanceAggrAttrBN(this, nameof(ContainedInStructure))!;

    /// <summary>
    /// Gets or sets a list of related objects.
    /// </summary>
    public IReadOnlyList<Item> RelatedObjects
    {
        // Same as HasProperties: boxed on read, and the whole aggregate is replaced on write.
        get => (IReadOnlyList<Item>)Core.SdaiGetInstanceAggrAttrBN(this, nameof(RelatedObjects))!;
        set => SetInstanceAggrAttrBN(nameof(RelatedObjects), value);
    }

    /// <summary>
    /// Gets a list of items contained in this structure.
    /// </summary>
    public ItemCollection ContainsElements => Core.SdaiGetInstanceAggrAttrBN(this, nameof(ContainsElements))!;

    /// <summary>
    /// Gets a list of related elements.
    /// </summary>
    public ItemCollection RelatedElements => Core.SdaiGetInstanceAggrAttrBN(this, nameof(RelatedElements))!;

    /// <summary>
    /// Gets a list of items that are related to this structure.
    /// </summary>
    public ItemCollection RelatedStructure => Core.SdaiGetInstanceAggrAttrBN(this, nameof(RelatedStructure))!;

    /// <summary>
    /// Gets a list of product representations of which this item is a component of.
    /// </summary>
    public ItemCollection OfProductRepresentation => Core.SdaiGetInstanceAggrAttrBN(this, nameof(OfProductRepresentation))!;

    /// <summary>
    /// Gets a list of products of which this item is a the shape.
    /// </summary>
    public ItemCollection ShapeOfProduct => Core.SdaiGetInstanceAggrAttrBN(this, nameof(ShapeOfProduct))!;

    /// <summary>
    /// Gets a list of units.
    /// </summary>
    public ItemCollection Units => Core.SdaiGetInstanceAggrAttrBN(this, nameof(Units))!;

    /// <summary>
    /// Gets a list of representations.
    /// </summary>
    public ItemCollection Representations => Core.SdaiGetInstanceAggrAttrBN(this, nameof(Representations))!;

    /// <summary>
    /// Gets a list of items.
    /// </summary>
    public ItemCollection Items => Core.SdaiGetInstanceAggrAttrBN(this, nameof(Items))!;

    /// <summary>
    /// Gets a list of layer assignments.
    /// </summary>
    public ItemCollection LayerAssignments => Core.SdaiGetInstanceAggrAttrBN(this, nameof(LayerAssignments))!;

    /// <summary>
    /// Gets a list of voids elements.
    /// </summary>
    public ItemCollection VoidsElements => Core.SdaiGetInstanceAggrAttrBN(this, nameof(VoidsElements))!;

    /// <summary>
    /// Gets a list of items that are property definitions of this item.
    /// </summary>
    public ItemCollection PropertyDefinitionOf => Core.SdaiGetInstanceAggrAttrBN(this, nameof(PropertyDefinitionOf))!;

    /// <summary>
    /// Gets a list of items that are type definitions of this item.
    /// </summary>
    public ItemCollection DefinesOccurence => Core.SdaiGetInstanceAggrAttrBN(this, nameof(DefinesOccurence))!;

    /// <summary>
    /// Gets a list of property sets that this item has.
    /// </summary>
    public ItemCollection HasPropertySets => Core.SdaiGetInstanceAggrAttrBN(this, nameof(HasPropertySets))!;

    /// <summary>
    /// Gets a list of coordinates.
    /// </summary>
    public RealCollection Coordinates => Core.SdaiGetRealAggrAttrBN(this, nameof(Coordinates))!;

    // functions

    /// <summary>
    /// Gets a <see cref="Shape"/> instance for the given item.
    /// </summary>
    /// <param name="offset">The offset relative to the global space origin.</param>
    /// <param name="worldSpace">Whether the offset is specified in global or local space.</param>
    /// <returns>The shape instance.</returns>
    public Shape GetShape(VectorD3 offset, bool worldSpace = true)
    {
        // A null handle returns the shared empty shape without calling into the engine.
        if (IsNull)
        {
            return Shape.Empty;
        }

        return new Shape(Model, this, offset, worldSpace);
    }

    /// <summary>
    /// Get the transformation matrix that transforms the instance from its local space to
    /// absolute space. The scale is not taken into account.
    /// </summary>
    /// <returns>The transformation matrix.</returns>
    public MatrixD4x4 GetUnscaledTransform()
    {
        // World space must be on before the build, or the matrix would be relative to local space.
        Model.SetWorldSpace(true);
        Core.OwlBuildInstance(Model, this, out var owlInstance);
        var oi = new OwlInstance(owlInstance);
        var m = oi.GetUnscaledTransform();
        // The matrix is read before memory is released. Building again later requires another call
        // to OwlBuildInstance.
        Model.CleanMemmory();
        return m;
    }

    /// <summary>
    /// Get the transformation matrix that transforms the instance from its local space to
    /// absolute space.
    /// </summary>
    /// <param name="scale">The model scale.</param>
    /// <param name="offset">The model offset.</param>
    /// <returns>The transformation matrix.</returns>
    public Matrix4x4 GetTransform(double scale, VectorD3 offset)
    {
        // Same order as GetUnscaledTransform: set world space, build, read the matrix, then
        // release memory.
        Model.SetWorldSpace(true);
        Core.OwlBuildInstance(Model, this, out var owlInstance);
        var oi = new OwlInstance(owlInstance);
        var m = oi.GetTransform(scale, offset);
        Model.CleanMemmory();
        return m;
    }

    /// <summary>
    /// Get the type of an ADB value. Valid types are "IfcLabel", "IfcText" and "IfcParameterValue".
    /// </summary>
    /// <param name="name">The name of the instance attribute.</param>
    /// <returns>The type name</returns>
    public string GetAdbType(string name)
    {
        // The attribute is read as an ADB so its type path can be asked for, rather than its
        // value.
        Core.SdaiGetAttrBN(Handle, name, SdaiType.Adb, out long adb);
        Core.SdaiGetADBTypePath(adb, SdaiType.Magic0, out var ptr);
        // The engine returns a UTF-16 string. A zero pointer yields null despite the
        // null-forgiving operator.
        return Marshal.PtrToStringUni(ptr)!;
    }

    /// <summary>
    /// Implicit conversion from <see cref="Item"/> to a <see langword="long"/> showing
    /// the underlying SDAI handle.
    /// </summary>
    /// <param name="entity">The <see cref="Item"/> instance.</param>
    /// <returns>The instance handle.</returns>
    public static implicit operator long(Item entity) => entity.Handle;

    /// <summary>
    /// Get a human-readable string of the attribute.
    /// </summary>
    public override string ToString() => GlobalId + "<" + TypeName + ">";

    /// <summary>
    /// Set the number of segments used to approximate circles and cylinders.
    /// This number is only approximated.
    /// </summary>
    public void SetCircleSegments()
    {
        // This re-evaluates CircleSegments, walking the type tree on every call. The engine
        // therefore gets 0 for any instance that is not a product.
        Core.CircleSegments(CircleSegments, 5);
    }

    /// <summary>
    /// Gets the axis-aligned bounding box in global coordinates.
    /// </summary>
    public BoundingBox GetBoundingBox()
    {
        var (min, max) = GetBoundingBoxStartEnd();
        // Both corners are multiplied by the model scale. With Scale 0.001, a corner at (2500, 0,
        // 1000) becomes (2.5, 0, 1).
        return new BoundingBox(min * Model.Scale, max * Model.Scale);
    }

    /// <summary>
    /// Gets the axis-aligned bounding box in local coordinates.
    /// </summary>
    public BoundingBox GetUnscaledBoundingBox()
    {
        var (min, max) = GetBoundingBoxStartEnd();
        return new BoundingBox(min, max);
    }

    private (VectorD3 Min, VectorD3 Max) GetBoundingBoxStartEnd()
    {
        // The segment count is pushed before the instance is built, so the build below uses the
        // count for this item's type.
        SetCircleSegments();
        // World space is switched on before building, so the box comes out in global rather than
        // local coordinates.
        Model.SetWorldSpace(true);
        Core.OwlBuildInstance(Model, this, out var owlInstance);
        Core.GetBoundingBox(owlInstance, IntPtr.Zero, out var min, out var max);
        // Memory is released only after min and max have been read out of the built instance.
        Model.CleanMemmory();
        return (min, max);
    }

    /// <summary>
    /// Sets the nominal value with a given type path.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="ifcType">The IFC type path.</param>
    public void SetNominalValue(double value, string ifcType)
    {
        // The ADB is tagged with the type path before it is written, so the stored nominal value
        // carries that IFC type.
        var adb = Core.SdaiCreateADB(SdaiType.Real, ref value);
        Core.SdaiPutADBTypePath(adb, 1, ifcType);
        Core.SdaiPutAttrBN(this, nameof(NominalValue), SdaiType.Adb, adb);
    }

    /// <summary>
    /// Sets the nominal value with a given type path.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="ifcType">The IFC type path.</param>
    public void SetNominalValue(string value, string ifcType)
    {
        var adb = Core.SdaiCreateADB(SdaiType.Unicode, value);
        Core.SdaiPutADBTypePath(adb, 1, ifcType);
        Core.SdaiPutAttrBN(this, nameof(NominalValue), SdaiType.Adb, adb);
    }

    /// <summary>
    /// Sets the nominal value with a given type path.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="ifcType">The IFC type path.</param>
    public void SetNominalValue(bool value, string ifcType)
    {
        // The engine reads the value through a reference, so the bool is widened to a long holding
        // 1 or 0.
        long val = value ? 1 : 0;
        var adb = Core.SdaiCreateADB(SdaiType.Boolean, ref val);
        Core.SdaiPutADBTypePath(adb, 1, ifcType);
        Core.SdaiPutAttrBN(this, nameof(NominalValue), SdaiType.Adb, adb);
    }

    /// <summary>
    /// Sets the nominal value with a given type path.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="ifcType">The IFC type path.</param>
    public void SetNominalValue(long value, string ifcType)
    {
        var adb = Core.SdaiCreateADB(SdaiType.Integer, ref value);
        Core.SdaiPutADBTypePath(adb, 1, ifcType);
        Core.SdaiPutAttrBN(this, nameof(NominalValue), SdaiType.Adb, adb);
    }

    /// <summary>
    /// Sets the nominal value with a given type path.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="ifcType">The IFC type path.</param>
    /// <exception cref="InvalidOperationException">The value is not a known enum member.</exception>
    public void SetNominalValue(IfcLogical value, string ifcType)
    {
        // Logical values are passed as bare letters, without the surrounding dots of the STEP form
        // that NominalValueAsBoolean compares against.
        string val = value switch
        {
            IfcLogical.False => "F",
            IfcLogical.True => "T",
            IfcLogical.Unknown => "U",
            _ => throw new InvalidOperationException($"unknown enum value {value}"),
        };
        var adb = Core.SdaiCreateADB(SdaiType.Logical, val);
        Core.SdaiPutADBTypePath(adb, 1, ifcType);
        Core.SdaiPutAttrBN(this, nameof(NominalValue), SdaiType.Adb, adb);
    }

    #region Internal

    private void SetInstanceAggrAttrBN(string name, IEnumerable<Item> items)
    {
        // A new aggregate is created before the items are enumerated. If enumeration throws
        // part-way, the attribute keeps a partly filled list.
        var aggr = Core.SdaiCreateAggrBN(Handle, name);
        // Items are appended in the given order, with duplicates and null handles kept. An empty
        // sequence leaves an empty aggregate.
        foreach (var item in items)
        {
            Core.SdaiAppend(aggr, SdaiType.Instance, item.Handle);
        }
    }

    private static TEnum GetEnum<TEnum>(string? value, TEnum nullValue = default, TEnum errorValue = default)
        where TEnum : struct
    {
        // STEP enumeration text is normalised before parsing, so ".LENGTHUNIT." becomes
        // "LENGTHUNIT" and spaces become underscores. Parsing ignores case.
        var val = value?.Replace(' ', '_').Replace(".", string.Empty);
        // Null, empty or dots-only input gives nullValue rather than errorValue.
        if (string.IsNullOrEmpty(val))
        {
            return nullValue;
        }

        // Enum.TryParse also accepts numeric text, so "3" yields the member with value 3 even if
        // no such member is declared.
        return Enum.TryParse<TEnum>(val, true, out var i) ? i : errorValue;
    }
    #endregion

    #region IEquatable

    /// <summary>
    /// See <see cref="object.Equals(object?)"/>.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is Item item)
        {
            // This routes through operator ==, which calls Equals(Item), so both paths compare
            // handles only.
            return item == this;
        }

        return false;
    }

    /// <summary>
    /// See <see cref="IEquatable{T}.Equals(T)"/>.
    /// </summary>
    public bool Equals(Item other)
    {
        // Only the handle is compared; the model is ignored. Two default items are equal, and so
        // are items from different models that share a handle.
        return other.Handle == Handle;
    }

    /// <summary>
    /// See <see cref="object.GetHashCode()"/>.
    /// </summary>
    public override int GetHashCode()
    {
        // The hash uses the handle alone to stay consistent with Equals.
        return Handle.GetHashCode();
    }

    /// <summary>
    /// See <see cref="IEquatable{Item}.Equals(Item)"/>.
    /// </summary>
    public static bool operator ==(Item left, Item right) => left.Equals(right);

    /// <summary>
    /// See <see cref="IEquatable{Item}.Equals(Item)"/>.
    /// </summary>
    public static bool operator !=(Item left, Item right) => !(left == right);

    #endregion
}
