/*
 * Walks the properties of one OwlInstance by giving Core the previous property's handle and
 * getting the next, until Core returns 0.
 */
using System.Collections;

namespace Cyritor.Bim.Ifc.Engine
{
    public sealed class OwlPropertyEnumerator : IEnumerator<OwlProperty>
    {
        public OwlPropertyEnumerator(OwlInstance instance)
        {
            Instance = instance;

            Reset();
        }

        public OwlInstance Instance { get; }

        public OwlProperty Current { get; private set; }

        object IEnumerator.Current => Current;

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            // Current.Handle is the iterator position; after Reset it comes from
            // default(OwlProperty), which starts the walk.
            var handle = Core.GetInstancePropertyByIterator(Instance.Handle, Current.Handle);
            if (handle == 0)
                return false;

            Current = new OwlProperty(Instance, handle);
            return true;
        }

        public void Reset()
        {
            Current = default(OwlProperty);
        }
    }
}
