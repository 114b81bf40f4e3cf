using System;
using System.Linq;
using System.Data;

namespace nsBELLATIA.nsFramework.ns20.nsData {
    /// <summary>
    /// Data Table serializer. Allows importing and exporting of <see cref="DataTable"/>
    /// as csv.
    /// </summary>
    public class TDataTableSerializer {
        #region private Help methods

        #region Export

        /// <summary>
        /// Writes the column names in the table's column order. WriteRows uses the same order, so
        /// header and values stay aligned on import.
        /// </summary>
        private void WriteHeader(DataTable AITable, TCSVWriter AIWriter) {
            foreach (DataColumn Column in AITable.Columns) {
                AIWriter.WriteValue(Column.ColumnName);
            }
            AIWriter.WriteLineEnd();
        }

        private void WriteRows(DataTable AITable, TCSVWriter AIWriter) {
            foreach (DataRow Row in AITable.Rows) {
                foreach (DataColumn Column in AITable.Columns) {
                    // Every value is written as text. DBNull and null become empty strings, so
                    // after a round trip they come back as empty strings, not DBNull.
                    AIWriter.WriteValue(Convert.ToString(Row[Column]));
                }
                AIWriter.WriteLineEnd();
            }
        }

        #endregion

        #region Import

        /// <summary>
        /// Reads the values of the line the reader is positioned on, without advancing it first.
        /// Each value becomes a string-typed column. An empty header gives a table with no columns.
        /// </summary>
        private DataTable CreateTableFromCSVHeader(TCSVReader AIReader) {
            DataTable Result = new DataTable("ImportTable");
            while (AIReader.HasNextValue()) {
                string ColumnName = AIReader.ReadNextValue();
                // A repeated name would make Columns.Add throw anyway. Checking first gives the
                // documented InvalidOperationException with the column name in the message.
                if (Result.Columns.Contains(ColumnName)) {
                    throw new InvalidOperationException(string.Format(TDataTableSerializerRES.Exception_DuplicateColumn , ColumnName ));
                }
                Result.Columns.Add(ColumnName);
            }
            return Result;
        }

        /// <summary>
        /// Each further line becomes one row, with values assigned by position. A line with more
        /// values than columns makes the row indexer throw. A line with fewer values leaves the
        /// remaining cells DBNull.
        /// </summary>
        private void ReadRows(TCSVReader AIReader, DataTable dtImport) {
            while (AIReader.ReadNextLine()) {
                int iIndex = 0;
                DataRow drNewRow = dtImport.NewRow();
                while (AIReader.HasNextValue()) {
                    drNewRow[iIndex] = AIReader.ReadNextValue();
                    iIndex++;
                }
                dtImport.Rows.Add(drNewRow);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Defaults used by the shorter ToCSV overloads. The reader side takes its separator from
        /// how the TCSVReader was created, not from these fields.
        /// </summary>
        private string _sDefaultValueSeperator = ";";
        private string _sDefaultRecordSeperator = Environment.NewLine;

        #region CTORs

        /// <summary>
        /// Creates new instance.
        /// </summary>
        public TDataTableSerializer() {
        }
        #endregion

        #region Import CSV
        /// <summary>
        /// Creates a <see cref="DataTable"/> out of a csv fille.
        /// The field terminator is taken from the reader as it was set on creation.
        /// The csv data needs an header definition.
        /// </summary>
        /// <remarks>
        /// All values will be interpret as strings. The user must ensure that the 
        /// values are correct.
        /// </remarks>
        /// <param name="AIReader"><see cref="TCSVReader"/> instance including the csv data.</param>
        /// <returns>The new <see cref="DataTable"/> instance.</returns>
        /// <exception cref="System.ArgumentNullException">If AIReader is null</exception>
        /// <exception cref="System.InvalidOperationException">If the header contains a duplicate column.</exception>
        public DataTable FromCSV(TCSVReader AIReader) {
            if (AIReader == null) { throw new ArgumentNullException("AIReader"); }
            // The header must be consumed before the rows. ReadRows advances with ReadNextLine and
            // would otherwise treat the header as data.
            DataTable Result = CreateTableFromCSVHeader(AIReader);
            ReadRows(AIReader, Result);
            return Result;
        }
        #endregion

        #region Export CSV
        /// <summary>
        /// Creates a csv representation of a <see cref="DataTable"/> instance.
        /// This method generates a header definition.
        /// </summary>
        /// <param name="AITable">Table to convert</param>
        /// <returns><see cref="TCSVWriter"/> holding the csv data of the table</returns>
        public TCSVWriter ToCSV(DataTable AITable) {
            return ToCSV(AITable, this._sDefaultValueSeperator);
        }
        /// <summary>
        /// Creates a csv representation of a <see cref="DataTable"/> instance.
        /// This method generates a header definition.
        /// </summary>
        /// <param name="AITable">Table to convert</param>
        /// <param name="AIValueSeperator">The delimiter values are chained together.</param>
        /// <returns><see cref="TCSVWriter"/> holding the csv data of the table</returns>
        public TCSVWriter ToCSV(DataTable AITable, string AIValueSeperator) {
            return ToCSV(AITable, AIValueSeperator, this._sDefaultRecordSeperator);
        }

        /// <summary>
        /// Creates a csv representation of a <see cref="DataTable"/> instance.
        /// This method generates a header definition.
        /// </summary>
        /// <param name="AITable">Table to convert</param>
        /// <param name="AIValueSeperator">The delimiter values are chained together.</param>
        /// <param name="AIRecordSeperator">The delimiter for each record</param>
        /// <returns><see cref="TCSVWriter"/> holding the csv data of the table</returns>
        public TCSVWriter ToCSV(DataTable AITable, string AIValueSeperator, string AIRecordSeperator) {
            // Header first, then rows. FromCSV expects exactly this layout.
            TCSVWriter Result = new TCSVWriter(AIValueSeperator, AIRecordSeperator);
            WriteHeader(AITable, Result);
            WriteRows(AITable, Result);
            return Result;
        }

        #endregion

    }
}
