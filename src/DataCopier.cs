/*
 * Copies each visited field's value from the source given at construction onto the visited target,
 * ignoring the reference flag.
 */
using System.Reflection;

public class DataCopier : IDataFieldVisitor
{
    private object source;

    public DataCopier(object source)
    {
        this.source = source;
    }

    public void Visit(object target, FieldInfo field, bool reference)
    {
        object value = field.GetValue(source);
        field.SetValue(target, value);
    }
}
