/*
 * Looks up the module by ID in the data center. Unless the revision is -1, it generates the
 * module's operations, queues them for a batch post and applies them to the local key-value set.
 * It reports success in every case.
 */
namespace NorneRel.Data
{
    public class SyncToKVRequest : SyncRequest<SyncToKVRequest>
    {
        public SyncToKVRequest() : base() { }

        public override void Sync()
        {
            IDataModule module = DataCenterRef.GetDataModule(ModuleID);

            if (DataCenterRef.GetRevision() != -1)
            {
                IOperationRequest[] newOperations = module.GenerateOperations();

                DataCenterRef.QueueForBatchPost(newOperations);
                DataCenterRef.UpdateKV(newOperations);
            }

            Successful = true;
            Result = "success";

            if (OnComplete != null)
            {
                OnComplete(this);
            }
        }
    }
}
