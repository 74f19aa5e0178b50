using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using NorneRel;


namespace NorneRel.Artifact
{
	/// <summary>
	/// ArtifactManager class that implmeneets the common implementation of artifact features
	///  Artifact is a service to access client configs
	/// </summary>
	public abstract class ArtifactManager
	{
		#region PROPERTIES

		/// <summary>
		/// Number of requests sent by UpdateConfig whose callback has not yet run. A node leaves
		/// the list when DataRequestComplete runs, whatever the status code.
		/// </summary>
		public int NodesInWorkCount
		{
			get { return _NodesInWork.Count; }
		}

		/// <summary>
		/// Gets or sets the backend handler.
		/// </summary>
		/// <value>The backend handler.</value>
		public IBackendHandler backendHandler { private get; set; }

		#endregion //PROPERTIES

		#region INTERFACE


		/// <summary>
		/// Starts a revision check without reading the cache. A newer config, if any, is saved
		/// later through SaveUpdatedConfig.
		/// </summary>
		public void CheckConfig(string id, string revision)
		{
			this.UpdateConfig( id, revision );
		}

		/// <summary>
		/// Loads the config.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="revision">Revision.</param>
		public string LoadConfig(string id, string revision)
		{
			// This only starts the request. The response arrives later, so the value returned
			// below is the cache as it is now, not the result of this request.
			this.UpdateConfig( id, revision );

			return this.LoadCachedConfig( id, revision );
		}

		#endregion //INTERFACE



		#region INNERWORKINGS

		/// <summary>
		/// Updates the config.
		/// Requests the latest config revision from the backend.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="revision">Revision.</param>
		void UpdateConfig(string id, string revision)
		{
			// Each call makes its own node, so two calls with the same id and revision send two
			// requests, and each saves on success.
			ArtifactNode node= new ArtifactNode( id, revision );
			//connect to NorneRel to see if there is an updated
			//config revision
			node.TryUpdateData( DataRequestComplete, backendHandler);
			// Kept in the list so in-flight requests are counted until their callback removes
			// them.
			_NodesInWork.Add( node );
		}

		/// <summary>
		/// Callback when a request for artifact data has been called complete
		/// </summary>
		/// <param name="node">Node that holds the returned data.</param>
		/// <param name="code">HttpStatusCode, allows us to know if we were unsuccessful.</param>
		void DataRequestComplete(ArtifactNode node, HttpStatusCode code)
		{
			//only write the data if the request was successful
			if( code == HttpStatusCode.OK ) 
			{
				//get the json representation of the data that was returned
				JSONObject dataJSON = new JSONObject(node.Data);

				//parse client json to only deal with the client config
				JSONObject revisionField = dataJSON.GetField("revision");
				// Only the "config" subtree is stored. The revision is passed alongside it as a
				// separate argument.
				JSONObject clientJSON = dataJSON.GetField("config");

				//make sure both fields are present
				if( revisionField==null || clientJSON==null )
				{
					// A 200 response missing either field saves nothing, but the node is still
					// removed below.
					Debug.LogError("[Services][Artifact] Artifact request failed: Unsupported response format" );
				}
				else
				{
					// str reads the field as a string value, so the backend's revision must be a
					// JSON string.
					string revision = revisionField.str;
					string clientJSONString = clientJSON.ToString();

					//call callback that config has been updated
					OnConfigUpdated( node.ID, revision, clientJSONString );
				}
			}
			//remove node from in process list
			_NodesInWork.Remove( node );
		}

		/// <summary>
		/// Callback for when a config has been updated.
		/// Saves the configuration.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="revision">Revision.</param>
		/// <param name="data">Data.</param>
		void OnConfigUpdated(string id, string revision, string data)
		{
			this.SaveUpdatedConfig( id, revision, data );
		}
		#endregion //INNERWORKINGS

		#region DERIVED_INTERFACE
		/// <summary>
		/// Loads the cached config with the given revision.
		/// </summary>
		/// <returns>The cached config.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="revision">Revision.</param>
		public abstract string LoadCachedConfig(string id, string revision);

		/// <summary>
		/// Saves the updated config.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="revision">Revision.</param>
		/// <param name="new_data">New config data.</param>
		public abstract void SaveUpdatedConfig(string id, string revision, string new_data);
		#endregion //DERIVED_INTERFACE

		#region MEMBERS
		private List<ArtifactNode> _NodesInWork = new List<ArtifactNode>();
		#endregion //MEMBERS

		/// <summary>
		/// Internal class that represets an artifact node
		/// </summary>
		private class ArtifactNode
		{
			#region PUBLIC_INTERFACE
			public ArtifactNode(string id, string revision)
			{
				_Id = id;
				_Revision = revision;
			}

			public string ID { get { return _Id; } }
			public string Revision {  get { return _Revision; } }
			public string Data { get { return _Data; } }

			public void TryUpdateData(  Action<ArtifactNode, HttpStatusCode> callback,  IBackendHandler backendHandler)
			{
				backendHandler.MakeBackendRequest( FormRequest( _Id, _Revision ), new BackendCallback(OnRequestComplete) );
				_Callback = callback;
			}

			#endregion //PUBLIC_INTERFACE



			#region PRIVATE_INTERFACE
			/// <summary>
			/// form the url to request data
			/// </summary>
			/// <param name="id">Identifier.</param>
			/// <param name="revision">Revision.</param>
			string FormRequest(string id, string revision)
			{
				string url = ServicesConfig.inst.GetURL(ServicesConfigData.Server.Artifact);
				// The caller's revision is sent as client_revision so the backend can compare it
				// with its latest one. Id and revision are appended as given, without URL
				// encoding.
				url += "/" + id + "/config" + "?client_revision=" + revision;
				return url;
			}
			#endregion //PRIVATE

			#region PRIVATE_CALLBACK
			void OnRequestComplete(BackendResult result)
			{
				if(_Callback!=null)
				{
					// Body is stored before the callback so Data can be read inside it. On failure
					// it holds the error text.
					_Data = result.Body;
					_Callback( this, result.StatusCode );
				}
			}
			#endregion //CALLBACK


			#region MEMBERS
			private string _Id;
			private string _Revision;
			private string _Data;
			private Action<ArtifactNode, HttpStatusCode> _Callback;
			#endregion //MEMBERS

		}//ARTIFACT NODE
	}//ARTIFACT MANAGER CLASS
}//NAMESPACE Artifact
