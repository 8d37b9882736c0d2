namespace LoadSQLServer.Tests
{
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using Mono.Data.Sqlite;
	using SqlServer;
	using Xunit;

	/// <summary>
	/// Drives Form1 as a user does, against the SQL Server stand-in on a new folder.
	/// </summary>
	public class Form1Tests
	{
		/// <summary>
		/// Joins the row counts of both tables, the name of the index on Orders that has a CREATE
		/// statement, and the stored procedure's name. The sql IS NOT NULL test skips the automatic
		/// index that SQLite builds for the int primary key. After one load of the samples, the
		/// result is Loaded.
		/// </summary>
		private const string Samples = "SELECT (SELECT count(*) FROM Customers) || ' ' || (SELECT count(*) FROM Orders) || ' ' || (SELECT name FROM sqlite_master WHERE type = 'index' AND tbl_name = 'Orders' AND sql IS NOT NULL) || ' ' || (SELECT Name FROM sys_procedures)";
		private const string Loaded = "3 4 IX_Orders_CustomerID GetCustomerOrders";
		/// <summary>
		/// The random name gives each run an empty folder, so no database exists until a test makes
		/// it.
		/// </summary>
		private static readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private List<string> m_messages = new List<string>();

		/// <summary>
		/// Runs once for the class, so only one listener takes port 1433.
		/// </summary>
		static Form1Tests()
		{
			new SqlServerStandIn(Folder).Start();
		}

		private static Form1 Show()
		{
			Form1 form = new Form1();
			form.Show();
			return form;
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Presses Create, closing each message box that opens and keeping its text.
		/// </summary>
		private void Create(Form1 form)
		{
			// The timer fires while the modal message box pumps messages. Each tick copies
			// Application.OpenForms before closing boxes, and it reads Mono's private message box
			// field to keep the text.
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form box in new ArrayList(Application.OpenForms))
					{
						if (box.Visible && box.GetType().Name == "MessageBoxForm")
						{
							m_messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
							box.Close();
						}
					}
				};
				timer.Start();
				Find<Button>(form, "m_btnCreate").PerformClick();
			}
		}

		private static string Query(string database, string sql)
		{
			using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(Folder, database + ".db")))
			{
				db.Open();
				return new SqliteCommand(sql, db).ExecuteScalar().ToString();
			}
		}

		[Fact]
		public void StartShowsTheDefaultNameWithTheFocusOnUserId()
		{
			using (Form1 form = Show())
			{
				Assert.Equal("SQL Server Creator", form.Text);
				Assert.Equal(Form1.DefaultDatabase, Find<TextBox>(form, "m_tbDatabaseName").Text);
				Assert.Same(Find<TextBox>(form, "m_tbUserID"), form.ActiveControl);
			}
		}

		[Fact]
		public void CreateMakesTheDatabaseAndLoadsTheSamples()
		{
			using (Form1 form = Show())
			{
				Create(form);
			}
			Assert.Equal(new[] { "Finished creating sample database." }, m_messages);
			Assert.Equal(Loaded, Query(Form1.DefaultDatabase, Samples));
		}

		[Fact]
		public void CreateWithoutTheBoxLoadsOnlyAnExistingDatabase()
		{
			File.WriteAllBytes(Path.Combine(Folder, "Existing.db"), new byte[0]);
			using (Form1 form = Show())
			{
				Find<CheckBox>(form, "m_cbCreateIfNeeded").Checked = false;
				Find<TextBox>(form, "m_tbDatabaseName").Text = "Existing";
				Create(form);
				Find<TextBox>(form, "m_tbDatabaseName").Text = "Missing";
				Create(form);
			}
			Assert.Equal(Loaded, Query("Existing", Samples));
			Assert.False(File.Exists(Path.Combine(Folder, "Missing.db")));
			Assert.StartsWith("Cannot open database \"Missing\" requested by the login.", m_messages[1]);
		}

		[Fact]
		public void CreateNeedsANameAndAUserIdAndWarnsOfAnotherName()
		{
			using (Form1 form = Show())
			{
				ErrorProvider errors = (ErrorProvider)typeof(Form1).GetField("m_errorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				TextBox name = Find<TextBox>(form, "m_tbDatabaseName");
				TextBox userId = Find<TextBox>(form, "m_tbUserID");
				name.Text = " ";
				Create(form);
				Assert.Equal("You must specify a database name", errors.GetError(name));
				name.Text = "Other";
				// The warning appears as soon as the text changes, without pressing Create.
				Assert.StartsWith("Warning: If you use a different database name", errors.GetError(name));
				userId.Text = "";
				Create(form);
				Assert.Equal("You must specify a User ID to connect to SQL Server.", errors.GetError(userId));
			}
			Assert.Equal(new[] { "You must specify a database name", "You must specify a User ID to connect to SQL Server." }, m_messages);
			// Neither press reached the server: the first had no name and the second no user ID.
			Assert.False(File.Exists(Path.Combine(Folder, "Other.db")));
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			Form1 form = Show();
			Find<Button>(form, "m_btnExit").PerformClick();
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void CreateAgainFindsTheDatabaseThereAndReportsTheSamplesThatExist()
		{
			using (Form1 form = Show())
			{
				Find<TextBox>(form, "m_tbDatabaseName").Text = "Twice";
				Create(form);
				// Cleared so that only the second press's messages are counted.
				m_messages.Clear();
				Create(form);
			}
			// no word of 1801: each of the six statements fails on its own, then the summary
			Assert.Equal(7, m_messages.Count);
			Assert.Equal("At least one problem occured while creating sample database", m_messages[6]);
			// The failed second load leaves the first load's rows as they were.
			Assert.Equal(Loaded, Query("Twice", Samples));
		}
	}
}
