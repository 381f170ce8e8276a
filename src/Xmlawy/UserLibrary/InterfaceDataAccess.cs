/*
 * Declares the fluent command surface: each verb and modifier returns the same builder so calls
 * chain, and Execute or the select methods run what was recorded.
 */
using System.Collections.Generic;

namespace Xmlawy
{
    public interface InterfaceDataAccess
    {
        string XmlString { get; }

        BaseDataAccess Insert(BaseDataObject dataObject);

        BaseDataAccess Insert<T>(T objectToInsert) where T : class;

        BaseDataAccess Into(string nodeName);

        BaseDataAccess Update(string nodeName);

        BaseDataAccess Set(string childNodeName);

        BaseDataAccess EqualTo(string childNodeValue);

        BaseDataAccess Where(string childNodeName);

        BaseDataAccess IsEqualTo(string childNodeValue);

        BaseDataAccess Delete(string nodeName);

        BaseDataAccess Select(string nodeName);

        bool Execute();

        /// <summary>
        /// Select results are typed as BaseDataObject subclasses with a parameterless constructor.
        /// </summary>
        List<T> ExecuteSelect<T>() where T : BaseDataObject, new();

        List<T> SelectAll<T>() where T : BaseDataObject, new();
    }
}
