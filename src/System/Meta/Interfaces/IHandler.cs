using System.Collections.Generic;

namespace System.Meta.Interfaces
{
	public delegate void ComputeHandle( object target, object data );

	public interface IHandler
	{
		void AddHandle( ComputeHandle handle );

		void Compute( object target, object data );

		IEnumerable<ComputeHandle> GetHandlers();
	}
}
