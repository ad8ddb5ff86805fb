/*
 * Lets callers holding an IPartInterface reach Part's component lookups. A target that is not a
 * Part yields null from the single lookups and an empty array from the plural ones, so the plural
 * results can be iterated without a null check.
 */
using System;

public static class PartInterfaceExtension
{
	public static Part GetComponent(this IPartInterface target, Type _type)
	{
		var part = target as Part;
		if (part == null)
		{
			return null;
		}
		return part.GetComponent(_type);
	}

	public static ComponentType GetComponent<ComponentType>(this IPartInterface target) where ComponentType : class
	{
		var part = target as Part;
		if (part == null)
		{
			return null;
		}
		return part.GetComponent<ComponentType>();
	}

	public static Part[] GetComponents(this IPartInterface target, Type _type)
	{
		var part = target as Part;
		if (part == null)
		{
            return new Part[0];
        }
		return part.GetComponents(_type);
	}

	public static ComponentType[] GetComponents<ComponentType>(this IPartInterface target) where ComponentType : class
	{
		var part = target as Part;
		if (part == null)
		{
            return new ComponentType[0];
        }
		return part.GetComponents<ComponentType>();
	}
}
