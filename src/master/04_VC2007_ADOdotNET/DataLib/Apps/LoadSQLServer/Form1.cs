/*
 * A Windows Forms dialog that collects a database name, user ID and password, then creates and
 * fills a SQL Server sample database. While the user types, the text-change handlers show hints
 * through the error provider but never block anything. The Create button runs CheckRequiredData
 * and, only if that passes, CreateAndLoadData. That method drives a SQLServerCreator through
 * optional database creation, then connection, then SampleCreator.CreateSamples. A retValue flag
 * carries success from step to step, and a ProgressDialog shows status along the way.
 */
namespace LoadSQLServer
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ADONETUtilities;




	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// OnDbNameTextChanged compares entries against this name, ignoring case.
		/// </summary>
		public const string DefaultDatabase = "ADONetSamples";
		private System.Windows.Forms.Button m_btnCreate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ErrorProvider m_errorProvider;
		private System.Windows.Forms.GroupBox m_gbDatabase;
		private System.Windows.Forms.CheckBox m_cbCreateIfNeeded;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_tbDatabaseName;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox m_tbUserID;
		private System.Windows.Forms.TextBox m_tbPassword;
		private System.Windows.Forms.Button m_btnExit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.m_btnCreate = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.m_errorProvider = new System.Windows.Forms.ErrorProvider();
			this.m_gbDatabase = new System.Windows.Forms.GroupBox();
			this.m_tbPassword = new System.Windows.Forms.TextBox();
			this.m_tbUserID = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.m_tbDatabaseName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_cbCreateIfNeeded = new System.Windows.Forms.CheckBox();
			this.m_btnExit = new System.Windows.Forms.Button();
			this.m_gbDatabase.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_btnCreate
			// 
			this.m_btnCreate.Location = new System.Drawing.Point(348, 191);
			this.m_btnCreate.Name = "m_btnCreate";
			this.m_btnCreate.TabIndex = 2;
			this.m_btnCreate.Text = "&Create";
			this.m_btnCreate.Click += new System.EventHandler(this.m_btnCreate_Click);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(496, 48);
			this.label1.TabIndex = 0;
			this.label1.Text = "This utility creates a database and populates it with the various test tables, in" +
				"dexes and stored procedures for the samples from ADO.NET Programming by Jordan Ha" +
				"le (from Bluebird  Publication)";
			// 
			// m_errorProvider
			// 
			this.m_errorProvider.DataMember = null;
			// 
			// m_gbDatabase
			// 
			this.m_gbDatabase.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_gbDatabase.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.m_tbPassword,
																					   this.m_tbUserID,
																					   this.label4,
																					   this.label3,
																					   this.m_tbDatabaseName,
																					   this.label2,
																					   this.m_cbCreateIfNeeded});
			this.m_gbDatabase.Location = new System.Drawing.Point(9, 56);
			this.m_gbDatabase.Name = "m_gbDatabase";
			this.m_gbDatabase.Size = new System.Drawing.Size(496, 129);
			this.m_gbDatabase.TabIndex = 1;
			this.m_gbDatabase.TabStop = false;
			this.m_gbDatabase.Text = "Database";
			// 
			// m_tbPassword
			// 
			this.m_tbPassword.Location = new System.Drawing.Point(70, 68);
			this.m_tbPassword.Name = "m_tbPassword";
			this.m_tbPassword.PasswordChar = '*';
			this.m_tbPassword.Size = new System.Drawing.Size(121, 20);
			this.m_tbPassword.TabIndex = 5;
			this.m_tbPassword.Text = "";
			// 
			// m_tbUserID
			// 
			this.m_tbUserID.Location = new System.Drawing.Point(70, 44);
			this.m_tbUserID.Name = "m_tbUserID";
			this.m_tbUserID.Size = new System.Drawing.Size(120, 20);
			this.m_tbUserID.TabIndex = 3;
			this.m_tbUserID.Text = "sa";
			this.m_tbUserID.TextChanged += new System.EventHandler(this.OnUserIdTextChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(9, 69);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(71, 15);
			this.label4.TabIndex = 4;
			this.label4.Text = "&Password:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(9, 46);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 15);
			this.label3.TabIndex = 2;
			this.label3.Text = "&User ID:";
			// 
			// m_tbDatabaseName
			// 
			this.m_tbDatabaseName.Location = new System.Drawing.Point(70, 20);
			this.m_tbDatabaseName.Name = "m_tbDatabaseName";
			this.m_tbDatabaseName.Size = new System.Drawing.Size(192, 20);
			this.m_tbDatabaseName.TabIndex = 1;
			this.m_tbDatabaseName.Text = DefaultDatabase;
			this.m_tbDatabaseName.TextChanged += new System.EventHandler(this.OnDbNameTextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(9, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 0;
			this.label2.Text = "&Name:";
			// 
			// m_cbCreateIfNeeded
			// 
			this.m_cbCreateIfNeeded.Checked = true;
			this.m_cbCreateIfNeeded.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_cbCreateIfNeeded.Location = new System.Drawing.Point(11, 96);
			this.m_cbCreateIfNeeded.Name = "m_cbCreateIfNeeded";
			this.m_cbCreateIfNeeded.Size = new System.Drawing.Size(240, 24);
			this.m_cbCreateIfNeeded.TabIndex = 6;
			this.m_cbCreateIfNeeded.Text = "C&reate database if it doesn\'t already exist";
			// 
			// m_btnExit
			// 
			this.m_btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnExit.Location = new System.Drawing.Point(429, 191);
			this.m_btnExit.Name = "m_btnExit";
			this.m_btnExit.TabIndex = 3;
			this.m_btnExit.Text = "E&xit";
			this.m_btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// Form1
			// 
			this.AcceptButton = this.m_btnCreate;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_btnExit;
			this.ClientSize = new System.Drawing.Size(512, 226);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_btnExit,
																		  this.m_gbDatabase,
																		  this.label1,
																		  this.m_btnCreate});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "SQL Server Creator";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.m_gbDatabase.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			this.m_tbDatabaseName.Text		= DefaultDatabase;
			// Replaces the designer's '*' with a bullet glyph once the form loads.
			this.m_tbPassword.PasswordChar  = '\u25CF';
			// Focus starts on the user ID because the database name is already filled in.
			this.ActiveControl				= this.m_tbUserID;
		}

		private void OnDbNameTextChanged(object sender, System.EventArgs e)
		{
			// Input made only of spaces counts as empty. The comparison ignores case, so
			// "adonetsamples" clears the warning.
			if ( this.m_tbDatabaseName.Text.Trim() == string.Empty )
			{
				m_errorProvider.SetError(this.m_tbDatabaseName , "You must specify a database name");
			}
			else if ( String.Compare(this.m_tbDatabaseName.Text , DefaultDatabase, true) != 0 )
			{
				m_errorProvider.SetError(this.m_tbDatabaseName , "Warning: If you use a different database name than the default (ADONetSamples), you will have to modify the samples");
			}
			else
			{
				m_errorProvider.SetError(this.m_tbDatabaseName , "");
			}
		}

		private void OnUserIdTextChanged(object sender, System.EventArgs e)
		{
			if ( this.m_tbUserID.Text.Trim() == string.Empty )
			{
				m_errorProvider.SetError(this.m_tbUserID , "You must specify a User ID to connect to SQL Server.");
			}
			else
			{
				m_errorProvider.SetError(this.m_tbUserID , "");
			}
		}

		private void m_btnCreate_Click(object sender, System.EventArgs e)
		{
			if ( CheckRequiredData() )
			{
				CreateAndLoadData();
			}
			
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private bool CheckRequiredData()
		{
			bool	retValue	= true;

			// Clears leftover user and password hints first. The password is never required, so an
			// empty one passes.
			m_errorProvider.SetError(this.m_tbUserID , "");
			m_errorProvider.SetError(this.m_tbPassword , "");

			// Checks stop at the first failure: if the name and user ID are both empty, only the
			// name message appears.
			if ( this.m_tbDatabaseName.Text.Trim() == string.Empty )
			{
				m_errorProvider.SetError(this.m_tbDatabaseName , "You must specify a database name");
				MessageBox.Show("You must specify a database name");
				retValue = false;
			}

			else if ( this.m_tbUserID.Text.Trim() == string.Empty )
			{
				m_errorProvider.SetError(this.m_tbUserID , "You must specify a User ID to connect to SQL Server.");
				MessageBox.Show("You must specify a User ID to connect to SQL Server.");
				retValue = false;
			}

			return retValue;
		}

		private void CreateAndLoadData()
		{
			bool				retValue		= true;
			// The finally block restores the default cursor, even when a step throws.
			System.Windows.Forms.Cursor.Current	= System.Windows.Forms.Cursors.WaitCursor;
			ProgressDialog		createDlg		= new ProgressDialog() ;
			// show dialog
			createDlg.CenterOverParent(this);
			createDlg.Show();

			SQLServerCreator	creator			= new SQLServerCreator() ;

			try
			{
				// first create DB if required
				if ( (retValue == true) && (m_cbCreateIfNeeded.Checked == true) )
				{
					createDlg.StatusText = "Creating database if required";
					if( creator.CreateDatabase(this.m_tbDatabaseName.Text , this.m_tbUserID.Text, this.m_tbPassword.Text) == false )
					{
						// A false result skips the connect and sample steps without showing any
						// message box.
						retValue = false;
					}
				}

				if ( retValue )
				{
					createDlg.StatusText = "Connecting to database";
					// A failed connection likewise skips sample creation silently.
					retValue = creator.Connect(this.m_tbDatabaseName.Text , this.m_tbUserID.Text, this.m_tbPassword.Text);
				}

				if ( retValue )
				{
					// The sample builder receives both the progress dialog and the creator, which
					// is connected by now.
					SampleCreator sampleCreator	= new SampleCreator(createDlg , creator);

					// now create the sample objects
					if ( sampleCreator.CreateSamples() == false )
					{
						createDlg.StatusText = "Finished (but there were errors)";
						MessageBox.Show("At least one problem occured while creating sample database");
						retValue = false;
					}

					else
					{
						createDlg.StatusText = "Finished!";
						MessageBox.Show("Finished creating sample database.");
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions from any step land here. ToString includes the exception type and
				// stack trace, not just the message.
				MessageBox.Show("Something went wrong: \r\n" + e.ToString());
			}
			finally
			{
				// Disconnect is called even when Connect was never reached or failed.
				creator.Disconnect();
				createDlg.Close();
				System.Windows.Forms.Cursor.Current	= System.Windows.Forms.Cursors.Default;
			}
			
		}
	}
}
