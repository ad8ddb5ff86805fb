/*
 * Attribute that, when computed for a field or property, registers callbacks on container handlers
 * looked up by the static Guids. One callback names the inspected object from the member's value
 * and is added only when Name is set. A second one calls Has on the provider. A third draws the
 * value through the provider and writes back edits. Each callback casts the handler's data
 * argument to IInspectedPropertyProvider and reads the member from the target argument.
 */
using System;
using System.Reflection;
using System.Meta.Attributes;
using System.Meta.Interfaces;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property,
AllowMultiple = false, Inherited = false)]
public class InspectedPropertyAttribute : MemberAttribute
{
	/// <summary>
	/// Mutable is passed to the provider's draw call, and it also gates the write-back of edited
	/// values.
	/// </summary>
	public bool Mutable { get; set; }
	public bool Name { get; set; }

	public static readonly Guid DrawPropertyId = new Guid("{3B19F295-E74B-43B7-841C-7494ED16CC4D}");
    public static readonly Guid HasPropertyId = new Guid("{140063B5-0050-4F6C-BA2B-508594E0FD33}");
    public static readonly Guid NamePropertyId = new Guid("{9F0AB824-58F1-4C04-8378-F27DF7232D26}");

    public override void PrepareMember(IContainer _container, MemberInfo _targetMember)
    {
    }

    public override void ComputeMember(IContainer _container, MemberInfo _targetMember)
    {
        // AttributeUsage limits targets to fields and properties, so whenever field is null the
        // code treats the member as a property.
        FieldInfo field = _targetMember as FieldInfo;
        PropertyInfo property = _targetMember as PropertyInfo;
        IHandler handler = null;

        if (Name)
        {
            handler = _container.GetHandler(NamePropertyId);
            handler.AddHandle(delegate(object _target, object _data)
                {
                    var renderer = (IInspectedPropertyProvider)_data;
                    object value;

                    if (field != null)
                    {
                        value = field.GetValue(_target);
                    }
                    else
                    {
                        value = property.GetValue(_target, null);
                    }

                    // A null value leaves the provider's name as it was.
                    if (value != null)
                    {
                        renderer.SetName(value.ToString());
                    }
                });
        }

        handler = _container.GetHandler(HasPropertyId);
        handler.AddHandle(delegate(object _target, object _data)
        {
            var renderer = (IInspectedPropertyProvider)_data;
            renderer.Has();
        });

        handler = _container.GetHandler(DrawPropertyId);
        if (field != null)
        {
            handler.AddHandle(delegate(object _target, object _data)
            {
                var renderer = (IInspectedPropertyProvider)_data;
                bool changed = false;
                // The provider reports an edit through the ref flag. The returned value is stored
                // only when both changed and Mutable are true.
                object value = renderer.DrawProperty(field.Name, field.FieldType, field.GetValue(_target), ref changed, this.Mutable);
                if (changed && this.Mutable)
                {
                    field.SetValue(_target, value);
                }
            });
        }
        else
        {
            // The setter is looked up once at compute time, and non-public setters count. A
            // property without a setter is never written, even with Mutable set.
            bool hasMutator = property.GetSetMethod(true) != null;
            handler.AddHandle(delegate(object _target, object _data)
            {
                var renderer = (IInspectedPropertyProvider)_data;
                bool changed = false;
                object value = renderer.DrawProperty(property.Name, property.PropertyType, property.GetValue(_target, null), ref changed, this.Mutable);
                if (changed && this.Mutable)
                {
                    if (hasMutator)
                    {
                        property.SetValue(_target, value, null);
                    }
                }
            });
        }
    }
}
