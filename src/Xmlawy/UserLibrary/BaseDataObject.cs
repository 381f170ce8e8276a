/*
 * Holds one node of an in-memory XML tree: a name, a text value, an attribute list and a child
 * list, which BaseDataAccess converts to and from XElements. A node with children is written
 * without its text, so Value only matters for leaves. Constructors taking params arrays copy the
 * items into the node's own list. Constructors taking a List keep the caller's list itself, so
 * later changes to that list show up in the node.
 */
using System.Collections.Generic;

namespace Xmlawy
{
    public class BaseDataObject : InterfaceDataObject
    {
        private string name = string.Empty;
        private string value = string.Empty;
        private List<XmlAttribute> attributes = new List<XmlAttribute>();
        private List<BaseDataObject> childs = new List<BaseDataObject>();

        public BaseDataObject()
        { }

        public BaseDataObject(string name)
        {
            this.name = name;
        }

        public BaseDataObject(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public BaseDataObject(string name, string value, params XmlAttribute[] attributes)
        {
            this.name = name;
            this.value = value;

            for (int i = 0; i < attributes.Length; i++)
            {
                this.attributes.Add(attributes[i]);
            }
        }

        public BaseDataObject(string name, string value, List<XmlAttribute> attributes)
        {
            this.name = name;
            this.value = value;
            this.attributes = attributes;
        }

        public BaseDataObject(string name, params BaseDataObject[] childs)
        {
            this.name = name;

            for (int i = 0; i < childs.Length; i++)
            {
                this.childs.Add(childs[i]);
            }
        }

        /// <summary>
        /// Value stays an empty string here rather than null as the Childs setter makes it; either
        /// way, GetElement ignores it once children exist.
        /// </summary>
        public BaseDataObject(string name, List<BaseDataObject> childs)
        {
            this.name = name;
            this.childs = childs;
        }

        public BaseDataObject(string name, List<BaseDataObject> childs, params XmlAttribute[] attributes)
        {
            this.name = name;
            this.childs = childs;

            for (int i = 0; i < attributes.Length; i++)
            {
                this.attributes.Add(attributes[i]);
            }
        }

        public BaseDataObject(string name, List<BaseDataObject> childs, List<XmlAttribute> attributes)
        {
            this.name = name;
            this.childs = childs;
            this.attributes = attributes;
        }

        public BaseDataObject(string name, List<XmlAttribute> attributes, params BaseDataObject[] childs)
        {
            this.name = name;
            this.attributes = attributes;

            for (int i = 0; i < childs.Length; i++)
            {
                this.childs.Add(childs[i]);
            }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public List<XmlAttribute> Attributes
        {
            get { return this.attributes; }
            set { this.attributes = value; }
        }

        public List<BaseDataObject> Childs
        {
            get { return this.childs; }
            // Assigning children sets Value to null, marking the node as non-leaf; the list is
            // stored as given, not copied.
            set
            {
                if (this.value != null)
                {
                    this.value = null;
                }

                this.childs = value;
            }
        }
    }

    /// <summary>
    /// Name and value pair for one attribute, copied to and from XAttribute by BaseDataAccess.
    /// </summary>
    public class XmlAttribute
    {
        public XmlAttribute(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
