/*
 * Data for one shop entry: item id and type, stack flag, and gold and crystal amounts.
 */
namespace Game.OtherBundle.DataModel
{
	public class ShopItem 
	{
		public int ItemId {get;set;}
		
		public GameBundle.DataModel.Item.ItemType ItemType {get;set;}
		
		public bool IsStackable {get;set;}
		
		public int Gold {get;set;}

		public int Crystal {get;set;}
		
	}
}
