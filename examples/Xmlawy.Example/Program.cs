/*
 * Builds a small library in the XML file named by the first argument, then prints it. It inserts
 * two books and a plain object, deletes that object, nests a Genre in each Book, updates one Year
 * and deletes a book by Title. Last it prints the raw XML and the records read back through Select
 * and SelectAll.
 */
using System;
using System.Collections.Generic;
using Xmlawy;

namespace Xmlawy.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // args[0] must be supplied; with no argument the index throws before the store is
            // created.
            BaseDataAccess store = new BaseDataAccess(args[0], "Library");

            store.Insert(new BaseDataObject("Book", new List<BaseDataObject> { new BaseDataObject("Title", "Dune"), new BaseDataObject("Year", "1965") }, new XmlAttribute("id", "1"))).Execute();
            store.Insert(new BaseDataObject("Book", new List<BaseDataObject> { new BaseDataObject("Title", "Emma"), new BaseDataObject("Year", "1815") }, new XmlAttribute("id", "2"))).Execute();
            // The Note is inserted only to be removed by name on the next line, so it is absent
            // from the printed output.
            store.Insert(new Note { Text = "draft", Pages = 3 }).Execute();
            store.Delete("Note").Execute();
            store.Insert(new BaseDataObject("Genre", "fiction")).Into("Book").Execute();
            store.Update("Book").Set("Year").EqualTo("1966").Where("Title").IsEqualTo("Dune").Execute();
            store.Delete("Book").Where("Title").IsEqualTo("Emma").Execute();

            Console.WriteLine(store.XmlString);
            Console.WriteLine("Select Book where Title is Dune:");
            Print(store.Select("Book").Where("Title").IsEqualTo("Dune").ExecuteSelect<BaseDataObject>(), "  ");
            Console.WriteLine("SelectAll:");
            Print(store.SelectAll<BaseDataObject>(), "  ");
        }

        /// <summary>
        /// Writes each record's name and attributes, then its value only when it has no children;
        /// children are printed by recursion with two more spaces of indent.
        /// </summary>
        private static void Print(List<BaseDataObject> records, string indent)
        {
            foreach (BaseDataObject record in records)
            {
                Console.Write(indent + record.Name);

                foreach (XmlAttribute attribute in record.Attributes)
                {
                    Console.Write(" " + attribute.Name + "=" + attribute.Value);
                }

                Console.WriteLine(record.Childs.Count > 0 ? string.Empty : ": " + record.Value);
                Print(record.Childs, indent + "  ");
            }
        }

        public class Note
        {
            public string Text { get; set; }

            public int Pages { get; set; }
        }
    }
}
