// Stand-in for the Redemption MAPI library and the Exchange server behind it, which do not run
// here: a server is a folder and a mailbox is the file <mailbox>.xml in it (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Redemption
{
    public enum rdoDefaultFolders { olFolderContacts = 10 }

    public enum MAPITags { }

    public class RDOSession
    {
        XElement mailbox;

        public void LogonExchangeMailbox(string Mailbox, string ServerName)
        {
            mailbox = XElement.Load(Path.Combine(ServerName, Mailbox + ".xml"));
        }

        public IEnumerable<RDOStore> Stores => mailbox.Elements("store").Select(e => new RDOStore(e));

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            RDOStore store = Stores.First(s => s.Default);
            return new RDOFolder(store.E.Descendants("folder").First(f => (string)f.Attribute("default") == FolderType.ToString()));
        }
    }

    public class RDOStore
    {
        internal readonly XElement E;
        internal RDOStore(XElement e) { E = e; }
        public string Name => (string)E.Attribute("name");
        public string EntryID => (string)E.Attribute("entryid");
        public bool Default => (bool?)E.Attribute("default") ?? false;
    }

    public class RDOFolder
    {
        readonly XElement E;
        internal RDOFolder(XElement e) { E = e; }
        public string Name => (string)E.Attribute("name");
        public RDOFolder Parent => new RDOFolder(E.Parent);
        public IEnumerable<RDOFolder> Folders => E.Elements("folder").Select(f => new RDOFolder(f));
        public IEnumerable<RDOMail> HiddenItems => E.Elements("hidden").Select(h => new RDOMail(h));
    }

    public class RDOMail
    {
        readonly XElement E;
        internal RDOMail(XElement e) { E = e; }
        public string MessageClass => (string)E.Attribute("class");
        internal IEnumerable<XElement> Props => E.Elements("prop");
        internal static int Tag(XElement prop) => Convert.ToInt32((string)prop.Attribute("tag"), 16);
        internal XElement Prop(int tag) => Props.First(p => Tag(p) == tag);
    }

    public class PropList
    {
        readonly int[] tags;
        internal PropList(int[] tags) { this.tags = tags; }
        public int Count => tags.Length;
        // Indexed from 1 to Count, as the library's lists are.
        public int this[int index] => tags[index - 1];
    }

    public class NamedProperty
    {
        public object ID { get; internal set; }
    }

    public class SafeMailItem
    {
        public RDOMail Item { get; set; }

        [IndexerName("Fields")]
        public object this[int PropTag] => Item.Prop(PropTag).Value;
    }

    public class MAPIUtils : IMAPIUtils
    {
        public NamedProperty GetNamesFromIDs(object MAPIProp, int PropTag)
        {
            return new NamedProperty { ID = (string)((SafeMailItem)MAPIProp).Item.Prop(PropTag).Attribute("name") };
        }

        public PropList HrGetPropList(object Obj, bool UseUnicode = false)
        {
            return new PropList(((RDOMail)Obj).Props.Select(RDOMail.Tag).ToArray());
        }
    }
}
