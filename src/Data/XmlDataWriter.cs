/*
 * Writes an object's data fields as XML under a given node. WriteData creates a field visitor of
 * the chosen writer type on that node and passes it, with the item, to the metadata handler
 * registered for DataFieldAttribute.Id, which calls back into Visit. Each visited value becomes a
 * child element that ConvertItem fills in. Nested objects that are not references recurse through
 * WriteData with the same writer type, so the writer type chosen at the top is used at every
 * depth.
 */
using System;
using System.Reflection;
using System.Xml;


namespace Data
{
	public class XmlDataWriter : IDataFieldVisitor
	{
		XmlNode node;
		/// <summary>
		/// The writer type built for nested objects. It needs a constructor that takes a single
		/// XmlNode, because WriteData creates it through Activator.
		/// </summary>
		Type innerWriterType;

		public XmlDataWriter(XmlNode node)
		{
			this.node = node;
			innerWriterType = GetType();
		}

		public XmlDataWriter(XmlNode node, Type innerWriterType)
		{
			this.node = node;
			this.innerWriterType = innerWriterType;
		}

		public void Visit(object target, FieldInfo field, bool reference)
		{
			var value = field.GetValue(target);

			// A null field produces no element at all.
			if (value != null)
			{
				Write(field.Name, field.FieldType, value, reference);
			}
		}

		public void Write(string name, Type type, object value, bool reference)
		{
			var element = XmlUtility.CreateElement(node, name);

			ConvertItem(element, type, value, reference, innerWriterType);
		}

		static void ConvertItem(XmlNode node, Type type, object value, bool reference, Type innerWriterType)
		{
			// Branch order matters: a registered convertor wins over the enum, array and class
			// branches. It is only skipped when the value is null.
			var convertor = DataConvertUtility.TryGetConvertor(type);

			if (convertor != null && value != null)
			{
				node.InnerText = convertor.From(value);
			}
			else if (type.IsEnum)
			{
				node.InnerText = value.ToString();
			}
			else if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var array = (Array)value;

				if (array != null)
				{
					var elementConvertor = DataConvertUtility.TryGetConvertor(elementType);
					// Items take the name of the convertor's inner type when there is one, and
					// otherwise the element type's name. For example, an array of a type Foo with
					// no convertor gets one Foo child per item.
					var elementName = elementConvertor == null || elementConvertor.InnerType == null ? elementType.Name : elementConvertor.InnerType.Name;

					foreach (var arrayItem in array)
					{
						var arrayItemElement = XmlUtility.CreateElement(node, elementName);

						ConvertItem(arrayItemElement, elementType, arrayItem, reference, innerWriterType);
					}
				}
			}
			else if (type.IsClass)
			{
				// A reference stores only the Id of a DataObject. Any other referenced value
				// leaves the element empty.
				if (reference)
				{
					var dataObject = value as DataObject;

					if (dataObject != null)
					{
						node.InnerText = dataObject.Id;
					}
				}
				else
				{
					WriteData(value, node, innerWriterType);
				}
			}
		}

		public static void WriteData(object item, XmlNode elementNode)
		{
			WriteData(item, elementNode, typeof(XmlDataWriter));
		}

		public static void WriteData(object item, XmlNode elementNode, Type innerWriterType)
		{
			if (item != null)
			{
				var writer = (IDataFieldVisitor)Activator.CreateInstance(innerWriterType, elementNode);
				var dataClass = item.GetType();
				var meta = System.Meta.MetaService.GetContainer(dataClass);

				meta.GetHandler(DataFieldAttribute.Id).Compute(item, writer);
			}
		}
	}
}
