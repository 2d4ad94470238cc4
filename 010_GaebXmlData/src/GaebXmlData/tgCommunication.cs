/*
 * Serializable question-and-response pair, where a question that starts with a fixed marker text
 * flags the document as an allowance listing. BuildAllowanceMarker creates such an entry and
 * IsAllowanceMarker detects it. The copy constructor, the value-based equality operators,
 * sameQuestion and HasAnswer let a containing type clone, compare and merge lists of these entries
 * by matching on the question and checking whether a response is filled.
 */
using System;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.Import;

namespace GaebXmlData
{
    /// <remarks/>
    [XmlType]
    public class tgCommunication
    {
        /// <remarks/>
        [XmlIgnore]
        public const string AllowanceMarkerString = "wingaeb xml Abrechnungs-LV";

        /// <remarks/>
        private string questionField;
        /// <remarks/>
        private string responseField;

        public tgCommunication()
        {
            this.questionField = null;
            this.responseField = null;
        }

        public static tgCommunication BuildAllowanceMarker()
        {
            return new tgCommunication() { Question = AllowanceMarkerString };
        }

        public bool IsAllowanceMarker()
        {
            // StartsWith means that a question holding the marker followed by more text still
            // counts as a marker.
            return (this.Question != null)
                && (this.Question.StartsWith(AllowanceMarkerString));
        }

        // copy constructor
        public tgCommunication(tgCommunication src)
        {
            // Null fields are skipped and stay null, as on a fresh instance; strings are
            // immutable, so assigning them is enough for a copy.
            if (src.questionField != null)
            {
                questionField = src.questionField;
            }

            if (src.responseField != null)
            {
                responseField = src.responseField;
            }
        }

        public static bool operator ==(tgCommunication op1, tgCommunication op2)
        {
            // Two null references are equal and one null is not; otherwise question and response
            // must both match, with null equal only to null and strings compared by value.
            if ((object)op1 == null || (object)op2 == null) return (object)op1 == (object)op2;
            bool o1QFNull = op1.questionField == null;
            bool o2QFNull = op2.questionField == null;
            bool tbc = (o1QFNull && o2QFNull) || (!o1QFNull && !o2QFNull && op1.questionField == op2.questionField);

            bool o1RFNull = op1.responseField == null;
            bool o2RFNull = op2.responseField == null;
            tbc = tbc && ((o1RFNull && o2RFNull) || (!o1RFNull && !o2RFNull && op1.responseField == op2.responseField));

            return tbc;
        }

        public static bool operator !=(tgCommunication op1, tgCommunication op2)
        {
            return !(op1 == op2);
        }

        public bool sameQuestion(tgCommunication op2)
        {
            // Applies the equality operator's null rule to the question alone, so it can serve as
            // a match predicate when lists are merged; op2 must not be null.
            bool o1QFNull = questionField == null;
            bool o2QFNull = op2.questionField == null;
            return ((o1QFNull && o2QFNull) || (!o1QFNull && !o2QFNull && questionField == op2.questionField));
        }

        public bool HasAnswer()
        {
            // An empty response counts as no answer, the same as null.
            return ((responseField != null) && (responseField.Length > 0));
        }

        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            if (Question != null
                && Question.Length > 0
                && !IsAllowanceMarker()
                )
            {
                DataClass q = new DataClass(parentInfo.VatRateCenter);
                q.Name = "Frage";

                if (Response != null
                    && Response.Length > 0
                    )
                {
                    DataClass a = new DataClass(parentInfo.VatRateCenter);
                    a.Name = "Antwort";
                }
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string Question
        {
            get
            {
                return this.questionField;
            }
            set
            {
                this.questionField = value;
            }
        }

        /// <remarks/>
        [XmlElement(DataType = "normalizedString")]
        public string Response
        {
            get
            {
                return this.responseField;
            }
            set
            {
                this.responseField = value;
            }
        }
    };
}
