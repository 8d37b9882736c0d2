// Stand-in for Microsoft SQL Server on this machine: it speaks as much of TDS 7.4 as
// System.Data.SqlClient needs to log in and run batches, and runs each statement on SQLite.
namespace SqlServer
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using Mono.Data.Sqlite;

	/// <summary>
	/// Listens on 127.0.0.1:1433; each database is the file FOLDER/NAME.db, and master is in memory.
	/// </summary>
	public class SqlServerStandIn
	{
		private string m_folder;

		public SqlServerStandIn(string folder)
		{
			m_folder = folder;
			Directory.CreateDirectory(folder);
		}

		static void Main(string[] args)
		{
			new SqlServerStandIn(args[0]).Start().Join();
		}

		/// <summary>
		/// Starts listening on a background thread, one more thread for each client.
		/// </summary>
		public Thread Start()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
			listener.Start();
			Thread thread = new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		private void Serve(TcpClient client)
		{
			SqliteConnection db = null;
			try
			{
				Stream stream = client.GetStream();
				int type;
				byte[] message;
				while ((message = Read(stream, out type)) != null)
				{
					MemoryStream reply = new MemoryStream();
					BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
					if (type == 0x12)
					{
						// PRELOGIN: VERSION, then ENCRYPTION "not supported"
						w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 });
					}
					else if (type == 0x10)
					{
						// Only the database name is read from the login message; the user ID and
						// password are never checked, so any login succeeds, unlike SQL Server,
						// which rejects wrong credentials.
						db = Login(w, Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), 2 * BitConverter.ToUInt16(message, 70)));
					}
					else if (type == 0x01)
					{
						int headers = BitConverter.ToInt32(message, 0);
						Batch(w, db, Encoding.Unicode.GetString(message, headers, message.Length - headers).Trim());
					}
					else
					{
						continue;
					}
					int length = (int)reply.Length + 8;
					stream.Write(new byte[] { 4, 1, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 }, 0, 8);
					stream.Write(reply.ToArray(), 0, length - 8);
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				if (db != null)
				{
					db.Dispose();
				}
				client.Close();
			}
		}

		/// <summary>
		/// Reads one message, which may span several packets; null when the client has gone.
		/// </summary>
		private static byte[] Read(Stream stream, out int type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do
			{
				if (!Fill(stream, header))
				{
					return null;
				}
				type = header[0];
				byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
				if (!Fill(stream, body))
				{
					return null;
				}
				message.Write(body, 0, body.Length);
			}
			while ((header[1] & 1) == 0);
			return message.ToArray();
		}

		private static bool Fill(Stream stream, byte[] buffer)
		{
			for (int done = 0, read; done < buffer.Length; done += read)
			{
				if ((read = stream.Read(buffer, done, buffer.Length - done)) <= 0)
				{
					return false;
				}
			}
			return true;
		}

		private SqliteConnection Login(BinaryWriter w, string name)
		{
			string path = Path.Combine(m_folder, name + ".db");
			if (name == string.Empty || String.Compare(name, "master", true) == 0)
			{
				name = "master";
				// Each connection to master gets a new, empty in-memory SQLite database, so
				// nothing created there outlasts the connection, unlike SQL Server's master.
				path = ":memory:";
			}
			else if (!File.Exists(path))
			{
				Error(w, 4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
				return null;
			}
			Token(w, 0xE3, b => { b.Write((byte)1); Name(b, name); Name(b, "master"); });
			Token(w, 0xAD, b => { b.Write(new byte[] { 1, 0x74, 0, 0, 4 }); Name(b, "SqlServer"); b.Write(new byte[] { 11, 0, 0, 0 }); });
			Done(w, 0, 0);
			SqliteConnection db = new SqliteConnection("Data Source=" + path);
			db.Open();
			return db;
		}

		private void Batch(BinaryWriter w, SqliteConnection db, string sql)
		{
			Match database = Regex.Match(sql, @"^CREATE\s+DATABASE\s+\[?([^\]]+?)\]?$", RegexOptions.IgnoreCase);
			Match procedure = Regex.Match(sql, @"^CREATE\s+PROC(EDURE)?\s+(\S+)", RegexOptions.IgnoreCase);
			try
			{
				if (database.Success)
				{
					string path = Path.Combine(m_folder, database.Groups[1].Value + ".db");
					if (File.Exists(path))
					{
						Error(w, 1801, "Database '" + database.Groups[1].Value + "' already exists. Choose a different database name.");
						return;
					}
					File.WriteAllBytes(path, new byte[0]);
					Done(w, 0x10, 0);
					return;
				}
				SqliteCommand command = new SqliteCommand(sql, db);
				if (procedure.Success)
				{
					// SQLite has no stored procedures: their definitions are kept in a table
					new SqliteCommand("CREATE TABLE IF NOT EXISTS sys_procedures (Name text PRIMARY KEY, Definition text)", db).ExecuteNonQuery();
					command.CommandText = "INSERT INTO sys_procedures VALUES (@name, @sql)";
					command.Parameters.AddWithValue("@name", procedure.Groups[2].Value);
					command.Parameters.AddWithValue("@sql", sql);
				}
				Done(w, 0x10, Math.Max(0, command.ExecuteNonQuery()));
			}
			catch (SqliteException e)
			{
				// Errors carry SQLite's codes and messages, not SQL Server's numbers, so a number
				// such as 1801 comes only from the CREATE DATABASE branch above.
				Error(w, (int)e.ErrorCode, e.Message);
			}
		}

		private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
		{
			MemoryStream data = new MemoryStream();
			body(new BinaryWriter(data, Encoding.Unicode));
			w.Write(token);
			w.Write((ushort)data.Length);
			w.Write(data.ToArray());
		}

		private static void Name(BinaryWriter w, string name)
		{
			w.Write((byte)name.Length);
			w.Write(name.ToCharArray());
		}

		private static void Error(BinaryWriter w, int number, string message)
		{
			Token(w, 0xAA, b =>
			{
				b.Write(number);
				b.Write(new byte[] { 1, 16 });
				b.Write((ushort)message.Length);
				b.Write(message.ToCharArray());
				Name(b, "localhost");
				Name(b, "");
				b.Write(1);
			});
			Done(w, 2, 0);
		}

		private static void Done(BinaryWriter w, int status, long count)
		{
			w.Write((byte)0xFD);
			w.Write((ushort)status);
			w.Write((ushort)0);
			w.Write(count);
		}
	}
}
