namespace System.Meta.Interfaces
{
	public interface IContainer
	{
		IHandler GetHandler( Guid _id );
	}
}
