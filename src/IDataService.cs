using System;
using System.Collections.Generic;

public interface IDataService
{
	event Action<IDataService> Loaded;

	IEnumerable<DataObject> Data { get; }

	IEnumerable<T> GetData<T>() where T : DataObject;

	DataObject GetData(string id);

	T GetData<T>(string id) where T : DataObject;

	void Load(string data);
}
