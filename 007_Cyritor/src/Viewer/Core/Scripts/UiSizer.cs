using Stride.Core.Mathematics;
using Stride.Engine;

namespace Cyritor.Viewer.Core.Scripts;

/// <summary>
/// a script to handle the dpi for ui texture size
/// </summary>
public class UiSizer : SyncScript
{
    private UIComponent m_uiComponent;
    
    public UiSizer(UIComponent uiComponent)
    {
        m_uiComponent = uiComponent;
    }

    public override void Update()
    {
        // Runs every frame so the UI resolution follows the back buffer size after a resize or DPI
        // change; 1000 is the depth of the UI volume.
        m_uiComponent.Resolution = new Vector3(
            Game.GraphicsDevice.Presenter.BackBuffer.Width,
            Game.GraphicsDevice.Presenter.BackBuffer.Height,
            1000.0f);
    }
}
