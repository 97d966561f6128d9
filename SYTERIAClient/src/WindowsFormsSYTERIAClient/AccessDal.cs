using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

namespace WindowsFormsSYTERIAClient
{
    class AccessDal
    {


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
			odbccommand.CommandText = "set statement_timeout=299000;";
			try
			{
				odbccommand.ExecuteReader().Close();
			}
			catch
			{
				dbconnection.Close();
				throw;
			}
			finally
			{
				odbccommand.Dispose();
			}
            
			return dbconnection;
        }


        protected static string escapeLiteral(string p_value)
        {
            if (p_value == null)
            {
                return "";
            }
            return p_value.Replace("'", "''");
        }


        public List<TreeNode> getTopicFromDB(string p_odbc_name)
        {
            OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return new List<TreeNode>();
			}
			
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			OdbcDataReader odbcdatareader = null;

			List<string> list = new List<string>();
			List<string> list2 = new List<string>();
            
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
                object obj = odbcdatareader.GetValue(0);
                object obj2 = odbcdatareader.GetValue(1);
                id = null;
                tx = null;
                if (obj != null)
                {
                    id = obj.ToString();
                }
                if (obj2 != null)
                {
                    tx = obj2.ToString();
                }
                if (id != null && tx != null)
                {
                    id = id.Trim();
                    tx = tx.Trim();
                    if (tx.Length == 0)
                    {
                        tx = id;
                    }
                    if (nFields > 3)
                    {
                        odbcdatareader.GetString(2);
                    }
                    if (id.Length != 0)
                    {
                        list.Add(id);
                        list2.Add(tx);
                    }
                }
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();

