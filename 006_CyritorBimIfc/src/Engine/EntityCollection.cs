/*
 * Exposes a model's entities as an indexable, enumerable sequence: every count or element access
 * asks Core directly, and each Get wraps the returned element in a new Entity bound to the same
 * Model.
 */
using System.Collections;
using System.Collections.Generic;

namespace Cyritor.Bim.Ifc.Engine
{
    public class EntityCollection : IEnumerable<Entity>
    {
        protected internal EntityCollection(Model model)
        {
            Model = model;
        }
        public Model Model { get; private set; }
        public long Count => Core.EngiGetEntityCount(Model);
        public Entity this[long index] => Get(index);
        public Entity Get(long index)
        {
            return new Entity(Model, Core.EngiGetEntityElement(Model, index));
        }
        public IEnumerator<Entity> GetEnumerator()
        {
            // Count is queried from Core again on each loop test, so enumeration follows the
            // entity count as it is at that moment.
            for (int i=0; i<Count; i++)
            {
                yield return Get(i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }  
    }
}
