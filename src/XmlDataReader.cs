/*
 * Fills an object's fields from an XML node by acting as a field visitor. ReadObject creates the
 * instance and hands a reader for the node to the handler that the meta container gives for
 * DataFieldAttribute.Id. Visit reads the child element named after the field and stores the
 * converted value. ConvertItem tries a registered convertor, then enums, then arrays item by item,
 * then classes, either as references looked up by inner text or as nested objects read
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

using Data;

public class XmlDataReader : IDataFieldVisitor
{
	public XmlDataReader(XmlNode node, Dictionary<string, DataObject> references)
	{
		this.node = node;
        this.references = references;
	}
    public XmlDataReader(XmlNode node)
    {
        this.node = node;
        this.references = null;
    }

    public void Visit(object target, FieldInfo field, bool reference)
    {
        object val = Read(field.Name, field.FieldType, reference);
        field.SetValue(target, val);
    }

    private object Read(string name, Type type, bool reference)
    {
        // The indexer gives the first child element with this name, or null when there is none;
        // ConvertItem decides per type what null becomes.
        XmlElement node = this.node[name];
        return ConvertItem(node, type, reference, references);
    }

    private static object ConvertItem(XmlNode node, Type type, bool reference, Dictionary<string, DataObject> references)
    {
        // Узел может отсутствовать, поэтому проверяем его на null
        // для предотвращения ошибок
        DataConvertUtility.Convertor convertor = DataConvertUtility.TryGetConvertor(type);
        if (convertor != null)
        {
            if (node == null) return null;
            return convertor.To(node.InnerText);
        }
        if (type.IsEnum)
        {
            if (node == null) return null;
            return EnumUtility.Parse(type, node.InnerText);
        }

        if (type.IsArray)
        {
            // A missing array element yields an empty array of the element type, not null.
            if (node == null) return Array.CreateInstance(type.GetElementType(), 0);

            Type elementType = type.GetElementType();
            List<XmlNode> nodes =
                node.SelectNodes("*").OfType<XmlNode>().ToList();
            // Список ссылок или сложных объектов.
            Array values = Array.CreateInstance(elementType, nodes.Count);
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode element = nodes[i];
                // Each child element gets the same reference flag, so an array of references
                // resolves every item by its own text.
                object value = ConvertItem(element, elementType, reference, references);
                values.SetValue(value, i);
            }
            return values;
        }

        if (type.IsClass)
        {
            if (node == null) return null;
            if (reference)
            {
                if (typeof(DataObject).IsAssignableFrom(type))
                {
                    DataObject obj;
                    // The inner text is the key. An unknown key leaves obj null, and a reference
                    // to a type that is not a DataObject falls through to null.
                    references.TryGetValue(node.InnerText, out obj);
                    return obj;
                }
            }
            else
            {
                return ReadObject(node, type, references);
            }
        }

        // Value types with no convertor and no enum case end up as null.
        return null;
    }

    public static object ReadObject(XmlNode node, Type type, Dictionary<string, DataObject> references)
    {
        object obj = Factory.Create(type);
        if (obj == null) return null;

        XmlDataReader reader = new XmlDataReader(node, references);
        System.Meta.MetaService
            .GetContainer(obj.GetType())
            .GetHandler(DataFieldAttribute.Id)
            .Compute(obj, reader);
        return obj;
    }


    private XmlNode node;
    private Dictionary<string, DataObject> references;
}
