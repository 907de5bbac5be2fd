/*
 * Enums for climate, currency, month and trade kind. MonthName starts at 1, so DEC is 12 and MAX
 * is 13.
 */
namespace Game.OtherBundle.DataModel
{
	// 기후
	public enum MapClimate
	{
		NONE,
		RAIN,
		SNOW,
		FALL,
		FIREFLY,

		MAX,
	}

	// 화폐 종류
	public enum MoneyType
	{
		GOLD,
		CRYSTAL,
	}

	public enum MonthName
	{
		JAN = 1,
		FEB,
		MAR,
		APR,
		MAY,
		JUN,
		JUL,
		AUG,
		SEP,
		OCT,
		NOV,
		DEC,

		MAX,
	}

	// 거래 종류
	public enum TradeType
	{
		BUY,
		SELL,
	}
}
