using System;
using System.Linq;

namespace FenveLin
{
    /// <summary>
    /// Helper class for internal representation of internal generation of ordinal numbers.
    /// Starting point is the <see cref="Part"/> array, where elements gerulary are appended to
    /// the structure.
    /// Elements can be queried by <see cref="Part(int)"/> with the caveat that unexisting levels may
    /// crash the system.
    /// </summary>
    public class GenericOz
    {
        /// <summary>
        /// Minimal number of elements contained in array <see cref="Part(int)"/>.
        /// </summary>
        public const int MIN_COUNT = 1;
        /// <summary>
        /// Maximum number of elements contained in array <see cref="Part(int)"/>.
        /// </summary>
        public const int MAX_COUNT = 8;

        /// <summary>
        /// Member containig the full ordinal number:
        /// <para>Position 0 holds LotNo, 1 holds SectionNo, 2...?.</para>
        /// </summary>
        private int[] _parts;
        /// <summary>
        /// Member counting the subsequent elements in a GenericOz. Is incremented
        /// whenever a new child is created by <see cref="CreateChildOz()"/>.
        /// </summary>
        private int _children;

        /// <summary>
        /// Counts current number of defined hierachical ordinal numbers levels.
        /// </summary>
        public int Levels
        {
            // Levels is the array length, fixed when the instance is created: MIN_COUNT for a
            // root, parent levels + 1 for a child, at most MAX_COUNT.
            get { return (_parts.Count()); }
        }

        /// <summary>
        /// Returns the value in level index 0, it is for convenience. It is an adaption
        /// to up to date dp4 technique, where at least a value 1 for LotNo would be created.
        /// Because we don't have LotNo we're going with SectionNo of GAEB DA XML 3.2 in "Level0".
        /// </summary>
        public int Level0 
        {
            get
            {
                // Throws nothing extra; level 0 always exists because every constructor makes at
                // least one element.
                return (_parts[0]);
            }

            set
            {
                _parts[0] = value;
            }
        }

        /// <summary>
        /// Generic getter, returns value at supplied hierachie level.
        /// </summary>
        /// <param name="level">Hierachie level to be returned, upper limit is dependent from state of array.</param>
        /// <returns>Value at level.</returns>
        public int Part(int level)
        {
            // Int32.MinValue is never returned; any level outside 0 to Levels - 1 throws.
            int ret = Int32.MinValue;
            if (level >= 0 && level < Levels)
                ret = _parts[level];
            else
                throw (new ArgumentOutOfRangeException());

            return (ret);
        }

        /// <summary>
        /// Default of c'tor, means an initial creation.
        /// <para>Sets the _childrem counter to zero.</para>
        /// <para>Initializes _parts array to one element, for this thing exceeds expectations.</para>
        /// </summary>
        public GenericOz()
        {
            // Default.
            _children = 0;

            // One position is availablale.
            _parts = new int[MIN_COUNT];
        }

        /// <summary>
        /// C'tor to initialize a child, e.g. indirect method of creation.
        /// <para>Sets the _childrem counter to zero.</para>
        /// <para>Initializes _parts array to the desired number of elements.</para>
        /// </summary>
        GenericOz(int levels)
        {
            // Default.
            _children = 0;

            // Vip insurance?
            if (levels < 1)
                levels = 1;

            // About limiting the number of positions.
            if (levels > 8)
                levels = 8;

            // The bounds are the literal values 1 and 8, not MIN_COUNT and MAX_COUNT, so changing
            // the constants alone does not move them.
            _parts = new int[levels];
        }

        /// <summary>
        /// Explicit creation of child in hierachical ordinal numbers.
        /// </summary>
        /// <returns>Child as reference.</returns>
        public GenericOz CreateChildOz()
        {
            int parentLevels = this.Levels;
            // A parent already at 8 levels gets a child that is capped at 8, so writing at index
            // parentLevels below throws IndexOutOfRangeException.
            GenericOz retVal = new GenericOz(parentLevels + 1);

            // Copy over ordinal number of parent.
            int cnt = 0;
            foreach (int i in _parts)
            {
                // The copy has parentLevels elements, which the child array can hold.
                retVal._parts[cnt] = _parts[cnt];
                cnt++;
            }

            // Override last digit by own numbering scheme in this element.
            retVal._parts[parentLevels] = ++_children;

            // Give caller a reference to the result.
            return (retVal);
        }

        #region public methods
        /// <summary>
        /// Simple ToString()-override that creates "decimal-point"-representation
        /// like "1.2.3.4", "5.2.1" or "11.9.7" from leftmost position in array to rightmost. 
        /// Mostly this can then be used to append to zt ro create a new title from the zt number.
        /// </summary>
        /// <returns>String representation of GenericOz.</returns>
        public override string ToString()
        {
            // Every element is printed, with unset levels as 0; a fresh root prints "0", and its
            // first child prints "0.1".
            string oz = null;
            string strFormat = "{0}";

            foreach (int i in _parts)
            {
                if (oz == null)
                    oz = String.Format(strFormat, i);
                else
                    oz = oz + "." + String.Format(strFormat, i);
            }

            return (oz);
        }
        #endregion public methods
    }
}
