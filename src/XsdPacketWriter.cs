using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

using UnityEngine;


/// <summary>
/// Builds an XSD schema that mirrors the XML produced by XmlDataWriter. Visit adds one element per
/// data field to a sequence. Class fields get named complex types and enums get named string
/// restrictions, each registered once per type name in the shared schema root. RegisterComplexType
/// builds a fresh visitor per type and walks a Factory-created instance through the same metadata
/// handler that the data writer uses.
/// </summary>
public class XsdPacketWriter : IDataFieldVisitor
{
	XmlSchemaSequence node;
	XmlSchema root;

	public XsdPacketWriter(XmlSchemaSequence node, XmlSchema root)
	{
		this.node = node;
		this.root = root;
	}

	public void Visit(object target, FieldInfo field, bool reference)
	{
		if (field.IsDefined(typeof(SkipSchemaAttribute), false))
		{
			return;
		}

		// Inherited fields are left out here; the type's own complex type reaches them by
		// extending its base type name.
		if (field.DeclaringType != target.GetType())
		{
			return;
		}

		WriteItem(field.Name, field.FieldType, node, root, false, reference);
	}

	static void WriteItem(string name, Type type, XmlSchemaSequence node, XmlSchema root, bool array, bool reference)
	{
		// A convertor's inner type replaces the field type, so a converted field is declared the
		// way it is written. For example, an inner type of string gives xs:string.
		var convertor = DataConvertUtility.TryGetConvertor(type);

		if (convertor != null)
		{
			if (convertor.InnerType != null)
			{
				type = convertor.InnerType;
			}
		}

		if (type == typeof(string))
		{
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");

			// Only array items are marked optional and repeatable, which matches the data writer's
			// one child per array item.
			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type == typeof(float))
		{
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName("float", "http://www.w3.org/2001/XMLSchema");

			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type == typeof(double))
		{
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName("double", "http://www.w3.org/2001/XMLSchema");

			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type == typeof(bool))
		{
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName("boolean", "http://www.w3.org/2001/XMLSchema");

			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type == typeof(int))
		{
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName("int", "http://www.w3.org/2001/XMLSchema");

			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type == typeof(long))
		{
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName("long", "http://www.w3.org/2001/XMLSchema");

			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type.IsEnum)
		{
			// The element refers to the enum's simple type by its bare name, with no namespace.
			RegisterEnumType(type, root);

			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;
			element.SchemaTypeName = new XmlQualifiedName(type.Name);

			if (array)
			{
				element.MinOccursString = "0";
				element.MaxOccursString = "unbounded";
			}
		}
		else if (type.IsArray)
		{
			// An array becomes a wrapper element with an anonymous sequence type. Its item element
			// is written by the recursion below with array set to true.
			var element = new XmlSchemaElement();

			node.Items.Add(element);
			element.Name = name;

			var complexType = new XmlSchemaComplexType();

			element.SchemaType = complexType;

			var sequence = new XmlSchemaSequence();

			complexType.Particle = sequence;

			var elementType = type.GetElementType();
			var elementName = elementType.Name;

			convertor = DataConvertUtility.TryGetConvertor(elementType);

			if (convertor != null && convertor.InnerType != null)
			{
				elementName = convertor.InnerType.Name;
			}

			WriteItem(elementName, elementType, sequence, root, true, reference);
		}
		else if (type.IsClass)
		{
			// A reference is declared as xs:string, because the data writer stores only the
			// referenced object's Id.
			if (reference)
			{
				var element = new XmlSchemaElement();

				node.Items.Add(element);
				element.Name = name;
				element.SchemaTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");

				if (array)
				{
					element.MinOccursString = "0";
					element.MaxOccursString = "unbounded";
				}
			}
			else
			{
				// Registers the named complex type before the element refers to it. Registering a
				// name that already exists is a no-op.
				RegisterComplexType(type, root);

				var element = new XmlSchemaElement();

				node.Items.Add(element);
				element.Name = name;
				element.SchemaTypeName = new XmlQualifiedName(type.Name);

				if (array)
				{
					element.MinOccursString = "0";
					element.MaxOccursString = "unbounded";
				}
			}
		}
		else
		{
			Debug.LogWarning("Type " + type.Name + " not supported");
		}
	}

	/// <summary>
	/// Matching is by short type name, so two classes with the same name share the first
	/// registration.
	/// </summary>
	public static bool RegisterComplexType(Type type, XmlSchema schema)
	{
		{
			foreach (var item in schema.Items)
			{
				var complexType = item as XmlSchemaComplexType;

				if (complexType != null)
				{
					if (complexType.Name == type.Name)
					{
						return false;
					}
				}
			}
		}

		{
			var sequence = new XmlSchemaSequence();
			var baseType = type.BaseType;
			var complexType = new XmlSchemaComplexType();

			complexType.Name = type.Name;
			// The type is added before its fields are visited, so a field of the same class finds
			// it and stops recursing.
			schema.Items.Add(complexType);

			// Any base other than object is referenced as a complex content extension of the base
			// type's name. This function does not register that base type itself.
			if (baseType != typeof(object))
			{
				var content = new XmlSchemaComplexContent();
				var extension = new XmlSchemaComplexContentExtension();

				complexType.ContentModel = content;
				content.Content = extension;
				extension.BaseTypeName = new XmlQualifiedName(baseType.Name);
				extension.Particle = sequence;
			}
			else
			{
				complexType.Particle = sequence;
			}

			// A type marked SkipSchema keeps a registered but empty sequence.
			if (type.IsDefined(typeof(SkipSchemaAttribute), false))
			{
				Debug.Log("Skip " + type.Name);

				return true;
			}

			var visitor = new XsdPacketWriter(sequence, schema);
			// A live instance is needed because Visit compares each field's declaring type with
			// the target's runtime type.
			var instance = Factory.Create(type);
			var meta = System.Meta.MetaService.GetContainer(type);

			meta.GetHandler(DataFieldAttribute.Id).Compute(instance, visitor);

			return true;
		}
	}

	/// <summary>
	/// Declares a top-level element named after the type and typed by the complex type of the same
	/// name.
	/// </summary>
	public static void RegisterElementType(Type type, XmlSchema schema)
	{
		var element = new XmlSchemaElement();

		element.Name = type.Name;
		element.SchemaTypeName = new XmlQualifiedName(type.Name);
		schema.Items.Add(element);
	}

	/// <summary>
	/// The enum becomes a string restriction with one facet per member name, which matches the data
	/// writer's use of ToString for enums. It returns false when the name is already registered.
	/// </summary>
	public static bool RegisterEnumType(Type type, XmlSchema schema)
	{
		{
			foreach (var item in schema.Items)
			{
				var simpleType = item as XmlSchemaSimpleType;

				if (simpleType != null)
				{
					if (simpleType.Name == type.Name)
					{
						return false;
					}
				}
			}
		}

		{
			var simpleType = new XmlSchemaSimpleType();

			simpleType.Name = type.Name;
			schema.Items.Add(simpleType);

			var restriction = new XmlSchemaSimpleTypeRestriction();

			restriction.BaseTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");
			simpleType.Content = restriction;

			var names = Enum.GetNames(type);

			foreach (var name in names)
			{
				var facet = new XmlSchemaEnumerationFacet();

				facet.Value = name;
				restriction.Facets.Add(facet);
			}

			return true;
		}
	}
}
