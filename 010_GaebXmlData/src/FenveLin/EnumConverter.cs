/*
 * Provides lookup conversions between GAEB-related enums and their file extensions, German labels,
 * XML names and counterpart enums. Each method is a switch with a fixed fallback for values it
 * does not list, so none of them throws on an unexpected input. Most are extension methods on the
 * enum being converted. ConvertFromAwardInfoCat takes a string, so it is called as a plain static
 * method. The award-category pair and the two Convert overloads reverse each other for every value
 * they list.
 */
using System;
using FenveLin;
using static FenveLin.InfoClass;
using GaebXmlData;

namespace FenveLin
{
    public static class EnumConverter
    {
        /// <summary>
        /// Maps an image type to a lowercase file extension without a dot, for example imagejpeg to
        /// "jpg". Any image type other than gif, jpeg and png returns null, so callers must handle
        /// a missing extension.
        /// </summary>
        public static string Extension( this tgImageType input)
        {
            string retVal = null;
            switch (input)
            {
                case tgImageType.imagegif:
                    retVal = "gif";
                    break;
                case tgImageType.imagejpeg:
                    retVal = "jpg";
                    break;
                case tgImageType.imagepng:
                    retVal = "png";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Returns a German display label for a change-order status. Any value not listed falls
        /// through to "unbekannt" rather than throwing.
        /// </summary>
        public static string GermanTranslation( this tgCOStatus input)
        {
            string retVal = null;
            switch (input)
            {
                case tgCOStatus.Recog:
                    retVal = "erkannt";
                    break;
                case tgCOStatus.Filed:
                    retVal = "angemeldet";
                    break;
                case tgCOStatus.Offered:
                    retVal = "angeboten";
                    break;
                case tgCOStatus.Withdrawn:
                    retVal = "zurückgezogen";
                    break;
                case tgCOStatus.Rejected:
                    retVal = "abgelehnt";
                    break;
                case tgCOStatus.ObjToRecj:
                    retVal = "Widerspruch zur Ablehnung";
                    break;
                case tgCOStatus.FormAckn:
                    retVal = "sachlich anerkannt";
                    break;
                case tgCOStatus.Approved:
                    retVal = "genehmigt";
                    break;
                default:
                    retVal = "unbekannt";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Returns the status name spelled as its enum member, for example ObjToRecj to
        /// "ObjToRecj". Unlisted values give the same German "unbekannt" fallback as
        /// GermanTranslation, not an English word.
        /// </summary>
        public static string AsXmlString( this tgCOStatus input)
        {
            string retVal = null;
            switch (input)
            {
                case tgCOStatus.Recog:
                    retVal = "Recog";
                    break;
                case tgCOStatus.Filed:
                    retVal = "Filed";
                    break;
                case tgCOStatus.Offered:
                    retVal = "Offered";
                    break;
                case tgCOStatus.Withdrawn:
                    retVal = "Withdrawn";
                    break;
                case tgCOStatus.Rejected:
                    retVal = "Rejected";
                    break;
                case tgCOStatus.ObjToRecj:
                    retVal = "ObjToRecj";
                    break;
                case tgCOStatus.FormAckn:
                    retVal = "FormAckn";
                    break;
                case tgCOStatus.Approved:
                    retVal = "Approved";
                    break;
                default:
                    retVal = "unbekannt";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Parses an award category string by exact, case-sensitive match. An unmatched string,
        /// including null and different casing, yields ClosedProc; for example "openproc" returns
        /// ClosedProc, not OpenProc. Because of this, a ClosedProc result does not prove that the
        /// input said "ClosedProc".
        /// </summary>
        public static VergabeartTyp ConvertFromAwardInfoCat(string input)
        {
            VergabeartTyp retVal = VergabeartTyp.ClosedProc;
            switch( input)
            {
                case "OpenProc":
                    retVal = VergabeartTyp.OpenProc;
                    break;
                case "ClosedProc":
                    retVal = VergabeartTyp.ClosedProc;
                    break;
                case "NegProc":
                    retVal = VergabeartTyp.NegProc;
                    break;
                case "OpenCall":
                    retVal = VergabeartTyp.OpenCall;
                    break;
                case "SelectCall":
                    retVal = VergabeartTyp.SelectCall;
                    break;
                case "NegCont":
                    retVal = VergabeartTyp.NegCont;
                    break;
                case "IntNATO":
                    retVal = VergabeartTyp.IntNATO;
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Inverse of ConvertFromAwardInfoCat for the seven listed members. An enum value outside
        /// them is written as "ClosedProc", so a round trip through both methods always gives one
        /// of the seven values.
        /// </summary>
        public static string ConvertToAwardInfoCat(this VergabeartTyp input)
        {
            string retVal = "ClosedProc";
            switch (input)
            {
                case VergabeartTyp.OpenProc:
                    retVal = "OpenProc";
                    break;
                case VergabeartTyp.ClosedProc:
                    retVal = "ClosedProc";
                    break;
                case VergabeartTyp.NegProc:
                    retVal = "NegProc";
                    break;
                case VergabeartTyp.OpenCall:
                    retVal = "OpenCall";
                    break;
                case VergabeartTyp.SelectCall:
                    retVal = "SelectCall";
                    break;
                case VergabeartTyp.NegCont:
                    retVal = "NegCont";
                    break;
                case VergabeartTyp.IntNATO:
                    retVal = "IntNATO";
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Copies a special award type into the enum of the same member names. Any unlisted input
        /// stays at the preset Maint.
        /// </summary>
        public static BesondereVergabeartTyp Convert( this tgAwardInfoSpecialType input)
        {
            BesondereVergabeartTyp retVal = BesondereVergabeartTyp.Maint;
            switch (input)
            {
                case tgAwardInfoSpecialType.Maint:
                    retVal = BesondereVergabeartTyp.Maint;
                    break;
                case tgAwardInfoSpecialType.MastAgree:
                    retVal = BesondereVergabeartTyp.MastAgree;
                    break;
                case tgAwardInfoSpecialType.MastMaintAgree:
                    retVal = BesondereVergabeartTyp.MastMaintAgree;
                    break;
                default:
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Reverse of the overload above, with the same Maint fallback for unlisted values.
        /// </summary>
        public static tgAwardInfoSpecialType Convert(this BesondereVergabeartTyp input)
        {
            tgAwardInfoSpecialType retVal = tgAwardInfoSpecialType.Maint;
            switch (input)
            {
                case BesondereVergabeartTyp.Maint:
                    retVal = tgAwardInfoSpecialType.Maint;
                    break;
                case BesondereVergabeartTyp.MastAgree:
                    retVal = tgAwardInfoSpecialType.MastAgree;
                    break;
                case BesondereVergabeartTyp.MastMaintAgree:
                    retVal = tgAwardInfoSpecialType.MastMaintAgree;
                    break;
                default:
                    break;
            }
            return retVal;
        }
        /// <summary>
        /// Returns true only for the six listed load types, x82, x85, x86, d82, d85 and d86; every
        /// other FileLoadedType value returns false.
        /// </summary>
        public static bool ReadOnlyFileWithPrices( this FileLoadedType input)
        {
            bool retVal = false;
            switch (input)
            {
                case FileLoadedType.x82:
                case FileLoadedType.x85:
                case FileLoadedType.x86:
                case FileLoadedType.d82:
                case FileLoadedType.d85:
                case FileLoadedType.d86:
                    retVal = true;
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;
        }
    }
}
