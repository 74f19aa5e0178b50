/*
 * Turns objects into strings and back, optionally as a given type.
 */
using System;

namespace NorneRel.Data
{
	public interface IDataSerializer
	{
		string Serialize(object data);
		object Deserialize(string dataString);
		object Deserialize(string dataString, Type type);
		T Deserialize<T>(string dataString);
	}
}
