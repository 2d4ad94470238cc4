/*
 * Enumerations for command-line options and for a special award type.
 */
using System;

namespace WinGAEB
{
    /// <summary>
    /// Each flag is a distinct power of two, so options combine with |, e.g. Silent | ReadOnly
    /// gives 12.
    /// </summary>
    [Flags]
    public enum ApplicationArguments
    {
        NoArguments = 0,
        Usage = 1,
        PrintDocument = 2,
        Silent = 4,
        ReadOnly = 8,
        FixedX84Name = 16,
        VerifyFile = 32,
        License = 64,
        WriteHtmlProtocol = 128,
        ReduceFile = 256,
        ConvertToTxt = 512,
	    ConvertToOrder = 1024,
        NoHyperlinks = 2048,
        MergeOrders = 4096
    }

    public enum BesondereVergabeartTyp
    {
        Maint = 0,  //Ausgabe mit vorgegebenen Mengen
        MastAgree = 1,  //Rahmenvertrag
        MastMaintAgree = 2  //Rahmenvereinbarung
    };
}
