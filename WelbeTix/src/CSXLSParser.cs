/*
 * Reads a CSV file through the Jet OLE DB text driver: the file's directory acts as the database
 * and the file name as the table, with the first row taken as headers (HDR=YES). ReadCSV returns a
 * DataSet whose table is named "TableName". ReadCSVToArrayList flattens the rows into a list of
 * string lists. Both return null for a missing file, a failed connection, a file name containing
 * ']', or any query error, which is printed to the console.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using System.Data.OleDb;

namespace WelbeTix
{
	/// <summary>
	/// Summary description for CSXLSParser.
	/// </summary>
	public class CSXLSParser
	{
		public CSXLSParser()
		{
			
		}

		#region ReadCSV
		/// <summary>
		/// Open and read from CSV file.
		/// </summary>
		/// <param name="file">File name with full path.</param>
		/// <returns>DataSet. The result of the table result is store into index 0.
		/// </returns>
		public DataSet ReadCSV(string file)
		{
			if(!File.Exists(file))
				return null;
                
			DataSet ds = new DataSet();
			OleDbConnection MyConnection =null;
			// Data Source is the directory rather than the file, and the text driver then treats
			// each file in it as a table.
			string connectionString="Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Path.GetDirectoryName(file)+";Extended Properties=\"Text;HDR=YES;\"";
		
			try 
			{
				MyConnection = new OleDbConnection();
				MyConnection.ConnectionString = connectionString;
				MyConnection.Open();
			}
			catch
			{
				Console.WriteLine("Database connection can't be established");
				return null;
			}

			try 
			{
				string tableName = Path.GetFileName(file);
				// A ']' would end the bracketed table name in the SQL early, so such names return
				// null instead.
				if (tableName.IndexOf(']') >= 0)
					return null;
				string sqlstring=string.Format("SELECT * FROM [{0}]",tableName);
				OleDbDataAdapter myCommand = new OleDbDataAdapter(sqlstring,MyConnection);
				myCommand.SelectCommand.ExecuteNonQuery();
				// The filled table is named "TableName", so callers find it at Tables[0] or
				// Tables["TableName"].
				myCommand.Fill(ds,"TableName");
			}
			catch(Exception sqlException)
			{
				Console.WriteLine(sqlException.Message);
				return null;
			}
			finally
			{  
				// This finally block also runs on the early returns inside the try, so the
				// connection is disposed on those paths too.
				if(MyConnection != null) 
					MyConnection.Dispose();
			}

			return ds;	
		}

		public ArrayList ReadCSVToArrayList(string file)
		{
			ArrayList MyDataList=new ArrayList();
			if(!File.Exists(file))
				return null;
                
			DataSet ds = new DataSet();
			OleDbConnection MyConnection =null;
			string connectionString="Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+Path.GetDirectoryName(file)+";Extended Properties=\"Text;HDR=YES;\"";
		
			try 
			{
				MyConnection = new OleDbConnection();
				MyConnection.ConnectionString = connectionString;
				MyConnection.Open();
			}
			catch
			{
				Console.WriteLine("Database connection can't be established");
				return null;
			}

			try 
			{
				string tableName = Path.GetFileName(file);
				if (tableName.IndexOf(']') >= 0)
					return null;
				string sqlstring=string.Format("SELECT * FROM [{0}]",tableName);
				OleDbDataAdapter myCommand = new OleDbDataAdapter(sqlstring,MyConnection);
				myCommand.SelectCommand.ExecuteNonQuery();
				myCommand.Fill(ds,"TableName");

				foreach(DataTable dt in ds.Tables)
				{
					foreach(DataRow row in dt.Rows)
					{ 
						ArrayList rowDataList=new ArrayList();
						foreach(DataColumn col in dt.Columns) 
						{
							// Empty cells are skipped, so rows can differ in length and later
							// values shift left: a row a,,c yields [a, c].
							if (row[col.ToString()].ToString().Length>0) 
							{
								rowDataList.Add( row[col.ToString()].ToString() );
							}
						}

						// Each data row adds a list, even when every cell was empty, so the result
						// has one entry per row.
						MyDataList.Add(rowDataList);
					}
				}
			}
			catch(Exception sqlException)
			{
				Console.WriteLine(sqlException.Message);
				return null;
			}
			finally
			{  
				if(MyConnection != null) 
					MyConnection.Dispose();
			}

			return MyDataList;	
		}

		#endregion ReadCSV
	}
}
