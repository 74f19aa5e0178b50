/*
 * Builds the store item list from the JSON array in the Resources text asset "ItemDataList",
 * deserializing it with JsonFx into ItemData objects and returning them typed as IItemData, in the
 * array's order.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace NorneRel.Purchase
{
    public class GenerateItemDataFromJson : IItemDataGenerator
    {
        public GenerateItemDataFromJson() { }

        public List<IItemData> GenerateItemList()
        {
            TextAsset jsonAsset = Resources.Load<TextAsset>("ItemDataList");

            string jsonString = jsonAsset.text;
            List<ItemData> itemDataList = new List<ItemData>(JsonReader.Deserialize<ItemData[]>(jsonString));

            return itemDataList.ConvertAll((input) => { return (IItemData)input; });
        }
    }
}
