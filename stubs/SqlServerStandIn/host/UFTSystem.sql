-- Stands in for the ERP host's system database (UFTSystem): its accounts and users, with a small seed.
CREATE TABLE [dbo].[EAP_Account] (
    [cAcc_Num] int NOT NULL PRIMARY KEY,
    [cAcc_Name] nvarchar(100) NULL,
    [DsName] nvarchar(100) NULL,
    [IsHide] int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE [dbo].[EAP_User] (
    [cAcc_Num] int NOT NULL,
    [Name] nvarchar(50) NOT NULL,
    [Password] nvarchar(50) NULL,
    [RealName] nvarchar(50) NULL,
    [GroupName] nvarchar(50) NULL
)
GO
INSERT INTO [dbo].[EAP_Account] ([cAcc_Num], [cAcc_Name], [DsName], [IsHide]) VALUES
    (1, N'演示账套', N'UFTData_001', 0),
    (2, N'测试账套', N'UFTData_002', 0),
    (3, N'隐藏账套', N'UFTData_003', 1)
GO
INSERT INTO [dbo].[EAP_User] ([cAcc_Num], [Name], [Password], [RealName], [GroupName]) VALUES
    (1, N'demo', N'123456', N'演示用户', N'管理员'),
    (2, N'demo2', N'123456', N'测试用户', N'业务员'),
    (3, N'demo3', N'123456', N'隐藏用户', N'业务员')
GO
