/*
 * Maps the server's JSON reply onto the error code and body, revision, public and private data
 * groups and per-operation messages; Create never throws, turning any parse failure into an
 * UnknownError response.
 */
using System.Collections.Generic;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.GZip;

namespace NorneRel.Data
{
    public class DataResponse
    {
        public class DataGroup
        {
          public DataGroup()
	      {
	      }
          public Dictionary<string,object> public_data {get; set;}
          public Dictionary<string,object> private_data {get; set;}
        }

        public DataResponse()
        {
        }
        public ResponseError error {get; set;}
        public string errorBody { get; set; }
        public string id {get; set;}
        public string game {get; set;}
        public DataGroup data {get; set;}
        public int revision {get; set;}
        public Dictionary<string, string> operation {get;set;}

        public static DataResponse Create(string rawString) {
            try {
                // On failure the raw text is kept as errorBody so it can be logged.
                return JsonFx.Json.JsonReader.Deserialize<DataResponse> (rawString);
            } catch (System.Exception) {
                return new DataResponse()
                {
                    error = ResponseError.UnknownError,
                    errorBody = rawString
                };
            }
        }
    }
}
