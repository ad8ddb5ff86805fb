/*
 * Registers, for each class it marks, a Factory delegate that instantiates the requested type
 * through its public parameterless constructor. For a Part subclass the delegate also creates one
 * instance of each Part type named by its AggregateAttribute entries through Factory.Create. It
 * joins each of these into the new part with Aggregate, then runs Resolver.CommonResolve on every
 * component of the merged group.
 */
using System;
using System.Collections.Generic;
using System.Common;
using System.Linq;
using System.Meta;
using System.Meta.Attributes;
using System.Meta.Interfaces;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class FactoryAttribute : TypeAttribute
{
    public FactoryAttribute()
    {
    }

    public override void PrepareType(IContainer _container, Type _targetType)
    {
    }

    public override void ComputeType(IContainer _container, Type _targetType)
    {
        if (typeof(Part).IsAssignableFrom(_targetType))
        {
            // Computed once here and captured by the delegate, so every Create call reuses this
            // list.
            List<Type> types = new List<Type>();

            // Passing true also picks up AggregateAttribute entries declared on base classes;
            // aggregate types that are not Part are logged and skipped.
            var attributes = _targetType.GetCustomAttributes(typeof(AggregateAttribute), true);
            foreach (AggregateAttribute att in attributes)
            {
                // fetch target information
                var aggregateType = att.AggregateType;
                if (typeof(Part).IsAssignableFrom(aggregateType))
                {
                    types.Add(aggregateType);
                }
                else
                {
                    Debug.LogError(aggregateType.Name + " is not of " + typeof(Part).Name);
                }
            }

            Factory.RegisterFactory(_targetType, delegate (Type originalType)
            {
                var part = (Part)Activator.CreateInstance(originalType == typeof(void) ? _targetType : originalType);//typeof(void) if use Factory.Create();
                for (int i = 0; i < types.Count; i++)
                {
                    var type = types[i];
                    // Creation recurses, since the aggregate's own factory may aggregate further
                    // parts; a null result means no factory is registered under that type's name.
                    Part aggreate = (Part)Factory.Create(type);
                    if (aggreate != null)
                    {
                        part.Aggregate(aggreate);
                    }
                    else
                    {
                        Debug.LogError("Factory for type " + type.Name + " is not registed");
                    }
                }
                var components = part.GetComponents<Part>();
                foreach (var com in components)
                {
                    Resolver.CommonResolve(com);
                }
                return part;
            });
        }
        else
        {
            Factory.RegisterFactory(_targetType, delegate (Type originalType)
            {
                return Activator.CreateInstance(originalType == typeof(void) ? _targetType : originalType);
            });
        }
    }
}
