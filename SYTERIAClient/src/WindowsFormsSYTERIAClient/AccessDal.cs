/*
 * Reads topics, tree levels, selection dimensions, series lists, time-series data, metadata and
 * pivot records from an ODBC data source named by its DSN, and shapes them into WinForms tree
 * nodes and string tables. Every public reader opens its own connection through getDBConnection,
 * runs one set-returning function per query, copies the rows into lists and closes the reader,
 * command and connection before returning. When no connection can be opened, the readers return
 * empty results. When a query fails, a message box reports it and the reader returns an empty or
 * partial result instead of throwing. String arguments are quoted with escapeLiteral; id and path
 * arguments are placed into the call text unquoted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace WindowsFormsSYTERIAClient
{
    /// <summary>
    /// Holds no state between calls: each public method works only from its arguments and its own
    /// connection, so calls may come in any order.
    /// </summary>
    class AccessDal
    {


        /// <summary>
        /// Opens a connection for the DSN name and sets the statement timeout on it. If Open fails,
        /// it shows an information box and returns null, which every caller checks before going on.
        /// If the timeout statement fails, it does not return null but closes the connection and
        /// lets the exception reach the caller.
        /// </summary>
        protected OdbcConnection getDBConnection(string p_odbc_name)
        {
            OdbcConnection dbconnection = new OdbcConnection("DSN=" + p_odbc_name);
            try
            {
                dbconnection.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("No Database is available!" + "\n\n" + ex.Message, "SYTERIA Excel Client Info."
                  , MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
            }
            
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			// statement_timeout is given in milliseconds, so each later query on this connection
			// may run for at most 299 seconds.
			odbccommand.CommandText = "set statement_timeout=299000;";
			try
			{
				// The statement returns no rows that are needed, so the reader is closed at once
				// to free the connection for the next command.
				odbccommand.ExecuteReader().Close();
			}
			catch
			{
				// The connection is closed before rethrowing so that a failure here leaves no open
				// connection behind.
				dbconnection.Close();
				throw;
			}
			finally
			{
				odbccommand.Dispose();
			}
            
			return dbconnection;
        }


        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in the SQL text, e.g. a'b
        /// becomes a''b; null becomes an empty string, so the query receives ''.
        /// </summary>
        protected static string escapeLiteral(string p_value)
        {
            if (p_value == null)
            {
                return "";
            }
            return p_value.Replace("'", "''");
        }


        /// <summary>
        /// Builds the root tree nodes from mb_topics: column 0 is the node key and column 1 its
        /// caption. Returns an empty list when the connection or the query fails.
        /// </summary>
        public List<TreeNode> getTopicFromDB(string p_odbc_name)
        {
            OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return new List<TreeNode>();
			}
			
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			OdbcDataReader odbcdatareader = null;

			// idList and txList are parallel lists, so entry i of each belongs to the same row.
			// Rows are gathered first and the nodes are made only after the connection is closed.
			List<string> idList = new List<string>();
			List<string> txList = new List<string>();
            
			odbccommand.CommandText = "select * from mb_topics();";
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
			}
			catch (Exception ex)
			{
				string m = ex.Message;
				m = "topics returned error:\n\n" + m;
				MessageBox.Show(m, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
                return new List<TreeNode>();
            }
            
            string id = "";
            string tx = "";
            int nFields = odbcdatareader.FieldCount;

            while (odbcdatareader.Read())
            {
                // A database null comes back as DBNull, whose ToString is empty. Such an id is
                // dropped by the length test below, and such a text falls back to the id.
                object id_object = odbcdatareader.GetValue(0);
                object tx_object = odbcdatareader.GetValue(1);
                id = null;
                tx = null;
                if (id_object != null)
                {
                    id = id_object.ToString();
                }
                if (tx_object != null)
                {
                    tx = tx_object.ToString();
                }
                if (id != null && tx != null)
                {
                    id = id.Trim();
                    tx = tx.Trim();
                    // A blank caption is replaced by the key, so a row (" 7 ", "") gives a node
                    // with Name and Text both "7".
                    if (tx.Length == 0)
                    {
                        tx = id;
                    }
                    if (nFields > 3)
                    {
                        odbcdatareader.GetString(2);
                    }
                    // Rows whose trimmed key is empty get no node. Duplicate keys are kept, each
                    // as its own node.
                    if (id.Length != 0)
                    {
                        idList.Add(id);
                        txList.Add(tx);
                    }
                }
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();

            List<TreeNode> treeNodeList = new List<TreeNode>();
            for (int i = 0; i < idList.Count; i++)
            {
                 id = idList[i];
                 tx = txList[i];
                 // Name holds the key for later lookups such as getNextLevelFromDB, and Text holds
                 // the caption shown in the tree.
                 TreeNode treeNode = new TreeNode(id);
                 treeNode.Name = id;
                 treeNode.Text = tx;
                 treeNodeList.Add(treeNode);
            }
			return treeNodeList;
        }


		
		/// <summary>
		/// Loads the child nodes of the node whose key is p_identifer, using mb_nextlevel_zmq. Each
		/// node gets the key as Name, the caption as Text, the third column as Tag and a font
		/// chosen from the sign of the key. Returns the nodes in row order, or an empty list on a
		/// connection or query failure.
		/// </summary>
		public List<TreeNode> getNextLevelFromDB(string p_identifer, string p_odbc_name, System.Drawing.Font p_treeFont)
		{
			string id = p_identifer.Trim();
			List<TreeNode> treeNodeList = new List<TreeNode>();
			OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return treeNodeList;
			}
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			OdbcDataReader odbcdatareader = null;
			// The trimmed key is placed into the call without quotes, so its text must form a
			// valid argument, e.g. "12" gives mb_nextlevel_zmq(12).
			odbccommand.CommandText = "select * from mb_nextlevel_zmq(" + id + ");";
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
				// Lets the form process pending messages after the query returns and before the
				// rows are read.
				System.Windows.Forms.Application.DoEvents();
			}
			catch (Exception ex)
			{
				string m = ex.Message;
				m = "nextlevel returned error:\n\n" + m;
				MessageBox.Show(m, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
				return treeNodeList;
			}
			
			string oi;
			string tx;
			string hh;
			int nFields = odbcdatareader.FieldCount;
			while (odbcdatareader.Read())
			{
				object oi_object = odbcdatareader.GetValue(0);
				object tx_object = odbcdatareader.GetValue(1);
				oi = null;
				tx = null;
				hh = "";
				if (oi_object != null)
				{
					oi = oi_object.ToString();
				}
				if (tx_object != null)
				{
					tx = tx_object.ToString();
				}
				if (oi != null && tx != null)
				{
					oi = oi.Trim();
					// Unlike getTopicFromDB, the caption is not trimmed here. Only an empty
					// caption falls back to the key.
					if (tx.Length == 0)
					{
						tx = oi;
					}
					if (nFields > 3)
					{
						// Tag gets the third column only when the result has more than three
						// columns; otherwise it keeps the empty string set above.
						hh = odbcdatareader.GetString(2);
					}
					if (oi.Length != 0)
					{
						TreeNode treeNode = new TreeNode(oi);
						treeNode.Name = oi;
						treeNode.Text = tx;
						treeNode.Tag = hh;
						// A negative key gives an italic node in both branches. A non-negative key
						// whose caption ends with a tab or starts with "∩" gets no NodeFont and so
						// shows in the tree's own font. Every other non-negative key gets the
						// regular style.
						if (tx.EndsWith("\t") || tx.StartsWith("∩"))
						{
							// Convert.ToInt32 throws a FormatException for a key that is not an
							// integer, and that exception leaves this method uncaught.
							if (Convert.ToInt32(oi) < 0)
							{
								treeNode.NodeFont = new Font(p_treeFont, FontStyle.Italic);
							}
						}
						else if (Convert.ToInt32(oi) < 0)
						{
							treeNode.NodeFont = new Font(p_treeFont, FontStyle.Italic);
						}
						else
						{
							treeNode.NodeFont = new Font(p_treeFont, FontStyle.Regular);
						}
						treeNodeList.Add(treeNode);
					}
				}
			}
			odbcdatareader.Close();
			odbccommand.Dispose();
			dbconnection.Close();
			return treeNodeList;
		}

		
        /// <summary>
        /// Groups the rows of mb_selection_zmq by dimension. Column 0 is the dimension id, column 1
        /// its text, column 2 a value id and column 3 that value's text. Returns an empty list when
        /// the connection or the query fails.
        /// </summary>
        public List<Object> getSelectionFromDB(string p_idValuesPathStr, string p_odbc_name)
        {
            List<Object> resultList = new List<Object>();
            List<string> dim_texts = new List<string>();
            List<string> dim_ids = new List<string>();
            List<List<string>> value_texts_list = new List<List<string>>();
            List<List<string>> value_ids_list = new List<List<string>>();
            OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return resultList;
			}
			OdbcCommand odbccommand = dbconnection.CreateCommand();
            // The path string is inserted unquoted, so it must already form the function's
            // argument list.
            odbccommand.CommandText = "select * from mb_selection_zmq(" + p_idValuesPathStr + ");";
            OdbcDataReader odbcdatareader;
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
			}
			catch (Exception ex)
			{
				string m = ex.Message;
				m = "selection returned error:\n\n" + m;
				MessageBox.Show(m, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
				return resultList;
			}
			
			int nFields = odbcdatareader.FieldCount;
            while (odbcdatareader.Read())
            {
                string s = "";
                bool newone = false;
                List<string> values = new List<string>();
                // dimIndex and newone are reset for each row. They tell the later columns whether
                // to start new lists or to append to the lists of a dimension already seen.
                int dimIndex = -1;
                for (int i = 0; i < nFields; i++)
                {
                    object value_object = odbcdatareader.GetValue(i);
                    s = "";
                    if (value_object != null)
                    {
                        s = value_object.ToString();
                    }
                    if (i == 0)
                    {
                        // The first row of a dimension adds its id. A later row with the same id
                        // finds its index, which points into all four parallel lists.
                        dimIndex = dim_ids.IndexOf(s);
                        if (dimIndex == -1)
                        {
                            dim_ids.Add(s);
                            newone = true;
                        }
                    }
                    else if (i == 1)
                    {
                        // The dimension text is taken only from the first row of each dimension.
                        // Later rows' texts in column 1 are ignored.
                        if (newone)
                        {
                            dim_texts.Add(s);
                        }
                    }
                    else if (i == 2)
                    {
                        if (newone)
                        {
                            values = new List<string>();
                            values.Add(s);
                            value_ids_list.Add(values);
                        }
                        else
                        {
                            // Rows: (A,tA,1,x), (A,tA,2,y), (B,tB,5,z) give dim_ids [A,B],
                            // dim_texts [tA,tB], value_ids [[1,2],[5]] and value_texts
                            // [[x,y],[z]].
                            values = value_ids_list[dimIndex];
                            values.Add(s);
                            value_ids_list[dimIndex] = values;
                        }
                    }
                    else if (i == 3)
                    {
                        if (newone)
                        {
                            values = new List<string>();
                            values.Add(s);
                            value_texts_list.Add(values);
                        }
                        else
                        {
                            values = value_texts_list[dimIndex];
                            values.Add(s);
                            value_texts_list[dimIndex] = values;
                        }
                    }
                }
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();
            // Callers read the result by position: 0 dimension texts, 1 dimension ids, 2
            // value-text lists, 3 value-id lists. All four are indexed by the same dimension
            // order.
            resultList.Add(dim_texts);
            resultList.Add(dim_ids);
            resultList.Add(value_texts_list);
            resultList.Add(value_ids_list);
            return resultList;
        }



		/// <summary>
		/// Runs mb_listseries_zmq once for each argument string and puts all result rows under one
		/// header row. The header comes from the first query's column names, and its column count
		/// is used for every later query. Returns an empty list on a connection failure or any
		/// query failure, dropping rows already read.
		/// </summary>
		public List<List<string>> getShowTSFromDB(List<string> p_idValuesStrList, string p_odbc_name)
		{
			List<List<string>> resultList = new List<List<string>>();
			List<string> row = new List<string>();
			OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return new List<List<string>>();
			}
			
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			OdbcDataReader odbcdatareader = null;
			// The first entry is required and is run even when empty. p_idValuesStrList must hold
			// at least one entry, or the indexer throws.
			string idValuesStr = p_idValuesStrList[0];
			odbccommand.CommandText = "select * from mb_listseries_zmq(" + idValuesStr + ");";
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
			}
			catch (Exception ex)
			{
				string m = ex.Message;
				m = "listseries returned error:\n\n" + m;
				MessageBox.Show(m, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
				return new List<List<string>>();
			}
			
			int nFields = odbcdatareader.FieldCount;
			List<string> header = new List<string>();
			int i;
			for (i = 0; i < nFields; i++)
			{
				header.Add(odbcdatareader.GetName(i));
			}
			resultList.Add(header);
			for (i = 0; i < p_idValuesStrList.Count; i++)
			{
				if (i > 0)
				{
					idValuesStr = p_idValuesStrList[i];
					// Later empty entries are skipped without querying, so the reader from the
					// previous query stays open until the next non-empty entry or the end.
					if (idValuesStr.Length == 0)
					{
						continue;
					}
					// The previous reader must be closed before the same command runs again on
					// this connection.
					odbcdatareader.Close();
					odbccommand.CommandText = "select * from mb_listseries_zmq(" + idValuesStr + ");";
					try
					{
						odbcdatareader = odbccommand.ExecuteReader();
					}
					catch (Exception ex)
					{
						string m = ex.Message;
						m = "listseries returned error:\n\n" + m;
						MessageBox.Show(m, "SYTERIA Excel Client Info."
						  , MessageBoxButtons.OK, MessageBoxIcon.Error);
						odbccommand.Dispose();
						dbconnection.Close();
						return new List<List<string>>();
					}
				}
				while (odbcdatareader.Read())
				{
					row = new List<string>();
					string cell = "";
					for (int j = 0; j < nFields; j++)
					{
						object obj = null;
						// Database nulls are left as null and so become empty cells.
						if (!odbcdatareader.IsDBNull(j))
						{
							obj = odbcdatareader.GetValue(j);
						}
						cell = "";
						if (obj != null)
						{
							// Only strings, DateTime and double are turned into text; a value of
							// any other type also gives an empty cell. Dates are written as
							// yyyy-MM-dd, and doubles use ToString in the current culture.
							string typeName = obj.GetType().ToString();
							if (typeName.Equals("System.String"))
							{
								cell = obj.ToString();
							}
							else if (typeName.Equals("System.DateTime"))
							{
								string format = "yyyy-MM-dd";
								cell = ((DateTime)obj).ToString(format);
							}
							else if (typeName.Equals("System.Double"))
							{
								cell = ((double)obj).ToString();
							}
						}
						// A row whose first cell is empty is dropped whole, since the break leaves
						// row empty and the count test below skips it.
						if (j == 0 && cell.Length == 0)
						{
							break;
						}
						row.Add(cell);
					}
					if (row.Count > 0)
					{
						resultList.Add(row);
					}
				}
			}
			odbcdatareader.Close();
			odbccommand.Dispose();
			dbconnection.Close();
			return resultList;
		}


        /// <summary>
        /// Reads one series from mb_timeseriesdata_zmq as string rows. For each year missing
        /// between two dated rows, it adds gap rows for those years. Returns an empty list for a
        /// null or empty identifier, a failed connection or a failed query.
        /// </summary>
        public List<List<string>> getDataFromDB(string p_identifer, string p_periodType, string p_odbc_name)
        {
            List<List<string>> resultList = new List<List<string>>();
            List<string> row = new List<string>();
            if (p_identifer == null || p_identifer.Length == 0)
            {
                return resultList;
            }
			OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return new List<List<string>>();
			}
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			odbccommand.CommandText = "select * from mb_timeseriesdata_zmq('" + escapeLiteral(p_identifer) + "');";
            OdbcDataReader odbcdatareader;
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
			}
			catch (Exception ex)
			{
				string m = ex.Message;
				m = "timeseriesdata returned error:\n\n" + m;
				MessageBox.Show(m, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
                return new List<List<string>>();
            }

			
			int nFields = odbcdatareader.FieldCount;
            // ye_prev carries the year of the last dated row across rows. 0 means no dated row
            // yet, so no gap is filled before the first one.
            int ye_prev = 0;
            while (odbcdatareader.Read())
            {
                row = new List<string>();
                string cell = "";
                for (int i = 0; i < nFields; i++)
                {
                    // There is no IsDBNull check here. A database null is a DBNull, which matches
                    // none of the type names below and so gives an empty cell.
                    object value_object = odbcdatareader.GetValue(i);
                    cell = "";
                    if (value_object != null)
                    {
                        string typeName = value_object.GetType().ToString();
                        if (typeName.Equals("System.String"))
                        {
                            cell = value_object.ToString();
                        } 
                        else if (typeName.Equals("System.DateTime"))
                        {
                            string format = "yyyy-MM-dd";
                            cell = ((DateTime)value_object).ToString(format);
                            if (cell != null && cell.Length != 0)
                            {
                                int ye = int.Parse(cell.Substring(0, 4));
                                // A gap exists only when the year jumps by more than one, e.g.
                                // years y then y+3 add rows for y+1 and y+2. Gaps inside a year
                                // and backward jumps add nothing.
                                if (ye_prev != 0 && ye - ye_prev > 1)
                                {
                                    for (int yei = ye_prev + 1; yei < ye; yei++)
                                    {
                                        int step = 1;
                                        // p_periodType must be non-empty, since its first
                                        // character is read. It sets how many months lie between
                                        // gap rows: 12 for A, Y or J, 6 for S, 3 for Q, and 1
                                        // otherwise.
                                        if (p_periodType[0] == 'A' || p_periodType[0] == 'a' || p_periodType[0] == 'Y' || p_periodType[0] == 'y'
                                            || p_periodType[0] == 'J' || p_periodType[0] == 'j')
                                        {
                                            step = 12;
                                        }
                                        if (p_periodType[0] == 'S' || p_periodType[0] == 's')
                                        {
                                            step = 6;
                                        }
                                        if (p_periodType[0] == 'Q' || p_periodType[0] == 'q')
                                        {
                                            step = 3;
                                        }
                                        if (p_periodType[0] == 'M' || p_periodType[0] == 'm')
                                        {
                                            step = 1;
                                        }
                                        // Weekly and daily types (W, D, T) add no gap rows at all.
                                        // Any other first letter, including M and unknown ones,
                                        // goes on to the month loop.
                                        if (p_periodType[0] == 'W' || p_periodType[0] == 'w')
                                        {
                                            step = 1;
                                        }
                                        else if (p_periodType[0] == 'D' || p_periodType[0] == 'd'
                                          || p_periodType[0] == 'T' || p_periodType[0] == 't')
                                        {
                                            step = 1;
                                        }
                                        else 
                                        {
                                            // With step 12 the loop gives month 01 only, step 6
                                            // gives 01 and 07, step 3 gives 01, 04, 07 and 10, and
                                            // step 1 gives all twelve months.
                                            for (int mou = 1; mou <= 12; mou += step)
                                            {
                                                string dat = "";
                                                if (mou < 10)
                                                {
                                                    dat = yei.ToString() + "-0" + mou.ToString() + "-01";
                                                }
                                                else
                                                {
                                                    dat = yei.ToString() + "-" + mou.ToString() + "-01";
                                                }
                                                // A gap row has three cells: the identifier, the
                                                // first day of the month and an empty value. Gap
                                                // rows are added before the current row, which is
                                                // added only after its loop ends, so dates stay in
                                                // order.
                                                List<string> gapRow = new List<string>();
                                                gapRow.Add(p_identifer);
                                                gapRow.Add(dat);
                                                gapRow.Add("");
                                                resultList.Add(gapRow);
                                            }
                                        }
                                    }
                                }
                                ye_prev = ye;
                            }
                        }
                        else if (typeName.Equals("System.Double"))
                        {
                            cell = ((double)value_object).ToString();
                        }
                    }
                    // A row with an empty first cell, such as a null or unconverted first column,
                    // is dropped whole.
                    if (i == 0 && cell.Length == 0)
                    {
                        break;
                    }
                    row.Add(cell);
                }
                if (row.Count > 0)
                {
                    resultList.Add(row);
                }
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();
			return resultList;
        }


		
        /// <summary>
        /// Reads metadata for each label in p_labelsStr from mb_timeseriesmetadata_zmq. The labels
        /// are split on commas and spaces, and each may be written "dsn:identifier" to use its own
        /// data source instead of p_odbc_name. The header row comes from the first label's result.
        /// Each data row's first cell is replaced by the full label token. Returns an empty list
        /// for null or empty input.
        /// </summary>
        public List<List<string>> getLabelMetaDataFromDB(string p_labelsStr, string p_odbc_name)
        {
            List<List<string>> resultList = new List<List<string>>();
            List<string> row = new List<string>();
            if (p_labelsStr != null && p_labelsStr.Length != 0)
            {
                string[] separators = new string[]
                {
                    ",",
                    " "
                };
				// Empty entries are removed, so "a, b" gives the two labels "a" and "b". A label
				// that itself holds a space or comma cannot be passed.
				string[] labels = p_labelsStr.Split(separators, StringSplitOptions.RemoveEmptyEntries);
				bool headerAdded = false;
                foreach (string odbc_nameAndLabelStr in labels)
                {
					string m_odbc_name = p_odbc_name;
                    string identifier = odbc_nameAndLabelStr;
                    int idx = 0;
                    int start = 0;
                    // Only the first colon splits the token, e.g. "src:x:y" uses DSN "src" and
                    // identifier "x:y". A token without a colon uses p_odbc_name and the whole
                    // token.
                    idx = identifier.IndexOf(':', start);
                    if (idx >= 0)
                    {
                        m_odbc_name = odbc_nameAndLabelStr.Substring(start, idx - start).Trim();
                        identifier = odbc_nameAndLabelStr.Substring(idx - start + 1).Trim();
                    }
					// A connection is opened and closed for each label, even when all labels use
					// the same DSN.
					OdbcConnection dbconnection = getDBConnection(m_odbc_name);
					if (dbconnection == null)
					{
						// A connection failure for any label discards the rows of the labels
						// before it. A query failure below instead returns the rows gathered so
						// far.
						return new List<List<string>>();
					}
					OdbcCommand odbccommand = dbconnection.CreateCommand();
					odbccommand.CommandText = "select * from mb_timeseriesmetadata_zmq('" + escapeLiteral(identifier) + "');";
                    OdbcDataReader odbcdatareader;
					try
					{
						odbcdatareader = odbccommand.ExecuteReader();
					}
					catch (Exception ex)
					{
						string m = ex.Message;
						m = "timeseriesmetadata returned error:\n\n" + m;
						MessageBox.Show(m, "SYTERIA Excel Client Info."
						  , MessageBoxButtons.OK, MessageBoxIcon.Error);
						odbccommand.Dispose();
						dbconnection.Close();
                        return resultList;
                    }
                    int nFields = odbcdatareader.FieldCount;
                    // Only the first label that is queried sets the header. Later results are
                    // assumed to have the same columns and are read with their own column count.
                    if (!headerAdded)
                    {
                        List<string> header = new List<string>();
                        for (int i = 0; i < nFields; i++)
                        {
                            header.Add(odbcdatareader.GetName(i));
                        }
                        resultList.Add(header);
                        headerAdded = true;
                    }
                    while (odbcdatareader.Read())
                    {
                        row = new List<string>();
                        string cell = "";
                        for (int j = 0; j < nFields; j++)
                        {
                            object obj = null;
                            if (!odbcdatareader.IsDBNull(j))
                            {
                                obj = odbcdatareader.GetValue(j);
                            }
                            cell = "";
                            if (obj != null)
                            {
                                string typeName = obj.GetType().ToString();
                                if (typeName.Equals("System.String"))
                                {
                                    cell = obj.ToString();
                                }
                                else if (typeName.Equals("System.DateTime"))
                                {
                                    string format = "yyyy-MM-dd";
                                    cell = ((DateTime)obj).ToString(format);
                                }
                                else if (typeName.Equals("System.Double"))
                                {
                                    cell = ((double)obj).ToString();
                                }
                            }
                            // As in the other readers, a row with an empty first cell is skipped.
                            // Otherwise the first cell is replaced by the label token as the user
                            // wrote it, including any "dsn:" prefix.
                            if (j == 0 && cell.Length == 0)
                            {
                                break;
                            }
                            if (j == 0)
                            {
                                cell = odbc_nameAndLabelStr;
                            }
                            row.Add(cell);
                        }
                        if (row.Count > 0)
                        {
                            resultList.Add(row);
                        }
                    }
                    if (odbcdatareader != null)
                    {
                        odbcdatareader.Close();
                    }
                    odbccommand.Dispose();
					dbconnection.Close();
                }
            }
            return resultList;
        }

        /// <summary>
        /// Turns the long rows of mb_timeseriesdata_full_zmq into one wide record per period date.
        /// Column 1 holds the date, and the other rows of a period fill one column per dimension.
        /// Returns [column names, records, periodicity code], or an empty list when the connection
        /// or the query fails. A non-empty p_dim_name_list must hold at least five names, since the
        /// first five record cells are always set.
        /// </summary>
        public List<Object> getPivotDataFromDB(string p_identifer, string p_label_str, List<string> p_dim_name_list, string p_odbc_name)
        {
            List<List<string>> records = new List<List<string>>();
			OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return new List<Object>();
			}
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			odbccommand.CommandText = "select * from mb_timeseriesdata_full_zmq('" + escapeLiteral(p_identifer) + "');";
            OdbcDataReader odbcdatareader;
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
			}
			catch (Exception ex)
			{
				string m = ex.Message;
				m = "timeseriesdata_full returned error:\n\n" + m;
				MessageBox.Show(m, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
                return new List<Object>();
            }
            System.Windows.Forms.Application.DoEvents();
			int nFields = odbcdatareader.FieldCount;
            // Looks once for a value_iso column. Only when it exists are the extra "_ISO" columns
            // made below.
            bool b_value_iso = false;
            for (int i = 0; i < nFields; i++)
            {
                if (odbcdatareader.GetName(i).Equals("value_iso"))
                {
                    b_value_iso = true;
                    break;
                }
            }
            // periodDate_old, dim_list, record, periodizitaet and labels carry state across rows.
            // dim_list grows as new dimension names appear, and record is the row being filled for
            // the current period.
            string periodDate_old = "";
			List<string> dim_list = new List<string>(p_dim_name_list);
			List<string> record = new List<string>();
			string periodizitaet = "";
			string labels = p_label_str;
            while (odbcdatareader.Read())
            {
                string dat = "";
                string dimension_code = "";
                string val = "";
                string dimension_id = "";
                string value_id = "";
                string periodDate = "";
                string jahr = "";
                string monat = "";
                string quartal = "";
                string tag = "";
                string dimension_text = "";
                string value_text = "";
                string value_code = "";
                string value_iso = "";
                string value_cn = "";
                bool is_value = false;
                // Lets the form process pending messages once for each row, while a long result is
                // being read.
                System.Windows.Forms.Application.DoEvents(); 
				for (int i = 0; i < nFields; i++)
                {
                    object value_object = odbcdatareader.GetValue(i);
					string typeName = value_object.GetType().ToString();
					dat = "";
                    if (value_object != null)
                    {
						dat = value_object.ToString();
                        // Column 1 gives the period date. A DateTime is split into year, month,
                        // day and quarter text. Any other type is kept as its ToString, and the
                        // year, month, day and quarter cells stay empty.
                        if (i == 1)
                        {
                            if (typeName.Equals("System.DateTime"))
                            {
                                string format = "yyyy-MM-dd";
								dat = ((DateTime)value_object).ToString(format);
								format = "yyyy";
								jahr = ((DateTime)value_object).ToString(format);
								format = "MM";
								monat = ((DateTime)value_object).ToString(format);
								format = "dd";
								tag = ((DateTime)value_object).ToString(format);
								// The quarter follows from the month, e.g. month 08 gives quarter
								// "3".
								int nmonth = Convert.ToInt32(monat);
								if (nmonth >= 1 && nmonth <= 3)
								{
									quartal = "1";
								}
								else if (nmonth >= 4 && nmonth <= 6)
								{
									quartal = "2";
								}
								else if (nmonth >= 7 && nmonth <= 9)
								{
									quartal = "3";
								}
								else if (nmonth >= 10 && nmonth <= 12)
								{
									quartal = "4";
								}
                            }
                            periodDate = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("dimension_id"))
                        {
                            dimension_id = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("dimension_cn"))
                        {

                        }
                        else if (odbcdatareader.GetName(i).Equals("dimension_text"))
                        {
							dimension_text = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("dimension_code"))
                        {
                            // A row whose dimension_code is "value" holds the observation itself.
                            // Its val is kept only when it is the first row of a new period.
                            if (dat.Equals("value"))
                            {
                                is_value = true;
                            }
                        }
                        else if (odbcdatareader.GetName(i).Equals("value_id"))
                        {
                            value_id = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("value_cn"))
                        {
							value_cn = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("value_text"))
                        {
							value_text = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("value_code"))
                        {
							value_code = dat;
                        }
                        else if (odbcdatareader.GetName(i).Equals("value_iso"))
                        {
                            if (b_value_iso)
                            {
                                value_iso = dat;
                            }
                        }
                    }
                }
                // "val" is either "value"(code, text) or code/text 
				if (dimension_text.Length != 0)
				{
					// With a dimension text, val is the value code when the value text equals the
					// dimension text, else the value text when present, else the code. Without a
					// dimension text, the value text names the column and the value code fills it.
					dimension_code = dimension_text;
					if (dimension_text.Equals(value_text))
					{
						val = value_code;
					}
					else if (value_text.Length != 0)
					{
						val = value_text;
					}
					else
					{
						val = value_code;
					}
				}
				else
				{
					dimension_code = value_text;
					val = value_code;
				}
				// The periodicity is taken from value_cn of the row whose column name is either
				// spelling of the periodicity dimension. The last such row wins.
				if (dimension_code == "Periodizität" || dimension_code == "periodizitaet")
                {
                    periodizitaet = value_cn;
                }
                // Rows are expected grouped by date. A new date closes the current record and
                // starts a new one, so a date that shows up again later starts a second record.
                if (!periodDate.Equals(periodDate_old))
                {
                    periodDate_old = periodDate;
                    // With no column names from the caller, the first five columns are year,
                    // quarter, month, day and value.
                    if (dim_list.Count == 0)
                    {
                        dim_list.Add("Jahr");
                        dim_list.Add("Quartal");
                        dim_list.Add("Monat");
                        dim_list.Add("Tag");
                        dim_list.Add("Wert");
                    }
                    // The record being closed gets the label in the series-label column, which is
                    // added to dim_list on the first close only.
                    if (record.Count != 0)
                    {
                        int idx = dim_list.IndexOf("macrobondtimeseries");
                        if (idx == -1)
                        {
                            dim_list.Add("macrobondtimeseries");
                            record.Add(labels);
                        }
                        else
                        {
                            record[idx] = labels;
                        }
						records.Add(record);
                    }
                    record = new List<string>();
                    // If the first row of the period is not the value row, the value cell starts
                    // empty. That first row's own dimension is not written to any column.
                    if (!is_value)
                    {
						val = "";
                    }
                    // A new record gets one empty cell per column known so far. Records closed
                    // earlier are not widened when later rows add columns, so earlier records may
                    // be shorter than dim_list.
                    for (int j = 0; j < dim_list.Count; j++)
                    {
                        record.Add("");
                    }
					record[0] = jahr;
					record[1] = quartal;
					record[2] = monat;
					record[3] = tag;
					record[4] = val;
                    
                    is_value = false;
                }
                else if ((value_id.Length != 0 || dimension_id.Length != 0)
                  && dimension_code.Length != 0)
                {
                    // Later rows of the same period write their val into the column named by
                    // dimension_code. A name not seen before adds a column to dim_list and a cell
                    // to the current record together, which keeps both the same length.
                    int idx = dim_list.IndexOf(dimension_code);
                    if (idx == -1)
                    {
                        dim_list.Add(dimension_code);
                        record.Add(val);
                    }
                    else
                    {
                        record[idx] = val;
                    }
                    // Where the ISO column exists and this row has a value there, it goes into a
                    // companion column named after the dimension plus "_ISO", e.g. "Land_ISO".
                    if (b_value_iso && value_iso.Length != 0)
                    {
                        idx = dim_list.IndexOf(dimension_code + "_ISO");
                        if (idx == -1)
                        {
                            dim_list.Add(dimension_code + "_ISO");
                            record.Add(value_iso);
                        }
                        else
                        {
                            record[idx] = value_iso;
                        }
                    }
                }
            }
            // The last period has no following date to close it, so it is closed here in the same
            // way as above.
            if (record.Count != 0)
            {
                int idx = dim_list.IndexOf("macrobondtimeseries");
                if (idx == -1)
                {
                    dim_list.Add("macrobondtimeseries");
                    record.Add(labels);
                }
                else
                {
                    record[idx] = labels;
                }
                records.Add(record);
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();

            // Callers read the result by position: 0 is the column name list, 1 the records, whose
            // cells line up with those names by index, and 2 the periodicity code, or empty if
            // none was found.
            List<Object> result = new List<Object>();
            
            result.Add(dim_list);
            result.Add(records);
            result.Add(periodizitaet);
            
            return result;
        }
    }
}
