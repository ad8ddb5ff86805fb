/// <summary>
/// An inspector that offers the methods marked with ExecuteMethod (the editor hands one in).
/// </summary>
public interface IExecuteMethodProvider
{
	void Has();

	bool IsNeedExecute(string methodName);
}
