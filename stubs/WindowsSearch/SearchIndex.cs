// Small working replacement of the Windows Search index: the files under the indexed folders, with
// their properties as columns, and the runner of the SQL that CSearchQueryHelper writes:
//   SELECT "col",... FROM [server.]SystemIndex WHERE condition
// where a condition is column = 'value', a date column >= or < 'yyyy-MM-dd HH:mm:ss',
// CONTAINS('text'), SCOPE='file:folder', or conditions joined by AND, OR and parentheses. A
// server's index covers the folders its SCOPE names.
// The indexed folders are the SEARCH_INDEX_FOLDERS environment variable (folders separated by
// Path.PathSeparator), by default the user's Videos folder. Titles, comments, authors and
// durations come from the ASF header where the file has one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using AsfFormat;

namespace Microsoft.Search.Interop
{
    /// <summary>
    /// Answers one SQL query by scanning the files on disk at query time rather than reading a
    /// stored index. Run parses the SELECT list, the FROM name and the WHERE clause into one
    /// predicate, lists every file under the chosen folders in ordinal order, and returns one row
    /// per matching file with its values in SELECT order. Item computes each column from the path,
    /// the last write time or the ASF header. Parser turns conditions into nested closures and
    /// collects SCOPE folders as it goes.
    /// </summary>
    internal static class SearchIndex
    {
        private static readonly string[] VideoExtensions = { ".wmv", ".asf", ".avi", ".mp4", ".m4v", ".mov", ".mpg", ".mpeg", ".m2t", ".m2ts", ".mts", ".3gp", ".3g2", ".mkv", ".dvr-ms", ".wtv" };
        private static readonly string[] TvExtensions = { ".dvr-ms", ".wtv" };

        // Columns read from the ASF header, by the header's attribute names.
        private static readonly Dictionary<string, string> AsfColumns = new Dictionary<string, string>
        {
            { "System.Media.Duration", "Duration" },
            { "System.Title", "Title" },
            { "System.Comment", "Description" },
            { "System.Author", "Author" },
            { "System.Media.SubTitle", "WM/SubTitle" },
            { "System.ParentalRating", "WM/ParentalRating" },
        };

        public static List<object[]> Run(string sql)
        {
            Parser parser = new Parser(sql);
            parser.Expect("SELECT");
            List<string> columns = new List<string>();
            do
            {
                columns.Add(parser.Next().Trim('"'));
            }
            while (parser.Accept(","));
            parser.Expect("FROM");
            bool server = parser.Next().Contains(".");
            parser.Expect("WHERE");
            Func<Item, bool> where = parser.Or();
            if (!parser.AtEnd)
            {
                throw new InvalidOperationException("Unexpected text in the query: " + sql);
            }

            List<string> files = new List<string>();
            // A server name in FROM makes the files come from the folders named by its SCOPE
            // conditions, read on this machine, whereas Windows Search would query that server's
            // own index. Without a server, the configured folders are used.
            foreach (string folder in server ? parser.Scopes.ToArray() : IndexedFolders())
            {
                if (Directory.Exists(folder))
                {
                    files.AddRange(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                }
            }
            files.Sort(StringComparer.Ordinal);

            List<object[]> rows = new List<object[]>();
            foreach (string file in files)
            {
                Item item = new Item(file);
                if (where(item))
                {
                    rows.Add(columns.ConvertAll(item.Column).ToArray());
                }
            }
            return rows;
        }

        private static string[] IndexedFolders()
        {
            string setting = Environment.GetEnvironmentVariable("SEARCH_INDEX_FOLDERS");
            string[] folders = string.IsNullOrEmpty(setting)
                ? new[] { Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) }
                : setting.Split(Path.PathSeparator);
            return Array.ConvertAll(folders, FullFolder);
        }

