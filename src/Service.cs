/*
 * Registers a MonoBehaviour in Registry under each type named by a ServiceAttribute on its class,
 * then resolves its fields. It unregisters those types when destroyed.
 */
using System;
using System.Linq;
using UnityEngine;

public class Service : MonoBehaviour
{
	private Type[] services = new Type[0];

	private bool registred;

	protected virtual void Awake()
	{
		// Registering before Resolve lets queued WaitComponent callbacks and this object's own
		// FromRegistry fields see it.
		ForceResolve();
		this.Resolve();
	}

	protected virtual void OnDestroy()
	{
		foreach ( var service in services )
		{
			Registry.Unregister( service );
		}
		services = new Type[0];
		registred = false;
	}

	public void ForceResolve()
	{
		if ( registred )
			return;
		// ServiceAttribute is not inherited, so only attributes on the runtime class itself are
		// found, even though inherit is true.
		services = GetType().GetCustomAttributes( typeof( ServiceAttribute ), true ).Select( o => ( (ServiceAttribute)o ).ServiceType ).ToArray();
		foreach ( var service in services )
		{
			Registry.Register( service, this );
		}
		registred = true;
	}
}

[AttributeUsage( AttributeTargets.Class, Inherited = false, AllowMultiple = true )]
public class ServiceAttribute : Attribute
{
	public ServiceAttribute( Type type )
	{
		ServiceType = type;
	}

	public Type ServiceType { get; private set; }
}
