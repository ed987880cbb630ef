CREATE TABLE [Customers] (
	[CustomerID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[Name] nvarchar(50) NOT NULL,
	[City] varchar(40) NULL,
	[Balance] money NULL,
	[Created] datetime NOT NULL,
	[Active] bit NOT NULL,
	[RowVersion] timestamp
)
GO
CREATE TABLE [Notes] (
	[Title] nvarchar(100) NOT NULL,
	[Body] varchar(400)
)
GO
