/*
 * Base for markers on fields, properties or methods. Container calls PrepareMember on every such
 * attribute of a member before calling ComputeMember on any of them.
 */
using System;
using System.Meta.Interfaces;
using System.Reflection;

namespace System.Meta.Attributes
{
    [AttributeUsage( AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true, Inherited = false )]
    public abstract class MemberAttribute : Attribute
    {
        public abstract void PrepareMember( IContainer _container, MemberInfo _targetMember );

        public abstract void ComputeMember( IContainer _container, MemberInfo _targetMember );
    }
}
