/*
 * Maps simple type names to creation delegates so objects can be built from a name string or a
 * Type. The static constructor first runs the assembly-wide meta initialisation, and one lock
 * guards both the delegate map and the type list.
 */
using System;
using System.Collections.Generic;

public static class Factory
{
	private static Dictionary<string, Func<Type,object>> factories = new Dictionary<string, Func<Type, object>>();
	private static List<Type> types = new List<Type>();

	static Factory()
	{
		System.Common.MetaServiceInitialiser.Initialise();
	}

	public static void RegisterFactory(Type type, Func<Type, object> factory)
	{
		lock (factories)
		{
			// Keyed by Name alone, so a later type with the same simple name replaces the delegate
			// while both stay in types.
			factories[type.Name] = factory;
			types.Add(type);
		}
	}

	public static object Create(string type)
	{
		Func<Type,object> factory;
		lock (factories)
		{
			factories.TryGetValue(type, out factory);
		}
		if (factory != null)
		{
            // typeof(void) tells the delegate that no concrete type was asked for, so it builds
            // its own registered type.
            return factory(typeof(void));
        }
		return null;
	}

    public static T Create<T>(string name) where T : class
    {
		return Create(name) as T;
    }

    public static object Create(Type type)
    {
        Func<Type, object> factory;
		lock (factories)
		{
			factories.TryGetValue(type.Name, out factory);
		}
		if (factory != null)
		{
            return factory(type);
        }
		return null;
	}

	public static Type[] Types
	{
		get
		{
			lock (factories)
			{
				return types.ToArray();
			}
		}
	}

    public static T Create<T>() where T : class
    {
		return Create(typeof(T)) as T;
    }
}
