using System;

public interface IEntityObserver<T> where T : Part
{
	event Action<T> OnEntityChanged;

	T Entity { get; set; }
}
