/*
 * Names the calibration pattern kinds, with explicit values 0 to 3.
 */
namespace ZaltaRo.Contracts.Enums
{
	public enum CalibrationPatternKind
	{
		SheetBorder = 0,
		SheetBorderWithCross = 1,
		Square = 2,
		Full = 3
	}
}
