/*
 * Helpers that build an XmlDocument node by node and write it to a file with tab indentation.
 */
using System.Xml;

public static class XmlUtility
{
    public static void Save( XmlDocument _doc, string _fileName )
    {
        using var _xtw = new XmlTextWriter( _fileName, null );
        // Indented formatting with Indentation 1 and a tab IndentChar gives one tab per nesting
        // level.
        _xtw.Indentation = 1;
        _xtw.IndentChar = '\t';
        _xtw.Formatting = Formatting.Indented;
        _doc.Save( _xtw );
        _xtw.Close();
    }
    public static XmlDocument Create()
    {
        XmlDocument _newDoc = new XmlDocument();
        var _declaration = _newDoc.CreateXmlDeclaration( "1.0", "utf-8", "yes" );
        _newDoc.AppendChild( _declaration );
        return _newDoc;
    }
    /// <summary>
    /// A document holds only one root element, so a second call on the same document throws
    /// InvalidOperationException.
    /// </summary>
    public static XmlElement CreateElement( XmlDocument _doc, string _name )
    {
        var _child = _doc.CreateElement( _name );
        _doc.AppendChild( _child );
        return _child;
    }
    public static XmlElement CreateElement( XmlDocument _doc, string _name, string _ns )
    {
        var _child = _doc.CreateElement( _name, _ns );
        _doc.AppendChild( _child );
        return _child;
    }
    /// <summary>
    /// Uses the parent's OwnerDocument, which is null for an XmlDocument. An argument whose static
    /// type is XmlDocument goes to the overloads above instead.
    /// </summary>
    public static XmlElement CreateElement( XmlNode _parent, string _name )
    {
        var _child = _parent.OwnerDocument.CreateElement( _name );
        _parent.AppendChild( _child );
        return _child;
    }
    public static XmlElement CreateElement( XmlNode _parent, string _name, string _ns )
    {
        var _child = _parent.OwnerDocument.CreateElement( _name, _ns );
        _parent.AppendChild( _child );
        return _child;
    }
    public static XmlAttribute CreateAttribute( XmlNode _parent, string _name )
    {
        // Appending replaces any attribute of the same name already on the parent. The returned
        // attribute starts with an empty value.
        var _child = _parent.OwnerDocument.CreateAttribute( _name );
        _parent.Attributes.Append( _child );
        return _child;
    }
}
