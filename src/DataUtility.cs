/*
 * Sets or copies an object's fields by reflection. SetData and CopyData both fetch the type's
 * DataFieldAttribute handler and compute it with a visitor: SetData uses a DirectDataReader built
 * from name/value pairs, and CopyData uses a DataCopier that reads from the source into a
 * Factory-made clone. CreatePair and the expression overload of SetField take the member name or
 * FieldInfo from a lambda such as () => data.Id.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Meta;
using System.Reflection;

public static class DataUtility
{
    public class Pair
    {
        public string Name;
        public object Value;
    }

    public static Pair CreatePair<TMember>(Expression<Func<TMember>> e, TMember value)
    {
        // Only a member-access body yields a name; a body like () => x.Get() leaves member null
        // and throws below.
        var member = e.Body as MemberExpression;


        if (member == null)
            throw new ArgumentException(string.Format(
               "Expression '{0}' refers to a method, not a member."
               , e.ToString()));

        Pair pair = new Pair();
        pair.Name = member.Member.Name;
        pair.Value = value;

        return pair;
    }

    public static void SetData<T>(T data, params Pair[] values) where T : class
    {
        DirectDataReader reader = new DirectDataReader(values);
        // Marked fields without a matching pair receive null from the reader.
        MetaService.GetContainer(typeof(T)).GetHandler(DataFieldAttribute.Id).Compute(data, reader);
    }

    public static void SetField<TMember, TData>(TData target, Expression<Func<TMember>> e, TMember value)
    {
        var member = e.Body as MemberExpression;

        if (member == null)
            throw new ArgumentException(string.Format(
               "Expression '{0}' refers to a method, not a member."
               , e.ToString()));

        // The cast throws if the lambda names a property rather than a field.
        FieldInfo fi = (FieldInfo)member.Member;
        fi.SetValue(target, value);
    }

    public static void SetField<TData, TMember>(TData target, string member, TMember value)
    {
        Type type = target.GetType();
        // An unknown name makes GetField return null, so the next line throws.
        FieldInfo fi = type.GetField(member, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
        fi.SetValue(target, value);
    }

    public static T CopyData<T>(this T source) where T : class
    {
        T clone = Factory.Create<T>();
        DataCopier copier = new DataCopier(source);
        MetaService.GetContainer(typeof(T)).GetHandler(DataFieldAttribute.Id).Compute(clone, copier);
        return clone;

    }

    public static void Test()
    {
        DataObject data = Factory.Create<DataObject>();
        SetData(data, CreatePair(() => data.Id, "42"));
    }
}
