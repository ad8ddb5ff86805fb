public interface IChildChangedNotifiy
{
	void OnChildChanged(Model.IEntity child, bool added);
}
