using System.Collections.Generic;

namespace NorneRel.Purchase
{
    public interface IItemDataGenerator
    {
        List<IItemData> GenerateItemList();
    }
}
