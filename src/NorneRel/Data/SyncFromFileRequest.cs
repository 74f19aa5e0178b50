/*
 * Reads a module's file through local storage with an empty key argument, succeeds when the
 * content is non-empty, then calls OnComplete.
 */
namespace NorneRel.Data
{
    public class SyncFromFileRequest : SyncRequest<SyncFromFileRequest>
    {
        public SyncFromFileRequest() : base() { }

        public override void Sync()
        {           
            Result = LocalStorageRef.LoadData(URL, string.Empty);
            Successful = !string.IsNullOrEmpty(Result);

            if(OnComplete != null)
            {
                OnComplete(this);
            }
        }
    }
}
