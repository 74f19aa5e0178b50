/*
 * Binds gold data to the data center from Services under the ID "GoldData", with ONLINE sync,
 * GoldDataMerger for online merges and GoldDataTransferMerger for transfer merges.
 */
using NorneRel.Data;

namespace NorneRel.Gold
{
    public class GoldDataModule : DataModuleAbstract<GoldData>
    {
        public GoldDataModule() :
            base(Services.GetService<IDataCenter>(),
                 new GoldDataModel(),               //data model
                 new GoldDataMerger(),              //online merge method
				 SyncMode.ONLINE,
				 new GoldDataTransferMerger())      //transfer merge method
        {
        }

        public override string GetID()
        {
            return "GoldData";
        }
    }
}
