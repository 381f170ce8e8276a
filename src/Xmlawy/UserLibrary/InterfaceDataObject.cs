/*
 * Describes a named XML node with text, attributes and child nodes.
 */
using System.Collections.Generic;

namespace Xmlawy
{
    public interface InterfaceDataObject
    {
        string Name { get; set; }

        string Value { get; set; }

        List<XmlAttribute> Attributes { get; set; }

        List<BaseDataObject> Childs { get; set; }
    }
}
