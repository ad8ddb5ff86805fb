/*
 * Keeps one service object per Type, plus one-shot callbacks for types that are not registered
 * yet. Register stores the value, then takes the waiting callbacks and runs them outside the lock.
 * WaitComponent answers at once when the service exists and queues the callback otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public static class Registry
{
	private static Dictionary<Type, object> services = new Dictionary<Type, object>();
	private static Dictionary<Type, Action<object>> waits = new Dictionary<Type, Action<object>>();

	public static void Register( Type type, object value )
	{
		lock ( services )
		{
			services[type] = value;
		}
		// Callbacks are removed before they run, so each one fires at most once, even if the type
		// is registered again.
		Action<object> wait;
		lock ( waits )
		{
			if ( waits.TryGetValue( type, out wait ) )
				waits.Remove( type );
		}
		wait?.Invoke( value );
	}

	public static void Register<T>( T value ) where T : class => Register( typeof( T ), value );

	/// <summary>
	/// Queued callbacks for the type are dropped too, and they then never run.
	/// </summary>
	public static void Unregister( Type type )
	{
		lock ( services )
			services.Remove( type );
		lock ( waits )
			waits.Remove( type );
	}

	public static object GetService( Type type )
	{
		object service;
		lock ( services )
			services.TryGetValue( type, out service );
		return service;
	}

	public static T GetService<T>() where T : class => GetService( typeof( T ) ) as T;

	public static IEnumerable<object> Services
	{
		get
		{
			lock ( services )
				return services.Values.ToArray();
		}
	}

	/// <summary>
	/// A stored null counts as missing here, so the callback is queued instead of called.
	/// </summary>
	public static void WaitComponent( Type type, Action<object> result )
	{
		var service = GetService( type );
		if ( service != null )
		{
			result( service );
			return;
		}
		lock ( waits )
		{
			// Looked up again under the lock, so a Register that ran meanwhile is not missed.
			service = GetService( type );
			if ( service == null )
			{
				Action<object> waitResults;
				waits.TryGetValue( type, out waitResults );
				waitResults += result;
				waits[type] = waitResults;
			}
		}
		if ( service != null )
			result( service );
	}

	public static void WaitComponent<T>( Action<T> result ) where T : class
	{
		WaitComponent( typeof( T ), com => result( com as T ) );
	}
}
