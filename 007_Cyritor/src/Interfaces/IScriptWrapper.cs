using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Physics;
using Stride.Rendering;

namespace Cyritor.Interfaces;

/// <summary>
/// Engine calls that scripts make through their script component.
/// </summary>
internal interface IScriptWrapper
{
    List<HitResult> RayCastResults(ScriptComponent script, Vector3 from, Vector3 to);

    Scene GetRootScene(ScriptComponent script);

    int BackBufferWidth(ScriptComponent script);

    int BackBufferHeight(ScriptComponent script);

    MeshDraw GetNewSphere(ScriptComponent script, float radius);
}
