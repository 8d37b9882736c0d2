namespace ADONETUtilities
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Shows what a long task is doing while it keeps the UI thread busy.
	/// </summary>
	public class ProgressDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_lblStatus;

		public ProgressDialog()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_lblStatus
			// 
			this.m_lblStatus.Location = new System.Drawing.Point(8, 8);
			this.m_lblStatus.Name = "m_lblStatus";
			this.m_lblStatus.Size = new System.Drawing.Size(280, 40);
			this.m_lblStatus.TabIndex = 0;
			this.m_lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProgressDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 56);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_lblStatus});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Please wait";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The status shown, painted at once.
		/// </summary>
		public string StatusText
		{
			set
			{
				this.m_lblStatus.Text = value;
				// Refresh paints the label now; while the caller keeps the UI thread busy, no
				// paint message is handled, so without it the old text would stay.
				this.m_lblStatus.Refresh();
			}
		}

		/// <summary>
		/// Places the dialog centred over the given form.
		/// </summary>
		public void CenterOverParent(Form parent)
		{
			this.Location = new Point(parent.Left + (parent.Width - this.Width) / 2, parent.Top + (parent.Height - this.Height) / 2);
		}
	}
}
