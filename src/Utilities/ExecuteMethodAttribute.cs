/*
 * Attribute that registers two callbacks for a method. The callback on the HasId handler reports
 * the method to an IExecuteMethodProvider. The callback on the Id handler invokes the method on
 * the target by reflection when the provider asks for it by name.
 */
using System;
using System.Reflection;
using System.Meta.Attributes;
using System.Meta.Interfaces;

namespace Utilities
{
    [AttributeUsage(AttributeTargets.Method,
    AllowMultiple = false, Inherited = false)]
    public class ExecuteMethodAttribute : MemberAttribute
    {

        public ExecuteMethodAttribute()
        { }

		public static readonly Guid Id = new Guid("{0BF6E757-96BA-4E0D-AE67-EEB421FA26F7}");
        public static readonly Guid HasId = new Guid("{084C3A9A-9680-4C36-9B46-E2AB97945633}");

        public bool EditMode { get; set; }

        public override void PrepareMember(IContainer _container, MemberInfo _targetMember)
        {
        }

        public override void ComputeMember(IContainer _container, MemberInfo _targetMember)
        {
            MethodInfo method = _targetMember as MethodInfo;
            IHandler handler;

			handler = _container.GetHandler(HasId);
			handler.AddHandle(delegate(object _target, object _data)
			{
                // EditMode true acts only outside play mode, and false acts only while playing.
                // Example: EditMode false while playing compares false with false and proceeds.
                if (EditMode == !UnityEngine.Application.isPlaying)
                {
                    var renderer = (IExecuteMethodProvider)_data;
                    renderer.Has();
                }
			});

            handler = _container.GetHandler(Id);
            handler.AddHandle(delegate(object _target, object _data)
            {
                if (EditMode == !UnityEngine.Application.isPlaying)
                {
                    var renderer = (IExecuteMethodProvider)_data;
                    if (renderer.IsNeedExecute(method.Name))
                    {
                        // The method is invoked with no arguments, so it must take no parameters.
                        method.Invoke(_target, null);
                    }
                }
            });
            
        }
    }
}
