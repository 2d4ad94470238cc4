/*
 * Application-wide enums for VAT levels and sources, editing state and sub-state, GAEB version,
 * award procedure types and argument flags. All except ApplicationArguments are plain sequences
 * starting at 0, or at 1 for VATSource.
 */
namespace FenveLin {
	using System;
	using System.Security;
	using System.Security.Permissions;
	using System.Security.Policy;
	using System.Configuration.Assemblies;
	using System.Runtime.Remoting; 
	using FenveLin.Settings;
	using FenveLin.Tools;
	using FenveLin.CopyProtection;
	using GaebXmlData;

	public enum VatLevel {None, Zero, Low, Standard};

	/// <summary>
	/// Values start at 1, so default(VATSource), which is 0, matches no member.
	/// </summary>
	internal enum VATSource {ApplicationDefault = 1, CurrentAward = 2, UserInput = 3}

	public enum State {NoFileOpen, ReadOnlyFileOpen, EditingPrices, EditingQuantities, UpDownBid, Loading, NACHTRAG}
	public enum SubState {NoSubState, MastAgree, AwardDocument, LoadBiddersComment}

	public enum GaebVersion {None, Version31, Version32, Version33}

	/// <summary>
	/// Same names in the same order as tgAwardInfoSpecialType, so a cast between the two maps each
	/// member to its like-named one.
	/// </summary>
	public enum BesondereVergabeartTyp { Maint, MastAgree, MastMaintAgree}
	public enum VergabeartTyp {OpenProc, ClosedProc, NegProc, OpenCall, SelectCall, NegCont, IntNATO, SelectCallPostOpen, NegProcOpen, CompetDialog, InnovationPartnership }

	/// <summary>
	/// All 32 bits of the int are taken: HideWriteFunctions, 1 &lt;&lt; 31, is -2147483648, so a
	/// further flag needs a wider underlying type.
	/// </summary>
	[FlagsAttribute]
	public enum ApplicationArguments
	{
		NoArguments		= 0,
		Usage			= 1 << 0,
		PrintDocument	= 1 << 1,
		Silent				= 1 << 2,
		ReadOnly			= 1 << 3,
		FixedX84Name		= 1 << 4,
		VerifyFile			= 1 << 5,
		License				= 1 << 6,
		WriteHtmlProtocol	= 1 << 7,
		ReduceFile			= 1 << 8,
		ConvertToTxt		= 1 << 9,
		ConvertToOrder		= 1 << 10,
		NoHyperlinks		= 1 << 11,
		MergeOrders			= 1 << 12,
		NoLongtextExport	= 1 << 13,
		SyntaxCheck			= 1 << 14,
		BimLinks			= 1 << 15,
		DockWindow			= 1 << 16,
		// console
		reduce8x			= 1 << 17,
		reduce8384			= 1 << 18,
		reduce8631			= 1 << 19,
		reduce8686			= 1 << 20,
		OldVerifyFile		= 1 << 21,
		saveXlsx			= 1 << 22,
		PdfPrint			= 1 << 23,
		noExtendedFontSizeLimitation = 1 << 24,
		// desktop application
		Ext24Test			= 1 << 25,
		AutoCreateDA84		= 1 << 26,
		NoBALErrorWindow	= 1 << 27,
		AutoSaveAfterCloseProhibited = 1 << 28,
		UseWinGAEBVergabe	= 1 << 29,
		UseWinGAEBVergabe3	= 1 << 30,
		HideWriteFunctions	= 1 << 31

	}
}
