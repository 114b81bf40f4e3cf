/*
 * Stores localized strings in a DataTable. Column 0 is a read-only, unique string key and the
 * primary key, column 1 holds invariant-culture text, and each further column holds one culture
 * and is named by CultureInfo.Name. Callers read and write single cells by key and culture, add or
 * remove culture columns, and merge or replace contents from another table. SyncDataColumns adds
 * any missing string columns before rows are copied. Most methods hand exceptions to
 * TExceptionPolicy.HandleException under one policy name and then return null, an empty array or
 * nothing, so what a caller sees on failure depends on that policy.
 */
using System;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Collections.Generic;

using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsResourceHandling {
    [Serializable]
    public class TResourceDataTable : DataTable,ISerializable 
    {

        /// <summary>
        /// Adds a string column for every column name of AITable that this table lacks. Existing
        /// columns keep their type, and columns only this table has are kept. It runs before
        /// ImportRow so that imported values find matching columns, because ImportRow copies values
        /// by column name.
        /// </summary>
        private void SyncDataColumns(DataTable AITable)
        {
            foreach (DataColumn l_Column in AITable.Columns)
            {
                if (!Columns.Contains(l_Column.ColumnName))
                {
                    Columns.Add(l_Column.ColumnName, typeof(string));
                }
            }
        }

        private string GetColumnNameFromCulture(CultureInfo AICulture)
        {
            // Cultures are compared by LCID. The invariant culture maps to the fixed invariant
            // column name, and any other culture maps to its Name, so de-DE gives the column
            // "de-DE".
            if (AICulture.LCID == CultureInfo.InvariantCulture.LCID) return TResourceDataTableRES.Value_InvariantColumnName;
            else return AICulture.Name;
        }

        /// <summary>
        /// Make sure that setting a new value does not destroy the datatable and later causes problems!
        /// </summary>
        /// <param name="AIValue">A value that should be cleaned</param>
        /// <returns>Clean value</returns>
        private string CleanValue(string AIValue)
        {
            // Null becomes an empty string, so a cell written through AddRowValueForCulture never
            // ends up as DBNull.
            if (string.IsNullOrEmpty(AIValue)) return string.Empty;

            // Only the exact Environment.NewLine sequence is replaced. Where that is CR LF, a lone
            // line feed stays in the value.
            return AIValue.Replace(Environment.NewLine, TResourceDataTableRES.Value_NewLine);
        }


        #region Constructors
        /// <summary>
        /// Sets up the layout that the copy constructor and the culture methods rely on: key at
        /// index 0 and invariant text at index 1.
        /// </summary>
        public TResourceDataTable() { 
            // create columns and setup PK
            DataColumn l_ColKey = new DataColumn(TResourceDataTableRES.Value_KeyColumnName);
            l_ColKey.DataType = typeof(String);
            l_ColKey.AutoIncrement = false;
            // A read-only key cannot be changed once a row exists, so a row's key can only be set
            // by adding or importing the row.
            l_ColKey.ReadOnly = true;
            l_ColKey.Unique = true;
            Columns.Add(l_ColKey);
            // Rows.Contains and Rows.Find by key need a primary key; DataRowCollection throws for
            // them on a table without one.
            PrimaryKey = new DataColumn[] { l_ColKey };
            Columns.Add(TResourceDataTableRES.Value_InvariantColumnName, typeof(String));
        
        }

        /// <summary>
        /// Runs the default constructor first, so the key and invariant columns already exist. The
        /// source must have at least two columns, named exactly like those two, before its culture
        /// columns and rows are copied.
        /// </summary>
        public TResourceDataTable(DataTable AITable) : this()
        {

            if (AITable == null)
            {
                throw new ArgumentNullException("AITable");
            }

            if (AITable.Columns.Count < 2)
            {
                throw new ArgumentException("AITable");
            }

            if (AITable.Columns[0].ColumnName != TResourceDataTableRES.Value_KeyColumnName)
            {
                throw new ArgumentException("AITable.Column0");
            }

            if (AITable.Columns[1].ColumnName != TResourceDataTableRES.Value_InvariantColumnName)
            {
                throw new ArgumentException("AITable.Column1");
            }

            // sync columns
            SyncDataColumns(AITable);

            // copy items
            foreach (DataRow l_Row in AITable.Rows)
            {
                ImportRow(l_Row);
            }
        }

        /// <summary>
        /// Deserialization path: DataTable rebuilds the schema and rows from the serialized data,
        /// and the default layout setup is not run.
        /// </summary>
        public TResourceDataTable(
			SerializationInfo info,
			StreamingContext context) : base(info,context)
        {   
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null when the culture has no column or the key has no row, an empty string when
        /// the cell is DBNull, and otherwise the stored text.
        /// </summary>
        public string GetRowValueForCulture(string AIKey,CultureInfo AICulture)
        {
            if (String.IsNullOrEmpty(AIKey))
            {
                throw new ArgumentNullException("AIKey");
            }

            if (AICulture == null)
            {
                throw new ArgumentNullException("AICulture");
            }

            try
            {
                string l_sCultColName = GetColumnNameFromCulture(AICulture);

                // A missing column is reported as null rather than as an error, so callers can
                // fall back to another culture.
                if (!Columns.Contains(l_sCultColName)) return null;

                // try to find key
                if (!Rows.Contains(AIKey)) return null;

                DataRow l_Row = Rows.Find(AIKey);
                if (l_Row == null)
                {
                    return null;
                }

                // Cells are DBNull when a row was added before its culture column existed, or when
                // another culture was written to the row first.
                if (l_Row[l_sCultColName] == DBNull.Value)
                {
                    return string.Empty;
                }
                else
                {
                    // The cast holds because every culture column is added as a string column.
                    return (string)l_Row[l_sCultColName];
                }
            }

            catch (Exception exc)
            {
                // If the policy does not rethrow, control reaches the null return below.
                TExceptionPolicy.HandleException(exc, TResourceDataTableRES.Exception_PolicyName);
            }
            return null;
        }

        /// <summary>
        /// Creates the culture column and the row when they are missing, then overwrites the cell.
        /// For key "Title", value "Hello" and fr-FR on a table without fr-FR, it adds column
        /// "fr-FR", adds row "Title" with its other cells DBNull, and sets the fr-FR cell to
        /// "Hello".
        /// </summary>
        public void AddRowValueForCulture(string AIKey,string AIValue,CultureInfo AICulture)
        {
            if (String.IsNullOrEmpty(AIKey))
            {
                throw new ArgumentNullException("AIKey");
            }

            if (AICulture == null)
            {
                throw new ArgumentNullException("AICulture");
            }

            try
            {
                // cleanup value
                AIValue = CleanValue(AIValue);

                string l_sCultColName = GetColumnNameFromCulture(AICulture);

                // create new column if it not exists
                if (!Columns.Contains(l_sCultColName))
                {
                    Columns.Add(l_sCultColName,typeof(String));
                }

                // create new row if not exists
                if (!Rows.Contains(AIKey))
                {
                    // With a single value, Rows.Add fills only the first column, the key; every
                    // other cell starts as DBNull.
                    Rows.Add(AIKey);
                }

                DataRow l_Row = Rows.Find(AIKey);
                if (l_Row == null)
                {
                    return;
                }

                l_Row[l_sCultColName] = AIValue;
            }

            catch (Exception exc)
            {
                TExceptionPolicy.HandleException(exc, TResourceDataTableRES.Exception_PolicyName);
            }
        }

        /// <summary>
        /// Fills gaps from another table. Only rows whose key already exists here are touched, and
        /// only their DBNull cells in columns from index 2 on are filled. Rows with new keys are
        /// not added, and invariant text is never merged. Missing columns are added first so that
        /// every name in AITable can be indexed here.
        /// </summary>
        public void MergeResourceDataTable(TResourceDataTable AITable)
        {

            if (AITable == null)
            {
                throw new ArgumentNullException("AITable");
            }
            try
            {
                SyncDataColumns(AITable);

                foreach (DataRow l_Row in AITable.Rows)
                {
                    // check if row with primary key exists
                    if (Rows.Contains(l_Row[0]))
                    {
                        DataRow l_Find = Rows.Find(l_Row[0]);
                        if (l_Find != null)
                        {
                            // Starting at 2 skips the key and the invariant column.
                            for (int i = 2; i < AITable.Columns.Count; i++)
                            {
                                DataColumn l_Col = AITable.Columns[i];
                                // Empty strings are not DBNull, so cells written as "" keep their
                                // value.
                                if (l_Find[l_Col.ColumnName] == DBNull.Value )
                                {
                                    l_Find[l_Col.ColumnName] = l_Row[l_Col.ColumnName];
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TExceptionPolicy.HandleException(exc, TResourceDataTableRES.Exception_PolicyName);
            }
        }

        /// <summary>
        /// Replaces this table's contents with AITable's, keeping the key and invariant columns of
        /// this table's own layout.
        /// </summary>
        public void ClearAndImportDataTable(TResourceDataTable AITable)
        {

            if (AITable == null)
            {
                throw new ArgumentNullException("AITable");
            }

            try
            {
                // Clear drops rows only. Columns from index 2 on are then removed back to front,
                // so each RemoveAt index still points at an existing column.
                Clear();

                // Only Key and Invariant Culture allowed, remove all columns from index 2 on
                for (int i = Columns.Count - 1; i >= 2; i--)
                {
                    Columns.RemoveAt(i);
                }

                SyncDataColumns(AITable);

                // copy items
                foreach (DataRow l_Row in AITable.Rows)
                {
                    ImportRow(l_Row);
                }
            }
            catch (Exception exc)
            {
                TExceptionPolicy.HandleException(exc, TResourceDataTableRES.Exception_PolicyName);
            }
        }
      
        /// <summary>
        /// Optionally lists the invariant culture first, then a CultureInfo for each column from
        /// index 2 on, in column order. A column name that is not a valid culture name makes the
        /// constructor throw; that error goes to the policy and the loop moves on to the next
        /// column.
        /// </summary>
        public CultureInfo[] GetDefinedCultureColumns(bool AIIncludeInvariant)
        {
            try
            {
                List<CultureInfo> l_List = new List<CultureInfo>();

                if (AIIncludeInvariant)
                {
                    // ok include invariant culture in list
                    l_List.Add(CultureInfo.InvariantCulture);
                    
                }
                for (int i = 2; i < Columns.Count; i++)
                {
                    try
                    {
                        CultureInfo l_CultureItem = new CultureInfo(Columns[i].ColumnName);
                        if (l_CultureItem == null)
                        {
                            continue;
                        }
                        l_List.Add(l_CultureItem);
                    }
                    catch (Exception exc)
                    {
                        TExceptionPolicy.HandleException(exc, TResourceDataTableRES.Exception_PolicyName);
                    }
                }
                return l_List.ToArray();
            }
            catch (Exception exc)
            {
                TExceptionPolicy.HandleException(exc, TResourceDataTableRES.Exception_PolicyName);
            }
            // Reached only when the outer catch handled an exception without rethrowing.
            return new CultureInfo[0];
        }

        /// <summary>
        /// Does nothing when the column already exists. The invariant culture maps to the invariant
        /// column, which always exists after construction.
        /// </summary>
        public void AddCultureColumn(CultureInfo AICultureInfo)
        {

            if (AICultureInfo == null)
            {
                throw new ArgumentNullException("AICultureInfo");
            }

            string l_ColName = GetColumnNameFromCulture(AICultureInfo);

            if (Columns.Contains(l_ColName))
            {
                return;
            }

            Columns.Add(l_ColName, typeof(String));
        }

        /// <summary>
        /// Unlike the methods above, these argument errors are thrown to the caller directly, not
        /// passed to the exception policy.
        /// </summary>
        public void RemoveCultureColumn(CultureInfo AICultureInfo)
        {

            if (AICultureInfo == null)
            {
                throw new ArgumentNullException("AICultureInfo");
            }

            // The invariant column is part of the fixed layout that the copy constructor and
            // ClearAndImportDataTable rely on, so it cannot be removed.
            if (AICultureInfo.LCID == CultureInfo.InvariantCulture.LCID)
            {
                throw new ArgumentException(TResourceDataTableRES.Exception_TryRemoveInvariantCulture);
            }

            string l_ColName = GetColumnNameFromCulture(AICultureInfo);

            if (!Columns.Contains(l_ColName))
            {
                throw new ArgumentException(string.Format(TResourceDataTableRES.Exception_CultureNotExist,l_ColName));
            }

            Columns.Remove(l_ColName);
        }

        #endregion
        
        #region Base Overrides
        public override bool Equals(Object obj) 
        { 
            TResourceDataTable l_Check = obj as TResourceDataTable; 
            if (l_Check == null)
            {
                return false;
            }

            return Equals(l_Check);
        }

        /// <summary>
        /// Tables are equal when they have the same column count, every column name here also
        /// exists there, they have the same row count, and row i matches row i cell by cell. Row
        /// order therefore matters, and DBNull cells are equal to each other.
        /// </summary>
        public bool Equals(TResourceDataTable AIObj) 
        {
            if (AIObj == null) return false;

            // check #of array rows
            if (Columns.Count != AIObj.Columns.Count) return false;
            foreach (DataColumn l_Column in Columns)
            {
                if (!AIObj.Columns.Contains(l_Column.ColumnName))
                {
                    return false;
                }
            }

            if (Rows.Count != AIObj.Rows.Count) return false;

            for (int i = 0; i < this.Rows.Count; i++)
            {
                DataRow l_OurObj = this.Rows[i];
                DataRow l_OtherObj = AIObj.Rows[i];

                foreach (DataColumn l_Column in Columns )
                {
                    // This table's column object indexes its own row, and the other row is indexed
                    // by name, because the two tables hold different DataColumn instances.
                    if (!l_OurObj[l_Column].Equals(l_OtherObj[l_Column.ColumnName]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// For 3 columns and 10 rows this gives 3 ^ (10 &lt;&lt; 8) = 3 ^ 2560 = 2563. Tables that
        /// are equal share both counts, so they share the hash.
        /// </summary>
        public override int GetHashCode() 
        { 
            return Columns.Count ^ (Rows.Count << 8); 
        }

        #endregion


        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }

}
