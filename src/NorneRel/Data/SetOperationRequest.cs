/*
 * Builds a "set" operation for one key. The constructor picks a typed Set overload from the
 * value's runtime type, so string, int, bool and float values keep their JSON type and any other
 * value is stored as its ToString text. It then adds a "scope" field to the same JSONObject.
 * ToJSONObject returns that object, and Equals compares two requests by it.
 */
using System;
using UnityEngine;

namespace NorneRel.Data
{
    /// <summary>
    /// Sets the data center value with the given scope (Public or Private).
    /// </summary>
	public class SetOperationRequest : IOperationRequest
    {
        private JSONObject jsonObj;

        private string key;
        private object value;

        /// <summary>
        /// The value must not be null, because the fallback branch calls ToString on it;
        /// DataOperations only builds a set request when the value is non-null.
        /// </summary>
        public SetOperationRequest(string key, object value, Scope scope = Scope.PRIVATE)
        {
            //We handle data depedning on value's type.         
			if (value is string)
			{
				this.Set(key, (string)value);
			}
			else if (value is int)
			{
				this.Set(key, (int)value);
			}
			else if (value is bool)
			{
				this.Set(key, (bool)value);
			}
			else if (value is float)
			{
				this.Set(key, (float)value);
			}
            else
            {
                // Any type other than the four above, such as a double or an enum, is sent as its
                // text, so its JSON value is a string.
                this.Set(key, value.ToString());
            }
            
            // A scope other than PRIVATE or PUBLIC adds no scope field. This step must run after
            // Set, because jsonObj is only created there.
            if(scope == Scope.PRIVATE)
            {
				jsonObj.AddField("scope", "private");
			}
			else if(scope == Scope.PUBLIC)
            {
				jsonObj.AddField("scope", "public");
			}
        }

        /// <summary>
        /// Sets the key and value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        private void Set(string key, string value)
        {
            // Each overload creates a new JSONObject, so Set must run once per instance, before
            // the scope field is added.
            jsonObj = JSONObject.Create();

            this.key = key;
            this.value = value;

            jsonObj.AddField("key", key);
            jsonObj.AddField("value", value);
        }

        private void Set(string key, int value)
        {
            jsonObj = JSONObject.Create();

            this.key = key;
            this.value = value;

            jsonObj.AddField("key", key);
            jsonObj.AddField("value", value);
        }

        private void Set(string key, bool value)
        {
            jsonObj = JSONObject.Create();

            this.key = key;
            this.value = value;

            jsonObj.AddField("key", key);
            jsonObj.AddField("value", value);
        }

        private void Set(string key, float value)
        {
            jsonObj = JSONObject.Create();

            this.key = key;
            this.value = value;

            jsonObj.AddField("key", key);
            jsonObj.AddField("value", value);
        }        

        public string GetKey()
        {
            return key;
        }

        public string GetValue()
        {
            // Returns the stored value's text. For example, a bool true gives "True", while the
            // JSON object holds the boolean itself.
            return value == null ? null : value.ToString();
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
            SetOperationRequest otherRequest = obj as SetOperationRequest;

            // Two requests are equal when their JSON objects (key, value and scope) are equal
            // according to JSONObject.Equals.
            return otherRequest != null && this.jsonObj.Equals(otherRequest.jsonObj);
        }


    }
}
