using System.Reflection;

public interface IDataFieldVisitor
{
	void Visit(object target, FieldInfo field, bool reference);
}
