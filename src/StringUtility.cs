/*
 * Changes only the first character of a string to lower or upper case and leaves the rest as it
 * is.
 */
using UnityEngine;

public static class StringUtility
{
    public static string ToLowerFirstCharacter(this string name)
    {
        // An empty string is returned unchanged; a null string throws on Length.
        if (name.Length > 0)
        {
            var array = name.ToCharArray();
            string firstCharString = (new string(new[] { array[0] })).ToLower();
            // A new string is built only when the case changes; otherwise the same instance is
            // returned. Example: "Name" becomes "name".
            if (firstCharString[0] != array[0])
            {
                array[0] = firstCharString[0];
                name = new string(array);
            }
        }
        return name;
    }

    public static string ToUpperFirstCharacter(this string name)
    {
        if (name.Length > 0)
        {
            var array = name.ToCharArray();
            string firstCharString = (new string(new[] { array[0] })).ToUpper();
            if (firstCharString[0] != array[0])
            {
                array[0] = firstCharString[0];
                name = new string(array);
            }
        }
        return name;
    }
}
