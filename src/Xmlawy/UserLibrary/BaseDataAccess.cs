/*
 * Runs simple commands against an XML file on disk through a fluent chain. A verb such as Insert,
 * Update or Delete stores its command type and target in instance fields, and modifiers such as
 * Into, Set, EqualTo, Where and IsEqualTo fill in the rest. Execute then dispatches to a private
 * Do method, which edits the in-memory root and saves it back to the path. The constructor loads
 * or creates the file first, so records is always set before a command runs. Builder state is
 * shared across calls, so each chain must start with its verb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;

namespace Xmlawy
{
    public partial class BaseDataAccess : InterfaceDataAccess
    {
        private bool documentCreated;
        /// <summary>
        /// Root element of the file; every command edits it in memory and then writes the whole
        /// root back to path.
        /// </summary>
        private XElement records;
        /// <summary>
        /// Set only by CreateXPage; when the file already exists, the constructor loads records
        /// directly and this stays null.
        /// </summary>
        private XDocument document;
        private bool isGenericInsert;
        /// <summary>
        /// Defaults to Insert, the enum's first member, so Execute on a fresh instance takes the
        /// Insert branch, finds objectToInsert null, does nothing and returns true.
        /// </summary>
        private EnumCommandType commandType;
        private BaseDataObject objectToInsert;
        private string objectToInsertInto;
        private string objectToUpdate;
        private string objectToSet;
        private string objectToSetValue;
        private string objectToCompare;
        private string objectToCompareValue;
        private string objectToDelete;
        private string objectToSelect;
        private string path = string.Empty;

        /// <summary>
        /// A missing file is created at path with an empty rootElement root; when the file exists,
        /// rootElement is ignored.
        /// </summary>
        public BaseDataAccess(string path, string rootElement)
        {
            this.path = path;
            this.LoadXPage();

            if (!this.documentCreated)
            {
                this.CreateXPage(rootElement);
            }
        }

        public virtual string XmlString
        {
            get { return this.records.ToString(); }
        }

        /// <summary>
        /// These protected accessors reach the builder state directly, skipping the resets that the
        /// verb methods perform.
        /// </summary>
        protected string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        protected bool DocumentCreated
        {
            get { return this.documentCreated; }
            set { this.documentCreated = value; }
        }

        protected XElement Records
        {
            get { return this.records; }
            set { this.records = value; }
        }

        protected XDocument Document
        {
            get { return this.document; }
            set { this.document = value; }
        }

        protected bool IsGenericInsert
        {
            get { return this.isGenericInsert; }
            set { this.isGenericInsert = value; }
        }

        protected EnumCommandType CommandType
        {
            get { return this.commandType; }
            set { this.commandType = value; }
        }

        protected BaseDataObject ObjectToInsert
        {
            get { return this.objectToInsert; }
            set { this.objectToInsert = value; }
        }

        protected string ObjectToInsertInto
        {
            get { return this.objectToInsertInto; }
            set { this.objectToInsertInto = value; }
        }

        protected string ObjectToUpdate
        {
            get { return this.objectToUpdate; }
            set { this.objectToUpdate = value; }
        }

        protected string ObjectToSet
        {
            get { return this.objectToSet; }
            set { this.objectToSet = value; }
        }

        protected string ObjectToSetValue
        {
            get { return this.objectToSetValue; }
            set { this.objectToSetValue = value; }
        }

        protected string ObjectToCompare
        {
            get { return this.objectToCompare; }
            set { this.objectToCompare = value; }
        }

        protected string ObjectToCompareValue
        {
            get { return this.objectToCompareValue; }
            set { this.objectToCompareValue = value; }
        }

        protected string ObjectToDelete
        {
            get { return this.objectToDelete; }
            set { this.objectToDelete = value; }
        }

        protected string ObjectToSelect
        {
            get { return this.objectToSelect; }
            set { this.objectToSelect = value; }
        }

        /// <summary>
        /// Clearing objectToInsertInto means Into must come after this call; without it, Execute
        /// appends the object directly under the root.
        /// </summary>
        public BaseDataAccess Insert(BaseDataObject dataObject)
        {
            this.commandType = EnumCommandType.Insert;
            this.objectToInsert = dataObject;
            this.objectToInsertInto = null;

            return this;
        }

        /// <summary>
        /// Builds one element named after the runtime type, with one child for each public int or
        /// string property; other property types are skipped. For example, an Item with Label "pen"
        /// and Count 3 becomes
        /// &lt;Item&gt;&lt;Label&gt;pen&lt;/Label&gt;&lt;Count&gt;3&lt;/Count&gt;&lt;/Item&gt;. A
        /// null string becomes an empty child, because Convert.ToString returns an empty string for
        /// null. Reflection runs here rather than in Execute, so a null argument throws from this
        /// call.
        /// </summary>
        public BaseDataAccess Insert<T>(T objectToInsert)
            where T : class
        {
            this.commandType = EnumCommandType.Insert;
            this.isGenericInsert = true;
            this.objectToInsertInto = null;
            List<BaseDataObject> childs = new List<BaseDataObject>();

            Type type = objectToInsert.GetType();
            PropertyInfo[] properties = type.GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].PropertyType == typeof(int) || properties[i].PropertyType == typeof(string))
                {
                    childs.Add(new BaseDataObject(properties[i].Name, Convert.ToString(properties[i].GetValue(objectToInsert, null))));
                }
            }

            this.objectToInsert = new BaseDataObject(type.Name, childs);

            return this;
        }

        public BaseDataAccess Into(string nodeName)
        {
            this.objectToInsertInto = nodeName;

            return this;
        }

        /// <summary>
        /// Clears the Where filter but not objectToSet or objectToSetValue, so a chain that skips
        /// Set and EqualTo reuses the previous values.
        /// </summary>
        public BaseDataAccess Update(string nodeName)
        {
            this.commandType = EnumCommandType.Update;
            this.objectToUpdate = nodeName;
            this.objectToCompare = null;
            this.objectToCompareValue = null;

            return this;
        }

        public BaseDataAccess Set(string childNodeName)
        {
            this.objectToSet = childNodeName;

            return this;
        }

        public BaseDataAccess EqualTo(string childNodeValue)
        {
            this.objectToSetValue = childNodeValue;

            return this;
        }

        public BaseDataAccess Where(string childNodeName)
        {
            this.objectToCompare = childNodeName;

            return this;
        }

        public BaseDataAccess IsEqualTo(string childNodeValue)
        {
            this.objectToCompareValue = childNodeValue;

            return this;
        }

        /// <summary>
        /// With no Where and IsEqualTo after it, Execute removes every element of this name
        /// directly under the root.
        /// </summary>
        public BaseDataAccess Delete(string nodeName)
        {
            this.commandType = EnumCommandType.Delete;
            this.objectToDelete = nodeName;
            this.objectToCompare = null;
            this.objectToCompareValue = null;

            return this;
        }

        /// <summary>
        /// Execute's switch has no Select case, so executing after this call changes nothing and
        /// returns true.
        /// </summary>
        public BaseDataAccess Select(string nodeName)
        {
            this.commandType = EnumCommandType.Select;
            this.objectToSelect = nodeName;
            this.objectToCompare = null;
            this.objectToCompareValue = null;

            return this;
        }

        /// <summary>
        /// Returns false only when an exception escapes the chosen Do method, such as a failed
        /// save. It returns true when required fields are missing and nothing was done.
        /// </summary>
        public virtual bool Execute()
        {
            try
            {
                switch (this.commandType)
                {
                    case EnumCommandType.Insert:
                        // A non-empty Into target nests the new element under matching parents;
                        // otherwise the element is appended to the root. A null objectToInsert
                        // skips both branches.
                        if (!string.IsNullOrEmpty(this.objectToInsertInto)
                            && this.objectToInsert != null)
                        {
                            this.DoInsertInto(this.objectToInsertInto, this.objectToInsert);
                        }
                        else if (string.IsNullOrEmpty(this.objectToInsertInto)
                            && this.objectToInsert != null)
                        {
                            this.DoInsert(this.objectToInsert);
                        }

                        break;
                    case EnumCommandType.Update:
                        this.DoUpdate();
                        break;
                    case EnumCommandType.Delete:
                        this.DoDelete();
                        break;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces document and records with a declaration and an empty root, then saves at once
        /// so the file exists before any command.
        /// </summary>
        protected void CreateXPage(string rootElement)
        {
            this.document = new XDocument();
            this.document.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            this.records = new XElement(rootElement);
            this.document.Add(this.records);
            this.document.Save(this.path);
            this.documentCreated = true;
        }

        /// <summary>
        /// Only FileNotFoundException is caught, so other load errors, such as malformed XML,
        /// propagate out of the constructor.
        /// </summary>
        protected void LoadXPage()
        {
            try
            {
                this.records = XElement.Load(this.path);
                this.documentCreated = true;
            }
            catch (System.IO.FileNotFoundException)
            {
                this.documentCreated = false;
            }
        }

        private void DoInsert(BaseDataObject dataObject)
        {
            this.records.Add(GetElement(dataObject));
            this.records.Save(this.path);
        }

        /// <summary>
        /// Builds a separate copy for each direct child of the root named parentNodeName; deeper
        /// elements are not searched. When no parent matches, nothing is added but the file is
        /// still saved.
        /// </summary>
        private void DoInsertInto(string parentNodeName, BaseDataObject dataObject)
        {
            foreach (XElement parent in this.records.Elements(parentNodeName))
            {
                parent.Add(GetElement(dataObject));
            }

            this.records.Save(this.path);
        }

        /// <summary>
        /// Recursive: a node with children ignores its Value, while a leaf uses Value as text. So a
        /// leaf Count with value 3 gives &lt;Count&gt;3&lt;/Count&gt;, and a childless node with an
        /// empty Value gives an empty element. An empty name makes the XElement constructor throw,
        /// which Execute turns into false.
        /// </summary>
        private XElement GetElement(BaseDataObject dataObject)
        {
            List<XAttribute> attributes = new List<XAttribute>();

            for (int i = 0; i < dataObject.Attributes.Count; i++)
            {
                attributes.Add(new XAttribute(dataObject.Attributes[i].Name, dataObject.Attributes[i].Value));
            }

            List<XElement> childs = new List<XElement>();

            for (int i = 0; i < dataObject.Childs.Count; i++)
            {
                childs.Add(GetElement(dataObject.Childs[i]));
            }

            if (childs.Count > 0)
            {
                return new XElement(dataObject.Name, attributes.ToArray(), childs.ToArray());
            }
            else
            {
                return new XElement(dataObject.Name, dataObject.Value, attributes.ToArray());
            }
        }

        private void DoUpdate()
        {
            // Unless all five values are non-empty, nothing is changed or saved, yet Execute still
            // returns true.
            if (!string.IsNullOrEmpty(this.objectToUpdate)
                && !string.IsNullOrEmpty(this.objectToSet)
                && !string.IsNullOrEmpty(this.objectToSetValue)
                && !string.IsNullOrEmpty(this.objectToCompare)
                && !string.IsNullOrEmpty(this.objectToCompareValue))
            {
                foreach (XElement element in this.records.Elements(this.objectToUpdate))
                {
                    // For
                    // Update("Item").Set("Count").EqualTo("4").Where("Label").IsEqualTo("pen"),
                    // each Item whose Label is pen gets Count 4. The string cast yields null when
                    // the compare child is missing, so such nodes never match.
                    if (element.HasElements)
                    {
                        foreach (XElement child in element.Elements())
                        {
                            if (child.Name.LocalName == this.objectToSet
                                && (string)element.Element(this.objectToCompare) == this.objectToCompareValue)
                            {
                                child.SetValue(this.objectToSetValue);
                            }
                        }
                    }
                    else
                    {
                        // A leaf matches only if Where repeats the Update target and its text
                        // equals the compare value; objectToSet is not checked.
                        if (element.Name.LocalName == this.objectToCompare
                            && element.Value == this.objectToCompareValue)
                        {
                            element.SetValue(this.objectToSetValue);
                        }
                    }
                }

                this.records.Save(this.path);
            }
        }

        private void DoDelete()
        {
            if (!string.IsNullOrEmpty(this.objectToDelete)
                && !string.IsNullOrEmpty(this.objectToCompare)
                && !string.IsNullOrEmpty(this.objectToCompareValue))
            {
                IEnumerable<XElement> selectedList = this.records.Elements(this.objectToDelete);

                // No elements of that name: return without saving.
                if (selectedList.ToList().Count < 1)
                {
                    return;
                }

                // The first element decides the mode for all of them: compare by the text of the
                // objectToCompare child, or by the element's own text. In the first mode, a node
                // lacking that child throws during filtering, so Execute returns false and nothing
                // is saved.
                if (selectedList.ToList()[0].HasElements)
                {
                    selectedList = this.records.Elements(this.objectToDelete).Where(o => o.Element(this.objectToCompare).Value == this.objectToCompareValue);
                }
                else
                {
                    selectedList = this.records.Elements(this.objectToDelete).Where(o => o.Value == this.objectToCompareValue);
                }

                selectedList.Remove();
                this.records.Save(this.path);
            }
            else if (!string.IsNullOrEmpty(this.objectToDelete))
            {
                this.records.Elements(this.objectToDelete).Remove();
                this.records.Save(this.path);
            }
        }

        /// <summary>
        /// Turns each element into a new T with its local name and attributes, recursing for
        /// children or taking the text for leaves. Each result is appended to
        /// parentDataObject.Childs. A node with children keeps whatever Value the new T starts
        /// with.
        /// </summary>
        private void FillChildObjects<T>(ref T parentDataObject, IEnumerable<XElement> elements)
            where T : BaseDataObject, new()
        {
            foreach (XElement element in elements)
            {
                T childDataObject = new T();
                childDataObject.Name = element.Name.LocalName;
                List<XmlAttribute> attributes = new List<XmlAttribute>();

                if (element.HasAttributes)
                {
                    foreach (XAttribute attribute in element.Attributes())
                    {
                        attributes.Add(new XmlAttribute(attribute.Name.LocalName, attribute.Value));
                    }
                }

                // Assigned even when empty, so each object gets its own attribute list.
                childDataObject.Attributes = attributes;

                if (element.HasElements)
                {
                    this.FillChildObjects<T>(ref childDataObject, element.Elements());
                }
                else
                {
                    childDataObject.Value = element.Value;
                }

                parentDataObject.Childs.Add(childDataObject);
            }
        }
    }
}
