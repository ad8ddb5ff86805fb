/*
 * Writes sample XML for a data type. Every field is emitted whatever its real value, using fixed
 * stub values by type. It wraps XmlDataWriter and registers itself as the inner writer type, so
 * nested objects created by Factory are stubbed the same way.
 */
using System;
using System.Linq;
using System.Xml;
using System.Reflection;


using UnityEngine;

public class XmlStubWritter : IDataFieldVisitor
{
	Data.XmlDataWriter writter;

	public XmlStubWritter(XmlNode node)
	{
		writter = new Data.XmlDataWriter(node, typeof(XmlStubWritter));
	}

	public void Visit(object target, FieldInfo field, bool reference)
	{
		var value = field.GetValue(target);

		// Unlike XmlDataWriter.Visit, null fields are not skipped, so every field gets an element.
		Write(field.Name, field.FieldType, value, reference);
	}

	public void Write(string name, Type type, object value, bool reference)
	{
		// The real value is discarded and replaced by a stub.
		value = GetStubValue(type);

		writter.Write(name, type, value, reference);
	}

	object GetStubValue(Type type)
	{
		if (type == typeof(string))
		{
			return "StringValue";
		}

		if (type == typeof(int))
		{
			return 42;
		}

		if (type == typeof(long))
		{
			return 42L;
		}

		if (type == typeof(bool))
		{
			return true;
		}

		if (type == typeof(float))
		{
			return 42.5f;
		}

		if (type == typeof(double))
		{
			return 42.5d;
		}

		if (type == typeof(Vector2))
		{
			return new Vector2(42.5f, -42.5f);
		}

		if (type == typeof(Vector3))
		{
			return new Vector3(42.5f, -42.5f, 42.5f);
		}

		if (type == typeof(Vector4))
		{
			return new Vector4(42.5f, -43.5f, 44.5f, -45.5f);
		}

		if (type == typeof(Rect))
		{
			return new Rect(42f, -43f, 44f, -45f);
		}

		if (type.IsEnum)
		{
			// Enum.ToObject yields the value 0 even when the enum defines no member for it.
			return Enum.ToObject(type, 0);
		}

		if (type.IsArray)
		{
			var elementType = type.GetElementType();
			// A stub array holds exactly one item. For element types without a case below, that
			// item keeps its default, such as 0 or null.
			var array = Array.CreateInstance(elementType, 1);

			if (elementType.IsClass && Factory.Types.Contains(elementType))
			{
				var arrayValue = Factory.Create(elementType);

				array.SetValue(arrayValue, 0);
			}
			else if (elementType == typeof(string))
			{
				array.SetValue("StringValue", 0);
			}

			return array;
		}

		if (type.IsClass)
		{
			if (Factory.Types.Contains(type))
			{
				return Factory.Create(type);
			}
		}

		// Null here makes the data writer emit an empty element.
		return null;
	}
}
