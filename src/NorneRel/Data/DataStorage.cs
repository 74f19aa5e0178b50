using System;
using System.Xml.Serialization;
using UnityEngine;

namespace NorneRel.Data
{
    /// <summary>
    /// Local file store scoped to one account: every path is prefixed with the account ID and a
    /// slash.
    /// </summary>
    public class DataStorage : ILocalStorage
    {
        private string accountID;

        public DataStorage(string accountID)
        {
            this.accountID = accountID;
        }

        /// <summary>
        /// Loads data from storage.
        /// </summary>
        /// <typeparam name="T">The storing type.</typeparam>
        /// <param name="filename">The name of the storage file.</param>
        public T LoadData<T>(string filename = "")
        {
            T data = default(T);
            // With no filename the type name is used, so LoadData<GoldData>() on account "a1"
            // reads "a1/GoldData.xml".
            string fileURL = accountID +  "/" + (string.IsNullOrEmpty(filename) ?  typeof(T).Name : filename) + ".xml";
            Debug.Log("Target URL " + fileURL);

            string result = FileManager.LoadUserFile(fileURL);
            if (!string.IsNullOrEmpty(result))       
            {              
                // Release builds store encrypted text and debug builds store plain XML, so a file
                // written by one build kind is not readable by the other.
                if (!Debug.isDebugBuild)
                {
	                try
	                {
		                string decryptedResult = StringCipher.Decrypt(result, "<cipher-key>", false);
	                    data = XML.DeserializeObject<T>(decryptedResult); 
					}                
                    catch (FormatException e)
                    {
                        Debug.LogWarning(string.Format("[LocalStorage]{0}", e.ToString()));
                    }
                }
                else
                {
	                data = XML.DeserializeObject<T>(result);
		            if(data == null)
		            {
			            data = default(T);
		            }
				}
            }

            return data;
        }

        /// <summary>
        /// Loads user data from storage.
        /// </summary>
        /// <typeparam name="T">The type of storing data.</typeparam>
        /// <param name="filename">The name of the storage file.</param>
        /// <param name="generateDefault">If set to true, a default will be generated when no data is loaded.</param>
        /// <returns>The data.</returns>
        public T LoadUserData<T>(string filename = "", bool generateDefault = true) where T : IUserData, new()
        {
            // Starts from a fresh instance so the decrypt-failure path below has an object to fill
            // with defaults.
            T data = new T();
            string fileURL = accountID + "/" + (string.IsNullOrEmpty(filename) ? typeof(T).Name : filename) + ".xml";
            Debug.Log("Target URL " + fileURL);

            string result = FileManager.LoadUserFile(fileURL);
            if (!string.IsNullOrEmpty(result))
			{	
                if (!Debug.isDebugBuild)
                {
	                try
	                {
		                string decryptedResult = StringCipher.Decrypt(result, "<cipher-key>", false);
	                    // If deserialization returns null here, null is returned; only the debug
	                    // branch replaces a null result with defaults.
	                    data = XML.DeserializeObject<T>(decryptedResult);
					}                
                    catch (FormatException e)
                    {
                        Debug.LogWarning(string.Format("[LocalStorage]{0}",e.ToString()));
                        data.GenerateDefaultData();
                    }                    
                }
                else
                {
		            data = XML.DeserializeObject<T>(result);		            
					if(data == null)
		            {
			            data = new T();
			            data.GenerateDefaultData();
		            }
				}   
            }
            else if (generateDefault)
            {
                data.GenerateDefaultData();
            }
            else
            {
	            data = default(T);
            }
            
            return data;
        }

        /// <summary>
        /// Loads data from storage without converting it from XML.
        /// </summary>
        /// <param name="filename">The name of the storage file.</param>
        /// <param name="cypherKey">The cyphering key.</param>
        /// <returns>The data.</returns>
        public string LoadData(string filename, string cipheryKey = "")
        {
			cipheryKey = string.IsNullOrEmpty(cipheryKey) ? "<cipher-key>" : cipheryKey;
            string fileURL = accountID +  "/" + filename;
            Debug.Log("[DataCubesStorage]Target URL " + fileURL);

            string cipheredData = FileManager.LoadUserFile(fileURL);            
            if(!string.IsNullOrEmpty(cipheredData))
            {
				if (!Debug.isDebugBuild)
				{
					string result = StringCipher.Decrypt(cipheredData, cipheryKey, false);
					return result;
				}
                  return cipheredData;              
            }

            // A missing or empty file returns string.Empty, never null.
            return string.Empty;
        }

        /// <summary>
        /// Saves the user data from memory to storage.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="filename">The filename.</param>
        public bool SaveUserData(object dataObject, string filename = "")
        {
			// Despite the object parameter, this overload casts to string and throws for any other
			// type; that exception is caught below and reported as false.
			string data = (string)dataObject;
            try
            {
                bool threadedProcess = PPLSDKConfig.inst.ThreadedSaveUserFileOperation;
                bool optimizeCryptography = PPLSDKConfig.inst.OptimizedCryptographicServices;
                if (!Debug.isDebugBuild)
                {
	                FileManager.SaveUserFile(accountID + "/" + filename, data, threadedProcess, "<cipher-key>", null, optimizeCryptography);
                }
                else
                {
	                FileManager.SaveUserFile(accountID + "/" + filename, data, threadedProcess, string.Empty, null, optimizeCryptography);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("[DataCubesStorage]{0}",e.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Saves the user data from memory to storage.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <param name="filename">The filename.</param>
        /// <param name="cypherKey">The cyphering key.</param>
        /// <param name="optimizedFileSave">If set to true optimized file save.</param>
        /// <param name="optimizedCryptography">If set to true optimized cryptography.</param>
        public bool SaveUserData(object dataObject, string filename, string cipherKey, bool optimizedFileSave,
            bool optimizedCryptography)
        {
            try
            {
                // An empty filename falls back to the runtime type name of the object being saved.
                string objectName = string.IsNullOrEmpty(filename) ? dataObject.GetType().Name : filename;
                if (!Debug.isDebugBuild)
                {
	                FileManager.SaveUserObject(accountID + "/" + objectName, dataObject, cipherKey, optimizedFileSave,
		                optimizedCryptography);
                }
                else
                {
	                FileManager.SaveUserObject(accountID + "/" + objectName, dataObject, string.Empty, optimizedFileSave,
		                optimizedCryptography);
                }                
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("[DataCubesStorage]{0}", e.ToString()));
                return false;
            }
        }
    }
}
