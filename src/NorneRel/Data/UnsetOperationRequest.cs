using System;
using UnityEngine;

namespace NorneRel.Data
{
    /// <summary>
    /// Removes the datacenter kv.
    /// </summary>
    public class UnsetOperationRequest : IOperationRequest
    {
        private JSONObject jsonObj;

        private string key;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsetOperationRequest"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public UnsetOperationRequest(string key)
        {
            // Unsetting is encoded as the key with an explicit JSON null value, not by leaving the
            // value out.
            jsonObj = JSONObject.Create();
            jsonObj.AddField("key", key);
            jsonObj.AddField("value", JSONObject.nullJO);

            this.key = key;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string GetKey()
        {
            return key;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string GetValue()
        {
            // Returns the text "null" rather than a null reference, unlike
            // SetOperationRequest.GetValue.
            return "null";
        }

        public JSONObject ToJSONObject()
        {
            return jsonObj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            UnsetOperationRequest otherRequest = obj as UnsetOperationRequest;

            return otherRequest != null && this.jsonObj.Equals(otherRequest.jsonObj);
        }
    }
}
