// Small working replacement of the Windows Search interop types that ClipShow and ClipShow2 call:
// the search manager, the SystemIndex catalog and its query helper, which turns a user query such
// as "* kind:videos ext:*.wmv store:file", "beach date:1/1/2021..12/31/2021" or "beach party" into
// SQL that OleDbCommand runs over the indexed folders (see SearchIndex.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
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
            { "date", "System.ItemDate" },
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
        /// every item; name:value tests a property and name:(a OR b) either value; date:first..last
        /// is a range of days, both included, in the current culture. AND and OR bind from left to
        /// right, whichever they are: "a OR b c" is "(a OR b) AND c".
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
            string join = " AND ", lastJoin = null;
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
                else if (name == "date")
                {
                    string[] days = token.Split(new[] { ".." }, StringSplitOptions.None);
                    DateTime first = DateTime.Parse(days[0], CultureInfo.CurrentCulture).Date;
                    DateTime after = DateTime.Parse(days[days.Length - 1], CultureInfo.CurrentCulture).Date.AddDays(1);
                    term = string.Format("({0} >= '{1:yyyy-MM-dd HH:mm:ss}' AND {0} < '{2:yyyy-MM-dd HH:mm:ss}')", Properties[name], first, after);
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
                    // What came before is one operand when the join changes.
                    if (lastJoin != null && lastJoin != join)
                    {
                        sql.Insert(0, "(").Append(")");
                    }
                    sql.Append(join);
                    lastJoin = join;
                }
                sql.Append(term);
                join = " AND ";
            }
            return sql.ToString();
        }
    }
}
