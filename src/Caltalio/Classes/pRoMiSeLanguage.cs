/*
 * Reads localized strings from an XML file. It filters by page ID and group ID, then keeps items
 * in the requested language. It returns their text ordered by item ID. Passing itemId -1 returns
 * every item in the group instead of one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace pRoMiSeLanguage
{
    public class Language_Data
    {
        public string Lang { get; set; }
    }

    public class pRoMiSeLanguage
    {
        public static List<Language_Data> ListLangInfo(int pageId, int groupId, int itemId, int langId, string xmlPath)
        {
            // Backslashes in the path are turned into the platform's separator so the same setting
            // also works where '/' is used.
            XDocument doc = XDocument.Load(xmlPath.Replace('\\', Path.DirectorySeparatorChar));
            return doc.Root.Elements("Page").Where(p => (int)p.Attribute("ID") == pageId)
                .Elements("Group").Where(g => (int)g.Attribute("ID") == groupId)
                .Elements("Item").Where(i => (int)i.Attribute("LangID") == langId && (itemId == -1 || (int)i.Attribute("ID") == itemId))
                .OrderBy(i => (int)i.Attribute("ID"))
                .Select(i => new Language_Data { Lang = i.Value }).ToList();
        }
    }
}
