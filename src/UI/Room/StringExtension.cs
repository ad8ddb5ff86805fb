/*
 * Adds an Escape extension that percent-escapes a string with Uri.EscapeUriString for use as a
 * URI.
 */
using System;
using UnityEngine;

namespace UI.Room
{
    public static class StringExtension
    {
        public static string Escape(this string unescaped)
        {
            return Uri.EscapeUriString(unescaped);
        }
    }
}
