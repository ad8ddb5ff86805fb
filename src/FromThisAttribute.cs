/*
 * Fills marked fields with components taken from the target itself through GetComponent or
 * GetComponents, by the field's type. For each field, ComputeMember picks one of four handles and
 * adds it to the handler under Id. The choice depends on whether the declaring class derives from
 * Part and whether the field is an array. Resolver.CommonResolve then runs these handles.
 */
using System.Reflection;
using Protocol;
using UnityEngine;
using System.Meta.Attributes;
using System.Meta.Interfaces;
using System;
using System.Linq;

[AttributeUsage( AttributeTargets.Field, AllowMultiple = false, Inherited = false )]
public class FromThisAttribute : MemberAttribute
{
    public FromThisAttribute()
    {
    }

    public static readonly Guid Id = new Guid( "{5214B300-34EC-4AFC-B57A-760B819D754D}" );

    public override void PrepareMember( IContainer _container, MemberInfo _targetMember )
    {
    }

    public override void ComputeMember( IContainer _container, MemberInfo _targetMember )
    {
        var targetField = (FieldInfo)_targetMember;
        var targetType = _targetMember.DeclaringType;
        var handler = _container.GetHandler( Id );

        // The test uses the class that declares the field, not the runtime type of the target, so
        // a field declared in a Part subclass takes this branch for every instance.
        if ( typeof( Part ).IsAssignableFrom( targetType ) )
        {
            if ( targetField.FieldType.IsArray )
            {
                handler.AddHandle( ( _target, _data ) =>
                {
                    var target = (Part)_target;

                    // Each returned component is cast to Part, so an element type that is not Part
                    // makes Cast throw InvalidCastException.
                    var components = target.GetComponents( targetField.FieldType.GetElementType() ).Cast<Part>().ToArray();
                    // A new array of the field's own element type is needed. For a Rigidbody[]
                    // field with three components this makes a Rigidbody[3], which the field
                    // accepts, while an array of a base element type would not be assignable.
                    var array = Array.CreateInstance( targetField.FieldType.GetElementType(), components.Length );

                    for ( int i = 0; i < components.Length; i++ )
                        array.SetValue( components[i], i );

                    targetField.SetValue( _target, array );
                } );
            }
            else
            handler.AddHandle( ( _target, _data ) =>
            {
                var target = (Part)_target;
                var dependency = target.GetComponent( targetField.FieldType );
                targetField.SetValue( _target, dependency );
            } );
        }
        else
        {
            if ( targetField.FieldType.IsArray )
            {
                handler.AddHandle( ( _target, _data ) =>
                {
                    var target = (MonoBehaviour)_target;

                    var components = target.GetComponents( targetField.FieldType.GetElementType() ).ToArray();
                    var array = Array.CreateInstance( targetField.FieldType.GetElementType(), components.Length );

                    for ( int i = 0; i < components.Length; i++ )
                        array.SetValue( components[i], i );

                    targetField.SetValue( _target, array );
                } );
            }
            else
            handler.AddHandle( ( _target, _data ) =>
            {
                var target = (MonoBehaviour)_target;
                var dependency = target.GetComponent( targetField.FieldType );
                targetField.SetValue( _target, dependency );
            } );
        }

    }
}
