namespace ADONETUtilities
{
	/// <summary>
	/// Creates the tables, index, stored procedure and rows that the samples use.
	/// </summary>
	public class SampleCreator
	{
		/// <summary>
		/// What is being created, and the statement that creates it, in order.
		/// </summary>
		private static readonly string[,] Samples =
		{
			{ "Creating table Customers", "CREATE TABLE Customers (CustomerID int PRIMARY KEY, CompanyName nvarchar(40) NOT NULL, City nvarchar(30) NULL)" },
			{ "Creating table Orders", "CREATE TABLE Orders (OrderID int PRIMARY KEY, CustomerID int NOT NULL REFERENCES Customers (CustomerID), OrderDate datetime NOT NULL, Amount money NOT NULL)" },
			{ "Creating index IX_Orders_CustomerID", "CREATE INDEX IX_Orders_CustomerID ON Orders (CustomerID)" },
			{ "Creating stored procedure GetCustomerOrders", "CREATE PROCEDURE GetCustomerOrders @CustomerID int AS SELECT OrderID, OrderDate, Amount FROM Orders WHERE CustomerID = @CustomerID" },
			{ "Adding customers", "INSERT INTO Customers (CustomerID, CompanyName, City) VALUES (1, 'Bluebird Books', 'London'), (2, 'Harbour Traders', 'Seattle'), (3, 'Alpine Supplies', NULL)" },
			{ "Adding orders", "INSERT INTO Orders (OrderID, CustomerID, OrderDate, Amount) VALUES (1, 1, '2007-01-15', 120.50), (2, 1, '2007-02-03', 75.00), (3, 2, '2007-02-10', 310.25), (4, 3, '2007-03-01', 42.00)" }
		};
		private ProgressDialog m_dialog;
		private IDbCreator m_creator;

		public SampleCreator(ProgressDialog dialog, IDbCreator creator)
		{
			m_dialog = dialog;
			m_creator = creator;
		}

		/// <summary>
		/// Creates every sample object; false when any statement failed.
		/// </summary>
		public bool CreateSamples()
		{
			bool retValue = true;

			// Rows run in array order: Orders references Customers, the index and procedure need
			// Orders, and the order rows need customers 1 to 3 to exist.
			for (int i = 0; i < Samples.GetLength(0); i++)
			{
				m_dialog.StatusText = Samples[i, 0];
				// A failed statement does not stop the loop, so the rest still run and each
				// failure is reported on its own; the result is false if any failed.
				if (m_creator.ExecuteSQL(Samples[i, 1]) == false)
				{
					retValue = false;
				}
			}
			return retValue;
		}
	}
}
