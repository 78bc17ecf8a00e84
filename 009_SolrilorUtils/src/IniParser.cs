/*
 * Reads INI-style text, from a string or a file, into a tree of sections whose dotted headers such
 * as [a.b.c] nest subsections. Each section keeps key/value elements, and the tree can be written
 * back in the same form. Parse pulls tokens from a Tokenizer through private helpers that all read
 * and advance the shared _token field, while _currentSection names the section receiving element
 * lines. The constructor only stores its input, so Parse must run before any section is read.
 * Lookup, add, merge and remove are static helpers over a List<Section>, so the top-level list and
 * any Subsections list work alike; names match ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Solrilor.Utils;

namespace Solrilor.Utils
{
    public partial class IniParser
    {
        /// <summary>
        /// Tells the constructor whether its string argument is a file path or the INI text itself.
        /// </summary>
        public enum IniType
        {
            File,
            Text
        }

        #region ConfigParser classes U stuff...

        /// <summary>
        /// Holds one element's value. IsString records whether the value came from a quoted string
        /// token, and WriteSection wraps such values in double quotes.
        /// </summary>
        public class TIpElementValue
        {
            private bool _isString;
            private string _value;

            public bool IsString
            {
                get { return _isString; }
                set { _isString = value; }
            }
            public string Value
            {
                get { return _value; }
                set { _value = value; }
            }

            public TIpElementValue(string value, bool isString)
            {
                _isString = isString;
                _value = value;
            }

        }
        #endregion
        #region Sections class
        /// <summary>
        /// A named node in the section tree, holding elements keyed ignoring case, child sections,
        /// and a parent link that is null for top-level sections. The dotted-path methods delegate
        /// to IniParser's static helpers on Subsections, so any path passed to them is relative to
        /// this section.
        /// </summary>
        public class Section
        {
            /// <summary>
            /// InvariantCultureIgnoreCase makes Key and KEY the same element.
            /// </summary>
            private Dictionary<string, TIpElementValue> _list = new Dictionary<string, TIpElementValue>(StringComparer.InvariantCultureIgnoreCase);
            private string _SectionName;
            private List<Section> _subsections = new List<Section>();
            private Section _parent;

            public List<Section> Subsections
            {
                get
                {
                    return _subsections;
                }
            }

            public Section Parent
            {
                get { return _parent; }
                private set { _parent = value; }
            }

            public Section(string name)
            {
                _SectionName = name;
            }

            public Section(Section parent, string name)
                : this(name)
            {
                _parent = parent;
            }

            /// <summary>
            /// Returns the value text, or null when the key is absent.
            /// </summary>
            public string this[string key]
            {
                get
                {
                    if (_list.ContainsKey(key))
                    {
                        return _list[key].Value;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Counts elements only, so a section that holds nothing but subsections still reports
            /// empty.
            /// </summary>
            public bool IsSectionEmpty
            {
                get
                {
                    return (this.Elements.Count == 0);
                }
            }

            /// <summary>
            /// gets the current path to the root section
            /// </summary>
            /// <returns></returns>
            public string GetPathToRoot()
            {
                StringBuilder sb = new StringBuilder();
                GetRootPath(this, ref sb);
                return sb.ToString();
            }

            /// <summary>
            /// Recurses up to the root first and appends names on the way back down. Root a with
            /// child b and grandchild c yields a.b.c; a top-level section yields just its own name.
            /// </summary>
            private void GetRootPath(Section section, ref StringBuilder sb)
            {
                if (section.Parent != null)
                {
                    GetRootPath(section.Parent, ref sb);
                    sb.Append(".");
                }
                sb.Append(section.SectionName);
            }

            /// <summary>
            /// Removes the subsection with this name from the current section
            /// </summary>
            /// <param name="name">the name of the section in the form Section.subsection </param>
            public void RemoveSubSection(string name)
            {
                // The name is resolved against this section's subsections, so calling it on
                // section a with b.c removes a.b.c.
                IniParser.RemoveSection(this.Subsections, name);
            }

            /// <summary>
            /// Merges all data inside the section into this section
            /// </summary>
            /// <param name="section"></param>
            public void MergeAndClearSubSection(Section section)
            {
                // Merges the given section into this section's subsections, making this section
                // the parent of any section newly created. The given section itself is not
                // changed.
                IniParser.MergeSection(section, this.Subsections, this);
            }

            /// <summary>
            /// Adds a clonable subsection to the current subsection tree...
            /// The name is in the form of Root.Subsection.Subsubsection
            /// </summary>
            /// <param name="name"></param>
            public Section AddSubSection(string name)
            {
                // Creates only the missing parts of the relative path and returns the deepest
                // section, whether it existed or is new.
                return IniParser.AddSection(this, this.Subsections, name);
            }

            /// <summary>
            /// gets the subsection with the specified name
            /// </summary>
            /// <param name="name">the name of the section in the form Section.subsection </param>
            /// <returns>the subsection if found; otherwise null</returns>
            public Section GetSubSection(string name)
            {
                return IniParser.FindSection(this.Subsections, name);
            }


            /// <summary>
            /// Values added from a plain string are marked as strings, so they are written back
            /// quoted.
            /// </summary>
            public void AddElement(string key, string value)
            {
                AddElement(key, new TIpElementValue(value, true));
            }

            public Dictionary<string, TIpElementValue> Elements
            {
                get { return _list; }
            }

            public string SectionName
            {
                get { return _SectionName; }
            }

            /// <summary>
            /// For an existing key, the stored value object stays and receives Value and IsString.
            /// For a new key, the passed object itself is stored, so it is shared with the caller.
            /// </summary>
            public void AddElement(string key, TIpElementValue value)
            {
                if (this.Elements.ContainsKey(key))
                {
                    TIpElementValue val = this.Elements[key];
                    val.Value = value.Value;
                    val.IsString = value.IsString;
                }
                else
                    _list.Add(key, value);
            }

            /// <summary>
            /// Sets a new element
            /// </summary>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public void SetElement(string key, string value)
            {
                SetElement(key, value, false);
            }

            /// <summary>
            /// For an existing key only Value changes; IsString keeps its old setting. A missing
            /// key is ignored unless createElement is true, in which case it is added as a string.
            /// </summary>
            public void SetElement(string key, string value, bool createElement)
            {
                if (_list.ContainsKey(key))
                    _list[key].Value = value;
                else if (createElement)
                    this.AddElement(key, value);
            }

            public string GetElement(string key)
            {
                return this[key];
            }
        }
        #endregion

        /// <summary>
        /// Parser state: _filepath or _text holds the input, _sectionList holds the top-level
        /// sections, and _token holds the current token that every parsing helper reads and
        /// advances.
        /// </summary>
        private string _filepath;
        private string _text;
        private List<Section> _sectionList = new List<Section>();
        private TToken _token;
        /// <summary>
        /// The section that element lines go into while a header's body is parsed; it is null
        /// between headers.
        /// </summary>
        private Section _currentSection;

        #region ConfigParserClass U
        /// <summary>
        /// Parses the INI style text
        /// </summary>
        /// <param name="value">Either the filepath or the text</param>
        /// <param name="type">specifies wheter the first value is a path to a file or Text</param>
        public IniParser(string value, IniType type)
        {
            // Only stores the input; nothing is read until Parse is called.
            switch (type)
            {
                case IniType.File:
                    this.FilePath = value;
                    break;
                case IniType.Text:
                    this.Text = value;
                    break;
            }
        }

        /// <summary>
        /// Gets the section with this name.
        /// The sectionName must be in the form of root.subsection.subsubsection
        /// </summary>
        /// <param name="sectionName">the name in the form root.subsection.subsubsection</param>
        /// <returns></returns>
        public Section this[string sectionName]
        {
            // Each dot-separated part is matched ignoring case; the result is null when any part
            // is missing.
            get
            {
                return FindSection(_sectionList, sectionName);
            }
        }

        public string FilePath
        {
            get { return _filepath; }
            private set
            {
                _filepath = value;
            }
        }

        public string Text
        {
            get { return _text; }
            private set
            {
                _text = value;
            }
        }

        /// <summary>
        /// Top-level sections in the order they were added; each nested section lives in its
        /// parent's Subsections.
        /// </summary>
        public List<Section> SectionList
        {
            get { return _sectionList; }
        }

        /// <summary>
        /// Matches the first path part in sectionList, then recurses on the remainder through
        /// GetSubSection. For a.b.c it finds a here, searches a's subsections for b.c, then b's
        /// subsections for c. A missing part at any level gives null.
        /// </summary>
        internal static Section FindSection(List<Section> sectionList, string sectionName)
        {
            // A name with no dot, even an empty one, splits into one part, so path[0] exists.
            string[] path = sectionName.Split('.');
            string currentPath = path[0];
            Section section = sectionList.Find(delegate(Section item)
            {
                return item.SectionName.ToLower().Equals(currentPath.ToLower());
            });
            if (section == null)
            {
                return null;
            }

            List<string> newPath = new List<string>(path);
            if (newPath.Count > 1)
            {
                newPath.RemoveAt(0);
                section = section.GetSubSection(GetSectionPath(newPath));
            }

            return section;
        }

        /// <summary>
        /// Looks for the subsection, if the subsection is null it returns 
        /// the nearest main section
        /// </summary>
        /// <param name="sectionName">sectionName must be split up with a '.'</param>
        /// <returns></returns>
        public Section FindNearestSection(string sectionName)
        {
            return FindNearestSection(this.SectionList, sectionName);
        }

        /// <summary>
        /// Works like FindSection, but a missing deeper part falls back to the deepest match. With
        /// a.b present, a.b.x returns a.b; only a missing first part returns null.
        /// </summary>
        internal static Section FindNearestSection(List<Section> sectionList, string sectionName)
        {
            string[] path = sectionName.Split('.');
            string currentPath = path[0];
            Section section = sectionList.Find(delegate(Section item)
            {
                return item.SectionName.ToLower().Equals(currentPath.ToLower());
            });
            if (section == null)
            {
                return null;
            }

            List<string> newPath = new List<string>(path);
            if (newPath.Count > 1)
            {
                newPath.RemoveAt(0);
                Section newsection = FindNearestSection(section.Subsections, GetSectionPath(newPath));
                if (newsection != null)
                {
                    section = newsection;
                }
            }

            return section;
        }

        /// <summary>
        /// Joins the parts with dots: [b, c] gives b.c, a single item gives itself, and an empty
        /// list gives an empty string.
        /// </summary>
        public static string GetSectionPath(List<string> list)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(list[i]);
                if (i < list.Count - 1)
                {
                    sb.Append(".");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes the section with this name from the sectionlist
        /// </summary>
        /// <param name="name">the name of the section in the form Section.subsection </param>
        public void RemoveSection(string name)
        {
            RemoveSection(this.SectionList, name);
        }

        /// <summary>
        /// Looks the section up by dotted path from sectionList. It then detaches the section from
        /// its parent's Subsections or, for a top-level section, from sectionList.
        /// </summary>
        public static void RemoveSection(List<Section> sectionList, string name)
        {
            Section section = FindSection(sectionList, name);
            if (section.Parent != null)
            {
                section.Parent.Subsections.Remove(section);
            }
            else
            {
                sectionList.Remove(section);
            }
        }

        public void MergeSection(Section section)
        {
            MergeSection(section, this.SectionList);
        }

        /// <summary>
        /// Sections are matched by name, ignoring case, at this level only. Elements overwrite
        /// existing keys, and subsections merge recursively. An unmatched section is added as a
        /// new section under the list's owner, holding the merged data.
        /// </summary>
        public static void MergeSection(Section section, List<Section> sectionList)
        {
            // The parent for a newly created section is read from the list's first entry. An empty
            // list gives null, so a section created there is top-level.
            MergeSection(section, sectionList, sectionList.Count > 0 ? sectionList[0].Parent : null);
        }

        /// <summary>
        /// Finds or creates the matching section at this level, copies the elements in through
        /// AddElement, then recurses into subsections with the found section as parent. Elements
        /// that are new to the target share the source's value objects.
        /// </summary>
        private static void MergeSection(Section section, List<Section> sectionList, Section parent)
        {
            Section foundSection = FindSectionName(section.SectionName, sectionList);
            if (foundSection == null)
            {
                foundSection = new Section(parent, section.SectionName);
                sectionList.Add(foundSection);
            }
            foreach (string key in section.Elements.Keys)
            {
                foundSection.AddElement(key, section.Elements[key]);
            }

            foreach (Section s in section.Subsections)
            {
                MergeSection(s, foundSection.Subsections, foundSection);
            }
        }

        /// <summary>
        /// Matches a single level ignoring case; dots are not treated as path separators here.
        /// </summary>
        public static Section FindSectionName(string name, List<Section> sectionList)
        {
            string lowerSecName = name.ToLower();
            return sectionList.Find(delegate(Section item)
            {
                return item.SectionName.ToLower().Equals(lowerSecName);
            });
        }

        /// <summary>
        /// Adds a section to the form
        /// </summary>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public Section AddSection(string sectionName)
        {
            // Adds at top level, with no parent, into the parser's own list.
            return AddSection(null, this._sectionList, sectionName);
        }

        /// <summary>
        /// Adds a section to the specified section
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="sectionList"></param>
        /// <param name="sectionName"></param>
        /// <returns>the last created section</returns>
        public static Section AddSection(Section parent, List<Section> sectionList, string sectionName)
        {
            string[] subsections = sectionName.Split('.');
            List<string> newSections;
            // Finds the deepest existing prefix of the path and the names that remain. With a.b
            // existing and a.b.c.d requested, section is b and newSections is [c, d].
            Section section = GetUntilExistingSubSection(sectionList, new List<string>(subsections), out newSections);
            if (section == null)
            {
                // No part exists yet, so the whole chain is created, with its first section going
                // into sectionList under the given parent.
                section = AddSection(section, parent, sectionList, newSections);
            }
            else
            {
                if (newSections.Count == 0)
                {
                    // The whole path already exists, so the existing section is returned.
                    return section;
                }
                // The remaining names hang off the existing section through AddSubSection, so the
                // list and parent arguments are not needed here.
                section = AddSection(section, null, null, newSections);
            }
            return section;
        }

        /// <summary>
        /// Creates each name in order, each under the one before. sectionList and parent are used
        /// only while section is still null, that is, for the first name. Returns the last section
        /// created.
        /// </summary>
        internal static Section AddSection(Section section, Section parent, List<Section> sectionList, List<string> subsections)
        {
            foreach (string subsection in subsections)
            {
                if (section == null)
                {
                    section = new Section(parent, subsection);
                    sectionList.Add(section);
                }
                else
                {
                    section = section.AddSubSection(subsection);
                }
            }

            return section;
        }

        /// <summary>
        /// FilePath is set only when the parser was built with IniType.File.
        /// </summary>
        public void WriteBack()
        {
            this.WriteBack(this.FilePath);
        }

        /// <summary>
        /// Overwrites the file with each top-level section and, recursively, its subsections, in
        /// list order.
        /// </summary>
        public void WriteBack(string filepath)
        {
            TextWriter stream = new StreamWriter(filepath);
            foreach (Section section in _sectionList)
            {
                WriteSection(stream, section);
            }
            stream.Close();
        }

        private void WriteSection(TextWriter stream, Section section)
        {
            // A header is written when the section has elements or has no subsections. A section
            // that only groups others therefore gets no header of its own, but its path still
            // appears in its children's headers, such as [a.b]. An empty leaf still gets its
            // header.
            if ((section.Elements.Count > 0) || (section.Subsections.Count == 0))
            {
                stream.WriteLine("[" + section.GetPathToRoot() + "]");
                foreach (string key in section.Elements.Keys)
                {
                    TIpElementValue element = section.Elements[key];
                    string line;
                    // String values are wrapped in double quotes, as in name = "abc"; other values
                    // are written as they are, as in count = 5.
                    if (element.IsString)
                    {
                        line = key + " = \"" + element.Value + "\"";
                    }
                    else
                    {
                        line = key + " = " + element.Value;
                    }
                    stream.WriteLine(line);
                }
            }
            foreach (Section ss in section.Subsections)
            {
                WriteSection(stream, ss);
            }
        }

        /// <summary>
        /// Every syntax check ends in this throw, which stops Parse; the message is the only detail
        /// carried.
        /// </summary>
        public void Error(string message, TToken token)
        {
            throw new Exception(message);
        }

        /// <summary>
        /// Text takes priority over FilePath when it is not empty. A missing file returns false.
        /// Otherwise the loop runs until end of file or an error token and then returns true.
        /// Tokens outside a header and its body are skipped one at a time.
        /// </summary>
        public bool Parse()
        {
            Tokenizer tokenizer = null;
            if (!string.IsNullOrEmpty(_text))
            {
                tokenizer = new Tokenizer(_text);
            }
            else
            {
                if (!File.Exists(this.FilePath))
                    return false;
                StreamReader stream = new StreamReader(this.FilePath);
                tokenizer = new Tokenizer(stream);
                stream.Close();
            }
            _token = tokenizer.NextSymbol();

            while (_token.Type != TTokenType.syEndOfFile && _token.Type != TTokenType.syError)
            {
                if (_token.Type == TTokenType.syLeftBrk)
                {
                    _token = tokenizer.NextSymbol(); //Move onto the next symbol after the '['

                    // Collects the header path and sets _currentSection, creating any sections
                    // that are missing.
                    ParseUntilRightBracket(_token, tokenizer);
                    CheckForRightBrk(_token);
                    // Moves past the ']' and any blank lines to the first token of the body.
                    ConsumeEndStatements(tokenizer);
                    // Element lines are read until the next header or end of file; _currentSection
                    // is then cleared before the next header.
                    while ((_token.Type != TTokenType.syLeftBrk) && (_token.Type != TTokenType.syEndOfFile) && _currentSection != null)
                    {
                        ParseElements(_currentSection, tokenizer);
                        ConsumeEndStatements(tokenizer);
                    }
                    _currentSection = null;
                }
                else
                {
                    _token = tokenizer.NextSymbol();
                }
            }

            return true;
        }

        /// <summary>
        /// Advances once unless already on an end-of-statement token, then skips every consecutive
        /// one. After a header, that first step leaves the ']'. After an element, ParseUntilEndStmt
        /// has already stopped on the line end, so only the run of line ends is skipped.
        /// </summary>
        private void ConsumeEndStatements(Tokenizer tokenizer)
        {
            if (_token.Type != TTokenType.syEndStmt)
            {
                _token = tokenizer.NextSymbol();
            }
            while (_token.Type != TTokenType.syEndOfFile && _token.Type == TTokenType.syEndStmt)
            {
                _token = tokenizer.NextSymbol();
            }
        }

        /// <summary>
        /// Expects an identifier, then '=', then a value running to the end of the line. A key
        /// repeated within one section overwrites the earlier value through AddElement.
        /// </summary>
        private void ParseElements(Section section, Tokenizer tokenizer)
        {
            CheckForIdentifier(_token);
            string key = _token.Text;
            _token = tokenizer.NextSymbol();

            CheckForAssignment(_token); //=
            _token = tokenizer.NextSymbol(); //next token
            TIpElementValue value = ParseUntilEndStmt(_token, tokenizer);

            section.AddElement(key, value);
        }

        /// <summary>
        /// Appends the text of every token up to the line end, with nothing between them, and
        /// leaves the stopping token in _token. IsString follows the type of the last token only:
        /// "abc" gives true and 5 gives false. With no value tokens the value is empty and IsString
        /// is false.
        /// </summary>
        private TIpElementValue ParseUntilEndStmt(TToken token, Tokenizer tokenizer)
        {
            StringBuilder value = new StringBuilder();
            TTokenType type = token.Type;
            while (token.Type != TTokenType.syEndStmt && token.Type != TTokenType.syEndOfFile)
            {
                type = token.Type;
                value.Append(token.Text);
                token = tokenizer.NextSymbol();
            }
            _token = token;
            return new TIpElementValue(value.ToString(), type == TTokenType.syString);
        }

        /// <summary>
        /// Concatenates the header tokens up to ']', leaving _token on it, then finds that section
        /// or creates the missing tail. With a existing and [a.b.c] read, b and c are added under
        /// a, and _currentSection ends on c.
        /// </summary>
        private void ParseUntilRightBracket(TToken token, Tokenizer tokenizer)
        {
            StringBuilder key = new StringBuilder();
            while (token.Type != TTokenType.syRightBrk && token.Type != TTokenType.syEndOfFile)
            {
                key.Append(token.Text);
                token = tokenizer.NextSymbol();
            }
            _token = token;

            Section section = FindSection(this._sectionList, key.ToString());
            if (section == null)
            {
                string[] newsections = key.ToString().Split('.');
                List<string> sectionsToCreate = new List<string>();
                Section parent = GetUntilExistingSubSection(this._sectionList, new List<string>(newsections), out sectionsToCreate);
                if (parent != null)
                {
                    this._currentSection = parent;
                    foreach (string subsection in sectionsToCreate)
                    {
                        this._currentSection = this._currentSection.AddSubSection(subsection);
                    }
                }
                else
                {
                    // When no part exists, the first name becomes a new top-level section and each
                    // later name a subsection of the one before.
                    foreach (string subsection in sectionsToCreate)
                    {
                        if (parent == null)
                        {
                            parent = new Section(subsection);
                            _currentSection = parent;
                            this._sectionList.Add(parent);
                        }
                        else
                        {
                            _currentSection = _currentSection.AddSubSection(subsection);
                        }
                    }
                }
            }
            else
            {
                _currentSection = section;
            }
        }

        /// <summary>
        /// Searches growing prefixes from the root list: a, then a.b, then a.b.c. At the first
        /// miss, that part and all parts after it go into subsectionsToCreate, and the last match
        /// is returned, or null if the first part is missing. When every part exists, the list is
        /// empty and the deepest section is returned.
        /// </summary>
        internal static Section GetUntilExistingSubSection(List<Section> sectionList, List<string> subsections, out List<string> subsectionsToCreate)
        {
            StringBuilder sb = new StringBuilder();
            Section section = null;
            subsectionsToCreate = new List<string>();
            for (int i = 0; i < subsections.Count; i++)
            {
                string sectionPath = subsections[i];
                sb.Append(sectionPath);
                Section s = FindSection(sectionList, sb.ToString());
                if (s == null)
                {
                    for (int j = i; j < subsections.Count; j++)
                    {
                        subsectionsToCreate.Add(subsections[j]);
                    }
                    return section;
                }
                else
                {
                    section = s;
                }
                if (i < subsections.Count - 1)
                    sb.Append(".");
            }
            return section;
        }

        /// <summary>
        /// Accepts a string, identifier or end-of-line token and returns its text. Anything else
        /// must parse as a number, and any failure there becomes one general error.
        /// </summary>
        private string CheckForStringIdentifierNumber(TToken token, Tokenizer tokenizer)
        {
            string result = "";
            if (token.Type != TTokenType.syString && token.Type != TTokenType.syIdent && token.Type != TTokenType.syEndStmt)
            {
                try
                {
                    result = CheckForNumber(token, tokenizer);
                }
                catch
                {
                    Error("Only strings, identifiers and numbers are allowed", token);
                }
            }
            else
            {
                result = token.Text;
            }
            return result;
        }

        /// <summary>
        /// A leading + or - must be followed by a number token, and the sign and digits are joined,
        /// so - then 5 gives -5. The sign path advances the shared _token; the plain-number path
        /// does not.
        /// </summary>
        private string CheckForNumber(TToken token, Tokenizer tokenizer)
        {
            if (token.Type == TTokenType.syPlus)
            {
                string sign = token.Text;
                _token = tokenizer.NextSymbol();
                if (_token.Type != TTokenType.syNumber)
                {
                    Error("Expected a number", token);
                }
                return sign + _token.Text;
            }
            else if (token.Type == TTokenType.syMinus)
            {
                string sign = token.Text;
                _token = tokenizer.NextSymbol();
                if (_token.Type != TTokenType.syNumber)
                {
                    Error("Expected a number", token);
                }
                return sign + _token.Text;
            }
            else if (token.Type != TTokenType.syNumber)
            {
                Error("Expected a number", token);
            }
            return token.Text;
        }

        /// <summary>
        /// Each of these checks throws through Error when the token type differs from the expected
        /// one.
        /// </summary>
        private void CheckForIdentifier(TToken token)
        {
            if (token.Type != TTokenType.syIdent)
            {
                Error("Expected a identifier", token);
            }
        }

        private void CheckForString(TToken token)
        {
            if (token.Type != TTokenType.syString)
            {
                Error("Expected a string", token);
            }
        }

        private void CheckForRightBrk(TToken token)
        {
            if (token.Type != TTokenType.syRightBrk)
            {
                Error("Expected ']'", token);
            }
        }

        private void CheckForAssignment(TToken token)
        {
            if (token.Type != TTokenType.syAssignment)
            {
                Error("Expected '='", token);
            }
        }


        /// <summary>
        /// End of file also counts as a valid line end.
        /// </summary>
        private void CheckForEndStmt(TToken token)
        {
            if (token.Type != TTokenType.syEndStmt && token.Type != TTokenType.syEndOfFile)
            {
                Error("Expected a new line", token);
            }
        }

        #endregion
    }
}
