namespace ADONETUtilities
{
	/// <summary>
	/// Runs the statements that create the samples on a database.
	/// </summary>
	public interface IDbCreator
	{
		/// <summary>
		/// Runs one statement; false when it failed.
		/// </summary>
		bool ExecuteSQL(string sql);
	}
}
