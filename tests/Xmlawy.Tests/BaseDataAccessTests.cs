/*
 * xUnit tests that drive BaseDataAccess against a real temporary file. Each test seeds the file
 * where needed and runs fluent Insert, Update, Delete or Select chains. Results are checked by
 * reloading the file with formatting disabled, so the expected strings show the exact element
 * layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace Xmlawy.Tests
{
    public class BaseDataAccessTests : IDisposable
    {
        /// <summary>
        /// Two Book records used as seed data; several tests splice extra elements into it with
        /// string.Replace.
        /// </summary>
        private const string Books = "<Library><Book><Title>Dune</Title><Year>1965</Year></Book><Book><Title>Emma</Title><Year>1815</Year></Book></Library>";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own Guid-named file in
        /// the temp folder.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so cleanup still passes if nothing
            // was written.
            File.Delete(this.path);
        }

        /// <summary>
        /// Three cases. A missing file is created with the given root. An existing file is loaded
        /// as it is, ignoring the root name passed. A file cut short throws XmlException and keeps
        /// its text as written.
        /// </summary>
        [Fact]
        public void OpensAnExistingFileAsItIsAndCreatesANewOneWithTheRoot()
        {
            new BaseDataAccess(this.path, "Library");
            Assert.Equal("Library", XElement.Load(this.path).Name.LocalName);

            File.WriteAllText(this.path, Books);
            BaseDataAccess loaded = new BaseDataAccess(this.path, "Other");
            Assert.Equal(XElement.Parse(Books).ToString(), loaded.XmlString);

            File.WriteAllText(this.path, Books.Replace("</Library>", string.Empty));
            Assert.ThrowsAny<System.Xml.XmlException>(() => new BaseDataAccess(this.path, "Library"));
            Assert.Equal(Books.Replace("</Library>", string.Empty), File.ReadAllText(this.path));
        }

        [Fact]
        public void InsertsARecordWithAttributesAndChildrenAtTheRoot()
        {
            BaseDataAccess store = new BaseDataAccess(this.path, "Library");
            BaseDataObject book = new BaseDataObject("Book", new List<BaseDataObject> { new BaseDataObject("Title", "Dune") }, new XmlAttribute("id", "7"));

            Assert.True(store.Insert(book).Execute());
            Assert.Equal("<Library><Book id=\"7\"><Title>Dune</Title></Book></Library>", XElement.Load(this.path).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Properties become child elements in declaration order. The second Note's unset Text is
        /// expected as an element with empty content, &lt;Text&gt;&lt;/Text&gt;, not a self-closed
        /// one.
        /// </summary>
        [Fact]
        public void InsertsAPlainObjectAsARecordOfItsProperties()
        {
            BaseDataAccess store = new BaseDataAccess(this.path, "Library");

            Assert.True(store.Insert(new Note { Text = "draft", Pages = 3 }).Execute());
            Assert.True(store.Insert(new Note { Pages = 4 }).Execute());
            Assert.Equal("<Library><Note><Text>draft</Text><Pages>3</Pages></Note><Note><Text></Text><Pages>4</Pages></Note></Library>", XElement.Load(this.path).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Into places the record as the last child of the named node. A record without Into goes
        /// to the end of the root. A second store opened on the same file keeps the earlier
        /// inserts.
        /// </summary>
        [Fact]
        public void InsertsIntoEachNodeOfThatNameAsItsLastChild()
        {
            File.WriteAllText(this.path, "<Library><Shelf /><Book><Title>Dune</Title></Book></Library>");
            BaseDataAccess store = new BaseDataAccess(this.path, "Library");

            Assert.True(store.Insert(new BaseDataObject("Book", new BaseDataObject("Title", "Ulysses"))).Into("Shelf").Execute());
            Assert.True(store.Insert(new BaseDataObject("Tag", "a")).Execute());
            Assert.True(new BaseDataAccess(this.path, "Library").Insert(new BaseDataObject("Genre", "fiction")).Into("Book").Execute());
            Assert.Equal("<Library><Shelf><Book><Title>Ulysses</Title></Book></Shelf><Book><Title>Dune</Title><Genre>fiction</Genre></Book><Tag>a</Tag></Library>", XElement.Load(this.path).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// A Book with no Title sits between the two. The expected text has Dune's Year at 1966,
        /// Emma's Title renamed and the untitled Book still at 1000.
        /// </summary>
        [Fact]
        public void UpdatesTheSetChildOfRecordsWhoseWhereChildMatches()
        {
            File.WriteAllText(this.path, Books.Replace("<Book><Title>Emma", "<Book><Year>1000</Year></Book><Book><Title>Emma"));
            BaseDataAccess store = new BaseDataAccess(this.path, "Library");

            Assert.True(store.Update("Book").Set("Year").EqualTo("1966").Where("Title").IsEqualTo("Dune").Execute());
            Assert.True(store.Update("Book").Set("Year").EqualTo("0").Execute());
            Assert.True(store.Update("Book").Set("Title").EqualTo("Emma!").Where("Title").IsEqualTo("Emma").Execute());
            Assert.Equal("<Library><Book><Title>Dune</Title><Year>1966</Year></Book><Book><Year>1000</Year></Book><Book><Title>Emma!</Title><Year>1815</Year></Book></Library>", XElement.Load(this.path).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Where can name the record itself: a leaf Tag is matched on its own text, so only Tag a
        /// is removed.
        /// </summary>
        [Fact]
        public void DeletesRecordsThatMatchWhereOrAllOfAName()
        {
            File.WriteAllText(this.path, "<Library><Book><Title>Dune</Title></Book><Book><Title>Emma</Title></Book><Tag>a</Tag><Tag>b</Tag></Library>");

            Assert.True(new BaseDataAccess(this.path, "Library").Delete("Book").Where("Title").IsEqualTo("Emma").Execute());
            Assert.True(new BaseDataAccess(this.path, "Library").Delete("Tag").Where("Tag").IsEqualTo("a").Execute());
            Assert.Equal("<Library><Book><Title>Dune</Title></Book><Tag>b</Tag></Library>", XElement.Load(this.path).ToString(SaveOptions.DisableFormatting));

            BaseDataAccess store = new BaseDataAccess(this.path, "Library");
            // An update whose Where matches no record is expected to return true, unlike a Where
            // naming a child no record has. Delete without Where then removes every Book.
            Assert.True(store.Update("Book").Set("Title").EqualTo("Emma").Where("Title").IsEqualTo("Emma").Execute());
            Assert.True(store.Delete("Book").Execute());
            Assert.Equal("<Library><Tag>b</Tag></Library>", XElement.Load(this.path).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// When no Book has the Where child, Execute returns false and the file text still equals
        /// the seed exactly.
        /// </summary>
        [Fact]
        public void ExecuteAnswersFalseAndLeavesTheFileWhenWhereNamesAMissingChild()
        {
            File.WriteAllText(this.path, Books);

            Assert.False(new BaseDataAccess(this.path, "Library").Delete("Book").Where("Author").IsEqualTo("Herbert").Execute());
            Assert.Equal(Books, File.ReadAllText(this.path));
        }

        [Fact]
        public void SelectsRecordsWithAndWithoutWhere()
        {
            File.WriteAllText(this.path, Books.Replace("</Library>", "<Tag>a</Tag><Tag>b</Tag></Library>"));
            BaseDataAccess store = new BaseDataAccess(this.path, "Library");

            List<BaseDataObject> all = store.Select("Book").ExecuteSelect<BaseDataObject>();
            Assert.Equal(new[] { "Dune", "Emma" }, all.ConvertAll(o => o.Childs[0].Value));

            BaseDataObject emma = Assert.Single(store.Select("Book").Where("Title").IsEqualTo("Emma").ExecuteSelect<BaseDataObject>());
            Assert.Equal("1815", emma.Childs[1].Value);
            // Tag has no children, so Where("Title") compares Tag's own text and picks b.
            Assert.Equal("b", Assert.Single(store.Select("Tag").Where("Title").IsEqualTo("b").ExecuteSelect<BaseDataObject>()).Value);
            Assert.Empty(store.Select("Book").Where("Author").IsEqualTo("Emma").ExecuteSelect<BaseDataObject>());
            // The earlier Where calls do not carry over: a fresh Select without Where again
            // returns both Books.
            Assert.Equal(2, store.Select("Book").ExecuteSelect<BaseDataObject>().Count);
        }

        /// <summary>
        /// SelectAll returns every root child whatever its name, in document order, with attributes
        /// and nested Childs filled.
        /// </summary>
        [Fact]
        public void SelectsAllRecordsWithNestedChildrenAndAttributes()
        {
            File.WriteAllText(this.path, "<Library><Shelf no=\"1\"><Book><Title>Dune</Title></Book></Shelf><Tag>a</Tag></Library>");

            List<BaseDataObject> records = new BaseDataAccess(this.path, "Library").SelectAll<BaseDataObject>();

            Assert.Equal(new[] { "Shelf", "Tag" }, records.ConvertAll(o => o.Name));
            Assert.Equal("1", Assert.Single(records[0].Attributes).Value);
            Assert.Equal("Dune", records[0].Childs[0].Childs[0].Value);
            Assert.Equal("a", records[1].Value);
        }

        public class Note
        {
            public string Text { get; set; }

            public int Pages { get; set; }
        }
    }
}
