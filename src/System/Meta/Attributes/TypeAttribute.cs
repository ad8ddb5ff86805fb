/*
 * Base for markers on classes, interfaces or structs. Container calls PrepareType on every such
 * attribute of a type before calling ComputeType on any of them.
 */
using System;
using System.Meta.Interfaces;

namespace System.Meta.Attributes
{
    [AttributeUsage( AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = true, Inherited = false )]
    public abstract class TypeAttribute : Attribute
    {
        public abstract void PrepareType( IContainer _container, Type _targetType );

        public abstract void ComputeType( IContainer _container, Type _targetType );
    }
}