        private static string FullFolder(string folder)
        {
            return Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>One indexed file and its column values.</summary>
        private sealed class Item
        {
            private readonly Dictionary<string, AsfAttribute> _asf;

            public Item(string path)
            {
                Path = path;
                try
                {
                    _asf = AsfHeader.Read(path);
                }
                catch (InvalidDataException)
                {
                    _asf = new Dictionary<string, AsfAttribute>();
                }
            }

            public string Path { get; private set; }

            /// <summary>The text that CONTAINS searches: the file name and the text properties.</summary>
            public string Text
            {
                get { return string.Join(" ", System.IO.Path.GetFileName(Path), Column("System.Title"), Column("System.Comment"), Column("System.Author"), Column("System.Media.SubTitle")); }
            }

            public object Column(string name)
            {
                string extension = System.IO.Path.GetExtension(Path).ToLowerInvariant();
                switch (name)
                {
                    case "System.ItemUrl": return new Uri(Path).AbsoluteUri;
                    case "System.ItemDate": return File.GetLastWriteTime(Path);
                    case "System.FileExtension": return extension;
                    case "System.Search.Store": return "file";
                    case "System.Kind":
                        if (Array.IndexOf(TvExtensions, extension) >= 0) return new[] { "video", "tv" };
                        return Array.IndexOf(VideoExtensions, extension) >= 0 ? new[] { "video" } : new string[0];
                }
                if (!AsfColumns.ContainsKey(name))
                {
                    throw new InvalidOperationException("No such column: " + name);
                }
                AsfAttribute attribute;
                if (!_asf.TryGetValue(AsfColumns[name], out attribute))
                {
                    return DBNull.Value;
                }
                object value = attribute.Value;
                return value is ulong ? (object)Convert.ToDecimal(value) : value;
            }

            public bool Matches(string column, string value)
            {
                object found = Column(column);
                string[] values = found as string[] ?? new[] { Convert.ToString(found) };
                return Array.Exists(values, v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
            }
        }

        private sealed class Parser
        {
            private static readonly Regex Token = new Regex("'(?:[^']|'')*'|\"[^\"]*\"|>=|[(),=<]|[^\\s(),=<>'\"]+");
            private readonly List<string> _tokens = new List<string>();
            private int _pos;

            public readonly List<string> Scopes = new List<string>();

            public Parser(string sql)
            {
                foreach (Match m in Token.Matches(sql))
                {
                    _tokens.Add(m.Value);
                }
            }

            public bool AtEnd
            {
                get { return _pos == _tokens.Count; }
            }

            public bool Accept(string token)
            {
                if (!AtEnd && string.Equals(_tokens[_pos], token, StringComparison.OrdinalIgnoreCase))
                {
                    _pos++;
                    return true;
                }
                return false;
            }

            public void Expect(string token)
            {
                if (!Accept(token))
                {
                    throw new InvalidOperationException(string.Format("Expected {0} in the query", token));
                }
            }

            public string Next()
            {
                if (AtEnd)
                {
                    throw new InvalidOperationException("The query ends too soon");
                }
                return _tokens[_pos++];
            }

            public Func<Item, bool> Or()
            {
                Func<Item, bool> left = And();
                while (Accept("OR"))
                {
                    Func<Item, bool> first = left, second = And();
                    left = item => first(item) || second(item);
                }
                return left;
            }

            private Func<Item, bool> And()
            {
                Func<Item, bool> left = Condition();
                while (Accept("AND"))
                {
                    Func<Item, bool> first = left, second = Condition();
                    left = item => first(item) && second(item);
                }
                return left;
            }

            private Func<Item, bool> Condition()
            {
                if (Accept("("))
                {
                    Func<Item, bool> inner = Or();
                    Expect(")");
                    return inner;
                }
                if (Accept("CONTAINS"))
                {
                    Expect("(");
                    string text = Literal();
                    Expect(")");
                    // CONTAINS here is a case-insensitive substring test over the file name and
                    // four text columns, not the word-based full-text match of Windows Search, so
                    // CONTAINS('be') matches a title "Beach".
                    return item => item.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                string column = Next().Trim('"');
                if (Accept(">=") || Accept("<"))
                {
                    bool atLeast = _tokens[_pos - 1] == ">=";
                    DateTime bound = DateTime.ParseExact(Literal(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    return item => (Convert.ToDateTime(item.Column(column)) >= bound) == atLeast;
                }
                Expect("=");
                string value = Literal();
                if (column.Equals("SCOPE", StringComparison.OrdinalIgnoreCase))
                {
                    string folder = FullFolder(value.Substring(value.IndexOf(':') + 1));
                    Scopes.Add(folder);
                    return item => item.Path.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
                }
                return item => item.Matches(column, value);
            }

            private string Literal()
            {
                string token = Next();
                if (token.Length < 2 || token[0] != '\'')
                {
                    throw new InvalidOperationException("Expected a quoted value in the query, not " + token);
                }
                return token.Substring(1, token.Length - 2).Replace("''", "'");
            }
        }
    }
}
