/*
 * Base for every sync request. The self-referencing type parameter lets the nested Builder create
 * the concrete subclass with new T() and fill in its protected setters, so all requests share one
 * construction path. Subclasses override Sync to do their work, set Successful and Result, and
 * call OnComplete, either inside Sync or later from a backend callback.
 */
using System;

namespace NorneRel.Data
{
    /// <summary>
    /// abstract base class for all sync requests between container and data center.
    /// </summary>
    public abstract class SyncRequest<T> : ISyncRequest where T : SyncRequest<T>, new()
	{
        /// <summary>
        /// Protected, so instances come only from subclasses, which the Builder creates.
        /// </summary>
        protected SyncRequest() { }

		public bool Successful { get; protected set; }
        public string Result { get; protected set; }
		public string ModuleID { get; protected set; }
		/// <summary>
		/// May be null when no callback was set; every subclass shown checks it before calling it.
		/// </summary>
		public Action<ISyncRequest> OnComplete { get; protected set; }

        protected string URL { get; set; }
        protected string Data { get; set; }

        protected IDataCenter DataCenterRef { get; set; }
        protected ILocalStorage LocalStorageRef { get; set; }
        protected IBackendHandler BackendHandlerRef { get; set; }

        /// <summary>
        /// A subclass that does not override Sync throws NotImplementedException when it is synced.
        /// </summary>
        public virtual void Sync()
        {
            throw new NotImplementedException();
        }

		public class Builder
		{
            private Action<ISyncRequest> onComplete;

            private IDataCenter dataCenter;
            private ILocalStorage localStorage;

            private IBackendHandler backendHandler;

            /// <summary>
            /// Unset strings default to empty, not null, so a request built without WithURL or
            /// WithData gets empty strings. Unset references stay null.
            /// </summary>
            private string moduleID = string.Empty;
            private string url = string.Empty;
            private string data = string.Empty;
            private string result = string.Empty;

            public SyncRequest<T>.Builder WithModuleID(string value)
            {
                this.moduleID = value;
                return this;
            }

            public SyncRequest<T>.Builder WithURL(string value)
            {
                this.url = value;
                return this;
            }

            public SyncRequest<T>.Builder WithData(string value)
            {
                this.data = value;
                return this;
            }

            public SyncRequest<T>.Builder WithOnCompleteCallback(Action<ISyncRequest> value)
            {
                this.onComplete = value;
                return this;
            }

            public SyncRequest<T>.Builder WithDataCenterReference(IDataCenter value)
            {
                this.dataCenter = value;
                return this;
            }

            public SyncRequest<T>.Builder WithLocalStorageReference(ILocalStorage value)
            {
                this.localStorage = value;
                return this;
            }

            public SyncRequest<T>.Builder WithBackendHandlerReference(IBackendHandler value)
            {
                this.backendHandler = value;
                return this;
            }

            public SyncRequest<T>.Builder WithResult(string value)
            {
                result = value;
                return this;
            }

            /// <summary>
            /// Each call creates a new request, so one builder can produce several requests with
            /// the same settings. Later With calls do not change requests already built.
            /// </summary>
            public ISyncRequest Build()
			{
                T request = new T();

                request.ModuleID = moduleID;
                request.URL = url;
                request.Data = data;
                request.OnComplete = onComplete;
                request.DataCenterRef = dataCenter;
                request.LocalStorageRef = localStorage;
                request.BackendHandlerRef = backendHandler;

                // The preset Result carries SyncFail's message, since SyncFail's Sync never
                // overwrites it; the other subclasses replace it in Sync.
                request.Result = result;

                return request;
			}
		}
    }
}
