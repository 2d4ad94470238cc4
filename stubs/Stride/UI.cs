// A stand-in for the Stride engine (Stride.UI and the UI component of Stride.Engine), so the viewer's code runs.
// Elements keep their settings and children; no layout is computed and nothing is drawn.
using Stride.Core;
using Stride.Core.Collections;
using Stride.Core.Mathematics;
using Stride.Rendering.Sprites;
using Stride.UI;

namespace Stride.UI
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch,
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch,
    }

    public enum StretchType
    {
        None,
        Fill,
        Uniform,
        UniformToFill,
    }

    public abstract class UIElement
    {
        public float Width { get; set; } = float.NaN;

        public float Height { get; set; } = float.NaN;

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;

        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
    }

    public class UIElementCollection : TrackingCollection<UIElement>
    {
    }
}

namespace Stride.UI.Panels
{
    public abstract class Panel : UIElement
    {
        public UIElementCollection Children { get; } = [];
    }

    public class Grid : Panel
    {
    }
}

namespace Stride.UI.Controls
{
    public class ImageElement : UIElement
    {
        public ISpriteProvider Source { get; set; }

        public StretchType StretchType { get; set; } = StretchType.Uniform;
    }
}

namespace Stride.Engine
{
    public sealed class UIPage : ComponentBase
    {
        public UIElement RootElement { get; set; }
    }

    public sealed class UIComponent : ActivableEntityComponent
    {
        public UIPage Page { get; set; }

        public bool IsFullScreen { get; set; } = true;

        public bool IsFixedSize { get; set; } = true;

        /// <summary>
        /// Width, height and depth of the UI, in virtual pixels.
        /// </summary>
        public Vector3 Resolution { get; set; } = new(1280, 720, 1000);
    }
}
