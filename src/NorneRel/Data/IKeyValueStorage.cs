/*
 * A disposable store of string keys and values that can be filled from a server data group and
 * gives each key a Scope.
 */
using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
	public interface IKeyValueStorage : IDisposable
	{
		bool Add(string key, string value);
		string Get(string key);
		bool Set(string key, string value);
		bool Contains(string key);
		bool Deserialize(DataResponse.DataGroup data);
		IEnumerable<string> GetKeys();
		object GetObject();
		Scope GetKeyScope(string key);
		Dictionary<string, string> GetKVPairs();
	}
}
