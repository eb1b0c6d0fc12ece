namespace Levels.Shop
{
    /// <summary>
    /// The shop's prices from the balance book: items, and the skills and characters tables.
    /// </summary>
    public class ShopBalanceStore
    {
        private static ShopBalanceStore instance;

        public static ShopBalanceStore Instance
        {
            get { return instance ?? (instance = new ShopBalanceStore()); }
        }

        public ItemBalanceSerialized[] Items;
        public int[][] Skills;
        public int[][] Characters;

        public void InitItemsBalance(ItemBalanceSerialized[] items) { Items = items; }
        public void InitSkillsBalnce(int[][] skills) { Skills = skills; }
        public void InitCharactersBalnce(int[][] characters) { Characters = characters; }
    }

    /// <summary>
    /// A row of the shop_items sheet.
    /// </summary>
    public class ItemBalanceSerialized
    {
        public string name;
        public int price;
    }
}
