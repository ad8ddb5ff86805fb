namespace UI.Atelier
{
	/// <summary>
	/// A view that subscribes to its model's events only while shown.
	/// </summary>
	public interface IEventHandlers
	{
		void AddHandlers();
		void RemoveHandlers();
	}
}
