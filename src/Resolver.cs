/*
 * Runs the handlers that the marker attributes added to a type's container, filling the target's
 * fields in place. Resolve on a MonoBehaviour runs the FromChildren, FromThis and FromRegistry
 * handlers in that order, so a field with several markers keeps the last value written.
 */
using System.Meta;
using System.Meta.Interfaces;
using UnityEngine;

public static class Resolver
{
    public static void Resolve( this MonoBehaviour target )
    {
        var handler = MetaService.GetContainer( target.GetType() ).GetHandler( FromChildrenAttribute.Id );
        handler.Compute( target, null );
		CommonResolve( target );
    }

    public static void CommonResolve( object target )
    {
        var handler = MetaService.GetContainer( target.GetType() ).GetHandler( FromThisAttribute.Id );
        handler.Compute( target, null );
		handler = MetaService.GetContainer( target.GetType() ).GetHandler( FromRegistryAttribute.Id );
		handler.Compute( target, null );
	}

    public static void Resolve( object target, Component context )
    {
        var handler = MetaService.GetContainer( target.GetType() ).GetHandler( System.Resolver.FromContextAttribute.Id );
        handler.Compute( target, context );
    }

    /// <summary>
    /// The GameObject's transform serves as the Component used to look up FromContext fields.
    /// </summary>
    public static void Resolve( object target, GameObject context )
    {
		Resolve( target, context.transform );
    }
}
