/*
 * Tests whether an object's runtime type equals, derives from or implements a given type.
 */
using System;

using UnityEngine;

public static class TypeUtility
{
    public static bool IsType( this object _target, Type _targetType )
    {
        if ( _target.GetType() == _targetType )
        {
            return true;
        }

        if ( _target.GetType().IsSubclassOf( _targetType ) )
        {
            return true;
        }

        // GetInterfaces includes inherited interfaces, so a List<int> matches typeof(IEnumerable).
        Type[] interfaces = _target.GetType().GetInterfaces();
        for ( int i = 0; i < interfaces.Length; i++ )
        {
            if ( interfaces[i] == _targetType )
            {
                return true;
            }
        }
        return false;
    }
}
