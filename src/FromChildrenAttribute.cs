/*
 * Fills fields marked with this attribute, through reflection, with components returned by
 * GameObjectUtility.GetAllComponents for the target. ComputeMember runs when a type's container
 * prepares its members, and it only adds a handle to the handler under Id. The field is written
 * each time Resolver.Resolve calls Compute on that handler.
 */
using System.Linq;
using System.Meta.Attributes;
using UnityEngine;
using System.Meta.Interfaces;
using System.Reflection;
using System;

[AttributeUsage( AttributeTargets.Field, AllowMultiple = false, Inherited = false )]
public class FromChildrenAttribute : MemberAttribute
{
    public static readonly Guid Id = new Guid( "{DE7FF1A0-FE58-4000-8487-3516BCFBBB0D}" );

    public override void PrepareMember( IContainer _container, MemberInfo _targetMember )
    {
    }

    public override void ComputeMember( IContainer _container, MemberInfo _targetMember )
    {
        var targetField = (FieldInfo)_targetMember;
        var handler = _container.GetHandler( Id );

        // The handle is chosen once per field. An array field gets every returned component, and
        // any other field gets the first one, or null when none are returned.
        if ( targetField.FieldType.IsArray )
        {
            handler.AddHandle( ( _target, _data ) =>
            {
                var target = (MonoBehaviour)_target;

                var components = GameObjectUtility.GetAllComponents( target, targetField.FieldType.GetElementType() ).ToArray();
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
                var dependency = GameObjectUtility.GetAllComponents( target, targetField.FieldType ).FirstOrDefault();
                targetField.SetValue( _target, dependency );
            } );
    }
}
