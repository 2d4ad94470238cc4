/*
 * Implements a growable array-backed stack. Push doubles the capacity when the array is full, for
 * example from 8 to 16 on the ninth push. Pop clears the vacated slot, and the indexer reads slots
 * 0 to Depth-1 from the bottom. Pop and TopElement on an empty stack index at -1 and throw, so
 * callers check IsEmpty first.
 */
using System;

namespace QUT.Gppg
{
    public class PushdownPrefixState<T>
    {
        T[] array = new T[8];

        int tos;

        public T this [int index] {
          get { return array[index]; }
        }
      
        public int Depth { 
          get {  // number of elements on the stack
            return tos; 
          } 
        }

        internal void Push(T value)
        {
          if(tos >= array.Length) {
            T[] newarray = new T[array.Length*2];
            Array.Copy(array, newarray, tos);
            array = newarray;
          }
          array[tos++] = value;
        }

        internal T Pop() 
        {
          T ret_val = array[--tos];
          array[tos] = default(T); // so no space lossage
          return ret_val;
        }

        internal T TopElement() 
        {
          return array[tos-1];
        }

        internal bool IsEmpty()
        {
          return tos == 0;
        }
    }
}
