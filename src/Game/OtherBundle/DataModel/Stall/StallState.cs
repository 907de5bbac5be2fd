/*
 * Two stall states: SIGN is 0 and OPENED is 1.
 */
namespace Game.OtherBundle.DataModel.Stall
{
	public enum StallState
	{
		SIGN,
		OPENED,
	}
}
