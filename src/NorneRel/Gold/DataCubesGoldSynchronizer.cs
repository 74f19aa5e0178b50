using NorneRel.Data;

namespace NorneRel.Gold
{
    /// <summary>
    /// Links the gold balance to the data center and raises OnGoldUpdate after each successful
    /// pull and each push (a push refused as stale merges the server's balance).
    /// </summary>
    public class DataCubesGoldSynchronizer : IGoldSynchronizer
    {
        private GoldDataModule goldDataModule;

        public DataCubesGoldSynchronizer()
        {
            IDataCenter dataCenter = Services.GetService<IDataCenter>();

            goldDataModule = new GoldDataModule();

            // This subscription is never removed, so the synchronizer lives as long as the data
            // center holds it.
            dataCenter.OnPullFinishEvent += HandleOnPullFinishEvent;
            dataCenter.OnPushFinishEvent += HandleOnPushFinishEvent;
        }

        public event System.Action<IGoldData> OnGoldUpdate;

        private void HandleOnPullFinishEvent(bool success)
        {
            if(success && OnGoldUpdate != null)
            {
                OnGoldUpdate(goldDataModule.Data);
            }
        }

        private void HandleOnPushFinishEvent(bool success)
        {
            if(OnGoldUpdate != null)
            {
                OnGoldUpdate(goldDataModule.Data);
            }
        }

        public void Synchronize(IGoldData goldData)
        {
            // Only the Gold value is copied, so the module keeps its own GoldData instance.
            goldDataModule.Data.Gold = goldData.Gold;
            goldDataModule.Save();
        }
    }
}
