namespace ADONETUtilities
{
	using System.Data.SqlClient;
	using System.Windows.Forms;

	/// <summary>
	/// Creates a database on the SQL Server of this machine and runs statements on it.
	/// </summary>
	public class SQLServerCreator : IDbCreator
	{
		/// <summary>
		/// The number of SQL Server's error "Database already exists".
		/// </summary>
		private const int DatabaseExists = 1801;
		private SqlConnection m_connection = null;

		private static string ConnectionString(string name, string userId, string password)
		{
			return "Data Source=localhost;Initial Catalog=" + name + ";User ID=" + userId + ";Password=" + password;
		}

		/// <summary>
		/// Creates the database; true when it was created or already exists.
		/// </summary>
		public bool CreateDatabase(string name, string userId, string password)
		{
			try
			{
				// The database is created from master, because a connection whose catalog does not
				// exist yet cannot open.
				using (SqlConnection connection = new SqlConnection(ConnectionString("master", userId, password)))
				{
					connection.Open();
					new SqlCommand("CREATE DATABASE [" + name + "]", connection).ExecuteNonQuery();
				}
			}
			catch (SqlException e)
			{
				// 1801 counts as success, so running this again on the same name goes on to load
				// the samples; any other error is shown and stops.
				if (e.Number != DatabaseExists)
				{
					MessageBox.Show(e.Message);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Opens the connection to the database that ExecuteSQL uses.
		/// </summary>
		public bool Connect(string name, string userId, string password)
		{
			try
			{
				m_connection = new SqlConnection(ConnectionString(name, userId, password));
				m_connection.Open();
				return true;
			}
			catch (SqlException e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
		}

		/// <summary>
		/// Closes the connection, if there is one.
		/// </summary>
		public void Disconnect()
		{
			if (m_connection != null)
			{
				m_connection.Close();
			}
		}

		public bool ExecuteSQL(string sql)
		{
			try
			{
				// Uses the connection Connect opened, so Connect must have returned true first.
				new SqlCommand(sql, m_connection).ExecuteNonQuery();
				return true;
			}
			catch (SqlException e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
		}
	}
}
