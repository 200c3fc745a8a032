// Small working replacement of the Windows Search interop types that ClipShow and ClipShow2 call:
// the search manager, the SystemIndex catalog and its query helper, which turns a user query such
// as "* kind:videos ext:*.wmv store:file" or "beach party" into SQL that OleDbCommand runs over
// the indexed folders (see SearchIndex.cs).
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Search.Interop
{
    public class CSearchManager
    {
        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager(pszCatalog);
        }
    }

    public class CSearchManagerClass : CSearchManager
    {
    }

    public class CSearchCatalogManager
    {
        private readonly string _name;

        internal CSearchCatalogManager(string name)
        {
            _name = name;
        }

        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper(_name);
        }
    }

    public class CSearchQueryHelper
    {
        // The user query's property filters and the index columns they test.
        private static readonly Dictionary<string, string> Properties = new Dictionary<string, string>
        {
            { "kind", "System.Kind" },
            { "ext", "System.FileExtension" },
            { "store", "System.Search.Store" },
        };

        private readonly string _catalog;

        internal CSearchQueryHelper(string catalog)
        {
            _catalog = catalog;
        }

        /// <summary>The columns, as the SELECT list: quoted names separated by commas.</summary>
        public string QuerySelectColumns { get; set; }

        /// <summary>
        /// Words must all be found in the item's name or text properties (CONTAINS); "*" matches
        /// every item; name:value tests a property and name:(a OR b) either value; OR joins two terms.
        /// </summary>
        public string GenerateSQLFromUserQuery(string pszQuery)
        {
            List<string> tokens = new List<string>();
            foreach (Match m in Regex.Matches(pszQuery, "\"[^\"]*\"|[()]|[^\\s()]+"))
            {
                tokens.Add(m.Value);
            }
            int pos = 0;
            return string.Format("SELECT {0} FROM {1} WHERE {2}", QuerySelectColumns, _catalog, Conditions(tokens, ref pos, null));
        }

        private static string Conditions(List<string> tokens, ref int pos, string property)
        {
            StringBuilder sql = new StringBuilder();
            string join = " AND ";
            while (pos < tokens.Count && tokens[pos] != ")")
            {
                string token = tokens[pos++];
                string name = property;
                int colon = token.IndexOf(':');
                if (colon > 0 && Properties.ContainsKey(token.Substring(0, colon).ToLowerInvariant()))
                {
                    name = token.Substring(0, colon).ToLowerInvariant();
                    token = token.Substring(colon + 1);
                }

                string term;
                if (token == "OR" || token == "AND")
                {
                    join = " " + token + " ";
                    continue;
                }
                else if (token == "*")
                {
                    continue;
                }
                else if (token == "(" || token == "")
                {
                    // "(" opens a group; "name:" is followed by its "(".
                    if (token == "")
                    {
                        pos++;
                    }
                    term = "(" + Conditions(tokens, ref pos, name) + ")";
                    pos++;
                }
                else if (name == null)
                {
                    term = string.Format("CONTAINS('{0}')", token.Trim('"').Replace("'", "''"));
                }
                else
                {
                    if (name == "kind")
                    {
                        token = token.TrimEnd('s');
                    }
                    if (name == "ext")
                    {
                        token = "." + token.TrimStart('*', '.');
                    }
                    term = string.Format("{0} = '{1}'", Properties[name], token.Replace("'", "''"));
                }

                if (sql.Length > 0)
                {
                    sql.Append(join);
                }
                sql.Append(term);
                join = " AND ";
            }
            return sql.ToString();
        }
    }
}
