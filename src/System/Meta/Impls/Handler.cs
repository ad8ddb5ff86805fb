using System.Collections.Generic;
using System.Meta.Interfaces;

namespace System.Meta.Impls
{
	/// <summary>
	/// This class implements a handler.
	/// It contains a set of ComputeHandle.
	/// </summary>
	public class Handler : IHandler
	{
		/// <summary>
		/// Handles run in the order they were added, which follows member order in Container.
		/// </summary>
		private readonly List<ComputeHandle> _handlers = new List<ComputeHandle>();

		public Handler()
		{
		}

		public void AddHandle( ComputeHandle handle )
		{
			_handlers.Add( handle );
		}

		public void Compute( object target, object data )
		{
			foreach ( var handler in _handlers )
				handler( target, data );
		}

		public IEnumerable<ComputeHandle> GetHandlers()
		{
			return _handlers;
		}
	}
}
