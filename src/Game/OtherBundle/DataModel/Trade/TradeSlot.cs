/*
 * Small records for trading: TradeSlot ties an inventory index to a tab and a position, and
 * DealSlot pairs an index with an amount.
 */
namespace Game.OtherBundle.DataModel.Trade {
	public class TradeSlot {
		public int InventoryIndex;
		public int Index;
		public int Tab;

		/// <summary>
		/// Arguments come in the order inventory index, tab, index, which differs from the field
		/// order.
		/// </summary>
		public TradeSlot(int inventoryIndex, int tab, int index) {
			InventoryIndex = inventoryIndex;
			Index = index;
			Tab = tab;
		}
	}

	public class DealSlot {
		public int Index;
		public int Amount;

		public DealSlot(int index, int amount) {
			Index = index;
			Amount = amount;
		}
	}
}
