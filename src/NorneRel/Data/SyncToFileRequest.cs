/*
 * Saves Data to the file named by URL through local storage, sets Successful from the save's
 * return value and Result to "success" or "fail", then calls OnComplete.
 */
namespace NorneRel.Data
{
    public class SyncToFileRequest : SyncRequest<SyncToFileRequest>
    {
        public SyncToFileRequest() : base() { }

        public override void Sync()
        {
            Successful = LocalStorageRef.SaveUserData(Data, URL);
            if (Successful)
            {
                Result = "success";
            }
            else
            {
                Result = "fail";
            }

            if(OnComplete != null)
            {
                OnComplete(this);
            }
        }
    }
}
