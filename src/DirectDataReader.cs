/*
 * Fills each visited field from an array of name/value pairs, matching on the field name.
 */
using System;
using System.Linq;
using System.Reflection;

public class DirectDataReader : IDataFieldVisitor
{
    private DataUtility.Pair[] values;

    public DirectDataReader(params DataUtility.Pair[] values)
    {
        this.values = values;
    }

    public void Visit(object target, FieldInfo field, bool reference)
    {
        object value = Read(field.Name, field.FieldType, reference);
        field.SetValue(target, value);
    }

    private object Read(string name, Type type, bool reference)
    {
        // The first pair with the field's name wins. With no match the field receives null,
        // overwriting its current value.
        var pair = values.Where(o => o.Name == name).FirstOrDefault();
        return pair == null ? null : pair.Value;
    }
}
