namespace Game.OtherBundle.DataModel.Stall
{
	public class StallDataType
	{
		// fewest ticket rows the ticket list shows (blank rows pad it)
		public const int MAXIMUM_STALL_TICKET = 5;
	}
}
