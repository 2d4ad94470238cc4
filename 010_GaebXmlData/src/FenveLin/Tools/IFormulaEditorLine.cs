/*
 * A formula line exposes its EditableMarkupElement and recalculates it from new content through
 * Calculate.
 */
namespace FenveLin.Tools {

	public interface IFormulaEditorLine
	{
		EditableMarkupElement FormulaMarkup { get; }

		void Calculate(string newContent);
	}
}
