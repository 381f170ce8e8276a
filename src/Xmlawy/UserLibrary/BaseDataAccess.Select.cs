/*
 * Reads records from the loaded XML, optionally filtered by the name and value stored by earlier
 * fluent calls, and turns the elements into data objects through a temporary parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Xmlawy
{
    public partial class BaseDataAccess
    {
        public virtual List<T> ExecuteSelect<T>()
            where T : BaseDataObject, new()
        {
            IEnumerable<XElement> selectedList = this.records.Elements(this.objectToSelect);

            // The filter needs both a compare name and a value, or every element of the selected
            // name is returned. A record with children matches on that child's text; a missing
            // child casts to null and never matches. A leaf record matches on its own text.
            if (!string.IsNullOrEmpty(this.objectToCompare)
                && !string.IsNullOrEmpty(this.objectToCompareValue))
            {
                selectedList = selectedList.Where(o => (o.HasElements ? (string)o.Element(this.objectToCompare) : o.Value) == this.objectToCompareValue);
            }

            return this.ToDataObjects<T>(selectedList);
        }

        public virtual List<T> SelectAll<T>()
            where T : BaseDataObject, new()
        {
            return this.ToDataObjects<T>(this.records.Elements());
        }

        private List<T> ToDataObjects<T>(IEnumerable<XElement> elements)
            where T : BaseDataObject, new()
        {
            T parentDataObject = new T();
            this.FillChildObjects<T>(ref parentDataObject, elements);

            return parentDataObject.Childs.Cast<T>().ToList();
        }
    }
}
