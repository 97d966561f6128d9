/*
 * Reads time-series values, metadata and per-dimension "pivot" rows from ODBC data sources and
 * returns them as lists of strings for the add-in's user control. Each query method opens its own
 * connection through getDBConnection, which also sets a statement timeout. It then runs one table
 * function with the identifier bound as its only parameter, turns column values into text, and
 * closes the reader, command and connection before returning. Period bounds are first passed
 * through convertPeriodToCustomFormat so that dates in yyyy-MM-dd form can be compared as plain
 * strings. A failure to connect or to run the query is shown in a message box and answered with an
 * empty list. The metadata method also appends rows to two parallel lists kept on myUserControl1,
 * and the pivot method reads that control's season checkbox.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.Odbc;
using System.IO.Ports;

namespace TorvaZa
{
    class AccessDal
    {

        /// <summary>
        /// Builds the connection string from the DSN name alone. If Open fails, it shows a message
        /// box and returns null, so every caller must check for null before use. On success the
        /// caller owns the open connection and must close it.
        /// </summary>
        protected OdbcConnection getDBConnection(string p_odbc_name)
        {
            OdbcConnection DbConnection = new OdbcConnection("DSN=" + p_odbc_name);
            try
            {
                DbConnection.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("No Database is available!\n" + ex.Message, "SYTERIA-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            OdbcCommand OdbcCom = DbConnection.CreateCommand();
            // This is a session setting in PostgreSQL syntax, where a bare number is read as
            // milliseconds, so each later statement on this connection is cancelled after about
            // 299 seconds.
            OdbcCom.CommandText = "set statement_timeout=299000;";
            try
            {
                // The statement returns no rows, so the reader is closed at once. Executing it is
                // all that matters.
                OdbcCom.ExecuteReader().Close();
            }
            catch
            {
                // If the timeout cannot be set, the connection is closed and the exception is
                // rethrown rather than turned into a message box. None of the callers catch it, so
                // it propagates beyond this class.
                DbConnection.Close();
                throw;
            }
            finally
            {
                OdbcCom.Dispose();
            }
            return DbConnection;
        }
            /// <summary>
            /// Returns one list of column strings per query row whose date lies inside the period.
            /// It also inserts placeholder rows for whole years missing between consecutive rows.
            /// The identifier may carry a "dsn:" prefix that overrides p_odbc_name.
            /// </summary>
            public List<List<string>> getDataFromDB(String p_identifer, String p_periodFromStr, String p_periodToStr, String p_periodType, String p_odbc_name)
        {
            List<List<string>> m_resultList = new List<List<string>>();
            List<string> record = new List<string>();

            List<string> m_daysList = new List<string>();
            List<string> m_monthsList = new List<string>();
            List<string> m_yearsList = new List<string>();
            List<string> m_datesList = new List<string>();

            // An empty or null identifier returns an empty list without opening a connection.
            if (p_identifer == null || p_identifer.Length == 0)
            {
                return m_resultList;
            }

            string customFormat = "yyyy-MM-dd";
            string m_periodFromStr_custom = convertPeriodToCustomFormat(p_periodFromStr, customFormat);
            string m_periodToStr_custom = convertPeriodToCustomFormat(p_periodToStr, customFormat);

            string m_odbc_name = p_odbc_name;
            string identifier = p_identifer;
            int start = 0, idx = 0;

            // The split is made at the first colon. For example, "abc:GDP" queries DSN "abc" with
            // identifier "GDP". Because start is 0, idx - start + 1 is simply the index after the
            // colon.
            idx = identifier.IndexOf(':', start);
            if(idx >= 0)
            {
                m_odbc_name = p_identifer.Substring(start, idx - start).Trim();
                identifier = p_identifer.Substring(idx - start + 1).Trim();
            }

            // A null connection means getDBConnection has already shown the error.
            OdbcConnection conn = getDBConnection(m_odbc_name);
            if (conn == null)
            {
                return new List<List<string>>();
            }

            OdbcCommand dcommand = conn.CreateCommand();
            dcommand.CommandText = "select * from mb_timeseriesdata_zmq(?);";
            // ODBC binds "?" placeholders by position, so this single parameter fills the only
            // placeholder whatever name it is given.
            dcommand.Parameters.AddWithValue("@identifier", identifier);

            OdbcDataReader reader;
            try
            {
                reader = dcommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                string m = ex.Message;
                m = "timeseriesdata returned error:\n\n" + m;
                MessageBox.Show(m, "SYTERIA-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                dcommand.Dispose();
                conn.Close();
                return new List<List<string>>();
            }

            int fieldCount = reader.FieldCount;
            string objStr = "";
            int savedYear = 0;
            while (reader.Read())
            {
                record = new List<string>();
                objStr = "";
                // hit turns false when the row's date falls outside the period. The row is then
                // dropped even if some columns were already read.
                bool hit = true;
                for (var i = 0; i < fieldCount; i++)
                {
                    object val = null;
                    // SQL NULL leaves val null and becomes an empty string.
                    if(!(reader.IsDBNull(i)))
                        val = reader.GetValue(i);

                    objStr = "";
                    if (val != null)
                    {
                        // Only string, DateTime and Double values are turned into text. Any other
                        // column type, such as an integer or decimal, comes out as an empty
                        // string.
                        string typeStr = val.GetType().ToString();
                        if (typeStr.Equals("System.String"))
                        {
                            objStr = val.ToString();
                        }
                        else if (typeStr.Equals("System.DateTime"))
                        {
                            // Dates use the same yyyy-MM-dd form as the normalised period bounds,
                            // which makes the string comparisons below valid.
                            objStr = ((DateTime)val).ToString(customFormat); 
                        }
                        else if (typeStr.Equals("System.Double"))
                        {
                            // Double.ToString uses the current culture, so the decimal separator
                            // follows the user's settings.
                            objStr = ((Double)val).ToString();
                        }
                    }

                    // Column 1 is taken to be the observation date. The year-gap filling and the
                    // period filter below both rely on it.
                    if (i == 1)
                    {
                        string dt = objStr;
                        // A length of at least ten means a full yyyy-MM-dd date. For "2021-03-15",
                        // positions 8–9 give "15", 5–6 give "03" and 0–3 give "2021".
                        if (dt.Length > 9)
                        {
                            if (m_daysList.IndexOf(dt.Substring(8,2)) == -1)
                            {
                                m_daysList.Add(dt.Substring(8,2));
                            }

                            if (m_monthsList.IndexOf(dt.Substring(5,2)) == -1)
                            {
                                m_monthsList.Add(dt.Substring(5,2));
                            }

                            if (m_yearsList.IndexOf(dt.Substring(0,4)) == -1)
                            {
                                m_yearsList.Add(dt.Substring(0,4));
                            }

                            if (m_datesList.IndexOf(dt) == -1)
                            {
                                m_datesList.Add(dt);
                            }

                            // int.Parse throws if the first four characters are not digits. This
                            // holds for values formatted from DateTime above, but not necessarily
                            // for string columns.
                            int year = int.Parse(dt.Substring(0,4));
                            // savedYear is 0 before the first dated row, so no gap is filled then.
                            // A gap means more than one year between this row and the previous
                            // dated row. For example, 2018 followed by 2021 fills 2019 and 2020.
                            // Rows must arrive in ascending date order, because with a descending
                            // order the difference is never above 1.
                            if (savedYear != 0 && (year-savedYear) > 1)
                            {
                                for (int missingYear = savedYear + 1; missingYear < year; missingYear++)
                                {
                                    // A year already seen in an earlier row is not filled again.
                                    if (m_yearsList.IndexOf(missingYear.ToString()) == -1)
                                    {
                                        m_yearsList.Add(missingYear.ToString());

                                        int monthStep = 1;
                                        // Only the first character of p_periodType is read, so it
                                        // must not be empty once a gap is found. Letters not
                                        // listed keep the default step of 1.
                                        if (p_periodType[0] == 'A' || p_periodType[0] == 'a' || p_periodType[0] == 'Y' || p_periodType[0] == 'y' || p_periodType[0] == 'J' || p_periodType[0] == 'j')
                                        {
                                            monthStep = 12; // Annual dataset
                                        }
                                        else if (p_periodType[0] == 'S' || p_periodType[0] == 's')
                                        {
                                            monthStep = 6; // Semiannual dataset
                                        }
                                        else if (p_periodType[0] == 'Q' || p_periodType[0] == 'q')
                                        {
                                            monthStep = 3; // Quarterly dataset
                                        }
                                        else if (p_periodType[0] == 'M' || p_periodType[0] == 'm')
                                        {
                                            monthStep = 1; // Monthly dataset
                                        }

                                        // Weekly and daily types skip the else-branch below, so
                                        // they get no placeholder rows at all.
                                        if (p_periodType[0] == 'W' || p_periodType[0] == 'w')
                                        {
                                            monthStep = 1; // Weekly dataset
                                        }
                                        else if (p_periodType[0] == 'D' || p_periodType[0] == 'd' || p_periodType[0] == 'T' || p_periodType[0] == 't')
                                        {
                                            monthStep = 1; // Daily dataset
                                        }
                                        else
                                        {
                                            // Months 1 to 12 are stepped by monthStep. Step 12 gives
                                            // month 1 only, 6 gives months 1 and 7, 3 gives 1, 4,
                                            // 7 and 10, and 1 gives all twelve. Each placeholder
                                            // is dated on the first of its month.
                                            for (int month = 1; month <= 12; month += monthStep)
                                            {
                                                // Months below 10 are zero-padded so the result
                                                // stays in yyyy-MM-dd form. For example, missing
                                                // year 2019 with step 6 gives "2019-01-01" and
                                                // "2019-07-01".
                                                string newDate = "";
                                                if (month < 10)
                                                {
                                                    newDate = missingYear.ToString() + "-0" + month + "-01";
                                                }
                                                else
                                                {
                                                    newDate = missingYear.ToString() + "-" + month + "-01";
                                                }
                                                // For ensure that the new date between the from-to date
                                                if (m_periodFromStr_custom.Length == 0 || m_periodFromStr_custom == "*" ||
                                                        m_periodFromStr_custom.Length < 8 || (m_periodFromStr_custom).CompareTo(newDate) <= 0)
                                                {
                                                    // A bound counts as absent when it is empty, "*" or
                                                    // shorter than 8 characters. Otherwise it is
                                                    // compared with the placeholder date as an
                                                    // ordinal-style string, which matches date order for
                                                    // yyyy-MM-dd.
                                                    if (m_periodToStr_custom.Length == 0 || m_periodToStr_custom == "*" ||
                                                            m_periodToStr_custom.Length < 8 || (m_periodToStr_custom).CompareTo(newDate) >= 0)
                                                    {
                                                        // Create an empty record for this date.
                                                        m_datesList.Add(newDate);
                                                        // A placeholder row has three columns: the
                                                        // identifier string as passed in (including any
                                                        // "dsn:" prefix), the date, and an empty value. It
                                                        // is added before the current row is read, so it
                                                        // sits ahead of it in date order.
                                                        List<string> newRecord = new List<string>();
                                                        newRecord.Add(p_identifer);
                                                        newRecord.Add(newDate);
                                                        newRecord.Add("");
                                                        m_resultList.Add(newRecord);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // savedYear moves forward only on rows with a full date. Rows later
                            // dropped by the period filter still update it and the distinct lists.
                            savedYear = year;
                        }

                        if (dt.Length != 0)
                        {

                            // The row is dropped when the from-bound sorts after its date or the
                            // to-bound sorts before it. The same absence rules as for the
                            // placeholders apply. The break leaves the column loop with a partial
                            // record that is never added.
                            if (m_periodFromStr_custom.Length != 0 && m_periodFromStr_custom != "*" &&
                                    m_periodFromStr_custom.Length >= 8 && (m_periodFromStr_custom).CompareTo(objStr) > 0)
                            {
                                hit = false;
                                break;
                            }

                            if (m_periodToStr_custom.Length != 0 && m_periodToStr_custom != "*" &&
                                    m_periodToStr_custom.Length >= 8 && (m_periodToStr_custom).CompareTo(objStr) < 0)
                            {
                                hit = false;
                                break;
                            }
                        }
                    }

                    // Every column, including the date, is kept in the record in query order.
                    record.Add(objStr);
                }

                if(hit)
                {
                    m_resultList.Add(record);
                }
            }

            // Resources are released in reverse order of creation: reader, then command, then
            // connection.
            reader.Close();
            dcommand.Dispose();
            conn.Close();
            return m_resultList;
        }

        public List<List<string>> getLabelMetaDataFromDB(string p_identifer, string p_label, bool p_write_name, int p_predefinedmacro, int p_odbc_count, string p_odbc_name)
        {
            List<List<string>> result = new List<List<string>>();
            List<string> record = new List<string>();

            OdbcConnection conn = getDBConnection(p_odbc_name);
            if (conn == null)
            {
                return new List<List<string>>();
            }

            OdbcCommand dcommand = conn.CreateCommand();
            dcommand.CommandText = "select * from mb_timeseriesmetadata_zmq(?);";
            // A null identifier is sent as an empty string.
            dcommand.Parameters.AddWithValue("@identifier", (object)p_identifer ?? "");

            OdbcDataReader reader;
            try
            {
                reader = dcommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                string m = ex.Message;
                m = "timeseriesmetadata returned error:\n\n" + m;
                MessageBox.Show(m, "SYTERIA-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                dcommand.Dispose();
                conn.Close();
                return new List<List<string>>();
            }

            int fieldCount = reader.FieldCount;

            // Logging the label on the top...
            if (!p_write_name)
            {
                // The header is built from the reader's column names, so it is available even when
                // the query returns no rows.
                List<string> firstRecord = new List<string>();
                for (var i = 0; i < fieldCount; i++)
                {
                    firstRecord.Add(reader.GetName(i));
                }

                result.Add(firstRecord);

                // The header enters the shared lists only while those lists are empty. Its paired
                // identifier is "", which keeps the two lists at the same length.
                if (Globals.ThisAddIn.myUserControl1.s_metaDataResultsListList.Count == 0 && result.Count != 0)
                {
                    Globals.ThisAddIn.myUserControl1.s_metaDataResultsListList.Add(result[0]);
                    Globals.ThisAddIn.myUserControl1.s_metaDataResultsIdentifierList.Add("");
                }
            }

            // With no rows, a row holding just the label is produced, padded to the column count.
            // For example, four columns give [label, "", "", ""]. The read loop below then runs
            // zero times.
            if (!reader.HasRows)
            {
                record = new List<string>();
                // Some of data does not returned any rows(It means this identifier is not available for DataBase).
                record.Add(p_label);
                for (var i = 1; i < fieldCount; i++)
                {
                    record.Add("");
                }

                result.Add(record);

                Globals.ThisAddIn.myUserControl1.s_metaDataResultsListList.Add(record);
                // Every addition to s_metaDataResultsListList is matched by one to
                // s_metaDataResultsIdentifierList, so equal indexes refer to the same row.
                Globals.ThisAddIn.myUserControl1.s_metaDataResultsIdentifierList.Add(p_odbc_name + ":" + p_identifer);
            }

            while (reader.Read())
            {
                record = new List<string>();
                string objStr = "";
                for (var i = 0; i < fieldCount; i++)
                {
                    object val = null;
                    if (!(reader.IsDBNull(i)))
                        val = reader.GetValue(i);

                    objStr = "";
                    if (val != null)
                    {
                        string typeStr = val.GetType().ToString();
                        if (typeStr.Equals("System.String"))
                        {
                            objStr = val.ToString();
                        }
                        else if (typeStr.Equals("System.DateTime"))
                        {
                            string customFormat = "yyyy-MM-dd";
                            objStr = ((DateTime)val).ToString(customFormat);
                        }
                        else if (typeStr.Equals("System.Double"))
                        {
                            objStr = ((Double)val).ToString();
                        }
                    }

                    // Column 0 is replaced by a display name. With fewer than two DSNs, predefined
                    // macro 1 shows the plain identifier for DSN "syteria" (any case) and
                    // "dsn:identifier" otherwise, and any other macro value shows the plain
                    // identifier. With several DSNs, the label gets a "dsn:" prefix unless it
                    // already contains a colon.
                    if (i == 0)
                    {
                        if (p_odbc_count < 2)
                        {
                            if (p_predefinedmacro == 1)
                            {
                                if (p_odbc_name.Equals("syteria", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    objStr = p_identifer;
                                }
                                else
                                {
                                    objStr = p_odbc_name + ":" + p_identifer;
                                }
                            }
                            else
                            {
                                objStr = p_identifer;
                            }
                        }
                        else
                        {
                            if (p_label.IndexOf(':', 0) == -1)
                            { 
                                objStr = p_odbc_name + ":" + p_label;
                            } 
                            else
                            {
                                objStr = p_label;
                            }
                        }
                    }

                    // The display name can be empty only when the single-DSN branch picks an empty
                    // identifier. The record then stays empty and is skipped below.
                    if (i == 0 && objStr.Length == 0)
                    {
                        //Does not returned any rows(It means this identifier is not available for DataBase).
                        break;
                    }
                    record.Add(objStr);
                }
                // Non-empty records go both into the returned result and into the shared lists
                // with their "dsn:identifier" key.
                if (record.Count > 0)
                {
                    result.Add(record);
                    Globals.ThisAddIn.myUserControl1.s_metaDataResultsListList.Add(record);
                    Globals.ThisAddIn.myUserControl1.s_metaDataResultsIdentifierList.Add(p_odbc_name + ":" + p_identifer);
                }
            }

            if (reader != null)
                reader.Close();

            dcommand.Dispose();
            conn.Close();
            return result;
        }

        /// <summary>
        /// Merges the query's rows into one record per date. Each record holds fixed date columns,
        /// one column per dimension name seen, optional _ISO columns and a trailing series-label
        /// column. It returns a three-item list: the header names, the records, and the periodicity
        /// value found, in that order.
        /// </summary>
        public List<object> getPivotDataFromDB(String p_identifer, String p_label_str, List<string> p_dim_name_list, String p_periodFromStr, String p_periodToStr, int p_predefinedmacro, string p_odbc_name, int p_odbc_len)
        {
            List<List<string>> m_resultList = new List<List<string>>();
            // This is the caller's list itself, so headers added here stay in it after the call.
            // When it arrives non-empty, the fixed date columns are not added again, and positions
            // 0 to 4 or 5 are assumed to hold them.
            List<string> m_dim_name_list = p_dim_name_list;
            List<string> record = new List<string>();

            OdbcConnection conn = getDBConnection(p_odbc_name);
            if (conn == null)
            {
                return new List<object>();
            }

            string customFormat = "yyyy-MM-dd";
            string m_periodFromStr_custom = convertPeriodToCustomFormat(p_periodFromStr, customFormat);
            string m_periodToStr_custom = convertPeriodToCustomFormat(p_periodToStr, customFormat);

            OdbcCommand dcommand = conn.CreateCommand();
            dcommand.CommandText = "select * from mb_timeseriesdata_full_zmq(?);";
            dcommand.Parameters.AddWithValue("@identifier", (object)p_identifer ?? "");

            OdbcDataReader reader;
            try
            {
                reader = dcommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                string m = ex.Message;
                m = "timeseriesdata_full returned error:\n\n" + m;
                MessageBox.Show(m, "SYTERIA-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                dcommand.Dispose();
                conn.Close();
                return new List<object>();
            }
            // DoEvents pumps the Windows message queue so the interface keeps responding during
            // long reads. Other event handlers may run at these points.
            System.Windows.Forms.Application.DoEvents();
            int fieldCount = reader.FieldCount;
            // The value_iso column is optional. When it is absent, no _ISO header or value is
            // produced.
            bool with_value_iso = false;
            // Check if the value_iso column exists in the result
            for (int i = 0; i < fieldCount; i++)
            {
                if (reader.GetName(i).Equals("value_iso"))
                {
                    with_value_iso = true;
                    break;
                }
            }

            string label_str = p_label_str;
            // The "dsn:" prefix is removed from the label for single-DSN use, except for
            // predefined macro 1 on DSN "syteria". For example, "abc:GDP" becomes "GDP".
            if (p_odbc_len < 2 && !(p_predefinedmacro == 1 && p_odbc_name.Equals("syteria", StringComparison.CurrentCultureIgnoreCase)))
            {
                // Cut meta.source name from the timeseries Label variable.
                int start = 0, idx = 0;
                idx = label_str.IndexOf(':', start);
                if (idx >= 0)
                {
                    label_str = label_str.Substring(idx - start + 1).Trim();
                }
            }

            // periodDate_old holds the date of the record being built. A row with a different date
            // closes that record and starts a new one, so the query must return rows grouped by
            // date.
            string periodDate_old;
            string periodType;
            periodDate_old = periodType = "";

            while (reader.Read())
            {
                string objStr = "";
                string periodDate = "";
                string dimension_id = "";
                string value_text_defaultlanguage = "";
                string value_text = "";
                string value_id = "";
                string rest_value = "";
                string saison = "";
                string year = "";
                string quarter = "";
                string month = "";
                string day = "";
                string dimension_cn = "";
                string value_cn = "";
                string dimension_text = "";
                string value_code = "";
                string value_iso = "";
                bool bValue = false;

                System.Windows.Forms.Application.DoEvents();
                bool parent_for_cycle_continue = false;
                for (int i = 0; i < fieldCount; i++)
                {
                    // GetValue returns DBNull for SQL NULL, and DBNull.ToString gives "", so nulls
                    // become empty strings here too.
                    object val = reader.GetValue(i);
                    string typeStr = val.GetType().ToString();
                    objStr = "";
                    if (val != null)
                    {
                        // Every column is converted with ToString here, unlike getDataFromDB,
                        // which keeps only strings, dates and doubles.
                        objStr = val.ToString();
                        if (i == 1)
                        {
                            // If column 1 is not a DateTime, its raw text is still used as the
                            // date, but year, month, day, quarter and season stay empty.
                            if (typeStr.Equals("System.DateTime"))
                            {
                                customFormat = "yyyy-MM-dd";
                                objStr = ((DateTime)val).ToString(customFormat);
                                customFormat = "yyyy";
                                year = ((DateTime)val).ToString(customFormat);
                                // The neighbouring years are needed for winter season labels that
                                // span the turn of the year.
                                string prevY = (System.Convert.ToInt32(year) - 1).ToString();
                                string nextY = (System.Convert.ToInt32(year) + 1).ToString();
                                customFormat = "MM";
                                month = ((DateTime)val).ToString(customFormat);
                                customFormat = "dd";
                                day = ((DateTime)val).ToString(customFormat);

                                // For example, month 11 gives quarter "4" and, with the checkbox
                                // set, season "Wi_2021 / 2022" for 2021. March 2021 gives "Wi_2020
                                // / 2021", and June 2021 gives "So_2021".
                                int nmonth = System.Convert.ToInt32(month);
                                if (nmonth >= 1 && nmonth <= 3)
                                {
                                    quarter = "1";
                                }
                                else if (nmonth >= 4 && nmonth <= 6)
                                {
                                    quarter = "2";
                                }
                                else if (nmonth >= 7 && nmonth <= 9)
                                {
                                    quarter = "3";
                                }
                                else if (nmonth >= 10 && nmonth <= 12)
                                {
                                    quarter = "4";
                                }

                                if (Globals.ThisAddIn.myUserControl1.GetSaisonCheckBoxValue())
                                {
                                    if (nmonth >= 11 && nmonth <= 12)
                                    {
                                        saison = "Wi_" + year + " / " + nextY;
                                    }
                                    else if (nmonth >= 1 && nmonth <= 4)
                                    {
                                        saison = "Wi_" + prevY + " / " + year;
                                    }
                                    else if (nmonth >= 5 && nmonth <= 10)
                                    {
                                        saison = "So_" + year;
                                    }
                                }
                            }

                            periodDate = objStr;
                            // Here a bound is ignored only when empty or "*", not when shorter
                            // than 8 as in getDataFromDB. A row outside the period is skipped
                            // entirely.
                            if (m_periodFromStr_custom.Length != 0 && m_periodFromStr_custom != "*" && String.Compare(periodDate, m_periodFromStr_custom) < 0)
                            {
                                parent_for_cycle_continue = true;
                                break;
                            }

                            if (m_periodToStr_custom.Length != 0 && m_periodToStr_custom != "*" && String.Compare(periodDate, m_periodToStr_custom) > 0)
                            {
                                parent_for_cycle_continue = true;
                                break;
                            }
                        }
                        else if (reader.GetName(i).Equals("dimension_id"))
                        {
                            dimension_id = objStr;
                        }
                        else if (reader.GetName(i).Equals("dimension_cn"))
                        {
                            dimension_cn = objStr;
                        }
                        else if (reader.GetName(i).Equals("dimension_text"))
                        {
                            dimension_text = objStr;
                        }
                        else if (reader.GetName(i).Equals("dimension_code"))
                        {
                            // Only a dimension_code of exactly "value" marks the row as carrying
                            // the series value.
                            if (objStr.Equals("value"))
                            {
                                bValue = true;
                            }
                        }
                        else if (reader.GetName(i).Equals("value_id"))
                        {
                            value_id = objStr;
                        }
                        else if (reader.GetName(i).Equals("value_cn"))
                        {
                            value_cn = objStr;
                        }
                        else if (reader.GetName(i).Equals("value_text"))
                        {
                            value_text = objStr;
                        }
                        else if (reader.GetName(i).Equals("value_code"))
                        {
                            value_code = objStr;
                        }
                        else if (reader.GetName(i).Equals("value_iso"))
                        {
                            if (with_value_iso)
                            {
                                value_iso = objStr;
                            }
                        }
                    }
                }

                if (parent_for_cycle_continue)
                {
                    // Skip below codes and read next data record.
                    continue;
                }

                // The header name for the row is dimension_text, or value_text when dimension_text
                // is empty. The cell text is value_code when the two texts are equal or value_text
                // is empty, and value_text otherwise. For example, dimension "Region" with text
                // "North" and code "N" puts "North" under "Region".
                if (dimension_text.Length != 0)
                {
                    rest_value = dimension_text;
                    if (dimension_text.Equals(value_text))
                    {
                        value_text_defaultlanguage = value_code;
                    }
                    else
                    {
                        if (value_text.Length == 0)
                        {
                            value_text_defaultlanguage = value_code;
                        }
                        else
                        {
                            value_text_defaultlanguage = value_text;
                        }
                    }
                }
                else
                {
                    rest_value = value_text;
                    value_text_defaultlanguage = value_code;
                }

                // periodType keeps the value_cn of the last periodicity row read; both spellings
                // of the name are accepted.
                if (rest_value == "Periodizität" || rest_value == "periodizitaet")
                {
                    periodType = value_cn;
                }

                if (!periodDate.Equals(periodDate_old))
                {
                    periodDate_old = periodDate;

                    // The fixed header is Jahr, then Saison only when the checkbox is set, then
                    // Quartal, Monat, Tag and Wert. That gives five or six columns.
                    if (m_dim_name_list.Count == 0)
                    {
                        // TimeSeries Meta fields => Make First row
                        m_dim_name_list.Add("Jahr");
                        if (Globals.ThisAddIn.myUserControl1.GetSaisonCheckBoxValue())
                        {
                            m_dim_name_list.Add("Saison");
                        }
                        m_dim_name_list.Add("Quartal");
                        m_dim_name_list.Add("Monat");
                        m_dim_name_list.Add("Tag");
                        m_dim_name_list.Add("Wert");
                    }

                    // Finish the previous record
                    if(record.Count != 0)
                    {
                        // The label column is appended to the header once. Later records write to
                        // its index instead. Records closed before a dimension header was added
                        // are shorter than the final header.
                        int idx = m_dim_name_list.IndexOf("macrobondtimeseries");
                        if (idx == -1)
                        {
                            m_dim_name_list.Add("macrobondtimeseries");
                            record.Add(label_str);
                        }
                        else
                        {
                            record[idx] = label_str;
                        }
                        m_resultList.Add(record);
                    }

                    // A new record is sized to the current header so that existing columns can be
                    // set by index.
                    record = new List<string>();

                    // Wert is filled only when the first row of a date has dimension_code "value".
                    // The first row of each date sets only the fixed columns; dimension cells come
                    // from the later rows of that date.
                    if(!bValue){
                        value_text_defaultlanguage = "";
                    }

                    for (var i = 0; i < m_dim_name_list.Count; i++)
                    {
                        record.Add("");
                    }

                    // The positions follow the header layout built above, so the checkbox must be
                    // in the same state as when the header was created.
                    if(Globals.ThisAddIn.myUserControl1.GetSaisonCheckBoxValue())
                    {
                        record[0] = year;
                        record[1] = saison;
                        record[2] = quarter;
                        record[3] = month;
                        record[4] = day;
                        record[5] = value_text_defaultlanguage;
                    }
                    else
                    {
                        record[0] = year;
                        record[1] = quarter;
                        record[2] = month;
                        record[3] = day;
                        record[4] = value_text_defaultlanguage;
                    }

                    bValue = false;
                }
                else
                {
                    // Rows without a value_id or dimension_id add nothing to the current record.
                    if (value_id.Length != 0 || dimension_id.Length != 0)
                    {
                        if (rest_value.Length != 0)
                        {
                            // Dimension NAME => Get field number in the first row which saved dimension NAME
                            int idx = m_dim_name_list.IndexOf(rest_value);
                            // A new header name and its cell are appended together. This keeps the
                            // record the same length as the header, so the new index lines up.
                            if (idx == -1)
                            {
                                // Dimension NAME
                                m_dim_name_list.Add(rest_value);
                                record.Add(value_text_defaultlanguage);
                            }
                            else
                            {
                                record[idx] = value_text_defaultlanguage;
                            }

                            if(with_value_iso && value_iso.Length != 0)
                            {
                                // The ISO code gets its own column named after the dimension plus
                                // "_ISO".
                                idx = m_dim_name_list.IndexOf(rest_value + "_ISO");
                                if (idx == -1)
                                {
                                    m_dim_name_list.Add(rest_value + "_ISO");
                                    record.Add(value_iso);
                                }
                                else
                                {
                                    record[idx] = value_iso;
                                }
                            }
                        }
                    }
                }
            }

            // The last record is closed after the loop in the same way as inside it, so the final
            // date is not lost.
            if (record.Count != 0)
            {
                int idx = m_dim_name_list.IndexOf("macrobondtimeseries");
                if (idx == -1)
                {
                    m_dim_name_list.Add("macrobondtimeseries");
                    record.Add(label_str);
                }
                else
                {
                    record[idx] = label_str;
                }
                m_resultList.Add(record);
            }
            
            reader.Close();
            dcommand.Dispose();
            conn.Close();

            // Callers read the three items by position: the header list, the records, and the
            // periodicity string.
            return new List<object>() { m_dim_name_list, m_resultList, periodType };
        }

        /// <summary>
        /// A string of at least eight characters that is not a whole integer is parsed as a date
        /// using the current culture and reformatted. For example, "15.03.2021" under a
        /// day.month.year culture gives "2021-03-15". Anything else, such as "", "*", "2021" or
        /// "20210315", is returned unchanged. A null input throws on Length, and an unparseable
        /// date throws from Convert.ToDateTime.
        /// </summary>
        public string convertPeriodToCustomFormat(string p_periodStr, string p_customFormat)
        {
            DateTime m_dt;
            int m_integer;
            if(p_periodStr.Length >= 8 && !int.TryParse(p_periodStr, out m_integer))
            {
                m_dt = System.Convert.ToDateTime(p_periodStr);
                return m_dt.ToString(p_customFormat);
            }
            return p_periodStr;
        }
    }
}
