/*
 * Fills marked fields from a context Component passed as Compute's data, using that component's
 * GetComponent with the field's type. Resolver.Resolve(object, Component) supplies the context.
 */
using System.Meta;
using System.Meta.Interfaces;
using UnityEngine;

namespace System.Resolver
{
    [AttributeUsage( AttributeTargets.Field, AllowMultiple = false, Inherited = false )]
    public class FromContextAttribute : System.Meta.Attributes.MemberAttribute
    {
        public FromContextAttribute()
        {
        }

        public static readonly Guid Id = new Guid( "{64FC1AF2-320F-48D7-991A-348E78B26A14}" );

        public override void PrepareMember( IContainer _container, System.Reflection.MemberInfo _targetMember )
        {
        }

        public override void ComputeMember( IContainer _container, System.Reflection.MemberInfo _targetMember )
        {
            var targetField = (System.Reflection.FieldInfo)_targetMember;
            var handler = _container.GetHandler( Id );
            handler.AddHandle( ( _target, _data ) =>
            {
                // The data must be a Component, and anything else throws InvalidCastException. If
                // no such component is found, the field is set to null.
                var context = (Component)_data;
                var dependency = context.GetComponent( targetField.FieldType );
                targetField.SetValue( _target, dependency );
            } );
        }
    }

}
