/*
 * Reports load progress as counts plus a fraction for event handlers.
 */
namespace Cyritor.Events;

public class ModelProgressEvent : EventArgs
{
    public ModelProgressEvent(int loaded, int total)
    {
        Loaded = loaded;
        Total = total;
        // A zero total counts as complete; e.g. 3 of 12 gives 0.25.
        Progress = total == 0 ? 1 : (float)loaded / (float)total;
    }

    public virtual int Loaded { get; private set; }

    public virtual int Total { get; }

    public virtual float Progress { get; }
}
