/*
 * Marker attribute with no members, allowed once per class or field and not inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public class SkipSchemaAttribute : Attribute {}
