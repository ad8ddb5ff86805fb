/*
 * Binds fields marked with this attribute to services in Registry, keyed by the field's declared
 * type.
 */
using UnityEngine;
using System.Meta;
using System.Meta.Attributes;
using System.Meta.Interfaces;
using System.Reflection;
using System;

[AttributeUsage( AttributeTargets.Field, AllowMultiple = false, Inherited = false )]
public class FromRegistryAttribute : MemberAttribute
{
	public static readonly Guid Id = new Guid( "{3FCC9DF5-AE85-4744-99EF-B068822FE1E3}" );

	public override void PrepareMember( IContainer _container, MemberInfo _targetMember )
	{
	}

	public override void ComputeMember( IContainer _container, MemberInfo _targetMember )
	{
		var targetField = (FieldInfo)_targetMember;
		var handler = _container.GetHandler( Id );
		handler.AddHandle( ( _target, _data ) =>
		{
			// The field is set at once if a service of that type is registered, or else on the
			// next Register of that type. Until then the field keeps its current value.
			Registry.WaitComponent( targetField.FieldType, component => {
				targetField.SetValue( _target, component );
			} );
		} );
	}
}
