/*
 * Holds one typed data value and converts it to and from a string through the shared serializer
 * from DataSerializer.GetSerializer, so a serializer set with SetSerializer applies here as well.
 */
using System;
using UnityEngine;

namespace NorneRel.Data
{
    public class DataModelAbstract<T> : IDataModel
    {
        public T Data { get; set; }

        public DataModelAbstract () {
            
        }

        public virtual string Serialize ()
        {
            // Null Data serializes to an empty string, and Deserialize turns an empty string into
            // GenerateDefaultData, so the round trip ends in default data.
            if (this.Data == null) {
                return string.Empty;
            }
            IDataSerializer serializer = DataSerializer.GetSerializer ();
            return serializer.Serialize (this.Data);
        }

        public virtual void Deserialize (string dataString)
        {
            if (string.IsNullOrEmpty (dataString)) {
                //Serialized version is nothing
                GenerateDefaultData ();
            } else {
                //If is a valid Data string
                IDataSerializer serializer = DataSerializer.GetSerializer ();                
                this.Data = serializer.Deserialize<T> (dataString);
            }
        }

        public virtual void GenerateDefaultData () {
            throw new System.NotImplementedException ();
        }
    }
}
