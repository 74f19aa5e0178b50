/*
 * Default gold data is a new GoldData holding zero gold.
 */
using NorneRel.Data;

namespace NorneRel.Gold
{
    public class GoldDataModel : DataModelAbstract<GoldData>
    {
        public GoldDataModel() : base() { }

        public override void GenerateDefaultData()
        {
            Data = new GoldData();
            Data.Gold = 0;
        }
    }
}
