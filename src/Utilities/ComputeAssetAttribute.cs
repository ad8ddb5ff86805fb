/*
 * Attribute for parameterless methods. Computing it adds a callback to the container handler keyed
 * by Id, and that callback invokes the method on the target by reflection whenever the handler
 * runs. The handler's data argument is ignored, and the method receives no arguments.
 */
using System;
using System.Reflection;
using System.Meta.Attributes;
using System.Meta.Interfaces;

namespace Utilities
{
    [AttributeUsage(AttributeTargets.Method,
    AllowMultiple = false, Inherited = false)]
    public class ComputeAssetAttribute : MemberAttribute
    {
	    public static readonly Guid Id = new Guid("{6414E073-5328-4264-A7D3-96C9C50A04EB}");

	    public override void PrepareMember(IContainer _container, MemberInfo _targetMember)
	    {
	    }

	    public override void ComputeMember(IContainer _container, MemberInfo _targetMember)
        {
            MethodInfo method = (MethodInfo)_targetMember;
            IHandler handler;

            handler = _container.GetHandler(Id);
            handler.AddHandle(delegate(object _target, object _data)
	        {
                method.Invoke(_target, null);
	        });
        }
    }
}
