/*
 * Builds a tree of GAEB90Node objects from line-oriented GAEB90 input. It drives a table-driven
 * LALR shift-reduce parser from the Gardens Point (QUT.Gppg) runtime. The static constructor fills
 * the state and rule tables, and Initialize hands them to the base class, which calls DoAction
 * with the number of each rule it reduces. DoAction edits the tree through the cursor _aktuell:
 * InitKnoten appends a child and descends into it, NeueZeile stores a scanned line as a hidden
 * leaf under the cursor, HochKnoten climbs one level and LoeschKnoten removes the cursor's node.
 * Mid-rule actions usually open a node and the completing rule closes or deletes it, so grammar
 * nesting and tree nesting stay aligned. Problems are reported through fehler and formaterr into
 * the shared LoadStatistics, tagged with the line number from the LineCounter that the scanner
 * also holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenveLin.LoadStatistics;
using FenveLin;
using FenveLin.Import;
using FenveLin.Tools;

namespace FenveLin.Import
{
    /// <summary>
    /// The value type of the value stack carries a ZA string for each symbol, and DoAction passes
    /// that string to NeueZeile; locations are LexLocation values. Parser state is per instance,
    /// while the tables below are static and shared by every instance.
    /// </summary>
    public class Gaeb90Parser : QUT.Gppg.ShiftReduceParser<ValueType, QUT.Gppg.LexLocation>
    {
        /// <summary>
        /// Optional map from terminal number to display name, checked first by TerminalToString; a
        /// null map is tolerated there.
        /// </summary>
        private static Dictionary<int, string> aliasses;
        /// <summary>
        /// Indexed by rule number, so slot 0 stays empty and slots 1 to 231 hold the productions;
        /// the same numbers are the case labels of DoAction.
        /// </summary>
        private static QUT.Gppg.Rule[] rules = new QUT.Gppg.Rule[232];
        /// <summary>
        /// One entry per LALR state, 0 to 302; a state's index is also its number, which the shift
        /// actions in the tables refer to.
        /// </summary>
        private static QUT.Gppg.State[] states = new QUT.Gppg.State[303];
        /// <summary>
        /// Entry k names nonterminal -(k+1): index 0 gives -1 "dateiformat", the start symbol, and
        /// index 1 gives -2 "$accept". The Anon@n entries are empty nonterminals whose reduction
        /// runs code partway through a longer rule.
        /// </summary>
        private static string[] nonTerms = new string[] {
            "dateiformat", "$accept", "VertrglRegelX", "BeginnLV", "OptionalMitte",
            "Lohnaenderung", "EndeLV", "VertrglRegel", "IVR", "VertrglRegelY", "VR1", "Anon@1",
            "Anon@2", "VR2", "Anon@3", "Anon@4", "IVN", "VRN1", "Anon@5", "Anon@6", "VRN2", "Anon@7",
            "La2", "ILA2", "Anon@8", "La46", "Anon@9", "Anon@10", "OM1", "Los", "OMA", "LVGruppe",
            "OMB", "BeschreibungsformenVonTeilleistungen", "OMC", "OMD", "MitteOben", "Mitte", "FolgeVonBeschreibungen",
            "Hinweistext", "Ausfuehrungsbeschreibung", "ILVG", "EinleitungLVGruppe", "LVGX1", "LVGX3A", "AbschluszLVGruppe",
            "LVGX2", "Anon@11", "LVGX3", "LVGruppeMitte3", "Mitte2", "Anon@12", "Abe1", "Anon@13",
            "X25", "Abe4", "Anon@14", "Anon@15", "Abe2", "Anon@16", "Anon@17", "FolgeVonBeschreibungen2",
            "X79", "ZA79vor25multi", "X28", "Anon@18", "Anon@19", "Anon@20", "ZA79vor26multi", "X26",
            "Anon@21", "Anon@22", "Anon@23", "ATeil", "X27", "BVT1", "Anon@24", "Z27", "Anon@25",
            "BVT2", "Anon@26", "X23", "X30", "Anon@27", "IBVT123", "LBVT1", "LBVT2", "Anon@28",
            "Mo1", "LosGruppen", "Mo2", "ILos", "LosA", "LosB", "Los1", "Anon@29", "Los2", "B01",
            "X02", "X03", "X06", "X07", "X08", "Anon@30", "Anon@31", "Anon@32", "IHW", "Anon@33",
            "HW1", "ILosG", "LosGruppen2", "Anon@34"
        };

        /// <summary>
        /// Cursor into the tree; InitKnoten, NeueZeile, HochKnoten and LoeschKnoten all act
        /// relative to it, so every DoAction case depends on where the cases before it left the
        /// cursor.
        /// </summary>
        GAEB90Node _aktuell;

        /// <summary>
        /// Root of the result tree, also given to the scanner; HochKnoten never climbs past it, and
        /// NeueZeile writes its DaType.
        /// </summary>
        GAEB90RootNode _baum;

        /// <summary>
        /// Receives every message from fehler and formaterr; it must not be null, because both
        /// dereference it without a check.
        /// </summary>
        LoadStatistics.LoadStatistics _loadStatistics;

        /// <summary>
        /// The same instance is handed to the scanner in the constructor, so the line number in
        /// each message is read from the counter the scanner holds.
        /// </summary>
        LineCounter _lineCounter;

        /// <summary>
        /// Runs once per type, before first use, and fills the shared tables that Initialize later
        /// passes to the base parser.
        /// </summary>
        static Gaeb90Parser()
        {
            // In a State built from two arrays, the first holds token/action pairs and the second
            // holds nonterminal/goto pairs. A positive action shifts to that state and a negative
            // one reduces by that rule. Here token 6 reduces rule 3 (an empty VertrglRegelX),
            // tokens 3 and 1 reduce rule 5, which opens the VertraglRegel node, and after those
            // reductions -3 leads to state 3 and -9 to state 228.
            states[0] = new QUT.Gppg.State(new int[] { 6, -3, 3, -5, 1, -5 }, new int[] { -1, 1, -3, 3, -9, 228 });
            // After a complete dateiformat (goto -1 from state 0) only token 2, the end-of-file
            // token set in Initialize, is accepted; it shifts to state 2.
            states[1] = new QUT.Gppg.State(new int[] { 2, 2 });
            // A single negative argument is a default reduction for any lookahead; reducing rule
            // 1, $accept, ends the parse successfully.
            states[2] = new QUT.Gppg.State(-1);
            states[3] = new QUT.Gppg.State(new int[] { 6, 300 }, new int[] { -4, 4, -98, 267 });
            states[4] = new QUT.Gppg.State(new int[] { 18, 146, 33, 152, 34, 168, 15, -60, 16, -60, 19, -60 }, new int[] { -5, 5, -29, 42, -36, 261, -40, 265, -107, 140, -41, 266 });
            // A default reduction combined with gotos: any lookahead reduces rule 28 (an empty
            // Lohnaenderung), and the resulting -6 leads to state 6.
            states[5] = new QUT.Gppg.State(-28, new int[] { -6, 6 });
            states[6] = new QUT.Gppg.State(new int[] { 38, 22, 35, -36, 37, -36, 1, -36 }, new int[] { -7, 7, -23, 21, -24, 23 });
            states[7] = new QUT.Gppg.State(new int[] { 2, -18, 3, -21 }, new int[] { -8, 8, -17, 9 });
            // Rule 2 reduces the whole file; no DoAction case handles it, so the tree is complete
            // by the time this reduction happens.
            states[8] = new QUT.Gppg.State(-2);
            states[9] = new QUT.Gppg.State(new int[] { 3, 18 }, new int[] { -18, 10 });
            states[10] = new QUT.Gppg.State(new int[] { 5, 11, 3, 13 });
            states[11] = new QUT.Gppg.State(-19, new int[] { -19, 12 });
            states[12] = new QUT.Gppg.State(-20);
            states[13] = new QUT.Gppg.State(-24, new int[] { -22, 14 });
            states[14] = new QUT.Gppg.State(new int[] { 4, 17 }, new int[] { -21, 15 });
            states[15] = new QUT.Gppg.State(new int[] { 4, 16, 5, -25, 3, -25 });
            states[16] = new QUT.Gppg.State(-27);
            states[17] = new QUT.Gppg.State(-26);
            states[18] = new QUT.Gppg.State(-22, new int[] { -20, 19 });
            states[19] = new QUT.Gppg.State(new int[] { 4, 17 }, new int[] { -21, 20 });
            states[20] = new QUT.Gppg.State(new int[] { 4, 16, 5, -23, 3, -23 });
            states[21] = new QUT.Gppg.State(-29);
            // Token 38 is shifted into this state and reduced at once by rule 215, which creates,
            // fills and closes the EndeLV node.
            states[22] = new QUT.Gppg.State(-215);
            states[23] = new QUT.Gppg.State(new int[] { 35, 24, 37, 36, 1, 39 });
            states[24] = new QUT.Gppg.State(-30, new int[] { -25, 25 });
            states[25] = new QUT.Gppg.State(new int[] { 36, 27 }, new int[] { -26, 26 });
            states[26] = new QUT.Gppg.State(-31);
            states[27] = new QUT.Gppg.State(new int[] { 36, 28, 38, -37, 35, -37, 37, -37, 1, -37 });
            states[28] = new QUT.Gppg.State(new int[] { 36, 29, 38, -38, 35, -38, 37, -38, 1, -38 });
            states[29] = new QUT.Gppg.State(new int[] { 36, 30, 38, -39, 35, -39, 37, -39, 1, -39 });
            states[30] = new QUT.Gppg.State(new int[] { 36, 31, 38, -40, 35, -40, 37, -40, 1, -40 });
            states[31] = new QUT.Gppg.State(new int[] { 36, 32, 38, -41, 35, -41, 37, -41, 1, -41 });
            states[32] = new QUT.Gppg.State(new int[] { 36, 33, 38, -42, 35, -42, 37, -42, 1, -42 });
            states[33] = new QUT.Gppg.State(new int[] { 36, 34, 38, -43, 35, -43, 37, -43, 1, -43 });
            states[34] = new QUT.Gppg.State(new int[] { 36, 35, 38, -44, 35, -44, 37, -44, 1, -44 });
            states[35] = new QUT.Gppg.State(-45);
            states[36] = new QUT.Gppg.State(-32, new int[] { -27, 37 });
            states[37] = new QUT.Gppg.State(new int[] { 36, 27 }, new int[] { -26, 38 });
            states[38] = new QUT.Gppg.State(-33);
            states[39] = new QUT.Gppg.State(-34, new int[] { -28, 40 });
            states[40] = new QUT.Gppg.State(new int[] { 36, 41 });
            states[41] = new QUT.Gppg.State(-35);
            states[42] = new QUT.Gppg.State(new int[] { 15, 224, 16, 196, 19, 126 }, new int[] { -30, 43, -32, 248, -34, 257, -92, 60, -42, 179, -74, 68 });
            states[43] = new QUT.Gppg.State(new int[] { 15, -3, 18, -3, 33, -3, 34, -3, 38, -3, 35, -3, 37, -3, 1, -3, 3, -5 }, new int[] { -3, 44, -9, 228 });
            states[44] = new QUT.Gppg.State(new int[] { 15, 224, 18, 146, 33, 152, 34, 168, 38, -50, 35, -50, 37, -50, 1, -50 }, new int[] { -31, 45, -37, 46, -89, 47, -91, 227, -30, 59, -92, 60, -40, 225, -107, 140, -41, 226 });
            states[45] = new QUT.Gppg.State(-46);
            states[46] = new QUT.Gppg.State(-51);
            states[47] = new QUT.Gppg.State(new int[] { 15, 224, 18, 146, 33, 152, 34, 168, 38, -172, 35, -172, 37, -172, 1, -172, 31, -229 }, new int[] { -90, 48, -91, 49, -110, 50, -30, 59, -92, 60, -40, 225, -107, 140, -41, 226 });
            states[48] = new QUT.Gppg.State(-171);
            states[49] = new QUT.Gppg.State(-174);
            states[50] = new QUT.Gppg.State(new int[] { 1, 54, 31, 57 }, new int[] { -111, 51 });
            states[51] = new QUT.Gppg.State(new int[] { 31, 52, 38, -226, 35, -226, 37, -226, 1, -226 });
            states[52] = new QUT.Gppg.State(new int[] { 32, 53 });
            states[53] = new QUT.Gppg.State(-231);
            states[54] = new QUT.Gppg.State(-227, new int[] { -112, 55 });
            states[55] = new QUT.Gppg.State(new int[] { 32, 56 });
            states[56] = new QUT.Gppg.State(-228);
            states[57] = new QUT.Gppg.State(new int[] { 32, 58 });
            states[58] = new QUT.Gppg.State(-230);
            states[59] = new QUT.Gppg.State(-175);
            states[60] = new QUT.Gppg.State(new int[] { 1, 218, 18, 146, 33, 152, 34, 168, 30, -186, 19, -186, 16, -186 }, new int[] { -93, 61, -40, 221, -107, 140, -41, 223 });
            states[61] = new QUT.Gppg.State(new int[] { 30, 217, 19, 126, 16, 196 }, new int[] { -34, 62, -32, 173, -74, 68, -42, 179 });
            states[62] = new QUT.Gppg.State(new int[] { 19, 126, 18, 146, 33, 152, 34, 168, 30, -184 }, new int[] { -94, 63, -39, 65, -62, 172, -34, 67, -74, 68, -40, 139, -107, 140, -41, 151 });
            states[63] = new QUT.Gppg.State(new int[] { 30, 64 });
            states[64] = new QUT.Gppg.State(-178);
            states[65] = new QUT.Gppg.State(new int[] { 19, 126, 18, 146, 33, 152, 34, 168, 30, -185 }, new int[] { -62, 66, -34, 67, -74, 68, -40, 139, -107, 140, -41, 151 });
            states[66] = new QUT.Gppg.State(-117);
            states[67] = new QUT.Gppg.State(-118);
            states[68] = new QUT.Gppg.State(new int[] { 24, 104, 1, 125, 23, 93, 40, 94, 26, 92, 19, -144, 18, -144, 33, -144, 34, -144, 3, -144, 38, -144, 35, -144, 37, -144, 30, -144, 28, -144 }, new int[] { -64, 69, -65, 107, -55, 89 });
            states[69] = new QUT.Gppg.State(-159, new int[] { -70, 70 });
            states[70] = new QUT.Gppg.State(new int[] { 24, 78, 25, -156, 22, -156, 19, -156, 18, -156, 33, -156, 34, -156, 3, -156, 1, -156, 38, -156, 35, -156, 37, -156, 30, -156, 28, -156 }, new int[] { -75, 71 });
            states[71] = new QUT.Gppg.State(new int[] { 25, 102, 22, 101, 19, -137, 18, -137, 33, -137, 34, -137, 3, -137, 1, -137, 38, -137, 35, -137, 37, -137, 30, -137, 28, -137 }, new int[] { -76, 72, -86, 103, -85, 74 });
            states[72] = new QUT.Gppg.State(new int[] { 22, 101, 19, -136, 18, -136, 33, -136, 34, -136, 3, -136, 1, -136, 38, -136, 35, -136, 37, -136, 30, -136, 28, -136 }, new int[] { -86, 73, -85, 74 });
            states[73] = new QUT.Gppg.State(-163);
            states[74] = new QUT.Gppg.State(new int[] { 1, 88, 23, 93, 40, 94 }, new int[] { -64, 75, -55, 89 });
            states[75] = new QUT.Gppg.State(new int[] { 40, 79, 24, -159, 22, -159, 19, -159, 18, -159, 33, -159, 34, -159, 3, -159, 1, -159, 38, -159, 35, -159, 37, -159, 30, -159, 28, -159 }, new int[] { -69, 76, -70, 77 });
            states[76] = new QUT.Gppg.State(-164);
            states[77] = new QUT.Gppg.State(new int[] { 24, 78, 22, -130, 19, -130, 18, -130, 33, -130, 34, -130, 3, -130, 1, -130, 38, -130, 35, -130, 37, -130, 30, -130, 28, -130 });
            states[78] = new QUT.Gppg.State(-160);
            states[79] = new QUT.Gppg.State(new int[] { 40, -131, 24, -134, 22, -134, 19, -134, 18, -134, 33, -134, 34, -134, 3, -134, 1, -134, 38, -134, 35, -134, 37, -134, 30, -134, 28, -134 }, new int[] { -71, 80, -73, 86 });
            states[80] = new QUT.Gppg.State(new int[] { 40, 85 }, new int[] { -63, 81 });
            states[81] = new QUT.Gppg.State(new int[] { 40, 84, 24, -132, 22, -132, 19, -132, 18, -132, 33, -132, 34, -132, 3, -132, 1, -132, 38, -132, 35, -132, 37, -132, 30, -132, 28, -132 }, new int[] { -72, 82 });
            states[82] = new QUT.Gppg.State(-159, new int[] { -70, 83 });
            states[83] = new QUT.Gppg.State(new int[] { 24, 78, 22, -133, 19, -133, 18, -133, 33, -133, 34, -133, 3, -133, 1, -133, 38, -133, 35, -133, 37, -133, 30, -133, 28, -133 });
            states[84] = new QUT.Gppg.State(-122);
            states[85] = new QUT.Gppg.State(-121);
            states[86] = new QUT.Gppg.State(-159, new int[] { -70, 87 });
            states[87] = new QUT.Gppg.State(new int[] { 24, 78, 22, -135, 19, -135, 18, -135, 33, -135, 34, -135, 3, -135, 1, -135, 38, -135, 35, -135, 37, -135, 30, -135, 28, -135 });
            states[88] = new QUT.Gppg.State(-165);
            states[89] = new QUT.Gppg.State(new int[] { 23, 90, 26, 92, 24, -123, 25, -123, 22, -123, 19, -123, 18, -123, 33, -123, 34, -123, 3, -123, 1, -123, 38, -123, 35, -123, 37, -123, 30, -123, 28, -123, 40, -123 }, new int[] { -65, 91 });
            states[90] = new QUT.Gppg.State(-113);
            states[91] = new QUT.Gppg.State(-124);
            states[92] = new QUT.Gppg.State(-150);
            states[93] = new QUT.Gppg.State(-112);
            states[94] = new QUT.Gppg.State(new int[] { 40, -125, 23, -128 }, new int[] { -66, 95, -68, 99 });
            states[95] = new QUT.Gppg.State(new int[] { 40, 85 }, new int[] { -63, 96 });
            states[96] = new QUT.Gppg.State(new int[] { 40, 84, 23, -126 }, new int[] { -67, 97 });
            states[97] = new QUT.Gppg.State(new int[] { 23, 93 }, new int[] { -55, 98 });
            states[98] = new QUT.Gppg.State(new int[] { 23, 90, 24, -127, 25, -127, 22, -127, 19, -127, 18, -127, 33, -127, 34, -127, 3, -127, 1, -127, 38, -127, 35, -127, 37, -127, 30, -127, 28, -127, 40, -127 });
            states[99] = new QUT.Gppg.State(new int[] { 23, 93 }, new int[] { -55, 100 });
            states[100] = new QUT.Gppg.State(new int[] { 23, 90, 24, -129, 25, -129, 22, -129, 19, -129, 18, -129, 33, -129, 34, -129, 3, -129, 1, -129, 38, -129, 35, -129, 37, -129, 30, -129, 28, -129, 40, -129 });
            states[101] = new QUT.Gppg.State(-161);
            states[102] = new QUT.Gppg.State(-157);
            states[103] = new QUT.Gppg.State(-162);
            states[104] = new QUT.Gppg.State(-138, new int[] { -77, 105 });
            states[105] = new QUT.Gppg.State(-159, new int[] { -70, 106 });
            states[106] = new QUT.Gppg.State(new int[] { 24, 78, 19, -139, 18, -139, 33, -139, 34, -139, 3, -139, 1, -139, 38, -139, 35, -139, 37, -139, 30, -139, 28, -139 });
            states[107] = new QUT.Gppg.State(new int[] { 23, 93, 40, 94, 25, 124 }, new int[] { -64, 108, -78, 120, -55, 89 });
            states[108] = new QUT.Gppg.State(-159, new int[] { -70, 109 });
            states[109] = new QUT.Gppg.State(new int[] { 24, 78, 25, -156, 22, -156, 19, -156, 18, -156, 33, -156, 34, -156, 3, -156, 1, -156, 38, -156, 35, -156, 37, -156, 30, -156, 28, -156 }, new int[] { -75, 110 });
            states[110] = new QUT.Gppg.State(new int[] { 25, 102, 22, 101, 19, -140, 18, -140, 33, -140, 34, -140, 3, -140, 1, -140, 38, -140, 35, -140, 37, -140, 30, -140, 28, -140 }, new int[] { -80, 111, -87, 119, -85, 113 });
            states[111] = new QUT.Gppg.State(new int[] { 22, 101, 19, -143, 18, -143, 33, -143, 34, -143, 3, -143, 1, -143, 38, -143, 35, -143, 37, -143, 30, -143, 28, -143 }, new int[] { -87, 112, -85, 113 });
            states[112] = new QUT.Gppg.State(-167);
            states[113] = new QUT.Gppg.State(new int[] { 26, 114, 1, 118 });
            states[114] = new QUT.Gppg.State(-168, new int[] { -88, 115 });
            states[115] = new QUT.Gppg.State(new int[] { 23, 93, 40, 94 }, new int[] { -64, 116, -55, 89 });
            states[116] = new QUT.Gppg.State(-159, new int[] { -70, 117 });
            states[117] = new QUT.Gppg.State(new int[] { 24, 78, 22, -169, 19, -169, 18, -169, 33, -169, 34, -169, 3, -169, 1, -169, 38, -169, 35, -169, 37, -169, 30, -169, 28, -169 });
            states[118] = new QUT.Gppg.State(-170);
            states[119] = new QUT.Gppg.State(-166);
            states[120] = new QUT.Gppg.State(-141, new int[] { -79, 121 });
            states[121] = new QUT.Gppg.State(new int[] { 23, 93 }, new int[] { -55, 122 });
            states[122] = new QUT.Gppg.State(new int[] { 23, 90, 24, -159, 19, -159, 18, -159, 33, -159, 34, -159, 3, -159, 1, -159, 38, -159, 35, -159, 37, -159, 30, -159, 28, -159 }, new int[] { -70, 123 });
            states[123] = new QUT.Gppg.State(new int[] { 24, 78, 19, -142, 18, -142, 33, -142, 34, -142, 3, -142, 1, -142, 38, -142, 35, -142, 37, -142, 30, -142, 28, -142 });
            states[124] = new QUT.Gppg.State(-158);
            states[125] = new QUT.Gppg.State(-145);
            states[126] = new QUT.Gppg.State(new int[] { 20, 134, 21, -146, 22, -146, 27, -146, 25, -146, 24, -146, 1, -146, 23, -146, 40, -146, 26, -146, 19, -146, 18, -146, 33, -146, 34, -146, 3, -146, 38, -146, 35, -146, 37, -146, 30, -146, 28, -146 }, new int[] { -81, 127 });
            states[127] = new QUT.Gppg.State(new int[] { 21, 132, 22, 133, 27, -151, 25, -151, 24, -151, 1, -151, 23, -151, 40, -151, 26, -151, 19, -151, 18, -151, 33, -151, 34, -151, 3, -151, 38, -151, 35, -151, 37, -151, 30, -151, 28, -151 }, new int[] { -82, 128 });
            states[128] = new QUT.Gppg.State(new int[] { 27, 131, 25, -154, 24, -154, 1, -154, 23, -154, 40, -154, 26, -154, 19, -154, 18, -154, 33, -154, 34, -154, 3, -154, 38, -154, 35, -154, 37, -154, 30, -154, 28, -154 }, new int[] { -83, 129 });
            states[129] = new QUT.Gppg.State(-156, new int[] { -75, 130 });
            states[130] = new QUT.Gppg.State(new int[] { 25, 102, 24, -147, 1, -147, 23, -147, 40, -147, 26, -147, 19, -147, 18, -147, 33, -147, 34, -147, 3, -147, 38, -147, 35, -147, 37, -147, 30, -147, 28, -147 });
            states[131] = new QUT.Gppg.State(-155);
            states[132] = new QUT.Gppg.State(-152);
            states[133] = new QUT.Gppg.State(-153);
            states[134] = new QUT.Gppg.State(-148, new int[] { -84, 135 });
            states[135] = new QUT.Gppg.State(new int[] { 21, 132, 22, 133, 27, -151, 25, -151, 24, -151, 1, -151, 23, -151, 40, -151, 26, -151, 19, -151, 18, -151, 33, -151, 34, -151, 3, -151, 38, -151, 35, -151, 37, -151, 30, -151, 28, -151 }, new int[] { -82, 136 });
            states[136] = new QUT.Gppg.State(new int[] { 27, 131, 25, -154, 24, -154, 1, -154, 23, -154, 40, -154, 26, -154, 19, -154, 18, -154, 33, -154, 34, -154, 3, -154, 38, -154, 35, -154, 37, -154, 30, -154, 28, -154 }, new int[] { -83, 137 });
            states[137] = new QUT.Gppg.State(-156, new int[] { -75, 138 });
            states[138] = new QUT.Gppg.State(new int[] { 25, 102, 24, -149, 1, -149, 23, -149, 40, -149, 26, -149, 19, -149, 18, -149, 33, -149, 34, -149, 3, -149, 38, -149, 35, -149, 37, -149, 30, -149, 28, -149 });
            states[139] = new QUT.Gppg.State(-119);
            states[140] = new QUT.Gppg.State(new int[] { 24, 141, 1, 145, 18, -218, 33, -218, 34, -218, 3, -218, 38, -218, 35, -218, 37, -218, 15, -218, 16, -218, 19, -218, 31, -218, 30, -218, 28, -218 });
            states[141] = new QUT.Gppg.State(-216, new int[] { -108, 142 });
            states[142] = new QUT.Gppg.State(-224, new int[] { -109, 143 });
            states[143] = new QUT.Gppg.State(new int[] { 24, 144, 18, -217, 33, -217, 34, -217, 3, -217, 1, -217, 38, -217, 35, -217, 37, -217, 15, -217, 16, -217, 19, -217, 31, -217, 30, -217, 28, -217 });
            states[144] = new QUT.Gppg.State(-225);
            states[145] = new QUT.Gppg.State(-219);
            states[146] = new QUT.Gppg.State(new int[] { 23, 147, 25, 148, 40, 85, 24, -220, 1, -220, 18, -220, 33, -220, 34, -220, 3, -220, 38, -220, 35, -220, 37, -220, 15, -220, 16, -220, 19, -220, 31, -220, 30, -220, 28, -220 }, new int[] { -63, 150 });
            states[147] = new QUT.Gppg.State(-221);
            states[148] = new QUT.Gppg.State(-156, new int[] { -75, 149 });
            states[149] = new QUT.Gppg.State(new int[] { 25, 102, 24, -222, 1, -222, 18, -222, 33, -222, 34, -222, 3, -222, 38, -222, 35, -222, 37, -222, 15, -222, 16, -222, 19, -222, 31, -222, 30, -222, 28, -222 });
            states[150] = new QUT.Gppg.State(new int[] { 40, 84, 24, -223, 1, -223, 18, -223, 33, -223, 34, -223, 3, -223, 38, -223, 35, -223, 37, -223, 15, -223, 16, -223, 19, -223, 31, -223, 30, -223, 28, -223 });
            states[151] = new QUT.Gppg.State(-120);
            // After token 33 the lookahead selects the form of Ausfuehrungsbeschreibung: 34
            // reduces rule 98, 24 reduces rule 102, and any other listed token reduces rule 105,
            // the incomplete form.
            states[152] = new QUT.Gppg.State(new int[] { 18, -105, 33, -105, 34, -98, 3, -105, 1, -105, 38, -105, 35, -105, 37, -105, 15, -105, 16, -105, 19, -105, 31, -105, 30, -105, 28, -105, 24, -102 }, new int[] { -52, 153, -57, 164 });
            states[153] = new QUT.Gppg.State(new int[] { 34, 156 }, new int[] { -53, 154, -59, 163 });
            states[154] = new QUT.Gppg.State(new int[] { 34, 156, 18, -99, 33, -99, 3, -99, 1, -99, 38, -99, 35, -99, 37, -99, 15, -99, 16, -99, 19, -99, 31, -99, 30, -99, 28, -99 }, new int[] { -59, 155 });
            states[155] = new QUT.Gppg.State(-107);
            states[156] = new QUT.Gppg.State(new int[] { 23, -108, 24, -110, 34, -110, 18, -110, 33, -110, 3, -110, 1, -110, 38, -110, 35, -110, 37, -110, 15, -110, 16, -110, 19, -110, 31, -110, 30, -110, 28, -110 }, new int[] { -60, 157, -61, 161 });
            states[157] = new QUT.Gppg.State(new int[] { 23, 93 }, new int[] { -55, 158 });
            states[158] = new QUT.Gppg.State(new int[] { 23, 90, 24, -114, 34, -114, 18, -114, 33, -114, 3, -114, 1, -114, 38, -114, 35, -114, 37, -114, 15, -114, 16, -114, 19, -114, 31, -114, 30, -114, 28, -114 }, new int[] { -56, 159 });
            states[159] = new QUT.Gppg.State(new int[] { 24, 160, 34, -109, 18, -109, 33, -109, 3, -109, 1, -109, 38, -109, 35, -109, 37, -109, 15, -109, 16, -109, 19, -109, 31, -109, 30, -109, 28, -109 });
            states[160] = new QUT.Gppg.State(-115);
            states[161] = new QUT.Gppg.State(-114, new int[] { -56, 162 });
            states[162] = new QUT.Gppg.State(new int[] { 24, 160, 34, -111, 18, -111, 33, -111, 3, -111, 1, -111, 38, -111, 35, -111, 37, -111, 15, -111, 16, -111, 19, -111, 31, -111, 30, -111, 28, -111 });
            states[163] = new QUT.Gppg.State(-106);
            states[164] = new QUT.Gppg.State(new int[] { 24, 165 });
            states[165] = new QUT.Gppg.State(-103, new int[] { -58, 166 });
            states[166] = new QUT.Gppg.State(-114, new int[] { -56, 167 });
            states[167] = new QUT.Gppg.State(new int[] { 24, 160, 18, -104, 33, -104, 34, -104, 3, -104, 1, -104, 38, -104, 35, -104, 37, -104, 15, -104, 16, -104, 19, -104, 31, -104, 30, -104, 28, -104 });
            states[168] = new QUT.Gppg.State(-100, new int[] { -54, 169 });
            states[169] = new QUT.Gppg.State(new int[] { 23, 93 }, new int[] { -55, 170 });
            states[170] = new QUT.Gppg.State(new int[] { 23, 90, 24, -114, 18, -114, 33, -114, 34, -114, 3, -114, 1, -114, 38, -114, 35, -114, 37, -114, 15, -114, 16, -114, 19, -114, 31, -114, 30, -114, 28, -114 }, new int[] { -56, 171 });
            states[171] = new QUT.Gppg.State(new int[] { 24, 160, 18, -101, 33, -101, 34, -101, 3, -101, 1, -101, 38, -101, 35, -101, 37, -101, 15, -101, 16, -101, 19, -101, 31, -101, 30, -101, 28, -101 });
            states[172] = new QUT.Gppg.State(-116);
            states[173] = new QUT.Gppg.State(-190, new int[] { -95, 174 });
            states[174] = new QUT.Gppg.State(new int[] { 30, 175, 18, 146, 16, 196, 33, 152, 34, 168 }, new int[] { -97, 176, -40, 177, -107, 140, -32, 178, -42, 179, -41, 216 });
            states[175] = new QUT.Gppg.State(-179);
            states[176] = new QUT.Gppg.State(-191);
            states[177] = new QUT.Gppg.State(-192);
            states[178] = new QUT.Gppg.State(-193);
            states[179] = new QUT.Gppg.State(new int[] { 1, 204, 17, 207, 18, -81, 33, -81, 34, -81, 19, -81, 16, -81, 28, -81 }, new int[] { -43, 180 });
            states[180] = new QUT.Gppg.State(new int[] { 18, 146, 33, 152, 34, 168, 19, -75, 16, -75, 28, -75 }, new int[] { -44, 181, -40, 200, -107, 140, -41, 202 });
            states[181] = new QUT.Gppg.State(new int[] { 19, 126, 16, 196, 28, 186 }, new int[] { -34, 182, -32, 191, -46, 199, -74, 68, -42, 179 });
            states[182] = new QUT.Gppg.State(-68, new int[] { -45, 183 });
            states[183] = new QUT.Gppg.State(new int[] { 28, 186, 19, 126, 18, 146, 33, 152, 34, 168 }, new int[] { -46, 184, -49, 185, -34, 188, -74, 68, -40, 189, -107, 140, -41, 190 });
            states[184] = new QUT.Gppg.State(-62);
            states[185] = new QUT.Gppg.State(-69);
            states[186] = new QUT.Gppg.State(new int[] { 29, 187, 16, -91, 18, -91, 33, -91, 34, -91, 3, -91, 1, -91, 38, -91, 35, -91, 37, -91, 30, -91, 28, -91 });
            states[187] = new QUT.Gppg.State(-92);
            states[188] = new QUT.Gppg.State(-70);
            states[189] = new QUT.Gppg.State(-71);
            states[190] = new QUT.Gppg.State(-72);
            states[191] = new QUT.Gppg.State(-73, new int[] { -47, 192 });
            states[192] = new QUT.Gppg.State(new int[] { 28, 186, 16, 196, 33, 152, 34, 168, 18, 146 }, new int[] { -46, 193, -50, 194, -32, 195, -42, 179, -41, 197, -40, 198, -107, 140 });
            states[193] = new QUT.Gppg.State(-63);
            states[194] = new QUT.Gppg.State(-74);
            states[195] = new QUT.Gppg.State(-78);
            states[196] = new QUT.Gppg.State(-67);
            states[197] = new QUT.Gppg.State(-79);
            states[198] = new QUT.Gppg.State(-80);
            states[199] = new QUT.Gppg.State(-64);
            states[200] = new QUT.Gppg.State(new int[] { 18, 146, 33, 152, 34, 168, 19, -75, 16, -75, 28, -75 }, new int[] { -44, 201, -40, 200, -107, 140, -41, 202 });
            states[201] = new QUT.Gppg.State(-76);
            states[202] = new QUT.Gppg.State(new int[] { 18, 146, 33, 152, 34, 168, 19, -75, 16, -75, 28, -75 }, new int[] { -44, 203, -40, 200, -107, 140, -41, 202 });
            states[203] = new QUT.Gppg.State(-77);
            states[204] = new QUT.Gppg.State(-65, new int[] { -48, 205 });
            states[205] = new QUT.Gppg.State(new int[] { 28, 186 }, new int[] { -46, 206 });
            states[206] = new QUT.Gppg.State(-66);
            states[207] = new QUT.Gppg.State(new int[] { 17, 208, 18, -82, 33, -82, 34, -82, 19, -82, 16, -82, 28, -82 });
            states[208] = new QUT.Gppg.State(new int[] { 17, 209, 18, -83, 33, -83, 34, -83, 19, -83, 16, -83, 28, -83 });
            states[209] = new QUT.Gppg.State(new int[] { 17, 210, 18, -84, 33, -84, 34, -84, 19, -84, 16, -84, 28, -84 });
            states[210] = new QUT.Gppg.State(new int[] { 17, 211, 18, -85, 33, -85, 34, -85, 19, -85, 16, -85, 28, -85 });
            states[211] = new QUT.Gppg.State(new int[] { 17, 212, 18, -86, 33, -86, 34, -86, 19, -86, 16, -86, 28, -86 });
            states[212] = new QUT.Gppg.State(new int[] { 17, 213, 18, -87, 33, -87, 34, -87, 19, -87, 16, -87, 28, -87 });
            states[213] = new QUT.Gppg.State(new int[] { 17, 214, 18, -88, 33, -88, 34, -88, 19, -88, 16, -88, 28, -88 });
            states[214] = new QUT.Gppg.State(new int[] { 17, 215, 18, -89, 33, -89, 34, -89, 19, -89, 16, -89, 28, -89 });
            states[215] = new QUT.Gppg.State(-90);
            states[216] = new QUT.Gppg.State(-194);
            states[217] = new QUT.Gppg.State(-180);
            states[218] = new QUT.Gppg.State(-181, new int[] { -96, 219 });
            states[219] = new QUT.Gppg.State(new int[] { 30, 220 });
            states[220] = new QUT.Gppg.State(-182);
            states[221] = new QUT.Gppg.State(new int[] { 18, 146, 33, 152, 34, 168, 30, -186, 19, -186, 16, -186 }, new int[] { -93, 222, -40, 221, -107, 140, -41, 223 });
            states[222] = new QUT.Gppg.State(-188);
            states[223] = new QUT.Gppg.State(-189);
            states[224] = new QUT.Gppg.State(-183);
            states[225] = new QUT.Gppg.State(-176);
            states[226] = new QUT.Gppg.State(-177);
            states[227] = new QUT.Gppg.State(-173);
            states[228] = new QUT.Gppg.State(new int[] { 3, 240, 1, 245 }, new int[] { -10, 229, -11, 243 });
            states[229] = new QUT.Gppg.State(new int[] { 3, 240, 6, -4, 15, -4, 18, -4, 33, -4, 34, -4, 38, -4, 35, -4, 37, -4, 1, -4, 16, -4, 19, -4 }, new int[] { -11, 230 });
            states[230] = new QUT.Gppg.State(new int[] { 5, 231, 3, 232 });
            states[231] = new QUT.Gppg.State(-7);
            states[232] = new QUT.Gppg.State(new int[] { 3, 237, 4, -12 }, new int[] { -15, 233 });
            states[233] = new QUT.Gppg.State(new int[] { 4, 236 }, new int[] { -14, 234 });
            states[234] = new QUT.Gppg.State(new int[] { 4, 235, 5, -13, 3, -13 });
            states[235] = new QUT.Gppg.State(-17);
            states[236] = new QUT.Gppg.State(-16);
            states[237] = new QUT.Gppg.State(-14, new int[] { -16, 238 });
            states[238] = new QUT.Gppg.State(new int[] { 4, 236 }, new int[] { -14, 239 });
            states[239] = new QUT.Gppg.State(new int[] { 4, 235, 5, -15, 3, -15 });
            states[240] = new QUT.Gppg.State(-10, new int[] { -13, 241 });
            states[241] = new QUT.Gppg.State(new int[] { 4, 236 }, new int[] { -14, 242 });
            states[242] = new QUT.Gppg.State(new int[] { 4, 235, 5, -11, 3, -11 });
            states[243] = new QUT.Gppg.State(new int[] { 5, 244, 3, 232 });
            states[244] = new QUT.Gppg.State(-6);
            states[245] = new QUT.Gppg.State(-8, new int[] { -12, 246 });
            states[246] = new QUT.Gppg.State(new int[] { 5, 247 });
            states[247] = new QUT.Gppg.State(-9);
            states[248] = new QUT.Gppg.State(new int[] { 16, -3, 18, -3, 33, -3, 34, -3, 38, -3, 35, -3, 37, -3, 1, -3, 3, -5 }, new int[] { -3, 249, -9, 228 });
            states[249] = new QUT.Gppg.State(new int[] { 16, 196, 18, 146, 33, 152, 34, 168, 38, -52, 35, -52, 37, -52, 1, -52 }, new int[] { -33, 250, -38, 251, -51, 256, -32, 253, -42, 179, -40, 254, -107, 140, -41, 255 });
            states[250] = new QUT.Gppg.State(-47);
            states[251] = new QUT.Gppg.State(new int[] { 16, 196, 18, 146, 33, 152, 34, 168, 38, -53, 35, -53, 37, -53, 1, -53 }, new int[] { -51, 252, -32, 253, -42, 179, -40, 254, -107, 140, -41, 255 });
            states[252] = new QUT.Gppg.State(-94);
            states[253] = new QUT.Gppg.State(-95);
            states[254] = new QUT.Gppg.State(-96);
            states[255] = new QUT.Gppg.State(-97);
            states[256] = new QUT.Gppg.State(-93);
            states[257] = new QUT.Gppg.State(new int[] { 19, -3, 18, -3, 33, -3, 34, -3, 38, -3, 35, -3, 37, -3, 1, -3, 3, -5 }, new int[] { -3, 258, -9, 228 });
            states[258] = new QUT.Gppg.State(new int[] { 19, 126, 18, 146, 33, 152, 34, 168, 38, -54, 35, -54, 37, -54, 1, -54 }, new int[] { -35, 259, -39, 260, -62, 172, -34, 67, -74, 68, -40, 139, -107, 140, -41, 151 });
            states[259] = new QUT.Gppg.State(-48);
            states[260] = new QUT.Gppg.State(new int[] { 19, 126, 18, 146, 33, 152, 34, 168, 38, -55, 35, -55, 37, -55, 1, -55 }, new int[] { -62, 66, -34, 67, -74, 68, -40, 139, -107, 140, -41, 151 });
            states[261] = new QUT.Gppg.State(new int[] { 18, 146, 33, 152, 34, 168, 38, -49, 35, -49, 37, -49, 1, -5, 15, -3, 16, -3, 19, -3, 3, -5 }, new int[] { -3, 262, -40, 263, -41, 264, -9, 228, -107, 140 });
            states[262] = new QUT.Gppg.State(-61);
            states[263] = new QUT.Gppg.State(-58);
            states[264] = new QUT.Gppg.State(-59);
            states[265] = new QUT.Gppg.State(-56);
            states[266] = new QUT.Gppg.State(-57);
            states[267] = new QUT.Gppg.State(new int[] { 8, 297, 9, 289, 12, 280, 13, -203, 14, -203, 18, -203, 33, -203, 34, -203, 15, -203, 16, -203, 19, -203 }, new int[] { -99, 268, -100, 290, -101, 294 });
            states[268] = new QUT.Gppg.State(new int[] { 10, 284, 9, 289, 12, 280, 13, -203, 14, -203, 18, -203, 33, -203, 34, -203, 15, -203, 16, -203, 19, -203 }, new int[] { -100, 269, -101, 281 });
            states[269] = new QUT.Gppg.State(new int[] { 10, 275, 12, 280, 13, -203, 14, -203, 18, -203, 33, -203, 34, -203, 15, -203, 16, -203, 19, -203 }, new int[] { -101, 270 });
            states[270] = new QUT.Gppg.State(new int[] { 13, 274, 14, -205, 18, -205, 33, -205, 34, -205, 15, -205, 16, -205, 19, -205 }, new int[] { -102, 271 });
            states[271] = new QUT.Gppg.State(new int[] { 14, 273, 18, -207, 33, -207, 34, -207, 15, -207, 16, -207, 19, -207 }, new int[] { -103, 272 });
            states[272] = new QUT.Gppg.State(-195);
            states[273] = new QUT.Gppg.State(-208);
            states[274] = new QUT.Gppg.State(-206);
            states[275] = new QUT.Gppg.State(-199, new int[] { -104, 276 });
            states[276] = new QUT.Gppg.State(new int[] { 12, 280, 13, -203, 14, -203, 18, -203, 33, -203, 34, -203, 15, -203, 16, -203, 19, -203 }, new int[] { -101, 277 });
            states[277] = new QUT.Gppg.State(new int[] { 13, 274, 14, -205, 18, -205, 33, -205, 34, -205, 15, -205, 16, -205, 19, -205 }, new int[] { -102, 278 });
            states[278] = new QUT.Gppg.State(new int[] { 14, 273, 18, -207, 33, -207, 34, -207, 15, -207, 16, -207, 19, -207 }, new int[] { -103, 279 });
            states[279] = new QUT.Gppg.State(-200);
            states[280] = new QUT.Gppg.State(-204);
            states[281] = new QUT.Gppg.State(new int[] { 13, 274, 14, -205, 18, -205, 33, -205, 34, -205, 15, -205, 16, -205, 19, -205 }, new int[] { -102, 282 });
            states[282] = new QUT.Gppg.State(new int[] { 14, 273, 18, -207, 33, -207, 34, -207, 15, -207, 16, -207, 19, -207 }, new int[] { -103, 283 });
            states[283] = new QUT.Gppg.State(-197);
            states[284] = new QUT.Gppg.State(-201, new int[] { -105, 285 });
            states[285] = new QUT.Gppg.State(new int[] { 12, 280, 13, -203, 14, -203, 18, -203, 33, -203, 34, -203, 15, -203, 16, -203, 19, -203 }, new int[] { -101, 286 });
            states[286] = new QUT.Gppg.State(new int[] { 13, 274, 14, -205, 18, -205, 33, -205, 34, -205, 15, -205, 16, -205, 19, -205 }, new int[] { -102, 287 });
            states[287] = new QUT.Gppg.State(new int[] { 14, 273, 18, -207, 33, -207, 34, -207, 15, -207, 16, -207, 19, -207 }, new int[] { -103, 288 });
            states[288] = new QUT.Gppg.State(-202);
            states[289] = new QUT.Gppg.State(-209);
            states[290] = new QUT.Gppg.State(new int[] { 12, 280, 13, -203, 14, -203, 18, -203, 33, -203, 34, -203, 15, -203, 16, -203, 19, -203 }, new int[] { -101, 291 });
            states[291] = new QUT.Gppg.State(new int[] { 13, 274, 14, -205, 18, -205, 33, -205, 34, -205, 15, -205, 16, -205, 19, -205 }, new int[] { -102, 292 });
            states[292] = new QUT.Gppg.State(new int[] { 14, 273, 18, -207, 33, -207, 34, -207, 15, -207, 16, -207, 19, -207 }, new int[] { -103, 293 });
            states[293] = new QUT.Gppg.State(-196);
            states[294] = new QUT.Gppg.State(new int[] { 13, 274, 14, -205, 18, -205, 33, -205, 34, -205, 15, -205, 16, -205, 19, -205 }, new int[] { -102, 295 });
            states[295] = new QUT.Gppg.State(new int[] { 14, 273, 18, -207, 33, -207, 34, -207, 15, -207, 16, -207, 19, -207 }, new int[] { -103, 296 });
            states[296] = new QUT.Gppg.State(-198);
            // Directly after a token 8, another 8 reduces rule 211, which stores the current 8 at
            // once, and any other token reduces rule 210, which stores the last one; for three 8
            // lines this stores them in input order.
            states[297] = new QUT.Gppg.State(new int[] { 10, -210, 9, -210, 12, -210, 13, -210, 14, -210, 18, -210, 33, -210, 34, -210, 15, -210, 16, -210, 19, -210, 8, -211 }, new int[] { -106, 298 });
            states[298] = new QUT.Gppg.State(new int[] { 8, 297 }, new int[] { -99, 299 });
            states[299] = new QUT.Gppg.State(-212);
            states[300] = new QUT.Gppg.State(new int[] { 7, 301 });
            states[301] = new QUT.Gppg.State(new int[] { 7, 302, 8, -213, 9, -213, 12, -213, 13, -213, 14, -213, 18, -213, 33, -213, 34, -213, 15, -213, 16, -213, 19, -213 });
            states[302] = new QUT.Gppg.State(-214);

            // The table literals do not set the number field, so this loop writes each state's
            // array index into it.
            for (int i = 0; i < states.Length; i++)
            {
                states[i].number = i;
            }

            // A Rule holds its left side and its right side; negative entries are nonterminals (-k
            // is nonTerms[k-1]) and positive ones are token numbers. Rule 1 is $accept built from
            // dateiformat followed by the end-of-file token 2.
            rules[1] = new QUT.Gppg.Rule(-2, new int[] { -1, 2 });
            // The top-level order of a file: optional VertrglRegelX, BeginnLV, OptionalMitte,
            // Lohnaenderung, EndeLV and optional VertrglRegel.
            rules[2] = new QUT.Gppg.Rule(-1, new int[] { -3, -4, -5, -6, -7, -8 });
            rules[3] = new QUT.Gppg.Rule(-3, new int[] { });
            rules[4] = new QUT.Gppg.Rule(-3, new int[] { -9, -10 });
            rules[5] = new QUT.Gppg.Rule(-9, new int[] { });
            rules[6] = new QUT.Gppg.Rule(-10, new int[] { -11, 5 });
            rules[7] = new QUT.Gppg.Rule(-10, new int[] { -10, -11, 5 });
            rules[8] = new QUT.Gppg.Rule(-12, new int[] { });
            // Token 1 is the error token set in Initialize, so this and the other rules that
            // contain 1 are the grammar's error-recovery points.
            rules[9] = new QUT.Gppg.Rule(-10, new int[] { 1, -12, 5 });
            rules[10] = new QUT.Gppg.Rule(-13, new int[] { });
            // This shows the mid-rule pattern: empty -13 (Anon@2) sits between token 3 and -14, so
            // its action runs right after token 3 is shifted, while 3 is still on top of the value
            // stack.
            rules[11] = new QUT.Gppg.Rule(-11, new int[] { 3, -13, -14 });
            rules[12] = new QUT.Gppg.Rule(-15, new int[] { });
            rules[13] = new QUT.Gppg.Rule(-11, new int[] { -11, 3, -15, -14 });
            rules[14] = new QUT.Gppg.Rule(-16, new int[] { });
            rules[15] = new QUT.Gppg.Rule(-11, new int[] { -11, 3, 3, -16, -14 });
            rules[16] = new QUT.Gppg.Rule(-14, new int[] { 4 });
            rules[17] = new QUT.Gppg.Rule(-14, new int[] { -14, 4 });
            rules[18] = new QUT.Gppg.Rule(-8, new int[] { });
            rules[19] = new QUT.Gppg.Rule(-19, new int[] { });
            rules[20] = new QUT.Gppg.Rule(-8, new int[] { -17, -18, 5, -19 });
            rules[21] = new QUT.Gppg.Rule(-17, new int[] { });
            rules[22] = new QUT.Gppg.Rule(-20, new int[] { });
            rules[23] = new QUT.Gppg.Rule(-18, new int[] { 3, -20, -21 });
            rules[24] = new QUT.Gppg.Rule(-22, new int[] { });
            rules[25] = new QUT.Gppg.Rule(-18, new int[] { -18, 3, -22, -21 });
            rules[26] = new QUT.Gppg.Rule(-21, new int[] { 4 });
            rules[27] = new QUT.Gppg.Rule(-21, new int[] { -21, 4 });
            rules[28] = new QUT.Gppg.Rule(-6, new int[] { });
            rules[29] = new QUT.Gppg.Rule(-6, new int[] { -6, -23 });
            rules[30] = new QUT.Gppg.Rule(-25, new int[] { });
            rules[31] = new QUT.Gppg.Rule(-23, new int[] { -24, 35, -25, -26 });
            rules[32] = new QUT.Gppg.Rule(-27, new int[] { });
            rules[33] = new QUT.Gppg.Rule(-23, new int[] { -24, 37, -27, -26 });
            rules[34] = new QUT.Gppg.Rule(-28, new int[] { });
            rules[35] = new QUT.Gppg.Rule(-23, new int[] { -24, 1, -28, 36 });
            rules[36] = new QUT.Gppg.Rule(-24, new int[] { });
            rules[37] = new QUT.Gppg.Rule(-26, new int[] { 36 });
            rules[38] = new QUT.Gppg.Rule(-26, new int[] { 36, 36 });
            rules[39] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36 });
            rules[40] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36, 36 });
            rules[41] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36, 36, 36 });
            rules[42] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36, 36, 36, 36 });
            rules[43] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36, 36, 36, 36, 36 });
            rules[44] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36, 36, 36, 36, 36, 36 });
            rules[45] = new QUT.Gppg.Rule(-26, new int[] { 36, 36, 36, 36, 36, 36, 36, 36, 36 });
            // OptionalMitte and the rules it uses up to rule 61 have no DoAction case; nodes
            // appear here only through the rules they contain.
            rules[46] = new QUT.Gppg.Rule(-5, new int[] { -29, -30, -3, -31 });
            rules[47] = new QUT.Gppg.Rule(-5, new int[] { -29, -32, -3, -33 });
            rules[48] = new QUT.Gppg.Rule(-5, new int[] { -29, -34, -3, -35 });
            rules[49] = new QUT.Gppg.Rule(-5, new int[] { -36 });
            rules[50] = new QUT.Gppg.Rule(-31, new int[] { });
            rules[51] = new QUT.Gppg.Rule(-31, new int[] { -37 });
            rules[52] = new QUT.Gppg.Rule(-33, new int[] { });
            rules[53] = new QUT.Gppg.Rule(-33, new int[] { -38 });
            rules[54] = new QUT.Gppg.Rule(-35, new int[] { });
            rules[55] = new QUT.Gppg.Rule(-35, new int[] { -39 });
            rules[56] = new QUT.Gppg.Rule(-36, new int[] { -40 });
            rules[57] = new QUT.Gppg.Rule(-36, new int[] { -41 });
            rules[58] = new QUT.Gppg.Rule(-36, new int[] { -36, -40 });
            rules[59] = new QUT.Gppg.Rule(-36, new int[] { -36, -41 });
            rules[60] = new QUT.Gppg.Rule(-29, new int[] { });
            rules[61] = new QUT.Gppg.Rule(-29, new int[] { -36, -3 });
            // LVGruppe forms; each begins with ILVG, whose rule 67 opens the node, and ends with
            // AbschluszLVGruppe, whose line is stored before the group is closed.
            rules[62] = new QUT.Gppg.Rule(-32, new int[] { -42, -43, -44, -34, -45, -46 });
            rules[63] = new QUT.Gppg.Rule(-32, new int[] { -42, -43, -44, -32, -47, -46 });
            rules[64] = new QUT.Gppg.Rule(-32, new int[] { -42, -43, -44, -46 });
            rules[65] = new QUT.Gppg.Rule(-48, new int[] { });
            rules[66] = new QUT.Gppg.Rule(-32, new int[] { -42, 1, -48, -46 });
            rules[67] = new QUT.Gppg.Rule(-42, new int[] { 16 });
            rules[68] = new QUT.Gppg.Rule(-45, new int[] { });
            rules[69] = new QUT.Gppg.Rule(-45, new int[] { -45, -49 });
            rules[70] = new QUT.Gppg.Rule(-49, new int[] { -34 });
            rules[71] = new QUT.Gppg.Rule(-49, new int[] { -40 });
            rules[72] = new QUT.Gppg.Rule(-49, new int[] { -41 });
            rules[73] = new QUT.Gppg.Rule(-47, new int[] { });
            rules[74] = new QUT.Gppg.Rule(-47, new int[] { -47, -50 });
            rules[75] = new QUT.Gppg.Rule(-44, new int[] { });
            rules[76] = new QUT.Gppg.Rule(-44, new int[] { -40, -44 });
            rules[77] = new QUT.Gppg.Rule(-44, new int[] { -41, -44 });
            rules[78] = new QUT.Gppg.Rule(-50, new int[] { -32 });
            rules[79] = new QUT.Gppg.Rule(-50, new int[] { -41 });
            rules[80] = new QUT.Gppg.Rule(-50, new int[] { -40 });
            rules[81] = new QUT.Gppg.Rule(-43, new int[] { });
            rules[82] = new QUT.Gppg.Rule(-43, new int[] { 17 });
            rules[83] = new QUT.Gppg.Rule(-43, new int[] { 17, 17 });
            rules[84] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17 });
            rules[85] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17, 17 });
            rules[86] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17, 17, 17 });
            rules[87] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17, 17, 17, 17 });
            rules[88] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17, 17, 17, 17, 17 });
            rules[89] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17, 17, 17, 17, 17, 17 });
            rules[90] = new QUT.Gppg.Rule(-43, new int[] { 17, 17, 17, 17, 17, 17, 17, 17, 17 });
            rules[91] = new QUT.Gppg.Rule(-46, new int[] { 28 });
            rules[92] = new QUT.Gppg.Rule(-46, new int[] { 28, 29 });
            rules[93] = new QUT.Gppg.Rule(-38, new int[] { -51 });
            rules[94] = new QUT.Gppg.Rule(-38, new int[] { -38, -51 });
            rules[95] = new QUT.Gppg.Rule(-51, new int[] { -32 });
            rules[96] = new QUT.Gppg.Rule(-51, new int[] { -40 });
            rules[97] = new QUT.Gppg.Rule(-51, new int[] { -41 });
            rules[98] = new QUT.Gppg.Rule(-52, new int[] { });
            rules[99] = new QUT.Gppg.Rule(-41, new int[] { 33, -52, -53 });
            rules[100] = new QUT.Gppg.Rule(-54, new int[] { });
            rules[101] = new QUT.Gppg.Rule(-41, new int[] { 34, -54, -55, -56 });
            rules[102] = new QUT.Gppg.Rule(-57, new int[] { });
            rules[103] = new QUT.Gppg.Rule(-58, new int[] { });
            rules[104] = new QUT.Gppg.Rule(-41, new int[] { 33, -57, 24, -58, -56 });
            rules[105] = new QUT.Gppg.Rule(-41, new int[] { 33 });
            rules[106] = new QUT.Gppg.Rule(-53, new int[] { -59 });
            rules[107] = new QUT.Gppg.Rule(-53, new int[] { -53, -59 });
            rules[108] = new QUT.Gppg.Rule(-60, new int[] { });
            rules[109] = new QUT.Gppg.Rule(-59, new int[] { 34, -60, -55, -56 });
            rules[110] = new QUT.Gppg.Rule(-61, new int[] { });
            rules[111] = new QUT.Gppg.Rule(-59, new int[] { 34, -61, -56 });
            rules[112] = new QUT.Gppg.Rule(-55, new int[] { 23 });
            rules[113] = new QUT.Gppg.Rule(-55, new int[] { -55, 23 });
            rules[114] = new QUT.Gppg.Rule(-56, new int[] { });
            rules[115] = new QUT.Gppg.Rule(-56, new int[] { -56, 24 });
            rules[116] = new QUT.Gppg.Rule(-39, new int[] { -62 });
            rules[117] = new QUT.Gppg.Rule(-39, new int[] { -39, -62 });
            rules[118] = new QUT.Gppg.Rule(-62, new int[] { -34 });
            rules[119] = new QUT.Gppg.Rule(-62, new int[] { -40 });
            rules[120] = new QUT.Gppg.Rule(-62, new int[] { -41 });
            rules[121] = new QUT.Gppg.Rule(-63, new int[] { 40 });
            rules[122] = new QUT.Gppg.Rule(-63, new int[] { -63, 40 });
            rules[123] = new QUT.Gppg.Rule(-64, new int[] { -55 });
            rules[124] = new QUT.Gppg.Rule(-64, new int[] { -55, -65 });
            rules[125] = new QUT.Gppg.Rule(-66, new int[] { });
            rules[126] = new QUT.Gppg.Rule(-67, new int[] { });
            rules[127] = new QUT.Gppg.Rule(-64, new int[] { 40, -66, -63, -67, -55 });
            rules[128] = new QUT.Gppg.Rule(-68, new int[] { });
            rules[129] = new QUT.Gppg.Rule(-64, new int[] { 40, -68, -55 });
            rules[130] = new QUT.Gppg.Rule(-69, new int[] { -70 });
            rules[131] = new QUT.Gppg.Rule(-71, new int[] { });
            rules[132] = new QUT.Gppg.Rule(-72, new int[] { });
            rules[133] = new QUT.Gppg.Rule(-69, new int[] { 40, -71, -63, -72, -70 });
            rules[134] = new QUT.Gppg.Rule(-73, new int[] { });
            rules[135] = new QUT.Gppg.Rule(-69, new int[] { 40, -73, -70 });
            // Every BeschreibungsformenVonTeilleistungen form starts with ATeil, which opens a
            // node, and the rule that completes the form sets that node's final Type.
            rules[136] = new QUT.Gppg.Rule(-34, new int[] { -74, -64, -70, -75, -76 });
            rules[137] = new QUT.Gppg.Rule(-34, new int[] { -74, -64, -70, -75 });
            rules[138] = new QUT.Gppg.Rule(-77, new int[] { });
            rules[139] = new QUT.Gppg.Rule(-34, new int[] { -74, 24, -77, -70 });
            rules[140] = new QUT.Gppg.Rule(-34, new int[] { -74, -65, -64, -70, -75 });
            rules[141] = new QUT.Gppg.Rule(-79, new int[] { });
            rules[142] = new QUT.Gppg.Rule(-34, new int[] { -74, -65, -78, -79, -55, -70 });
            rules[143] = new QUT.Gppg.Rule(-34, new int[] { -74, -65, -64, -70, -75, -80 });
            rules[144] = new QUT.Gppg.Rule(-34, new int[] { -74 });
            rules[145] = new QUT.Gppg.Rule(-34, new int[] { -74, 1 });
            rules[146] = new QUT.Gppg.Rule(-81, new int[] { });
            rules[147] = new QUT.Gppg.Rule(-74, new int[] { 19, -81, -82, -83, -75 });
            rules[148] = new QUT.Gppg.Rule(-84, new int[] { });
            rules[149] = new QUT.Gppg.Rule(-74, new int[] { 19, 20, -84, -82, -83, -75 });
            rules[150] = new QUT.Gppg.Rule(-65, new int[] { 26 });
            rules[151] = new QUT.Gppg.Rule(-82, new int[] { });
            rules[152] = new QUT.Gppg.Rule(-82, new int[] { 21 });
            rules[153] = new QUT.Gppg.Rule(-82, new int[] { 22 });
            rules[154] = new QUT.Gppg.Rule(-83, new int[] { });
            rules[155] = new QUT.Gppg.Rule(-83, new int[] { 27 });
            rules[156] = new QUT.Gppg.Rule(-75, new int[] { });
            rules[157] = new QUT.Gppg.Rule(-75, new int[] { -75, 25 });
            rules[158] = new QUT.Gppg.Rule(-78, new int[] { 25 });
            rules[159] = new QUT.Gppg.Rule(-70, new int[] { });
            rules[160] = new QUT.Gppg.Rule(-70, new int[] { -70, 24 });
            rules[161] = new QUT.Gppg.Rule(-85, new int[] { 22 });
            rules[162] = new QUT.Gppg.Rule(-76, new int[] { -86 });
            rules[163] = new QUT.Gppg.Rule(-76, new int[] { -76, -86 });
            rules[164] = new QUT.Gppg.Rule(-86, new int[] { -85, -64, -69 });
            rules[165] = new QUT.Gppg.Rule(-86, new int[] { -85, 1 });
            rules[166] = new QUT.Gppg.Rule(-80, new int[] { -87 });
            rules[167] = new QUT.Gppg.Rule(-80, new int[] { -80, -87 });
            rules[168] = new QUT.Gppg.Rule(-88, new int[] { });
            rules[169] = new QUT.Gppg.Rule(-87, new int[] { -85, 26, -88, -64, -70 });
            rules[170] = new QUT.Gppg.Rule(-87, new int[] { -85, 1 });
            rules[171] = new QUT.Gppg.Rule(-37, new int[] { -89, -90 });
            rules[172] = new QUT.Gppg.Rule(-37, new int[] { -89 });
            rules[173] = new QUT.Gppg.Rule(-89, new int[] { -91 });
            rules[174] = new QUT.Gppg.Rule(-89, new int[] { -89, -91 });
            rules[175] = new QUT.Gppg.Rule(-91, new int[] { -30 });
            rules[176] = new QUT.Gppg.Rule(-91, new int[] { -40 });
            rules[177] = new QUT.Gppg.Rule(-91, new int[] { -41 });
            rules[178] = new QUT.Gppg.Rule(-30, new int[] { -92, -93, -34, -94, 30 });
            rules[179] = new QUT.Gppg.Rule(-30, new int[] { -92, -93, -32, -95, 30 });
            rules[180] = new QUT.Gppg.Rule(-30, new int[] { -92, -93, 30 });
            rules[181] = new QUT.Gppg.Rule(-96, new int[] { });
            rules[182] = new QUT.Gppg.Rule(-30, new int[] { -92, 1, -96, 30 });
            rules[183] = new QUT.Gppg.Rule(-92, new int[] { 15 });
            rules[184] = new QUT.Gppg.Rule(-94, new int[] { });
            rules[185] = new QUT.Gppg.Rule(-94, new int[] { -39 });
            rules[186] = new QUT.Gppg.Rule(-93, new int[] { });
            rules[187] = new QUT.Gppg.Rule(-93, new int[] { -40 });
            rules[188] = new QUT.Gppg.Rule(-93, new int[] { -40, -93 });
            rules[189] = new QUT.Gppg.Rule(-93, new int[] { -41 });
            rules[190] = new QUT.Gppg.Rule(-95, new int[] { });
            rules[191] = new QUT.Gppg.Rule(-95, new int[] { -95, -97 });
            rules[192] = new QUT.Gppg.Rule(-97, new int[] { -40 });
            rules[193] = new QUT.Gppg.Rule(-97, new int[] { -32 });
            rules[194] = new QUT.Gppg.Rule(-97, new int[] { -41 });
            // BeginnLV variants that differ in which of X02 (tokens 8) and X03 (token 9) are
            // present and whether a token 10 follows; DoAction reports the missing or extra parts
            // as format errors.
            rules[195] = new QUT.Gppg.Rule(-4, new int[] { -98, -99, -100, -101, -102, -103 });
            rules[196] = new QUT.Gppg.Rule(-4, new int[] { -98, -100, -101, -102, -103 });
            rules[197] = new QUT.Gppg.Rule(-4, new int[] { -98, -99, -101, -102, -103 });
            rules[198] = new QUT.Gppg.Rule(-4, new int[] { -98, -101, -102, -103 });
            rules[199] = new QUT.Gppg.Rule(-104, new int[] { });
            rules[200] = new QUT.Gppg.Rule(-4, new int[] { -98, -99, -100, 10, -104, -101, -102, -103 });
            rules[201] = new QUT.Gppg.Rule(-105, new int[] { });
            rules[202] = new QUT.Gppg.Rule(-4, new int[] { -98, -99, 10, -105, -101, -102, -103 });
            rules[203] = new QUT.Gppg.Rule(-101, new int[] { });
            rules[204] = new QUT.Gppg.Rule(-101, new int[] { 12 });
            rules[205] = new QUT.Gppg.Rule(-102, new int[] { });
            rules[206] = new QUT.Gppg.Rule(-102, new int[] { 13 });
            rules[207] = new QUT.Gppg.Rule(-103, new int[] { });
            rules[208] = new QUT.Gppg.Rule(-103, new int[] { 14 });
            rules[209] = new QUT.Gppg.Rule(-100, new int[] { 9 });
            rules[210] = new QUT.Gppg.Rule(-99, new int[] { 8 });
            rules[211] = new QUT.Gppg.Rule(-106, new int[] { });
            // Right-recursive on purpose, so the mid-rule -106 can store each 8 as soon as another
            // 8 follows; state 297 uses that lookahead to choose between rules 211 and 210.
            rules[212] = new QUT.Gppg.Rule(-99, new int[] { 8, -106, -99 });
            rules[213] = new QUT.Gppg.Rule(-98, new int[] { 6, 7 });
            rules[214] = new QUT.Gppg.Rule(-98, new int[] { 6, 7, 7 });
            rules[215] = new QUT.Gppg.Rule(-7, new int[] { 38 });
            rules[216] = new QUT.Gppg.Rule(-108, new int[] { });
            rules[217] = new QUT.Gppg.Rule(-40, new int[] { -107, 24, -108, -109 });
            rules[218] = new QUT.Gppg.Rule(-40, new int[] { -107 });
            rules[219] = new QUT.Gppg.Rule(-40, new int[] { -107, 1 });
            rules[220] = new QUT.Gppg.Rule(-107, new int[] { 18 });
            rules[221] = new QUT.Gppg.Rule(-107, new int[] { 18, 23 });
            rules[222] = new QUT.Gppg.Rule(-107, new int[] { 18, 25, -75 });
            rules[223] = new QUT.Gppg.Rule(-107, new int[] { 18, -63 });
            rules[224] = new QUT.Gppg.Rule(-109, new int[] { });
            rules[225] = new QUT.Gppg.Rule(-109, new int[] { -109, 24 });
            rules[226] = new QUT.Gppg.Rule(-90, new int[] { -110, -111 });
            rules[227] = new QUT.Gppg.Rule(-112, new int[] { });
            rules[228] = new QUT.Gppg.Rule(-90, new int[] { -110, 1, -112, 32 });
            rules[229] = new QUT.Gppg.Rule(-110, new int[] { });
            rules[230] = new QUT.Gppg.Rule(-111, new int[] { 31, 32 });
            rules[231] = new QUT.Gppg.Rule(-111, new int[] { -111, 31, 32 });
        }

        /// <summary>
        /// Registers the special tokens and the static tables with the base parser; all instances
        /// share the same arrays.
        /// </summary>
        protected override void Initialize()
        {
            // Token 1 is the error token used by the recovery rules, and token 2 marks end of
            // input, as used by rule 1.
            this.InitSpecialTokens(1, 2);
            this.InitStates(states);
            this.InitRules(rules);
            this.InitNonTerminals(nonTerms);
        }

        /// <summary>
        /// The base parser calls this with the number of the rule it is reducing.
        /// ValueStack[ValueStack.Depth - k] is the k-th symbol counted back from the top. For a
        /// complete rule with n right-side symbols, Depth - 1 is the last symbol and Depth - n the
        /// first. For a mid-rule action only the symbols left of the Anon marker are on the stack.
        /// </summary>
        protected override void DoAction(int action)
        {
            // Rule numbers without a case, for example 1 to 3, 11 or 13, reduce without touching
            // the tree.
            switch (action)
            {
                // Rule 4 completes VertrglRegelX and climbs out of the VertraglRegel node opened
                // by rule 5. If error recovery already removed that node and left the cursor on
                // the root, HochKnoten's root check makes this a no-op.
                case 4:
                    HochKnoten();
                    break;
                // Rule 5 is an empty IVR reduced before the first page, so the VertraglRegel node
                // exists before any page or line is added.
                case 5:
                    InitKnoten(TNode.VertraglRegel);
                    break;
                // Rule 6 ends a run of pages with token 5. Its line joins the current page, which
                // rule 10 or 12 opened, and the page is then closed, leaving the cursor on the
                // VertraglRegel node for rule 4.
                case 6:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Rule 7 is the left-recursive form of rule 6: each further page group ends with a
                // token 5, which is stored and whose page is closed the same way.
                case 7:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Mid-rule action of the recovery rule 9: it reports the problem and deletes
                // whichever node is current, which the next DoAction cases then treat as already
                // closed.
                case 8:
                    fehler("Vertragliche Regelung (ZAT0 erwartet)");
                    LoeschKnoten();
                    break;
                // Rule 9 completes recovery; yyerrok clears the base parser's recovery mode so
                // that the next syntax error is reported at once instead of being suppressed.
                case 9:
                    yyerrok();
                    break;
                // Mid-rule action of rule 11, which runs after the first token 3 of a page: it
                // opens a page node under VertraglRegel and stores that token 3 line as the page's
                // first child.
                case 10:
                    InitKnoten(TNode.VertraglRegelPage);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 13: the previous page is still open, so it is closed
                // first, and then a sibling page is opened that starts with the new token 3 line.
                case 12:
                    HochKnoten();
                    InitKnoten(TNode.VertraglRegelPage);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 15, whose right side so far ends in two token 3 entries;
                // Depth - 2 reaches the first of them, which becomes the first line of the new
                // page.
                case 14:
                    HochKnoten();
                    InitKnoten(TNode.VertraglRegelPage);
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    break;
                // Rules 16 and 17 build VR2 from one or more token 4 lines; in both the new token
                // is at Depth - 1 and is appended to the open page in input order.
                case 16:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 17:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action at the end of rule 20, after token 5: the line is stored in the
                // current Nachspann page and that page is closed.
                case 19:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Rule 20 finishes the closing VertrglRegel block; like case 9, it ends any
                // pending error-recovery mode.
                case 20:
                    yyerrok();
                    break;
                // Rule 21 is the empty IVN before the Nachspann pages, so the Nachspann container
                // exists before rule 22 adds its first page.
                case 21:
                    InitKnoten(TNode.VertraglRegelNachspann);
                    break;
                // Mid-rule action of rule 23: it opens the first Nachspann page and stores its
                // token 3 line.
                case 22:
                    InitKnoten(TNode.VertraglRegelNachspannPage);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 25: it closes the previous Nachspann page and opens a
                // sibling page that starts with the new token 3.
                case 24:
                    HochKnoten();
                    InitKnoten(TNode.VertraglRegelNachspannPage);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 26:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 27:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 31, after token 35: the cursor is on the hidden
                // Lohnaenderung node from rule 36, so the 35 line and the following token 36 lines
                // from La46 go into it.
                case 30:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 31 completes one Lohnaenderung block and closes the node rule 36 opened.
                case 31:
                    HochKnoten();
                    break;
                // Mid-rule action of rule 33, the same as case 30 but with a token 37 heading the
                // block.
                case 32:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 33:
                    HochKnoten();
                    break;
                // Mid-rule action of recovery rule 35: the partly filled Lohnaenderung node is
                // reported and removed, and the token 36 that follows in the rule is not stored.
                case 34:
                    fehler("Lohnaenderung (ZA25 oder ZA 47 erwartet)");
                    LoeschKnoten();
                    break;
                case 35:
                    yyerrok();
                    break;
                // Rule 36 is an empty ILA2 reduced before each block's first token, so each block
                // gets its own hidden Lohnaenderung node.
                case 36:
                    InitKnoten(TNode.Lohnaenderung);
                    break;
                // Rules 37 to 45 match one to nine consecutive token 36 lines, and rule r has r -
                // 36 of them; rule 39, for example, stores three lines through AddLastLines(3),
                // oldest first.
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                    AddLastLines(action - 36);
                    break;
                // Rules 62 to 64 complete an LVGruppe. The nested parts closed their own nodes,
                // and AbschluszLVGruppe has already stored its lines, so this climbs out of the
                // LVGruppe node that rule 67 opened.
                case 62:
                    HochKnoten();
                    break;
                case 63:
                    HochKnoten();
                    break;
                case 64:
                    HochKnoten();
                    break;
                // Mid-rule action of recovery rule 66: only the message is written here, and the
                // LVGruppe node stays current so the AbschluszLVGruppe lines that follow still
                // land in it.
                case 65:
                    fehler("Fehler in LV-Gruppe - Gruppe kann nicht verarbeitet werden!");
                    break;
                // Rule 66 completes recovery by removing the group node together with the closing
                // lines just stored in it, then leaves recovery mode.
                case 66:
                    LoeschKnoten();
                    yyerrok();
                    break;
                // Rule 67 reduces token 16 into ILVG: it opens the LVGruppe node and stores the 16
                // line in it, before the rule that uses ILVG is chosen.
                case 67:
                    InitKnoten(TNode.LVGruppe);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rules 82 to 90 match one to nine consecutive token 17 lines, and rule r has r -
                // 81 of them; rule 84, for example, stores three lines, oldest first.
                case 82:
                case 83:
                case 84:
                case 85:
                case 86:
                case 87:
                case 88:
                case 89:
                case 90:
                    AddLastLines(action - 81);
                    break;
                // Rule 91 is an AbschluszLVGruppe with only a token 28, stored under the still
                // open LVGruppe node.
                case 91:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 92 is a token 28 followed by token 29: both lines are stored in input
                // order, 28 from Depth - 2 and then 29 from Depth - 1.
                case 92:
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 99, after token 33: it opens the
                // Ausfuehrungsbeschreibung node and stores the 33 line directly in it; each
                // following Abe2 adds an Unterknoten below it.
                case 98:
                    InitKnoten(TNode.Ausfuehrungsbeschreibung);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 99 completes the multi-part form; every Abe2 has closed its own
                // Unterknoten, so one climb leaves the Ausfuehrungsbeschreibung node.
                case 99:
                    HochKnoten();
                    break;
                // Mid-rule action of rule 101, which starts with token 34 and has no token 33: two
                // nodes are opened, and the 34 line goes into the inner Unterknoten, so the outer
                // node has no line of its own.
                case 100:
                    InitKnoten(TNode.Ausfuehrungsbeschreibung);
                    InitKnoten(TNode.Unterknoten);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 101 completes that form, so both nodes from case 100 are closed: first the
                // Unterknoten, then the Ausfuehrungsbeschreibung.
                case 101:
                    HochKnoten();
                    HochKnoten();
                    break;
                // Mid-rule action of rule 104, after token 33: unlike case 98, both nodes are
                // opened here and the 33 line is stored inside the Unterknoten.
                case 102:
                    InitKnoten(TNode.Ausfuehrungsbeschreibung);
                    InitKnoten(TNode.Unterknoten);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 103:
                    // This is a mid-rule action of rule 104, "33 Anon 24 Anon". At this point
                    // token 24 sits at the top of the stack and is added after the token-33
                    // line stored by action 102.
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 104 completes that form, and both nodes opened by case 102 are closed,
                // innermost first.
                case 104:
                    HochKnoten();
                    HochKnoten();
                    break;
                // Rule 105 is a token 33 with nothing that continues it. The problem is reported,
                // and the same two-level shape as the other forms is built at once, then both
                // nodes are closed in the same action.
                case 105:
                    fehler("Ausfuehrungsbeschreibung unvollstaendig: ZA25 erwartet");
                    InitKnoten(TNode.Ausfuehrungsbeschreibung);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    InitKnoten(TNode.Unterknoten);
                    // The inner node is given two fixed literal lines after the 33 line was stored
                    // in the outer node; they are written exactly as they stand.
                    NeueZeile("42                                                                        000000");
                    NeueZeile("25                                                                        000000");
                    HochKnoten();
                    HochKnoten();
                    break;
                // Mid-rule action of rule 109, after token 34: it opens a sub-node under the
                // current Ausfuehrungsbeschreibung and stores the 34 line; the X25 and Abe4 lines
                // that follow go into it.
                case 108:
                    InitKnoten(TNode.Unterknoten);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 109 completes one part of the multi-part form and climbs back to the
                // Ausfuehrungsbeschreibung node so the next part becomes a sibling.
                case 109:
                    HochKnoten();
                    break;
                // Mid-rule action of rule 111, which is like rule 109 but without X25 lines.
                case 110:
                    InitKnoten(TNode.Unterknoten);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 111:
                    HochKnoten();
                    break;
                // Rules 112 and 113 collect the token 23 lines of X25, one per reduction, under
                // whichever node is current at the time.
                case 112:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 113:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 115 appends each token 24 of Abe4; the empty rule 114 that begins the list
                // has no action.
                case 115:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rules 121 and 122 store each token 40 of X79 under the current node, which is
                // the one case 125 or 131 opened when X79 follows a leading 40.
                case 121:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 122:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 127, after its leading token 40: a hidden
                // STLBBauSchluessel node is opened to hold that 40 and the X79 lines that follow.
                case 125:
                    InitKnoten(TNode.STLBBauSchluessel);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 127 after X79: the STLBBauSchluessel node is closed
                // here, so the X25 lines of the same rule go to the enclosing node, not into it.
                case 126:
                    HochKnoten();
                    break;
                // Mid-rule action of rule 129, which has just one token 40: the hidden node is
                // opened, given that line and closed at once, and X25 then follows in the
                // enclosing node.
                case 128:
                    InitKnoten(TNode.STLBBauSchluessel);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Same as case 125, but for rule 133, the ZA79vor26multi form whose later part is
                // X26.
                case 131:
                    InitKnoten(TNode.STLBBauSchluessel);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 133 after X79: it closes the STLBBauSchluessel node
                // before X26 adds its token 24 lines to the enclosing node.
                case 132:
                    HochKnoten();
                    break;
                // Mid-rule action of rule 135: a single token 40 becomes a hidden
                // STLBBauSchluessel node that is closed at once, as in case 128.
                case 134:
                    InitKnoten(TNode.STLBBauSchluessel);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // ATeil opened this node as Normalbeschreibung, before the form was known; now
                // that rule 136 matched a BVT1 part, the node is retyped and closed. Every LBVT1
                // inside has closed its own Unterknoten, so the cursor is back on this node.
                case 136:
                    _aktuell.Type = TNode.LeitUndUnterbeschreibung;
                    HochKnoten();
                    break;
                // Rule 137 has the same parts as 136 but no BVT1, so the node keeps the plain
                // type; the value is written again explicitly.
                case 137:
                    _aktuell.Type = TNode.Normalbeschreibung;
                    HochKnoten();
                    break;
                // Mid-rule action of rule 139: the token 24 that follows ATeil directly is stored
                // under the node ATeil opened.
                case 138:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 139:
                    _aktuell.Type = TNode.Normalbeschreibung;
                    HochKnoten();
                    break;
                // Rule 140 starts with X28, the token 26 stored by case 150, which marks the
                // repeated form; the node is retyped and closed.
                case 140:
                    _aktuell.Type = TNode.NormalbeschreibungWiederh;
                    HochKnoten();
                    break;
                // Mid-rule action of rule 142 between Z27 and X25: it only adds a message, and the
                // nodes built so far are kept, so parsing of the rule goes on.
                case 141:
                    fehler("ZA28 vor ZA 27. Die Informationen werden trotz des Fehlers verarbeitet.");
                    break;
                // Rule 142 ends the repeated form that has Z27 before X25; the TeilmengeAusZA27
                // node from case 158 is already closed, so the cursor is on the ATeil node again.
                case 142:
                    _aktuell.Type = TNode.NormalbeschreibungWiederh;
                    HochKnoten();
                    break;
                // Rule 143 is the repeated form with a BVT2 tail, so both markers combine into the
                // last type; the LBVT2 parts closed their own Unterknoten first.
                case 143:
                    _aktuell.Type = TNode.LeitUndUnterbeschreibungWiederh;
                    HochKnoten();
                    break;
                // Rule 144 is an ATeil with nothing after it; the node keeps the plain type and is
                // closed.
                case 144:
                    _aktuell.Type = TNode.Normalbeschreibung;
                    HochKnoten();
                    break;
                // Rule 145 is an ATeil followed by the error token: the node ATeil opened is
                // removed before reporting. fehler does not touch the tree, so the order of the
                // two calls does not matter.
                case 145:
                    LoeschKnoten();
                    fehler("Beschreibungsformen von Teilleistungen (ZA25 oder ZA28 erwartet)");
                    break;
                // Mid-rule action of rule 147, after token 19: every Teilleistung starts as a
                // Normalbeschreibung node, and rules 136 to 144 may retype it later.
                case 146:
                    InitKnoten(TNode.Normalbeschreibung);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 149, with tokens 19 and 20 on the stack: both lines are
                // stored, 19 first. Only the format message depends on DaType, which NeueZeile set
                // from an earlier line that starts with 00.
                case 148:
                    InitKnoten(TNode.Normalbeschreibung);
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    // Any DaType other than 82, including a root that never received one, produces
                    // the format message.
                    if (_baum.DaType != 82)
                    {
                        formaterr("Unzulaessige Zeilenart ZA22 ignoriert");
                    }
                    break;
                // Rule 150 is X28, a single token 26, stored in the ATeil node; its presence
                // selects one of the repeated forms 140, 142 or 143.
                case 150:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rules 152 and 153 store the optional token 21 or 22 of X23 in the ATeil node;
                // the empty rule 151 stores nothing.
                case 152:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 153:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 155 stores the optional token 27 of X30.
                case 155:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 157 handles each token 25 in an X27 list: each gets its own hidden
                // TeilmengeAusZA27 node, which is closed at once, so consecutive 25s become
                // siblings.
                case 157:
                    InitKnoten(TNode.TeilmengeAusZA27);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Rule 158 is the single token 25 of Z27 in rule 142, stored in the same kind of
                // node as in case 157.
                case 158:
                    InitKnoten(TNode.TeilmengeAusZA27);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Rule 160 appends each token 24 of an X26 list to the current node; the empty
                // rule 159 starts the list.
                case 160:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 161 makes each token 22 that begins an LBVT1 or LBVT2 part open a sub-node
                // under the Teilleistung; the lines that follow in that part go into it.
                case 161:
                    InitKnoten(TNode.Unterknoten);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 164 completes an LBVT1 part and closes the sub-node from case 161; the
                // STLBBauSchluessel nodes inside it were already closed by their own cases.
                case 164:
                    HochKnoten();
                    break;
                // Rule 165 is the recovery form after token 22: the sub-node opened by case 161 is
                // removed with the 22 line, and then the problem is reported.
                case 165:
                    LoeschKnoten();
                    fehler("Unterknoten einer Teilleistung (ZA25 erwartet)");
                    break;
                // Mid-rule action of rule 169: the token 26 that follows the part's 22 is stored
                // in the sub-node.
                case 168:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 169 completes an LBVT2 part and closes its sub-node.
                case 169:
                    HochKnoten();
                    break;
                // Rule 170 is the LBVT2 counterpart of case 165: the sub-node is removed and the
                // problem reported.
                case 170:
                    LoeschKnoten();
                    fehler("Unterknoten einer Teilleistung (ZA28 erwartet)");
                    break;
                // Rules 178 to 180 all end a Los with token 30. Its line is stored in the Los node
                // from rule 183, and the node is closed; the nested parts closed their own nodes
                // first.
                case 178:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                case 179:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                case 180:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Mid-rule action of recovery rule 182: the Los node with its 15 line is reported
                // and removed, and the closing token 30 of that rule is not stored.
                case 181:
                    fehler("Los (Hinweistext ZA20 oder Ausfuehrungsbeschreibung ZA41 erwartet)");
                    LoeschKnoten();
                    break;
                // Rule 182 completes recovery for a Los and ends recovery mode.
                case 182:
                    yyerrok();
                    break;
                // Rule 183 reduces token 15 into ILos: the Los node is opened and gets the 15 line
                // before the Los form is known.
                case 183:
                    InitKnoten(TNode.Los);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 195 is a BeginnLV with all optional header parts present; the X02, X03 and
                // X06 to X08 lines were stored under the BeginnLV node, which is closed here.
                case 195:
                    HochKnoten();
                    break;
                // Rule 196 has no X02 group; the node is still closed the same way, with only a
                // format message added.
                case 196:
                    formaterr("Beginn Leistungsverzeichnis / Zeilenart 2 (Information Projekt) fehlt");
                    HochKnoten();
                    break;
                // Rule 197 has no X03 line.
                case 197:
                    formaterr("Beginn Leistungsverzeichnis / Zeilenart 3 (Information Auftraggeber) fehlt");
                    HochKnoten();
                    break;
                // Rule 198 has neither X02 nor X03.
                case 198:
                    formaterr("Beginn Leistungsverzeichnis / Zeilenarten 2 (Information Projekt) und 3 (Information Auftraggeber) fehlen");
                    HochKnoten();
                    break;
                // Mid-rule action of rule 200, after token 10: the line is stored under BeginnLV
                // like the other header lines.
                case 199:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 200 completes a header that contains token 10.
                case 200:
                    // Only DaType values 83, 85 and 86 accept the token 10 line without a message;
                    // the value comes from the last line starting with 00 that NeueZeile saw, so
                    // it must be stored before this rule reduces.
                    if (_baum.DaType != 83 && _baum.DaType != 85 && _baum.DaType != 86)
                    {
                        formaterr("Beginn Leistungsverzeichnis / Zeilenart 4 enthalten");
                    }
                    HochKnoten();
                    break;
                // Mid-rule action of rule 202, which stores the token 10 in a header without X03.
                case 201:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 202 completes that header; there is no DaType check here, unlike rule 200.
                case 202:
                    formaterr("Beginn Leistungsverzeichnis / Zeilenart 3 (Information Auftraggeber) fehlt");
                    HochKnoten();
                    break;
                // Rules 204, 206 and 208 each store their optional single header token, 12, 13 or
                // 14, under the BeginnLV node; their empty alternatives store nothing.
                case 204:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 206:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 208:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 209 stores the single token 9 of X03.
                case 209:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 210 stores the last token 8 of an X02 run; the earlier ones were stored by
                // case 211, which keeps input order.
                case 210:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Mid-rule action of rule 212: another token 8 follows, so the current 8 at the
                // top is stored before the parser moves on to it.
                case 211:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 213 is B01 from tokens 6 and 7: the hidden BeginnLV node is opened, and
                // both lines are stored with 6 first; it stays open for the rest of the header.
                case 213:
                    InitKnoten(TNode.BeginnLV);
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 214 is token 6 followed by two tokens 7. Depth - 3 and Depth - 2 reach the
                // 6 and the first 7, so the 7 at the top is not stored in the tree.
                case 214:
                    InitKnoten(TNode.BeginnLV);
                    NeueZeile(ValueStack[ValueStack.Depth - 3].ZA);
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    formaterr("Beginn Leistungsverzeichnis / Zeilenart 1 mehrfach");
                    break;
                // Rule 215 is token 38: the EndeLV node is opened, filled with its single line and
                // closed in one action.
                case 215:
                    InitKnoten(TNode.EndeLV);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    HochKnoten();
                    break;
                // Mid-rule action of rule 217, after token 24: the line goes into the Hinweistext
                // node that IHW opened.
                case 216:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 217 completes a Hinweistext with token 24 lines; the following 24 lines
                // were stored by case 225, and the node is closed.
                case 217:
                    HochKnoten();
                    break;
                // Rule 218 is an IHW with no token 24 after it: the Hinweistext node opened by IHW
                // is removed, lines included, and reported.
                case 218:
                    LoeschKnoten();
                    fehler("Leerer Hinweistext (ZA26 erwartet)");
                    break;
                // Rule 219 is IHW followed by the error token, handled like case 218.
                case 219:
                    LoeschKnoten();
                    fehler("Hinweistext (ZA26 erwartet)");
                    break;
                // Rule 220 reduces a lone token 18 into IHW and opens the Hinweistext node with
                // that line.
                case 220:
                    InitKnoten(TNode.Hinweistext);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 221 is token 18 followed by 23: Depth - 2 reaches the 18, so only that line
                // is stored in the new node.
                case 221:
                    formaterr("Unzulaessige Zeilenart ZA25 im Hinweistext ignoriert");
                    InitKnoten(TNode.Hinweistext);
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    break;
                // Rule 222 is token 18, token 25 and X27: Depth - 3 reaches the 18, which is the
                // only line stored in the new Hinweistext node.
                case 222:
                    formaterr("Unzulaessige Zeilenart ZA27 im Hinweistext ignoriert");
                    InitKnoten(TNode.Hinweistext);
                    NeueZeile(ValueStack[ValueStack.Depth - 3].ZA);
                    break;
                // Rule 223 is token 18 followed by X79: Depth - 2 reaches the 18 below the X79
                // entry, and that line alone is stored in the new node.
                case 223:
                    formaterr("Unzulaessige Zeilenart ZA79 im Hinweistext ignoriert");
                    InitKnoten(TNode.Hinweistext);
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    break;
                // Rule 225 appends each further token 24 of HW1 to the Hinweistext node; the empty
                // rule 224 starts the list.
                case 225:
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                // Rule 226 completes LosGruppen and closes the Losgruppe node that rule 229 opened
                // with no line.
                case 226:
                    HochKnoten();
                    break;
                // Mid-rule action of recovery rule 228: the Losgruppe node is removed before the
                // report, and the token 32 that ends the rule is not stored.
                case 227:
                    LoeschKnoten();
                    fehler("Losgruppe (ZA34 erwartet)");
                    break;
                // Rule 228 completes recovery for LosGruppen and ends recovery mode.
                case 228:
                    yyerrok();
                    break;
                // Rule 229 is an empty ILosG: it opens the Losgruppe node before any of its tokens
                // are read, so the node has no line of its own.
                case 229:
                    InitKnoten(TNode.Losgruppe);
                    break;
                // Rules 230 and 231 store each pair of tokens 31 and 32, with 31 from Depth - 2
                // before 32 from Depth - 1, so pairs stay in input order.
                case 230:
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
                case 231:
                    NeueZeile(ValueStack[ValueStack.Depth - 2].ZA);
                    NeueZeile(ValueStack[ValueStack.Depth - 1].ZA);
                    break;
            }
        }

        /// <summary>
        /// Fuegt die letzten Zeilen des Wertestapels in ihrer Reihenfolge als Zeilen hinzu.
        /// </summary>
        /// <param name="count">Anzahl der Zeilen</param>
        private void AddLastLines(int count)
        {
            // offset runs from count down to 1, so the lowest, oldest entry is stored first. For
            // count 3 the entries at Depth - 3, Depth - 2 and Depth - 1 are added in that order.
            // Zero or a negative count stores nothing, and the caller must not pass more than the
            // rule's right side length.
            for (int offset = count; offset >= 1; offset--)
            {
                NeueZeile(ValueStack[ValueStack.Depth - offset].ZA);
            }
        }

        /// <summary>
        /// Turns a terminal number into text for the base parser's messages: the alias map first,
        /// then a named Gaeb90Token member, and otherwise the number read as a character.
        /// </summary>
        protected override string TerminalToString(int terminal)
        {
            if (aliasses != null && aliasses.ContainsKey(terminal))
            {
                return aliasses[terminal];
            }
            else if (((Gaeb90Token)terminal).ToString() != terminal.ToString(CultureInfo.InvariantCulture))
            {
                // Enum.ToString returns the decimal number when no member has that value, so a
                // differing string means a named member exists. For example, a member for 3
                // returns its name, while an unnamed value gives "3" and falls through.
                return ((Gaeb90Token)terminal).ToString();
            }
            else
            {
                // No alias and no enum name: the number is cast to a char and formatted by the
                // base class's CharToString.
                return CharToString((char)terminal);
            }
        }

        /// <summary>
        /// number of parsing errors occured since last check
        /// </summary>
        public int ErrorCounter { get; set; }

        /// <summary>
        /// Konstruktor fuer den generierten Parser
        /// </summary>
        /// <param name="scanner">Scanner</param>
        /// <param name="loadStatistics"></param>
        public Gaeb90Parser(Gaeb90Lexer scanner, LoadStatistics.LoadStatistics loadStatistics) : base(scanner)
        {
            // The tree starts as a lone root that is also the cursor, so the first InitKnoten
            // attaches directly under the root.
            _baum = new GAEB90RootNode();
            _aktuell = _baum;

            // The scanner gets the same root object, so what it sets on Baum and what the parser
            // builds belong to one tree.
            scanner.Baum = _baum;
            _loadStatistics = loadStatistics;

            // One counter object is shared with the scanner, and fehler and formaterr read its
            // Line when a message is created.
            _lineCounter = new LineCounter();

            scanner.LineCounter = _lineCounter;
        }

        /// <summary>
        /// Instantiate initial Tree represented by (hyper)links of a node with actual node always node-pointer to which new nodes will added
        /// </summary>
        public GAEB90RootNode Baum
        {
            // Setting a new root changes neither _aktuell nor the scanner's Baum; HochKnoten stops
            // climbing only at the node stored here.
            set { _baum = value; }
            get { return _baum; }
        }

        /// <summary>
        /// Initialisiert einen neuen Knoten als aktuellen Baumknoten.
        /// </summary>
        /// <param name="type">Der Typ des neuen Knotens</param>
        public void InitKnoten(TNode type)
        {
            // Appends a new node of the given type under the cursor and makes it the cursor, so a
            // later HochKnoten or LoeschKnoten must balance each call. For example, case 100 calls
            // it twice, and case 101 climbs twice.
            GAEB90Node neu = new GAEB90Node(type);
            if (neu != null)
            {
                switch (type)
                {
                    // Nodes of these three types are marked hidden; the Zeile leaves added by
                    // NeueZeile are hidden as well.
                    case TNode.BeginnLV:
                    case TNode.Lohnaenderung:
                    case TNode.STLBBauSchluessel:
                        neu.Visible = false;
                        break;
                }
                _aktuell.AddChild(neu);
                _aktuell = neu;
            }
        }

        /// <summary>
        /// Loescht den aktuellen Knoten und macht den Vater zum aktuellen Knoten
        /// </summary>
        public void LoeschKnoten()
        {
            // Removes the cursor's node, with everything stored under it, from its parent, and
            // moves the cursor to that parent. On the root, or on a null cursor, nothing changes,
            // so calling it after the tree is already back at the root is harmless.
            GAEB90Node child = null;
            GAEB90Node parent = null;

            if (_aktuell != null)
            {
                if (_aktuell.Parent != null)
                {
                    child = _aktuell;
                    parent = _aktuell.Parent;
                    parent.RemoveChild(child);
                    _aktuell = parent;
                }
            }
        }

        /// <summary>
        /// Geht in die hoehere Baumebene, wenn die Nullposition des Baumes nicht erreicht ist.
        /// </summary>
        public void HochKnoten()
        {
            // Moves the cursor to its parent, except at the root, which is the only upward limit.
            // Extra calls at the root are therefore no-ops rather than moving to a null parent.
            if (_aktuell != null)
            {
                if (_baum != _aktuell)
                {
                    _aktuell = _aktuell.Parent;
                }
            }
        }

        /// <summary>
        /// Hinzufuegen einer Zeile als Child-Node
        /// </summary>
        /// <param name="zeile">zu speichernder Datensatz</param>
        public void NeueZeile(string zeile)
        {
            GAEB90Node newNode;

            // Stores one scanned line as a hidden Zeile leaf under the cursor. A line beginning
            // with "00" also updates the root's DaType, which cases 148 and 200 read later. zeile
            // must not be null, and a "00" line needs at least 12 characters, because the
            // Substring call runs outside the try.
            if (zeile.StartsWith("00"))
            {
                int daType;
                // Characters 10 and 11, zero-based, hold the type number; for example, "83" at
                // that position parses to 83 and becomes DaType.
                string strType = zeile.Substring(10, 2);
                try
                {
                    daType = Int32.Parse(strType);
                }
                catch (Exception ex)
                {
                    // A non-numeric pair is logged and treated as 0, which leaves DaType as it
                    // was.
                    ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "Gaeb90Parser::NeueZeile()", ex);
                    daType = 0;
                }
                // Only a nonzero result replaces DaType, so a later "00" line with a valid number
                // overrides an earlier one.
                if (daType != 0)
                {
                    _baum.DaType = daType;
                }
            }

            // The leaf is added to the current node without changing the cursor, so several lines
            // in a row become siblings in input order.
            newNode = new GAEB90Node(TNode.Zeile);
            newNode.Data = zeile;
            newNode.Visible = false;
            _aktuell.AddChild(newNode);
        }

        /// <summary>
        /// veraendert den Knotentypnachtraeglich.
        /// </summary>
        /// <param name="current">Der zu veraendernde Knoten</param>
        /// <param name="type">der neue Typ</param>
        private void ChangeNode(GAEB90Node current, TNode type)
        {
            // Retypes a node in place and ignores a null node; it does not move the cursor.
            if (current != null)
            {
                current.Type = type;
            }
        }

        /// <summary>
        /// Ausgabe eines Parse-Fehlers.
        /// </summary>
        /// <param name="errorText">der auszugbende Fehlertext.</param>
        private void fehler(string errorText)
        {
            string completeText;

            // Reports a grammar error: the text with the current line number goes to the plain
            // warning list, and a message with code E1216 goes to the error list of MessagesAward.
            // The tree and the parser state are left as they are.
            completeText = string.Format("Zeile {0}: {1}", _lineCounter.Line, errorText);
            _loadStatistics.AddWarning(completeText);

            tMessageSource srcMessage = new tMessageSource
            {
                LineNo = _lineCounter.Line.ToString(),
            };
            // The line number is passed both inside the text and as the source's LineNo, so either
            // one can be used to find the input line.
            tMessage message = new tMessage("E1216",
                                            nameof(Gaeb90Parser), "Gaeb90Parser",
                                            "fehler()", "Error", "Parserfehler GAEB90",
                                            completeText,
                                            srcMessage);
            // Errors and format problems end up in different MessagesAward lists, while both
            // appear in the plain warning list added above.
            _loadStatistics.MessagesAward.AddError(message);
        }

        /// <summary>
        /// Ausgabe eines Formatierungsfehlers
        /// </summary>
        /// <param name="errorText">der auszugebende Fehlertext.</param>
        private void formaterr(string errorText)
        {
            string completeText;

            // Builds the text the same way as fehler, so both kinds read "Zeile n: ..." in the
            // plain warning list.
            completeText = string.Format("Zeile {0}: {1}", _lineCounter.Line, errorText);
            _loadStatistics.AddWarning(completeText);

            tMessageSource srcMessage = new tMessageSource
            {
                LineNo = _lineCounter.Line.ToString()
            };
            // Unlike fehler, this uses code W2164 and is added to the warning list of
            // MessagesAward; parsing goes on normally after it.
            tMessage message = new tMessage("W2164",
                                            nameof(Gaeb90Parser), "Gaeb90Parser",
                                            "formaterr()", "Error",
                                            "Parserfehler GAEB90",
                                            completeText,
                                            srcMessage);
            _loadStatistics.MessagesAward.AddWarning(message);
        }
    }
}
