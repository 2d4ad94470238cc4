/*
 * Collects key presses and releases from callbacks under a lock and publishes them to the input
 * mediator once per Update. The held-key set carries over between frames. The pressed-this-frame
 * and released-this-frame sets start empty after each Update, so each press or release is reported
 * in one frame.
 */
using Stride.Engine;
using Cyritor.Interfaces.Mediators;
using Cyritor.Viewer.Classes;

namespace Cyritor.Engine;

internal class KeyManager : SyncScript
{
    private readonly IInputMediator m_inputMediator;

    private HashSet<VisoKey> m_nextKeysDown = [];
    private HashSet<VisoKey> m_nextKeysUp = [];
    private HashSet<VisoKey> m_nextKeys = [];
    private object m_lock = new();

    public KeyManager(IInputMediator inputMediator)
    {
        this.m_inputMediator = inputMediator;
    }

    public void KeyPressed(VisoKey key)
    {
        lock (m_lock)
        {
            m_nextKeys.Add(key);
            m_nextKeysDown.Add(key);
        }
    }

    public void KeyReleased(VisoKey key)
    {
        lock (m_lock)
        {
            m_nextKeys.Remove(key);
            m_nextKeysUp.Add(key);
        }
    }

    public override void Update()
    {
        lock (m_lock)
        {
            m_inputMediator.NotifyCurrentKeysChanged(m_nextKeys);
            m_inputMediator.NotifyCurrentKeysDownChanged(m_nextKeysDown);
            m_inputMediator.NotifyCurrentKeysUpChanged(m_nextKeysUp);

            // The held set is replaced with a copy, so the set just handed to the mediator is not
            // changed by later KeyPressed or KeyReleased calls.
            m_nextKeys = [.. m_nextKeys];
            m_nextKeysDown = [];
            m_nextKeysUp = [];
        }
    }

    public override void Cancel()
    {
        base.Cancel();
        m_nextKeys = [];
        m_nextKeysDown = [];
        m_nextKeysUp = [];
    }
}
