using System;
using System.Data;
using Topos.TPDataTier;
using Topos.DatabaseTypes;

namespace PelveVex.Data
{
    /// <summary>
    /// Makes an adhoc table (ie not typed)
    /// </summary>
    public class MakeDataTbl
    {
        #region Private member data
        private DataTable m_DataTbl;
        /// <summary>
        /// Ordered DBField entries; AddData writes the n-th value of a record to the column of the
        /// n-th entry, whatever that column's position in the table.
        /// </summary>
        private System.Collections.ArrayList m_DBFields;
        /// <summary>
        /// Index of the next entry to fill; reset to zero by NewRecord.
        /// </summary>
        private int m_DBFieldCnt;
        private DataRow m_NewRow;
        #endregion

        #region Public member operations
        // datasets may/may not contain the auto-increment key
        public MakeDataTbl(DataTable dataTbl)
        {
            m_DataTbl = dataTbl;
            m_DBFields = new System.Collections.ArrayList();
        }

        public int FieldCnt { get { return m_DBFieldCnt; } }
        public int TotalFieldCnt { get { return m_DBFields.Count; } }

        public void AddPrimKeyCol(string field, bool autoInc, bool unique)
        {
            // Not implemented
        }

        /// <summary>
        /// will insert a column on data table
        /// </summary>
        /// <param name="colName"></param>
        /// <param name="type"></param>
        /// <param name="allowNull"></param>
        public void InsertCol(string colName, string type, bool allowNull)
        {
            // Add a new column
            DataColumn dataCol = new DataColumn();
            // Adds to the table only, not to the field list, so AddData never writes this column;
            // a name already present makes Columns.Add throw.
            dataCol.DataType = System.Type.GetType(type);
            dataCol.AllowDBNull = allowNull;
            if (allowNull)
                dataCol.DefaultValue = null;
            dataCol.ColumnName = colName;
            m_DataTbl.Columns.Add(dataCol);
        }

        /// <summary>
        /// Will add a column to both the datatable and the DBField table.
        /// </summary>
        /// <param name="colName">Name of the database column</param>
        /// <param name="type">Type of the data for the database column</param>
        /// <param name="allowNull">Indicates if the database column allows nulls</param>
        public void AddCol(string colName,
            string type, bool allowNull)
        {
            if (colName == null)
            {
                throw new 
                    DataTierException("Can not add a column with a null column name");
            }
            // Add a new column to the datatable
            DataColumn dataCol;
            // An existing column is reused with its type and null rule unchanged, but is still
            // appended to the field list, so adding one name twice maps two data positions to the
            // same column.
            if (!m_DataTbl.Columns.Contains(colName))
            {
                dataCol = new DataColumn();
                // Type.GetType needs a full type name such as "System.String".
                dataCol.DataType = System.Type.GetType(type);
                
                dataCol.AllowDBNull = allowNull;
            
                if (allowNull)
                    dataCol.DefaultValue = null;
                dataCol.ColumnName = colName;
                m_DataTbl.Columns.Add(dataCol);
            }

            // Order of columns depends on order column is added
            int ordinal = m_DataTbl.Columns.IndexOf(colName);
            DBField field = new DBField(ordinal, colName);
            m_DBFields.Add(field);
        }

        public void NewRecord()
        {
            // Depends on adding fields in some logical order -- column would get skipped
            // if not (old method)
          
            m_DBFieldCnt = 0;
            // The row stays detached until NewRecordEnd adds it; a record that is never ended is
            // discarded.
            m_NewRow = m_DataTbl.NewRow();
        }

        public void NewRecordEnd()
        {
            // Before any NewRecord there is no row and nothing is added. Call once per NewRecord:
            // adding the same row again throws.
            if (m_NewRow != null)
                m_DataTbl.Rows.Add(m_NewRow);
        }

        /// <summary>
        /// Will setup the proper parameters to save the datafield to the datarow
        /// </summary>
        /// <param name="data">Data to save for a database table column</param>
        public void AddData(string data)
        {
            // With three fields, the fourth AddData in one record throws.
            if (m_DBFieldCnt < m_DBFields.Count)
            {
                // Get current db field
                DBField field = (DBField) m_DBFields[m_DBFieldCnt];
                m_DBFieldCnt++;

                // Get column order number to store data at
                int iOrdinal = field.GetOrdinal;
                // Save Data
                m_NewRow [iOrdinal] = data;
            }
            else
            {
                throw new DataTierException("Tried to add a data " +
                    "point past the number of columns supported");
            }
        }

        /// <summary>
        /// Leaves the column at its default value; past the last field it does nothing instead of
        /// throwing.
        /// </summary>
        public void SkipCol()
        {
            // Adding data is executed on ordinals, so we only need to count columns
            if (m_DBFieldCnt < m_DBFields.Count)
                m_DBFieldCnt++;
        }
        #endregion
    }
}
