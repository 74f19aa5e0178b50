/*
 * Completes at once with success and "success" as its result; the completion callback then reads
 * the key-value data.
 */
namespace NorneRel.Data
{
    public class SyncFromKVRequest : SyncRequest<SyncFromKVRequest>
    {
        public SyncFromKVRequest() : base() { }

        public override void Sync()
        {
            Successful = true;
            Result = "success";

            if (OnComplete != null)
            {
                OnComplete(this);
            }
        }
    }
}
