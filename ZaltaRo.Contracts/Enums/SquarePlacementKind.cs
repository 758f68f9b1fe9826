/*
 * Square placement choices with explicit values: corner margin, centre, custom.
 */
namespace ZaltaRo.Contracts.Enums
{
	public enum SquarePlacementKind
	{
		CornerMargin = 0,
		Center = 1,
		Custom = 2
	}
}