            List<TreeNode> list3 = new List<TreeNode>();
            for (int i = 0; i < list.Count; i++)
            {
                 id = list[i];
                 tx = list2[i];
                 TreeNode treeNode = new TreeNode(id);
                 treeNode.Name = id;
                 treeNode.Text = tx;
                 list3.Add(treeNode);
            }
			return list3;
        }


		
		public List<TreeNode> getNextLevelFromDB(string p_identifer, string p_odbc_name, System.Drawing.Font p_treeFont)
		{
			string id = p_identifer.Trim();
			List<TreeNode> list = new List<TreeNode>();
			OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return list;
			}
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			OdbcDataReader odbcdatareader = null;
			string str = "select * from mb_nextlevel_zmq(" + id + ");";
			odbccommand.CommandText = str;
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
				System.Windows.Forms.Application.DoEvents();
			}
			catch (Exception ex)
			{
				string text = ex.Message;
				text = "nextlevel returned error:\n\n" + text;
				MessageBox.Show(text, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
				return list;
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
					if (tx.Length == 0)
					{
						tx = oi;
					}
					if (nFields > 3)
					{
						hh = odbcdatareader.GetString(2);
					}
					if (oi.Length != 0)
					{
						TreeNode treeNode = new TreeNode(oi);
						treeNode.Name = oi;
						treeNode.Text = tx;
						treeNode.Tag = hh;
						if (tx.EndsWith("\t") || tx.StartsWith("∩"))
						{
							if (Convert.ToInt32(oi) < 0)
							{
								Font font = new Font(p_treeFont, FontStyle.Italic);
								treeNode.NodeFont = font;
							}
						}
						else if (Convert.ToInt32(oi) < 0)
						{
							Font font2 = new Font(p_treeFont, FontStyle.Italic);
							treeNode.NodeFont = font2;
						}
						else
						{
							Font font3 = new Font(p_treeFont, FontStyle.Regular);
							treeNode.NodeFont = font3;
						}
						list.Add(treeNode);
					}
				}
			}
			odbcdatareader.Close();
			odbccommand.Dispose();
			dbconnection.Close();
			return list;
		}

		
        public List<Object> getSelectionFromDB(string p_idValuesPathStr, string p_odbc_name)
        {
            List<Object> list = new List<Object>();
            List<string> list2 = new List<string>();
            List<string> list3 = new List<string>();
            List<List<string>> list4 = new List<List<string>>();
            List<List<string>> list5 = new List<List<string>>();
            OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return list;
			}
			OdbcCommand odbccommand = dbconnection.CreateCommand();
            string text = "select * from mb_selection_zmq(" + p_idValuesPathStr + ");";
            odbccommand.CommandText = text;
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
				return list;
			}
			
			int nFields = odbcdatareader.FieldCount;
            while (odbcdatareader.Read())
            {
                string s = "";
                bool newone = false;
                List<string> list6 = new List<string>();
                int num = -1;
                for (int i = 0; i < nFields; i++)
                {
                    object @object = odbcdatareader.GetValue(i);
                    s = "";
                    if (@object != null)
                    {
                        s = @object.ToString();
                    }
                    if (i == 0)
                    {
                        num = list3.IndexOf(s);
                        if (num == -1)
                        {
                            list3.Add(s);
                            newone = true;
                        }
                    }
                    else if (i == 1)
                    {
                        if (newone)
                        {
                            list2.Add(s);
                        }
                    }
                    else if (i == 2)
                    {
                        if (newone)
                        {
                            list6 = new List<string>();
                            list6.Add(s);
                            list5.Add(list6);
                        }
                        else
                        {
                            list6 = list5[num];
                            list6.Add(s);
                            list5[num] = list6;
                        }
                    }
                    else if (i == 3)
                    {
                        if (newone)
                        {
                            list6 = new List<string>();
                            list6.Add(s);
                            list4.Add(list6);
                        }
                        else
                        {
                            list6 = list4[num];
                            list6.Add(s);
                            list4[num] = list6;
                        }
                    }
                }
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();
            list.Add(list2);
            list.Add(list3);
            list.Add(list4);
            list.Add(list5);
            return list;
        }



		public List<List<string>> getShowTSFromDB(List<string> p_idValuesStrList, string p_odbc_name)
		{
			List<List<string>> list = new List<List<string>>();
			List<string> list2 = new List<string>();
			OdbcConnection dbconnection = getDBConnection(p_odbc_name);
			if (dbconnection == null)
			{
				return new List<List<string>>();
			}
			
			OdbcCommand odbccommand = dbconnection.CreateCommand();
			OdbcDataReader odbcdatareader = null;
			string text = p_idValuesStrList[0];
			string str = "select * from mb_listseries_zmq(" + text + ");";
			odbccommand.CommandText = str;
			try
			{
				odbcdatareader = odbccommand.ExecuteReader();
			}
			catch (Exception ex)
			{
				string text2 = ex.Message;
				text2 = "listseries returned error:\n\n" + text2;
				MessageBox.Show(text2, "SYTERIA Excel Client Info."
				  , MessageBoxButtons.OK, MessageBoxIcon.Error);
				odbccommand.Dispose();
				dbconnection.Close();
				return new List<List<string>>();
			}
			
			int nFields = odbcdatareader.FieldCount;
			List<string> list3 = new List<string>();
			int i;
			for (i = 0; i < nFields; i++)
			{
				list3.Add(odbcdatareader.GetName(i));
			}
			list.Add(list3);
			for (i = 0; i < p_idValuesStrList.Count; i++)
			{
				if (i > 0)
				{
					text = p_idValuesStrList[i];
					if (text.Length == 0)
					{
						continue;
					}
					odbcdatareader.Close();
					str = "select * from mb_listseries_zmq(" + text + ");";
					odbccommand.CommandText = str;
					try
					{
						odbcdatareader = odbccommand.ExecuteReader();
					}
					catch (Exception ex2)
					{
						string text2 = ex2.Message;
						text2 = "listseries returned error:\n\n" + text2;
						MessageBox.Show(text2, "SYTERIA Excel Client Info."
						  , MessageBoxButtons.OK, MessageBoxIcon.Error);
						odbccommand.Dispose();
						dbconnection.Close();
						return new List<List<string>>();
					}
				}
				while (odbcdatareader.Read())
				{
					list2 = new List<string>();
					string text3 = "";
					for (int j = 0; j < nFields; j++)
					{
						object obj = null;
						if (!odbcdatareader.IsDBNull(j))
						{
							obj = odbcdatareader.GetValue(j);
						}
						text3 = "";
						if (obj != null)
						{
							string text4 = obj.GetType().ToString();
							if (text4.Equals("System.String"))
							{
								text3 = obj.ToString();
							}
							else if (text4.Equals("System.DateTime"))
							{
								string format = "yyyy-MM-dd";
								text3 = ((DateTime)obj).ToString(format);
							}
							else if (text4.Equals("System.Double"))
							{
								text3 = ((double)obj).ToString();
							}
						}
						if (j == 0 && text3.Length == 0)
						{
							break;
						}
						list2.Add(text3);
					}
					if (list2.Count > 0)
					{
						list.Add(list2);
					}
				}
			}
			odbcdatareader.Close();
			odbccommand.Dispose();
			dbconnection.Close();
			return list;
		}


        public List<List<string>> getDataFromDB(string p_identifer, string p_periodType, string p_odbc_name)
        {
            List<List<string>> list = new List<List<string>>();
            List<string> list2 = new List<string>();
            if (p_identifer == null || p_identifer.Length == 0)
            {
                return list;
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
            int ye_prev = 0;
            int counter = 0;
            while (odbcdatareader.Read())
            {
                list2 = new List<string>();
                string text = "";
                for (int i = 0; i < nFields; i++)
                {
                    object @object = odbcdatareader.GetValue(i);
                    text = "";
                    if (@object != null)
                    {
                        string text2 = @object.GetType().ToString();
                        if (text2.Equals("System.String"))
                        {
                            text = @object.ToString();
                        } 
                        else if (text2.Equals("System.DateTime"))
                        {
                            string format = "yyyy-MM-dd";
                            text = ((DateTime)@object).ToString(format);
                            if (text != null && text.Length != 0)
                            {
                                int ye = int.Parse(text.Substring(0, 4));
                                if (ye_prev != 0 && ye - ye_prev > 1)
                                {
                                    for (int yei = ye_prev + 1; yei < ye; yei++)
                                    {
                                        int step = 1;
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
                                                List<string> list3 = new List<string>();
                                                list3.Add(p_identifer);
                                                list3.Add(dat);
                                                list3.Add("");
                                                list.Add(list3);
                                            }
                                        }
                                    }
                                }
                                ye_prev = ye;
                            }
                        }
                        else if (text2.Equals("System.Double"))
                        {
                            text = ((double)@object).ToString();
                        }
                    }
                    if (i == 0 && text.Length == 0)
                    {
                        break;
                    }
                    list2.Add(text);
                }
                if (list2.Count > 0)
                {
                    counter++;
                    list.Add(list2);
                }
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();
			return list;
        }


		
        public List<List<string>> getLabelMetaDataFromDB(string p_labelsStr, string p_odbc_name)
        {
            List<List<string>> list = new List<List<string>>();
            List<string> list2 = new List<string>();
            if (p_labelsStr != null && p_labelsStr.Length != 0)
            {
                string[] array = new string[]
                {
                    ",",
                    " "
                };
				string[] array2 = p_labelsStr.Split(array, StringSplitOptions.RemoveEmptyEntries);
				bool flag = false;
                foreach (string p_odbc_nameAndLabelStr in array2)
                {
					string p_odbc_name2 = p_odbc_name;
                    string text = p_odbc_nameAndLabelStr;
                    int num = 0;
                    int num2 = 0;
                    num = text.IndexOf(':', num2);
                    if (num >= 0)
                    {
                        p_odbc_name2 = p_odbc_nameAndLabelStr.Substring(num2, num - num2).Trim();
                        text = p_odbc_nameAndLabelStr.Substring(num - num2 + 1).Trim();
                    }
					OdbcConnection dbconnection = getDBConnection(p_odbc_name2);
					if (dbconnection == null)
					{
						return new List<List<string>>();
					}
					OdbcCommand odbccommand = dbconnection.CreateCommand();
					odbccommand.CommandText = "select * from mb_timeseriesmetadata_zmq('" + escapeLiteral(text) + "');";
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
                        return list;
                    }
                    int nFields = odbcdatareader.FieldCount;
                    if (!flag)
                    {
                        List<string> list3 = new List<string>();
                        for (int i = 0; i < nFields; i++)
                        {
                            list3.Add(odbcdatareader.GetName(i));
                        }
                        list.Add(list3);
                        flag = true;
                    }
                    while (odbcdatareader.Read())
                    {
                        list2 = new List<string>();
                        string text2 = "";
                        for (int j = 0; j < nFields; j++)
                        {
                            object obj = null;
                            if (!odbcdatareader.IsDBNull(j))
                            {
                                obj = odbcdatareader.GetValue(j);
                            }
                            text2 = "";
                            if (obj != null)
                            {
                                string text3 = obj.GetType().ToString();
                                if (text3.Equals("System.String"))
                                {
                                    text2 = obj.ToString();
                                }
                                else if (text3.Equals("System.DateTime"))
                                {
                                    string format = "yyyy-MM-dd";
                                    text2 = ((DateTime)obj).ToString(format);
                                }
                                else if (text3.Equals("System.Double"))
                                {
                                    text2 = ((double)obj).ToString();
                                }
                            }
                            if (j == 0 && text2.Length == 0)
                            {
                                break;
                            }
                            if (j == 0)
                            {
                                text2 = p_odbc_nameAndLabelStr;
                            }
                            list2.Add(text2);
                        }
                        if (list2.Count > 0)
                        {
                            list.Add(list2);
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
            return list;
        }

        public List<Object> getPivotDataFromDB(string p_identifer, string p_label_str, List<string> p_dim_name_list, string p_odbc_name)
        {
            List<List<string>> list = new List<List<string>>();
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
            int counter = 0;
            bool b_value_iso = false;
            for (int i = 0; i < nFields; i++)
            {
                if (odbcdatareader.GetName(i).Equals("value_iso"))
                {
                    b_value_iso = true;
                    break;
                }
            }
            string pre_value_id = "";
			List<string> list2 = new List<string>();
			List<string> dim_list = new List<string>(p_dim_name_list);
			List<string> list3 = new List<string>();
			string periodizitaet = "";
			string labels = p_label_str;
            while (odbcdatareader.Read())
            {
                counter++;
                string dat = "";
                string dimension_code = "";
                string val = "";
                string dimension_id = "";
                string value_id = "";
                string uevagnam = "";
                string jahr = "";
                string jahr_t = "";
                string jahr_tp1 = "";
                string monat = "";
                string quam = "";
                string tag = "";
                string dimension_text = "";
                string value_text = "";
                string value_code = "";
                string value_iso = "";
                string value_cn = "";
                bool is_value = false;
                System.Windows.Forms.Application.DoEvents(); 
				for (int i = 0; i < nFields; i++)
                {
                    object object2 = odbcdatareader.GetValue(i);
					string text = object2.GetType().ToString();
					dat = "";
                    if (object2 != null)
                    {
						dat = object2.ToString();
                        if (i == 1)
                        {
                            if (text.Equals("System.DateTime"))
                            {
                                string format = "yyyy-MM-dd";
								dat = ((DateTime)object2).ToString(format);
								format = "yyyy";
								jahr = ((DateTime)object2).ToString(format);
								jahr_t = (Convert.ToInt32(jahr) - 1).ToString();
								jahr_tp1 = (Convert.ToInt32(jahr) + 1).ToString();
								format = "MM";
								monat = ((DateTime)object2).ToString(format);
								format = "dd";
								tag = ((DateTime)object2).ToString(format);
								int num = Convert.ToInt32(monat);
								if (num >= 1 && num <= 3)
								{
									quam = "1";
								}
								else if (num >= 4 && num <= 6)
								{
									quam = "2";
								}
								else if (num >= 7 && num <= 9)
								{
									quam = "3";
								}
								else if (num >= 10 && num <= 12)
								{
									quam = "4";
								}
                            }
                            uevagnam = dat;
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
				if (dimension_code == "Periodizität" || dimension_code == "periodizitaet")
                {
                    periodizitaet = value_cn;
                }
                if (!uevagnam.Equals(pre_value_id))
                {
                    pre_value_id = uevagnam;
                    if (dim_list.Count == 0)
                    {
                        dim_list.Add("Jahr");
                        dim_list.Add("Quartal");
                        dim_list.Add("Monat");
                        dim_list.Add("Tag");
                        dim_list.Add("Wert");
                    }
                    if (list3.Count != 0)
                    {
                        int text2 = dim_list.IndexOf("macrobondtimeseries");
                        if (text2 == -1)
                        {
                            dim_list.Add("macrobondtimeseries");
                            list3.Add(labels);
                        }
                        else
                        {
                            list3[text2] = labels;
                        }
						list.Add(list3);
                    }
                    list3 = new List<string>();
                    if (!is_value)
                    {
						val = "";
                    }
                    for (int j = 0; j < dim_list.Count; j++)
                    {
                        list3.Add("");
                    }
					list3[0] = jahr;
					list3[1] = quam;
					list3[2] = monat;
					list3[3] = tag;
					list3[4] = val;
                    
                    is_value = false;
                }
                else if ((value_id.Length != 0 || dimension_id.Length != 0)
                  && dimension_code.Length != 0)
                {
                    int text2 = dim_list.IndexOf(dimension_code);
                    if (text2 == -1)
                    {
                        dim_list.Add(dimension_code);
                        list3.Add(val);
                    }
                    else
                    {
                        list3[text2] = val;
                    }
                    if (b_value_iso && value_iso.Length != 0)
                    {
                        text2 = dim_list.IndexOf(dimension_code + "_ISO");
                        if (text2 == -1)
                        {
                            dim_list.Add(dimension_code + "_ISO");
                            list3.Add(value_iso);
                        }
                        else
                        {
                            list3[text2] = value_iso;
                        }
                    }
                }
            }
            if (list3.Count != 0)
            {
                int text2 = dim_list.IndexOf("macrobondtimeseries");
                if (text2 == -1)
                {
                    dim_list.Add("macrobondtimeseries");
                    list3.Add(labels);
                }
                else
                {
                    list3[text2] = labels;
                }
                list.Add(list3);
            }
            odbcdatareader.Close();
            odbccommand.Dispose();
			dbconnection.Close();

            List<Object> list4 = new List<Object>();
            
            list4.Add(dim_list);
            list4.Add(list);
            list4.Add(periodizitaet);
            
            return list4;
        }
    }
}
