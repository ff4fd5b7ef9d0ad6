-- Stands in for the ERP host's company database (UFTData_*): only the tables and columns the
-- program reads or writes, with a small seed (customer classes, customers, inventories,
-- business types, sales deliveries of July 2019 and one of August 2019).
CREATE TABLE [dbo].[AA_PartnerClass] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL, [idparent] int NOT NULL DEFAULT (0))
GO
CREATE TABLE [dbo].[AA_Partner] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL, [idpartnerclass] int NOT NULL)
GO
CREATE TABLE [dbo].[AA_InventoryClass] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[AA_Inventory] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL, [idinventoryclass] int NOT NULL)
GO
CREATE TABLE [dbo].[AA_Unit] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[AA_Warehouse] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[AA_BusiType] ([id] int NOT NULL PRIMARY KEY, [code] nvarchar(50) NOT NULL, [name] nvarchar(100) NOT NULL)
GO
-- 销货单主表：voucherstate 已审核/未审核；isfanli = 'Y' 为返利程序生成的返利发货单
CREATE TABLE [dbo].[sa_saledelivery] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [code] nvarchar(50) NOT NULL,
    [voucherdate] datetime NOT NULL,
    [idcustomer] int NOT NULL,
    [idbusinesstype] int NOT NULL,
    [voucherstate] nvarchar(20) NOT NULL,
    [isfanli] nvarchar(1) NOT NULL DEFAULT ('N'),
    [maker] nvarchar(50) NULL
)
GO
CREATE TABLE [dbo].[sa_saledelivery_b] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [idsaledelivery] int NOT NULL,
    [idinventory] int NOT NULL,
    [idunit] int NOT NULL,
    [idwarehouse] int NOT NULL,
    [quantity] decimal(18,4) NOT NULL DEFAULT (0),
    [discountprice] decimal(18,4) NOT NULL DEFAULT (0),
    [taxprice] decimal(18,4) NOT NULL DEFAULT (0),
    [taxrate] decimal(18,4) NOT NULL DEFAULT (0),
    [discountamount] decimal(18,2) NOT NULL DEFAULT (0),
    [taxamount] decimal(18,2) NOT NULL DEFAULT (0),
    [ispresent] int NOT NULL DEFAULT (0)
)
GO
INSERT INTO [dbo].[AA_PartnerClass] ([id], [code], [name], [idparent]) VALUES
    (1, N'00', N'客户', 0), (2, N'01', N'批发客户', 1), (3, N'02', N'零售客户', 1), (4, N'0101', N'华东批发', 2)
GO
INSERT INTO [dbo].[AA_Partner] ([id], [code], [name], [idpartnerclass]) VALUES
    (1, N'C001', N'上海光明商贸', 2), (2, N'C002', N'北京华联商厦', 2), (3, N'C003', N'杭州便利店', 3), (4, N'C004', N'苏州批发部', 4)
GO
INSERT INTO [dbo].[AA_InventoryClass] ([id], [code], [name]) VALUES (1, N'01', N'成品'), (2, N'02', N'配件')
GO
INSERT INTO [dbo].[AA_Inventory] ([id], [code], [name], [idinventoryclass]) VALUES
    (1, N'CP001', N'A型净水器', 1), (2, N'CP002', N'B型净水器', 1), (3, N'PJ001', N'滤芯', 2), (4, N'PJ002', N'水龙头', 2)
GO
INSERT INTO [dbo].[AA_Unit] ([id], [code], [name]) VALUES (1, N'01', N'台'), (2, N'02', N'个')
GO
INSERT INTO [dbo].[AA_Warehouse] ([id], [code], [name]) VALUES (1, N'01', N'成品仓'), (2, N'02', N'配件仓')
GO
INSERT INTO [dbo].[AA_BusiType] ([id], [code], [name]) VALUES (1, N'01', N'普通销售'), (2, N'02', N'直运销售')
GO
INSERT INTO [dbo].[sa_saledelivery] ([code], [voucherdate], [idcustomer], [idbusinesstype], [voucherstate]) VALUES
    (N'XS-2019-07-001', '2019-07-05 00:00:00', 1, 1, N'已审核'),
    (N'XS-2019-07-002', '2019-07-12 00:00:00', 2, 2, N'已审核'),
    (N'XS-2019-07-003', '2019-07-20 00:00:00', 1, 1, N'未审核'),
    (N'XS-2019-07-004', '2019-07-25 00:00:00', 3, 1, N'已审核'),
    (N'XS-2019-08-001', '2019-08-03 00:00:00', 1, 1, N'已审核')
GO
INSERT INTO [dbo].[sa_saledelivery_b] ([idsaledelivery], [idinventory], [idunit], [idwarehouse], [quantity], [discountprice], [taxprice], [taxrate], [discountamount], [taxamount], [ispresent]) VALUES
    (1, 1, 1, 1, 10, 1000, 1130, 0.13, 10000, 11300, 0),
    (1, 3, 2, 2, 20, 50, 56.5, 0.13, 1000, 1130, 0),
    (2, 2, 1, 1, 5, 2000, 2260, 0.13, 10000, 11300, 0),
    (2, 3, 2, 2, 2, 0, 0, 0.13, 0, 0, 1),
    (3, 1, 1, 1, 3, 1000, 1130, 0.13, 3000, 3390, 0),
    (4, 4, 2, 2, 8, 100, 113, 0.13, 800, 904, 0),
    (5, 1, 1, 1, 1, 1000, 1130, 0.13, 1000, 1130, 0)
GO
