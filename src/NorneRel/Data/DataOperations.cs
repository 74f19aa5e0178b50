using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
    /// <summary>
    /// Class that handles parsing the data with the data center for operation generation.
    /// </summary>
    public class DataOperations<T> where T : new()
    {
        private IDataCenter dataCenter;
        private ConvertToKV<T> dataFlatten;
        
        public DataOperations(IDataCenter dataCenter, string rootName)
        {
            this.dataCenter = dataCenter;
            dataFlatten = new ConvertToKV<T>(rootName);
        }
        
        /// <summary>
        /// Generates the operations to syncrhonize with the currently active data center data set.
        /// </summary>
        /// <param name="data">The data to be parsed.</param>
        /// <returns>A list with the required operations for the data center to sync.</returns>
        public IOperationRequest[] GenerateOperations(T data)
        {
            List<IOperationRequest> operations = new List<IOperationRequest>();

            // A null data object yields an empty array, so nothing is sent.
            if(data != null)
            {
                dataFlatten.Convert(data, (key, value, scope) =>
				{
					IOperationRequest operation = null;

					// A null value becomes an unset, and only when the data center currently holds
					// that key.
					if (value != null)
					{
						// Values are compared as strings, so 5 and "5" count as equal and produce
						// no set operation.
						bool hasValueChanged = dataCenter.GetValue(key) != value.ToString();
						bool hasScopeChanged = dataCenter.GetKeyScope(key) != scope;

						// An operation is emitted only for a changed value or scope, so unchanged
						// keys cost nothing in the batch.
						if(hasValueChanged || hasScopeChanged)
						{
							operation = new SetOperationRequest(key, value, scope);
						}
					}
					else if(dataCenter.GetValue(key) != null)
					{
						operation = new UnsetOperationRequest(key);
					}

					if (operation != null)
					{
						operations.Add(operation);
					}
				});
            }

            return operations.ToArray();
        }
    }
}
