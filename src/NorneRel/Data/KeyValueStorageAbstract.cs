/*
 * Keeps string keys and values in one dictionary, with lists naming the keys marked public or
 * private; Add only inserts new keys and Set only replaces existing ones, so callers try Set and
 * fall back to Add.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Data
{
	public abstract class KeyValueStorageAbstract : IKeyValueStorage
	{
		protected Dictionary<string, string> kvDataStore;
		protected List<string> privateDataList;
		protected List<string> publicDataList;
        protected string delimiter = "-";			//!<Make sure this is characters that do not have special meaning in a URL path!
		
		public KeyValueStorageAbstract () {
			privateDataList = new List<string>();
			publicDataList = new List<string>();
			kvDataStore = new Dictionary<string,string>();
		}

		/// <summary>
		/// The passed dictionary becomes the store itself rather than a copy, so changes made here
		/// show up in the caller's dictionary and the reverse.
		/// </summary>
		public KeyValueStorageAbstract (Dictionary<string,string> setObj) : this () {
			kvDataStore = setObj;
		}

        public virtual void Dispose()
        {
            if (privateDataList != null) {
                privateDataList.Clear();
            }
            if (publicDataList != null) {
                publicDataList.Clear();
            }
            if (kvDataStore != null) {
                kvDataStore.Clear();
            }

            // After Dispose the store is null, so any later Contains, Get, Add or Set call throws.
            kvDataStore = null;
        }

		#region IKeyValueStorage implementation
		public virtual bool Add (string key, string value) {
			if (Contains (key)) {
				Debug.LogWarning ("KeyValueStorageAbstract.add | Key '" + key + "' already exists");
				return false;
			}
			kvDataStore.Add (key, value);
			return true;
		}
		
		public virtual string Get (string key)
		{
			if (Contains (key)) {
				return kvDataStore [key];
			}
			return null;
		}
		
		public virtual bool Set (string key, string value) {
			if (!Contains (key)) {
				return false;
			}
			kvDataStore [key] = value;
			return true;
		}
		
		public virtual bool Contains (string key) {
			return kvDataStore.ContainsKey (key);
		}

		public virtual bool Deserialize (DataResponse.DataGroup data)
		{
			throw new System.NotImplementedException ();
		}		

		public IEnumerable<string> GetKeys ()
		{
			return kvDataStore.Keys;
		}
		
		/// <summary>
		/// Returns the live dictionary, not a copy.
		/// </summary>
		public object GetObject () {
			return kvDataStore;
		}

		public Scope GetKeyScope (string key) {
			// Keys not in the public list, including unknown ones, count as private.
			if (publicDataList.Contains (key)) {
				return Scope.PUBLIC;
			}
			return Scope.PRIVATE;
		}

		public Dictionary<string, string> GetKVPairs() {
            return kvDataStore;
		}
		#endregion
	}
}
