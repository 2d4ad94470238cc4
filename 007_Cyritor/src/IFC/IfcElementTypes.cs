namespace Cyritor.IFC;

// The IFC element types whose drawing order or visibility the viewer decides by type. A node
// finds its class by its element type name (Node.IfcType); the standard and elemented cases derive
// from their element, as in the IFC schema.

public class IfcDoor { }
public class IfcDoorStandardCase : IfcDoor { }
public class IfcRoof { }
public class IfcWall { }
public class IfcWallStandardCase : IfcWall { }
public class IfcWallElementedCase : IfcWall { }
public class IfcWindow { }
public class IfcWindowStandardCase : IfcWindow { }
public class IfcSlab { }
public class IfcSlabStandardCase : IfcSlab { }
public class IfcSlabElementedCase : IfcSlab { }
public class IfcSpace { }
public class IfcOpeningElement { }
public class IfcOpeningStandardCase : IfcOpeningElement { }
public class IfcStair { }
public class IfcCovering { }
public class IfcColumn { }
public class IfcColumnStandardCase : IfcColumn { }
public class IfcBeam { }
public class IfcBeamStandardCase : IfcBeam { }
public class IfcReinforcingElement { }
public class IfcReinforcingBar : IfcReinforcingElement { }
public class IfcReinforcingMesh : IfcReinforcingElement { }
public class IfcTendon : IfcReinforcingElement { }
public class IfcTendonAnchor : IfcReinforcingElement { }
