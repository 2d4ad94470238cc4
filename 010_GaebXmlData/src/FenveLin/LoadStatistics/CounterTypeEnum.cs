/*
 * Index values for load statistics counters, running without gaps from Undefined (0) to 24.
 */
namespace FenveLin.LoadStatistics {
	using GaebXmlData;

	public enum CounterTypeEnum
	{
		Undefined = 0,
		PositionsInFile,
		PositionsTotal,
		PositionPricesNotNull,
		PositionPricesNull,
		PositionPricesEmpty,
		PositionsQTBDTotal,
		PositionsQTBDNotNull,
		PositionsQTBDNull,
		PositionsQTBDEmpty,
		PositionsWithoutQty,
		PositionsWithoutUnit,
		PositionsBidderComplementTotal,
		PositionsBidderComplementNotNull,
		PositionsBidderComplementEmpty,
		PositionsBidderCommentNotNull,
		PositionsQtyDetermTotal,
		PositionsQtyDetermComment,
		PositionsWithIFCLink,
		InfoMessages,
		Warnings,
		Errors,
		ReducePositionsTotal,
		ReducePositionsGraficRemoved,
		ReducePositionsTableRemoved,
		/// <summary>
		/// Holds 25, one past the last counter, so new counters go above it; used as a size it
		/// gives slots 0 to 24, Undefined included.
		/// </summary>
		CounterTypeEnumMemberCount	// hier muessen wir die hoechste Zahl eintragen!!
	}
}
