/*
 * Stores and loads three kinds of help entries (formula functions, scalar functions and quick
 * tips) in per-language tables named by a kind prefix, an underscore and a language code.
 * OpenSqlite builds a SqliteStorage, and InitializeStorage creates any missing table for each code
 * in LanguageManager.Instance.CountryCodes. All other methods go through that _storage, so
 * OpenSqlite has to run first. Reads turn rows into description objects through GetFunction,
 * GetScalarFunction and GetQuickTip, and the grouping readers fold those objects into containers
 * keyed by group and name. Writes map descriptions back to column dictionaries, and the Save
 * methods wrap them between BeginBulkWrite and EndBulkWrite.
 */
using Solrilor.Help.Formula;
using Solrilor.Help.QuickTip;
using Solrilor.Help.ScalarFunction;
using Solrilor.Sqlite;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Help.Database
{
    /// <summary>
    /// Owns one storage backend at a time and closes it on Dispose. The language code in each table
    /// name is the only place language is recorded.
    /// </summary>
    public class ApplicationDatabase : IDisposable
    {
        /// <summary>
        /// Table name prefixes: the full name is prefix + "_" + code, so the code en gives
        /// FormulaHelp_en, ScalarHelp_en and QuickTipHelp_en.
        /// </summary>
        public const string FormulaHelpDb = "FormulaHelp";
        public const string ScalarHelpDb = "ScalarHelp";
        public const string QuickTipHelpDb = "QuickTipHelp";

        /// <summary>
        /// Null until OpenSqlite assigns it; every read, write and remove method dereferences it
        /// directly.
        /// </summary>
        private IStorage _storage;

        public ApplicationDatabase()
        {
        }

        public IStorage Storage
        {
            get { return _storage; }
        }

        /// <summary>
        /// Closes the current backend if one exists; OpenSqlite also calls this before replacing
        /// it.
        /// </summary>
        public void Dispose()
        {
            if (_storage != null)
            {
                _storage.Close();
            }
        }

        /// <summary>
        /// Opens or creates a SQLite file and makes sure every help table exists; the create flag
        /// is passed on to storage.Open.
        /// </summary>
        public bool OpenSqlite(string filepath, bool create)
        {
            if (_storage != null)
            {
                // Closes any earlier backend before the field is overwritten, so the old
                // connection is not left open.
                Dispose();
            }

            _storage = new SqliteStorage(filepath);
            // _storage is assigned before Open runs, so it stays set even when this returns false.
            return InitializeStorage(_storage, create);
        }

        public bool OpenMySQL(string server, string database, string user, string password)
        {
            return false;
        }

        /// <summary>
        /// Creates missing tables only; a table that already exists keeps its old columns, which is
        /// why the row readers check ContainsKey for some of them.
        /// </summary>
        private bool InitializeStorage(IStorage storage, bool create)
        {
            if (storage.Open(create))
            {
                // Formula schema; ParameterDescriptions holds the text produced by
                // ObjectHelper.SerializeObjectUTF8 in WriteFunction.
                SqlColumnDictionary columns = new SqlColumnDictionary();
                columns.Add(new SqlColumn("ID", true));
                columns.Add(new SqlColumn("FunctionName", typeof(string)));
                columns.Add(new SqlColumn("GroupName", typeof(string)));
                columns.Add(new SqlColumn("ParameterDescriptions", typeof(string)));
                columns.Add(new SqlColumn("Syntax", typeof(string)));
                columns.Add(new SqlColumn("CodeExample", typeof(string)));
                columns.Add(new SqlColumn("Keywords", typeof(string)));
                columns.Add(new SqlColumn("ApplicationName", typeof(string)));
                columns.Add(new SqlColumn("Source", typeof(string)));

                // One table per language code; with codes en and de this checks FormulaHelp_en and
                // FormulaHelp_de and creates whichever is absent.
                foreach (string id in LanguageManager.Instance.CountryCodes)
                {
                    string tableName = FormulaHelpDb + "_" + id;
                    if (!storage.TableExists(tableName))
                    {
                        storage.CreateTable(tableName, columns);
                    }
                }

                // Scalar schema, which adds ScalarId and Description; the column dictionary is
                // rebuilt, not reused, so the formula columns do not carry over.
                columns = new SqlColumnDictionary();
                columns.Add(new SqlColumn("ID", true));
                columns.Add("Name", typeof(string));
                columns.Add("ScalarId", typeof(string));
                columns.Add("GroupName", typeof(string));
                columns.Add("ApplicationName", typeof(string));
                columns.Add("Description", typeof(string));
                columns.Add("Keywords", typeof(string));
                columns.Add("Source", typeof(string));

                foreach (string id in LanguageManager.Instance.CountryCodes)
                {
                    string tableName = ScalarHelpDb + "_" + id;
                    if (!storage.TableExists(tableName))
                    {
                        storage.CreateTable(tableName, columns);
                    }
                }

                // Older quick tip tables may lack a GroupName column, so GetQuickTip leaves
                // Group unset for rows from those tables.
                columns = new SqlColumnDictionary();
                columns.Add(new SqlColumn("ID", true));
                columns.Add("Name", typeof(string));
                columns.Add("GroupName", typeof(string));
                columns.Add("ApplicationName", typeof(string));
                columns.Add("Description", typeof(string));
                columns.Add("Keywords", typeof(string));
                columns.Add("Source", typeof(string));

                foreach (string id in LanguageManager.Instance.CountryCodes)
                {
                    string tableName = QuickTipHelpDb + "_" + id;
                    if (!storage.TableExists(tableName))
                    {
                        storage.CreateTable(tableName, columns);
                    }
                }

                // Reached only when Open succeeded, after all three table loops have run.
                return true;
            }

            // Open failed, so no table was checked or created.
            return false;
        }

        /// <summary>
        /// Builds groups for one language: rows are bucketed by GroupName, and within a group, rows
        /// are bucketed into a container per function name.
        /// </summary>
        public List<FunctionGroup> ReadAllFunctionGroups(string language)
        {
            Dictionary<string, FunctionGroup> functionGroupDict = new Dictionary<string, FunctionGroup>();
            string tableName = FormulaHelpDb + "_" + language;

            // A missing table yields an empty list, not an error.
            if (_storage.TableExists(tableName))
            {
                IStorageRowSpan rowSpan = _storage.Read(tableName);

                foreach (IStorageRow row in rowSpan.Rows)
                {
                    string groupName = row.Data["GroupName"].StringValue;
                    // Rows with a null or empty GroupName are left out of every group.
                    if (!string.IsNullOrEmpty(groupName))
                    {
                        string functionName = row.Data["FunctionName"].StringValue;
                        FunctionDescription functionDesc = GetFunction(row, language);
                        FunctionGroup group = null;

                        // The first row of a group creates both the group and its first container
                        // in one step.
                        if (!functionGroupDict.ContainsKey(groupName))
                        {
                            group = new FunctionGroup();
                            group.GroupName = groupName;
                            FunctionLanguageContainer functionContainer = new FunctionLanguageContainer();
                            functionContainer.Functions.Add(functionDesc);
                            group.Functions.Add(functionContainer);
                            functionGroupDict.Add(groupName, group);
                        }
                        else
                        {
                            group = functionGroupDict[groupName];
                            // Looks up the container by its Name against this row's FunctionName;
                            // no match starts a new container in the same group.
                            FunctionLanguageContainer functionContainer = group.Functions.Find(item => item.Name.Equals(functionName));

                            if (functionContainer != null)
                            {
                                functionContainer.Functions.Add(functionDesc);
                            }
                            else
                            {
                                functionContainer = new FunctionLanguageContainer();
                                functionContainer.Functions.Add(functionDesc);
                                group.Functions.Add(functionContainer);
                            }
                        }
                    }
                }
            }

            return functionGroupDict.Values.ToList();
        }

        /// <summary>
        /// Unlike the formula version, this reads every language table, so rows from different
        /// languages with the same GroupName land in one group. Within that group, rows with the
        /// same Name land in one container, giving that container one description per language.
        /// </summary>
        public List<ScalarGroup> ReadAllScalarGroups()
        {
            Dictionary<string, ScalarGroup> scalarGroupDict = new Dictionary<string, ScalarGroup>();

            foreach (string language in LanguageManager.Instance.CountryCodes)
            {
                string tableName = ScalarHelpDb + "_" + language;

                if (_storage.TableExists(tableName))
                {
                    IStorageRowSpan rowSpan = _storage.Read(tableName);

                    foreach (IStorageRow row in rowSpan.Rows)
                    {
                        // A null GroupName becomes the empty string, so ungrouped scalars collect
                        // in one group named "" and are not dropped.
                        string groupName = row.Data["GroupName"].StringValue ?? string.Empty;
                        string scalarName = row.Data["Name"].StringValue;
                        ScalarfunctionDescription scalarFunDesc = GetScalarFunction(row, language);
                        ScalarGroup group = null;

                        if (!scalarGroupDict.ContainsKey(groupName))
                        {
                            group = new ScalarGroup();
                            group.GroupName = groupName;
                            ScalarfunctionLanguageContainer scalarFunctContainer = new ScalarfunctionLanguageContainer();
                            scalarFunctContainer.ScalarFunctions.Add(scalarFunDesc);
                            group.ScalarFunctions.Add(scalarFunctContainer);
                            scalarGroupDict.Add(groupName, group);
                        }
                        else
                        {
                            group = scalarGroupDict[groupName];
                            // Same container lookup as for formulas, matching the container Name
                            // against this row's Name.
                            ScalarfunctionLanguageContainer scalarFunctContainer = group.ScalarFunctions.Find(item => item.Name.Equals(scalarName));
                            if (scalarFunctContainer != null)
                            {
                                scalarFunctContainer.ScalarFunctions.Add(scalarFunDesc);
                            }
                            else
                            {
                                scalarFunctContainer = new ScalarfunctionLanguageContainer();
                                scalarFunctContainer.ScalarFunctions.Add(scalarFunDesc);
                                group.ScalarFunctions.Add(scalarFunctContainer);
                            }
                        }

                        // Links each description back to the group that now holds it, whether that
                        // group was new or already present.
                        if (scalarFunDesc != null)
                        {
                            scalarFunDesc.ScalarGroup = group;
                        }
                    }
                }
            }

            return scalarGroupDict.Values.ToList();
        }

        /// <summary>
        /// Reads every language table and keys containers by Name only, with no grouping. A tip
        /// named X in both the en and de tables ends up as one container holding two descriptions.
        /// </summary>
        public List<QuickTipLanguageContainer> ReadAllQuickTips()
        {
            Dictionary<string, QuickTipLanguageContainer> quickTipLanguageDict = new Dictionary<string, QuickTipLanguageContainer>();

            foreach (string language in LanguageManager.Instance.CountryCodes)
            {
                string tableName = QuickTipHelpDb + "_" + language;

                if (_storage.TableExists(tableName))
                {
                    IStorageRowSpan rowSpan = _storage.Read(tableName);

                    // Rows are visited table by table in CountryCodes order, so within a
                    // container, descriptions follow that language order.
                    foreach (IStorageRow row in rowSpan.Rows)
                    {
                        string quickTipName = row.Data["Name"].StringValue;
                        QuickTipDescription quickTipDesc = GetQuickTip(row, language);
                        QuickTipLanguageContainer quickTipLanguageContainer = null;

                        if (!quickTipLanguageDict.ContainsKey(quickTipName))
                        {
                            quickTipLanguageContainer = new QuickTipLanguageContainer();
                            quickTipLanguageContainer.QuickTips.Add(quickTipDesc);
                            quickTipLanguageDict.Add(quickTipName, quickTipLanguageContainer);
                        }
                        else
                        {
                            quickTipLanguageContainer = quickTipLanguageDict[quickTipName];
                            quickTipLanguageContainer.QuickTips.Add(quickTipDesc);
                        }
                    }
                }
            }

            return quickTipLanguageDict.Values.ToList();
        }

        /// <summary>
        /// Flat list of every formula row for one language; a missing table gives an empty list.
        /// </summary>
        public List<FunctionDescription> ReadAllFunctions(string language)
        {
            string tableName = FormulaHelpDb + "_" + language;
            if (_storage.TableExists(tableName))
            {
                IStorageRowSpan rowSpan = _storage.Read(tableName);
                return GetFunctions(rowSpan, language);
            }

            return new List<FunctionDescription>();
        }

        /// <summary>
        /// Same as ReadAllFunctions, for the scalar table of the given language.
        /// </summary>
        public List<ScalarfunctionDescription> ReadAllScalarFunctions(string language)
        {
            string tableName = ScalarHelpDb + "_" + language;
            if (_storage.TableExists(tableName))
            {
                IStorageRowSpan rowSpan = _storage.Read(tableName);
                return GetScalarFunctions(rowSpan, language);
            }

            return new List<ScalarfunctionDescription>();
        }

        /// <summary>
        /// Same as ReadAllFunctions, for the quick tip table of the given language.
        /// </summary>
        public List<QuickTipDescription> ReadAllQuickTips(string language)
        {
            string tableName = QuickTipHelpDb + "_" + language;
            if (_storage.TableExists(tableName))
            {
                IStorageRowSpan rowSpan = _storage.Read(tableName);
                return GetQuickTips(rowSpan, language);
            }

            return new List<QuickTipDescription>();
        }

        /// <summary>
        /// Reads only rows whose FunctionName equals name and returns the first one, or null when
        /// there is no match or no table.
        /// </summary>
        public FunctionDescription ReadFunction(string name, string language)
        {
            string tableName = FormulaHelpDb + "_" + language;
            if (_storage.TableExists(tableName))
            {
                IStorageRowSpan rowSpan = _storage.Read(tableName, "FunctionName", name);
                List<FunctionDescription> helps = GetFunctions(rowSpan, language);
                return helps.Count > 0 ? helps[0] : null;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as ReadFunction, matching on the Name column of the scalar table.
        /// </summary>
        public ScalarfunctionDescription ReadScalarFunction(string name, string language)
        {
            string tableName = ScalarHelpDb + "_" + language;
            if (_storage.TableExists(tableName))
            {
                IStorageRowSpan rowSpan = _storage.Read(tableName, "Name", name);
                List<ScalarfunctionDescription> helps = GetScalarFunctions(rowSpan, language);
                return helps.Count > 0 ? helps[0] : null;
            }

            return null;
        }

        /// <summary>
        /// Converts each row through GetFunction; a null span gives an empty list, so callers never
        /// receive null.
        /// </summary>
        private List<FunctionDescription> GetFunctions(IStorageRowSpan rowSpan, string language)
        {
            if (rowSpan != null)
            {
                List<FunctionDescription> foundDescriptions = new List<FunctionDescription>();

                foreach (IStorageRow row in rowSpan.Rows)
                {
                    FunctionDescription functionDescription = GetFunction(row, language);
                    foundDescriptions.Add(functionDescription);
                }

                return foundDescriptions;
            }

            return new List<FunctionDescription>();
        }

        /// <summary>
        /// Same conversion as GetFunctions, through GetScalarFunction.
        /// </summary>
        private List<ScalarfunctionDescription> GetScalarFunctions(IStorageRowSpan rowSpan, string language)
        {
            if (rowSpan != null)
            {
                List<ScalarfunctionDescription> foundDescriptions = new List<ScalarfunctionDescription>();

                foreach (IStorageRow row in rowSpan.Rows)
                {
                    ScalarfunctionDescription scalarfunctionDescription = GetScalarFunction(row, language);
                    foundDescriptions.Add(scalarfunctionDescription);
                }

                return foundDescriptions;
            }

            return new List<ScalarfunctionDescription>();
        }

        /// <summary>
        /// Same conversion as GetFunctions, through GetQuickTip.
        /// </summary>
        private List<QuickTipDescription> GetQuickTips(IStorageRowSpan rowSpan, string language)
        {
            if (rowSpan != null)
            {
                List<QuickTipDescription> quickTipDescriptions = new List<QuickTipDescription>();

                foreach (IStorageRow row in rowSpan.Rows)
                {
                    QuickTipDescription quickTipDescription = GetQuickTip(row, language);
                    quickTipDescriptions.Add(quickTipDescription);
                }

                return quickTipDescriptions;
            }

            return new List<QuickTipDescription>();
        }

        /// <summary>
        /// ApplicationName and Source are read only if the row has them, since older tables may
        /// lack them; the other columns are indexed directly and must exist.
        /// </summary>
        private FunctionDescription GetFunction(IStorageRow row, string language)
        {
            FunctionDescription functionDesc = new FunctionDescription();
            functionDesc.Name = row.Data["FunctionName"].StringValue;

            if (row.Data.ContainsKey("ApplicationName"))
            {
                functionDesc.ApplicationName = row.Data["ApplicationName"].StringValue;
            }

            if (row.Data.ContainsKey("Source"))
            {
                functionDesc.Source = row.Data["Source"].StringValue;
            }

            // Language comes from the caller, since the row has no language column and the code
            // only appears in the table name.
            functionDesc.Language = language;
            functionDesc.Group = row.Data["GroupName"].StringValue;
            functionDesc.Syntax = row.Data["Syntax"].StringValue;
            functionDesc.CodeExample = row.Data["CodeExample"].StringValue;
            string paramsDescStr = row.Data["ParameterDescriptions"].StringValue;
            // The stored text is the output of SerializeObjectUTF8 in WriteFunction, so the two
            // methods must keep the same format.
            functionDesc.ParameterDescriptions = ObjectHelper.TryDeserializeObject<ParameterDescriptions>(paramsDescStr);
            functionDesc.Keywords = row.Data["Keywords"].StringValue;

            return functionDesc;
        }

        /// <summary>
        /// ScalarId, ApplicationName and Source are optional here; Name, GroupName, Description and
        /// Keywords are indexed directly.
        /// </summary>
        private ScalarfunctionDescription GetScalarFunction(IStorageRow row, string language)
        {
            ScalarfunctionDescription scalarfunctionDesc = new ScalarfunctionDescription();
            scalarfunctionDesc.Name = row.Data["Name"].StringValue;

            if (row.Data.ContainsKey("ScalarId"))
            {
                scalarfunctionDesc.ScalarId = row.Data["ScalarId"].StringValue;
            }

            if (row.Data.ContainsKey("ApplicationName"))
            {
                scalarfunctionDesc.ApplicationName = row.Data["ApplicationName"].StringValue;
            }

            if (row.Data.ContainsKey("Source"))
            {
                scalarfunctionDesc.Source = row.Data["Source"].StringValue;
            }

            scalarfunctionDesc.Language = language;
            scalarfunctionDesc.Group = row.Data["GroupName"].StringValue;
            scalarfunctionDesc.Description = row.Data["Description"].StringValue;
            scalarfunctionDesc.Keywords = row.Data["Keywords"].StringValue;

            return scalarfunctionDesc;
        }

        /// <summary>
        /// GroupName, ApplicationName and Source are optional; Name, Description and Keywords are
        /// indexed directly.
        /// </summary>
        private QuickTipDescription GetQuickTip(IStorageRow row, string language)
        {
            QuickTipDescription quickTipDesc = new QuickTipDescription();
            quickTipDesc.Name = row.Data["Name"].StringValue;

            if (row.Data.ContainsKey("GroupName"))
            {
                quickTipDesc.Group = row.Data["GroupName"].StringValue;
            }

            if (row.Data.ContainsKey("ApplicationName"))
            {
                quickTipDesc.ApplicationName = row.Data["ApplicationName"].StringValue;
            }

            if (row.Data.ContainsKey("Source"))
            {
                quickTipDesc.Source = row.Data["Source"].StringValue;
            }

            quickTipDesc.Language = language;
            quickTipDesc.Description = row.Data["Description"].StringValue;
            quickTipDesc.Keywords = row.Data["Keywords"].StringValue;

            return quickTipDesc;
        }

        //Write help data to database
        public void WriteFunction(FunctionDescription desc)
        {
            // The name is both a stored value and the lookup key that WriteOrUpdate matches
            // against the FunctionName column.
            string key = desc.Name;

            SqlDataDictionary values = new SqlDataDictionary();
            values["FunctionName"] = new StorageDataType(desc.Name);
            values["ApplicationName"] = new StorageDataType(desc.ApplicationName);
            values["GroupName"] = new StorageDataType(desc.Group);
            values["Source"] = new StorageDataType(desc.Source);
            // Turns the parameter descriptions into text for a single column; GetFunction reverses
            // this with TryDeserializeObject.
            string paramsDescStr = ObjectHelper.SerializeObjectUTF8(desc.ParameterDescriptions);
            values["ParameterDescriptions"] = new StorageDataType(paramsDescStr);
            values["Syntax"] = new StorageDataType(desc.Syntax);
            values["CodeExample"] = new StorageDataType(desc.CodeExample);
            values["Keywords"] = new StorageDataType(desc.Keywords);

            // The table comes from desc.Language, so the description must carry a language code;
            // ID is never set here.
            _storage.WriteOrUpdate(FormulaHelpDb + "_" + desc.Language, "FunctionName", key, values);
        }

        /// <summary>
        /// Same mapping as WriteFunction for the scalar columns, keyed on Name and including
        /// ScalarId.
        /// </summary>
        public void WriteScalarFunction(ScalarfunctionDescription desc)
        {
            string key = desc.Name;

            SqlDataDictionary values = new SqlDataDictionary();
            values["Name"] = new StorageDataType(desc.Name);
            values["ScalarId"] = new StorageDataType(desc.ScalarId);
            values["ApplicationName"] = new StorageDataType(desc.ApplicationName);
            values["GroupName"] = new StorageDataType(desc.Group);
            values["Source"] = new StorageDataType(desc.Source);
            values["Description"] = new StorageDataType(desc.Description);
            values["Keywords"] = new StorageDataType(desc.Keywords);

            // Writes to the ScalarHelp table of desc.Language, matching existing rows on Name.
            _storage.WriteOrUpdate(ScalarHelpDb + "_" + desc.Language, "Name", key, values);
        }

        /// <summary>
        /// Same mapping for quick tips, keyed on Name; GroupName is always written, even though
        /// older tables read through GetQuickTip may lack that column.
        /// </summary>
        public void WriteQuickTip(QuickTipDescription desc)
        {
            string key = desc.Name;

            SqlDataDictionary values = new SqlDataDictionary();
            values["Name"] = new StorageDataType(desc.Name);
            values["GroupName"] = new StorageDataType(desc.Group);
            values["ApplicationName"] = new StorageDataType(desc.ApplicationName);
            values["Source"] = new StorageDataType(desc.Source);
            values["Description"] = new StorageDataType(desc.Description);
            values["Keywords"] = new StorageDataType(desc.Keywords);

            // Writes to the QuickTipHelp table of desc.Language, matching existing rows on Name.
            _storage.WriteOrUpdate(QuickTipHelpDb + "_" + desc.Language, "Name", key, values);
        }

        /// <summary>
        /// Passes through to the backend; each call should be paired with EndBulkWrite, as the Save
        /// methods do.
        /// </summary>
        public void BeginBulkWrite()
        {
            _storage.BeginBulkWrite();
        }

        public void EndBulkWrite()
        {
            _storage.EndBulkWrite();
        }

        /// <summary>
        /// Writes a batch inside one bulk-write bracket. An exception from one entry is caught and
        /// ignored, so the remaining entries are still written and EndBulkWrite is still reached.
        /// </summary>
        public void SaveFunctions(List<FunctionDescription> functions)
        {
            BeginBulkWrite();
            foreach (FunctionDescription function in functions)
            {
                try
                {
                    WriteFunction(function);
                }
                catch (Exception)
                {
                }
            }

            EndBulkWrite();
        }

        /// <summary>
        /// Same bulk pattern as SaveFunctions, using WriteScalarFunction for each entry.
        /// </summary>
        public void SaveScalarFunctions(List<ScalarfunctionDescription> functions)
        {
            BeginBulkWrite();
            foreach (ScalarfunctionDescription function in functions)
            {
                try
                {
                    WriteScalarFunction(function);
                }
                catch (Exception)
                {
                }
            }

            EndBulkWrite();
        }

        /// <summary>
        /// Same bulk pattern as SaveFunctions, using WriteQuickTip for each entry.
        /// </summary>
        public void SaveQuickTips(List<QuickTipDescription> functions)
        {
            BeginBulkWrite();
            foreach (QuickTipDescription function in functions)
            {
                try
                {
                    WriteQuickTip(function);
                }
                catch (Exception)
                {
                }
            }

            EndBulkWrite();
        }

        /// <summary>
        /// Removes each entry by name from the table of its own language, one storage call per
        /// entry, outside any bulk-write bracket.
        /// </summary>
        public void RemoveFunctions(IList<FunctionDescription> functions)
        {
            foreach (FunctionDescription function in functions)
            {
                _storage.Remove(FormulaHelpDb + "_" + function.Language, "FunctionName", function.Name);
            }
        }

        /// <summary>
        /// Same removal as RemoveFunctions, matching on the Name column of each entry's scalar
        /// table.
        /// </summary>
        public void RemoveScalarFunctions(IList<ScalarfunctionDescription> functions)
        {
            foreach (ScalarfunctionDescription function in functions)
            {
                _storage.Remove(ScalarHelpDb + "_" + function.Language, "Name", function.Name);
            }
        }

        /// <summary>
        /// Same removal as RemoveFunctions, matching on the Name column of each entry's quick tip
        /// table.
        /// </summary>
        public void RemoveQuickTips(IList<QuickTipDescription> functions)
        {
            foreach (QuickTipDescription function in functions)
            {
                _storage.Remove(QuickTipHelpDb + "_" + function.Language, "Name", function.Name);
            }
        }
    }
}
