/*
 * Fills the key-value store from a server data group, storing every value as a string and
 * recording which newly added keys came from the public group and which from the private one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Data {
    public class KeyValueStorage : KeyValueStorageAbstract {

        public KeyValueStorage() : base() {
        }

        public KeyValueStorage(Dictionary<string, string> kvTable) : base(kvTable) {
        }

        public override bool Deserialize(DataResponse.DataGroup data) {
            if (data != null) {
                #region public_data
                if (data.public_data != null) {
                    foreach (KeyValuePair<string, object> kvp in data.public_data) {
                        // A null value is stored as an empty string; any other value keeps only
                        // its ToString text.
                        string value = kvp.Value == null ? string.Empty : kvp.Value.ToString();
                        // An existing key is overwritten in place and its scope list is left as it
                        // was; only keys that were missing are added to publicDataList or
                        // privateDataList.
                        if (!this.Set(kvp.Key, value)) {
                            //If Set fails, add as new key-value pair
                            this.Add(kvp.Key, value);
                            publicDataList.Add(kvp.Key);
                        }
                    }
                }
                #endregion
                #region private_data
                if (data.private_data != null) {
                    foreach (KeyValuePair<string, object> kvp in data.private_data) {
                        string value = kvp.Value == null ? string.Empty : kvp.Value.ToString();
                        if (!this.Set(kvp.Key, value)) {
                            //If Set fails, add as new key-value pair
                            this.Add(kvp.Key, value);
                            privateDataList.Add(kvp.Key);
                        }
                    }
                }
                #endregion
                return true;
            } else {
                // A null group stores nothing and returns false.
                Debug.LogWarning("KeyValueStorage.deserialize | Something went wrong with deserializing");
                return false;
            }
        }
    }
}
