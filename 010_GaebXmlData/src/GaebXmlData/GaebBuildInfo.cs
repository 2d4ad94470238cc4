/*
 * Holds the settings used while building one GAEB XML document: a name limited to 20 characters
 * through its setter, a position-number mask, a level value, lots and index flags, two serial
 * counters read as strings, and price split names. Instances come from the name-and-mask
 * constructor, from a GAEB90RootNode through the explicit cast, or as copies of another instance.
 * The cast also fills Lots, Index and PriceSplit from the root node and its parsed mask. Callers
 * read the counters through AltSerNo and SubDescrSerNo and set them back to zero with the two
 * reset methods.
 */
using System;
using FenveLin.Import;
using FenveLin;

namespace GaebXmlData
{
    public class GAEBBuildInfo
    {
        public const bool GAEB90False = false;

        // # copy constructor
        public GAEBBuildInfo(GAEBBuildInfo src)
        {
            _lvName = src._lvName;
            _lvDate = src._lvDate;
            _lvDateSpecified = src._lvDateSpecified;
            _level = src._level;
            _lots = src._lots;
            _index = src._index;
            _altSerNo = src._altSerNo;
            _subDescrSerNo = src._subDescrSerNo;
            _ozMask = src._ozMask;
            _priceSplit = src._priceSplit;
        }

        /// <summary>
        /// Assigns lvName directly, so the 20-character cut in the LvName setter does not apply
        /// here. The date is taken now but flagged as not specified, and level and both counters
        /// start at zero.
        /// </summary>
        public GAEBBuildInfo(string lvName, OzMask ozMask)
        {
            _lvName = lvName;
            _lvDate = DateTime.Now;
            _lvDateSpecified = false;
            _level = 0;
            _lots = false; // global to reduce documents with lots
            _index = false; // global
            _altSerNo = 0;
            _subDescrSerNo = 0;
            _ozMask = ozMask;
            _priceSplit = null; // global
        }

        public static explicit operator GAEBBuildInfo(GAEB90RootNode rootNode)
        {
            // Stays null when rootNode is null or has no mask string, so callers of the cast must
            // check the result for null.
            GAEBBuildInfo b = null;

            if (rootNode != null)
            {
                string g80LVName = rootNode.LVName();
                string g80OZMask = rootNode.OZMask();
                OzMask ozMask = new OzMask();
                if (g80OZMask != null)
                {
                    ozMask.FromGaeb90RawString(g80OZMask);
                    b = new GAEBBuildInfo(g80LVName, ozMask);
                    b._lots = rootNode.Lots();
                    // Index follows the parsed mask, not a value read from the root node.
                    b._index = ozMask.HasIndex;
                    b._priceSplit = rootNode.PriceSplitInfo();
                }
            }

            return b;
        }

        public string LvName
        {
            get
            {
                return _lvName;
            }
            set
            {
                // Names longer than 20 characters keep only their first 20; a 25-character name
                // loses its last 5 characters.
                if (value.Length > 20)
                {
                    _lvName = value.Substring(0, 20);
                }
                else
                {
                    _lvName = value;
                }
            }
        }

        public int Levels
        {
            get
            {

                // Returns -1 when no mask was given, so callers can tell an absent mask from a
                // mask with zero levels.
                if (_ozMask != null)
                {
                    return _ozMask.Levels;
                }
                else
                {
                    return -1;
                }
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        public bool Lots
        {
            get
            {
                return _lots;
            }
            set
            {
                _lots = value;
            }
        }

        public bool Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public string AltSerNo
        {
            get
            {
                return _altSerNo.ToString();
            }
        }

        public string ResetAndGetAltSerNo()
        {
            // The counter is cleared before it is formatted, so the result is always "0".
            _altSerNo = 0;
            return _altSerNo.ToString();
        }

        public string SubDescrSerNo
        {

            get
            {
                return _subDescrSerNo.ToString();
            }
        }

        public void ResetSubDescrSerNo()
        {
            _subDescrSerNo = 0;
        }

        public OzMask OzMask
        {
            get { return _ozMask; }
        }

        public PriceSplitNames PriceSplit
        {
            get { return _priceSplit; }
        }

        string _lvName;
        DateTime _lvDate;
        bool _lvDateSpecified;
        int _level;
        bool _lots;
        bool _index;
        int _altSerNo;
        int _subDescrSerNo;
        OzMask _ozMask;
        PriceSplitNames _priceSplit;
    }
}
