/*
 * Marks fields for the data-field handler keyed by Id. When the member is computed, it registers a
 * callback that hands the target, the field and its Ref flag to whatever IDataFieldVisitor arrives
 * as the handler's data.
 */
using System;
using System.Meta.Attributes;
using System.Meta.Interfaces;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public class DataFieldAttribute : MemberAttribute
{
	public static readonly Guid Id = new Guid("{07969EDF-3785-417F-A063-688593918F2F}");

	public bool Ref { get; set; }

	public override void PrepareMember(IContainer _container, MemberInfo _targetMember)
	{

	}

    public override void ComputeMember(IContainer _container, MemberInfo _targetMember)
    {
        FieldInfo field = (FieldInfo)_targetMember;
        IHandler handler = _container.GetHandler(Id);

        handler.AddHandle((object _target, object _data) =>
        {
            // The cast throws if a non-null handler data object is not an IDataFieldVisitor.
            IDataFieldVisitor visitor = (IDataFieldVisitor)_data;
            visitor.Visit(_target, field, Ref);
        });
    }
}
