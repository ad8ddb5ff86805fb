/// <summary>
/// How an attempt to unblock locked content ended.
/// </summary>
public enum UnblockState
{
	Buy,
	Watch,
	Crystal,
	Close,
	Fail
}
