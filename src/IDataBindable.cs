public interface IDataBindable
{
	DataObject Data { get; set; }

	T GetData<T>() where T : DataObject;
}
