namespace NorneRel.Data
{
    /// <summary>
    /// Failed sync to server request.
    /// Used to prevent failed sync to/from server caused by error while performing backend 
    /// requests, where sync to/from server should not be performed.
    /// </summary>

	public class SyncFail : SyncRequest<SyncFail> 
	{
        public SyncFail() : base() { }

		public override void Sync () 
		{
			Successful = false;
            if(OnComplete != null)
            {
                OnComplete(this);
            }
        }
	}
}
