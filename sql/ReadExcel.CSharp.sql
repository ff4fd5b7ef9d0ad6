-- 返利插件自身的表与存储过程（在账套数据库中执行；SQL Server 与 SQL Server 替身均可运行）
-- 存货与客户类别返利关系
CREATE TABLE [dbo].[sm_fanli_basiccfg] (
    [cDocUUID] nvarchar(50) NOT NULL PRIMARY KEY,
    [cDocType] nvarchar(50) NULL,
    [cInvCode] nvarchar(50) NOT NULL,
    [cInvName] nvarchar(100) NULL,
    [bIsActivated] nvarchar(1) NOT NULL DEFAULT ('Y'),
    [dActStartDate] datetime NULL,
    [dActEndDate] datetime NULL,
    [cBPGroupCode] nvarchar(50) NULL,
    [cBPGroupName] nvarchar(100) NULL,
    [cFanliBasis] nvarchar(20) NULL,
    [cFanliValue] decimal(18,4) NOT NULL DEFAULT (0),
    [bIsLock] nvarchar(1) NOT NULL DEFAULT ('N'),
    [cCreate] nvarchar(50) NULL,
    [dCreate] datetime NULL,
    [cUpdate] nvarchar(50) NULL,
    [dUpdate] datetime NULL,
    [iDocVer] int NOT NULL DEFAULT (0)
)
GO
-- 返利参与客户
CREATE TABLE [dbo].[sm_fanli_bpcfg] (
    [cBPCode] nvarchar(50) NOT NULL PRIMARY KEY,
    [cBPName] nvarchar(100) NULL,
    [cBPGroupCode] nvarchar(50) NULL,
    [cBPGroupName] nvarchar(100) NULL,
    [bIsActivated] nvarchar(1) NOT NULL DEFAULT ('Y')
)
GO
-- 存货与客户返利明细（cBasicUUID：来源的返利关系）
CREATE TABLE [dbo].[sm_fanli_detailcfg] (
    [cDocUUID] nvarchar(50) NOT NULL PRIMARY KEY,
    [cBasicUUID] nvarchar(50) NULL,
    [cInvCode] nvarchar(50) NOT NULL,
    [cInvName] nvarchar(100) NULL,
    [cBPCode] nvarchar(50) NOT NULL,
    [cBPName] nvarchar(100) NULL,
    [cBPGroupCode] nvarchar(50) NULL,
    [cBPGroupName] nvarchar(100) NULL,
    [bIsActivated] nvarchar(1) NOT NULL DEFAULT ('Y'),
    [dActStartDate] datetime NULL,
    [dActEndDate] datetime NULL,
    [cFanliBasis] nvarchar(20) NULL,
    [cFanliValue] decimal(18,4) NOT NULL DEFAULT (0),
    [cCreate] nvarchar(50) NULL,
    [dCreate] datetime NULL,
    [cUpdate] nvarchar(50) NULL,
    [dUpdate] datetime NULL,
    [iDocVer] int NOT NULL DEFAULT (0)
)
GO
-- 返利中间表：复制的已审核发货单主表（tp_back_flag = 'Y'：已生成返利发货单）
CREATE TABLE [dbo].[sm_mid_saledelivery] (
    [UUID] nvarchar(50) NOT NULL PRIMARY KEY,
    [tp_ref_docid] int NOT NULL DEFAULT (0),
    [tp_ref_doccode] nvarchar(50) NULL,
    [voucherdate] datetime NULL,
    [customerID] int NOT NULL DEFAULT (0),
    [customerCode] nvarchar(50) NULL,
    [customerName] nvarchar(100) NULL,
    [idbusinesstype] int NOT NULL DEFAULT (0),
    [tp_back_flag] nvarchar(1) NOT NULL DEFAULT ('N'),
    [cDocStuats] nvarchar(20) NULL,
    [cCreate] nvarchar(50) NULL,
    [dCreate] datetime NULL,
    [cUpdate] nvarchar(50) NULL,
    [dUpdate] datetime NULL,
    [iDocVer] int NOT NULL DEFAULT (0)
)
GO
-- 返利中间表：发货单明细与返利字段
CREATE TABLE [dbo].[sm_mid_saledelivery_lines1] (
    [id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tpref_doctype] nvarchar(50) NULL,
    [tpref_docid] int NOT NULL DEFAULT (0),
    [tpref_doclineid] int NOT NULL DEFAULT (0),
    [docUUID] nvarchar(50) NOT NULL,
    [invID] int NOT NULL DEFAULT (0),
    [unitID] int NOT NULL DEFAULT (0),
    [invCode] nvarchar(50) NULL,
    [invName] nvarchar(100) NULL,
    [unitCode] nvarchar(50) NULL,
    [unitName] nvarchar(100) NULL,
    [whID] int NOT NULL DEFAULT (0),
    [whCode] nvarchar(50) NULL,
    [whName] nvarchar(100) NULL,
    [quantity] decimal(18,4) NOT NULL DEFAULT (0),
    [discountPrice] decimal(18,4) NOT NULL DEFAULT (0),
    [taxPrice] decimal(18,4) NOT NULL DEFAULT (0),
    [taxRate] decimal(18,4) NOT NULL DEFAULT (0),
    [discountAmmount] decimal(18,2) NOT NULL DEFAULT (0),
    [taxAmount] decimal(18,2) NOT NULL DEFAULT (0),
    [ref_fl_uuid] nvarchar(50) NULL,
    [ref_fl_basis] nvarchar(20) NULL,
    [ref_fl_value] decimal(18,4) NOT NULL DEFAULT (0),
    [fl_total_mny] decimal(18,2) NOT NULL DEFAULT (0),
    [fl_adjust_mny] decimal(18,2) NOT NULL DEFAULT (0),
    [fl_exec_date] datetime NULL,
    [bIsZengPin] nvarchar(1) NULL,
    [fl_tax_mny] decimal(18,2) NOT NULL DEFAULT (0),
    [fl_notax_mny] decimal(18,2) NOT NULL DEFAULT (0),
    [fl_tax_rate] decimal(18,4) NOT NULL DEFAULT (0)
)
GO
-- 疑难解答：没有启用返利关系的T+存货（按存货编码前缀，空则全部）
CREATE PROCEDURE [dbo].[U_FANLI_CHECK_NO_BASIC_DATA] @cInvCode nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.code AS cInvCode, a.name AS cInvName, ISNULL(b.code, N'') AS cInvClsCode, ISNULL(b.name, N'') AS cInvClsName
    FROM AA_Inventory a LEFT JOIN AA_InventoryClass b ON b.id = a.idinventoryclass
    WHERE a.code LIKE @cInvCode + N'%'
      AND a.code NOT IN (SELECT cInvCode FROM sm_fanli_basiccfg WHERE bIsActivated = 'Y')
    ORDER BY a.code
END
GO
-- 由启用的返利关系与参与客户重建返利明细：客户类别为关系类别或其下级（编码前缀）
CREATE PROCEDURE [dbo].[U_FANLI_GET_DETAIL_CONFIG_DATA] @StartDate datetime, @EndDate datetime, @BizDate datetime
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM sm_fanli_detailcfg;
    INSERT INTO sm_fanli_detailcfg (cDocUUID, cBasicUUID, cInvCode, cInvName, cBPCode, cBPName, cBPGroupCode, cBPGroupName,
        bIsActivated, dActStartDate, dActEndDate, cFanliBasis, cFanliValue, cCreate, dCreate, cUpdate, dUpdate, iDocVer)
    SELECT NEWID(), b.cDocUUID, b.cInvCode, b.cInvName, p.cBPCode, p.cBPName, b.cBPGroupCode, b.cBPGroupName,
        'Y', @StartDate, @EndDate, b.cFanliBasis, b.cFanliValue, N'', @BizDate, N'', @BizDate, 0
    FROM sm_fanli_basiccfg b JOIN sm_fanli_bpcfg p ON p.cBPGroupCode LIKE b.cBPGroupCode + N'%'
    WHERE b.bIsActivated = 'Y' AND p.bIsActivated = 'Y';
    SELECT 0
END
GO
-- 只补充尚无明细的存货×客户，已有明细及其修改保留
CREATE PROCEDURE [dbo].[U_FANLI_UPGRADE_GET_DETAIL_CONFIG_DATA] @StartDate datetime, @EndDate datetime, @BizDate datetime
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO sm_fanli_detailcfg (cDocUUID, cBasicUUID, cInvCode, cInvName, cBPCode, cBPName, cBPGroupCode, cBPGroupName,
        bIsActivated, dActStartDate, dActEndDate, cFanliBasis, cFanliValue, cCreate, dCreate, cUpdate, dUpdate, iDocVer)
    SELECT NEWID(), b.cDocUUID, b.cInvCode, b.cInvName, p.cBPCode, p.cBPName, b.cBPGroupCode, b.cBPGroupName,
        'Y', @StartDate, @EndDate, b.cFanliBasis, b.cFanliValue, N'', @BizDate, N'', @BizDate, 0
    FROM sm_fanli_basiccfg b JOIN sm_fanli_bpcfg p ON p.cBPGroupCode LIKE b.cBPGroupCode + N'%'
    WHERE b.bIsActivated = 'Y' AND p.bIsActivated = 'Y'
      AND NOT EXISTS (SELECT 1 FROM sm_fanli_detailcfg d WHERE d.cInvCode = b.cInvCode AND d.cBPCode = p.cBPCode);
    SELECT 0
END
GO
-- 获取期间内T+已审核发货单（返利发货单除外）：先清空期间内的中间表及由其生成的返利发货单
CREATE PROCEDURE [dbo].[U_FANLI_GET_APPROVED_SALEDELIVERY_BYDATE] @StartDate datetime, @EndDate datetime
AS
BEGIN
    SET NOCOUNT ON;
    DELETE FROM sa_saledelivery_b WHERE idsaledelivery IN (SELECT id FROM sa_saledelivery
        WHERE isfanli = 'Y' AND voucherdate >= @StartDate AND voucherdate <= @EndDate);
    DELETE FROM sa_saledelivery WHERE isfanli = 'Y' AND voucherdate >= @StartDate AND voucherdate <= @EndDate;
    DELETE FROM sm_mid_saledelivery_lines1 WHERE docUUID IN (SELECT UUID FROM sm_mid_saledelivery
        WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate);
    DELETE FROM sm_mid_saledelivery WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate;
    INSERT INTO sm_mid_saledelivery (UUID, tp_ref_docid, tp_ref_doccode, voucherdate, customerID, customerCode, customerName,
        idbusinesstype, tp_back_flag, cDocStuats, cCreate, dCreate, cUpdate, dUpdate, iDocVer)
    SELECT NEWID(), d.id, d.code, d.voucherdate, d.idcustomer, ISNULL(p.code, N''), ISNULL(p.name, N''),
        d.idbusinesstype, 'N', N'已审核', N'', GETDATE(), N'', GETDATE(), 0
    FROM sa_saledelivery d LEFT JOIN AA_Partner p ON p.id = d.idcustomer
    WHERE d.voucherstate = N'已审核' AND d.isfanli = 'N' AND d.voucherdate >= @StartDate AND d.voucherdate <= @EndDate;
    INSERT INTO sm_mid_saledelivery_lines1 (tpref_doctype, tpref_docid, tpref_doclineid, docUUID, invID, unitID, invCode, invName,
        unitCode, unitName, whID, whCode, whName, quantity, discountPrice, taxPrice, taxRate, discountAmmount, taxAmount,
        ref_fl_uuid, ref_fl_basis, ref_fl_value, fl_total_mny, fl_adjust_mny, bIsZengPin, fl_tax_mny, fl_notax_mny, fl_tax_rate)
    SELECT N'SA_SaleDelivery', b.idsaledelivery, b.id, m.UUID, b.idinventory, b.idunit, ISNULL(i.code, N''), ISNULL(i.name, N''),
        ISNULL(u.code, N''), ISNULL(u.name, N''), b.idwarehouse, ISNULL(w.code, N''), ISNULL(w.name, N''),
        b.quantity, b.discountprice, b.taxprice, b.taxrate, b.discountamount, b.taxamount,
        N'', N'', 0, 0, 0, CASE WHEN b.ispresent = 1 THEN 'Y' ELSE 'N' END, 0, 0, b.taxrate
    FROM sa_saledelivery_b b JOIN sm_mid_saledelivery m ON m.tp_ref_docid = b.idsaledelivery
        LEFT JOIN AA_Inventory i ON i.id = b.idinventory
        LEFT JOIN AA_Unit u ON u.id = b.idunit
        LEFT JOIN AA_Warehouse w ON w.id = b.idwarehouse
    WHERE m.voucherdate >= @StartDate AND m.voucherdate <= @EndDate
    ORDER BY b.idsaledelivery, b.id;
    SELECT 0
END
GO
-- 计算返利金额：期间内（@DocUUID 非空时仅该单）未生成返利单的发货单明细，按客户×存货的启用明细（凭证日期在有效期内）
CREATE PROCEDURE [dbo].[U_FANLI_COMPUTE_AMMOUNT] @DocUUID nvarchar(50), @StartDate datetime, @EndDate datetime, @CurrentUserID nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE sm_mid_saledelivery_lines1 SET ref_fl_uuid = ISNULL((SELECT MAX(d.cDocUUID)
        FROM sm_fanli_detailcfg d JOIN sm_mid_saledelivery m ON m.customerCode = d.cBPCode
        WHERE m.UUID = sm_mid_saledelivery_lines1.docUUID AND d.cInvCode = sm_mid_saledelivery_lines1.invCode
          AND d.bIsActivated = 'Y' AND d.dActStartDate <= m.voucherdate AND d.dActEndDate >= m.voucherdate), N'')
    WHERE docUUID IN (SELECT UUID FROM sm_mid_saledelivery WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate
        AND tp_back_flag <> 'Y' AND (@DocUUID = N'' OR UUID = @DocUUID));
    UPDATE sm_mid_saledelivery_lines1
    SET ref_fl_basis = ISNULL((SELECT d.cFanliBasis FROM sm_fanli_detailcfg d WHERE d.cDocUUID = sm_mid_saledelivery_lines1.ref_fl_uuid), N''),
        ref_fl_value = ISNULL((SELECT d.cFanliValue FROM sm_fanli_detailcfg d WHERE d.cDocUUID = sm_mid_saledelivery_lines1.ref_fl_uuid), 0)
    WHERE docUUID IN (SELECT UUID FROM sm_mid_saledelivery WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate
        AND tp_back_flag <> 'Y' AND (@DocUUID = N'' OR UUID = @DocUUID));
    UPDATE sm_mid_saledelivery_lines1
    SET fl_total_mny = CASE ref_fl_basis WHEN N'行数量' THEN ROUND(quantity * ref_fl_value, 2)
            WHEN N'行总金额' THEN ROUND(taxAmount * ref_fl_value, 2) ELSE 0 END,
        fl_exec_date = GETDATE()
    WHERE docUUID IN (SELECT UUID FROM sm_mid_saledelivery WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate
        AND tp_back_flag <> 'Y' AND (@DocUUID = N'' OR UUID = @DocUUID));
    UPDATE sm_mid_saledelivery_lines1 SET fl_tax_mny = fl_total_mny + fl_adjust_mny
    WHERE docUUID IN (SELECT UUID FROM sm_mid_saledelivery WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate
        AND tp_back_flag <> 'Y' AND (@DocUUID = N'' OR UUID = @DocUUID));
    UPDATE sm_mid_saledelivery_lines1 SET fl_notax_mny = ROUND(fl_tax_mny / (1 + fl_tax_rate), 2)
    WHERE docUUID IN (SELECT UUID FROM sm_mid_saledelivery WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate
        AND tp_back_flag <> 'Y' AND (@DocUUID = N'' OR UUID = @DocUUID));
    UPDATE sm_mid_saledelivery SET cUpdate = @CurrentUserID, dUpdate = GETDATE()
    WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate AND tp_back_flag <> 'Y' AND (@DocUUID = N'' OR UUID = @DocUUID);
    SELECT CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END AS iResult,
        CASE WHEN COUNT(*) > 0 THEN N'以下存货没有返利明细：' + STRING_AGG(t.invCode, N',') ELSE N'' END AS cMessage
    FROM (SELECT DISTINCT l.invCode FROM sm_mid_saledelivery_lines1 l JOIN sm_mid_saledelivery m ON m.UUID = l.docUUID
        WHERE m.voucherdate >= @StartDate AND m.voucherdate <= @EndDate AND m.tp_back_flag <> 'Y'
          AND (@DocUUID = N'' OR m.UUID = @DocUUID) AND l.ref_fl_uuid = N'') t
END
GO
-- 按客户批量生成T+返利发货单（isfanli = 'Y'，凭证日期为结束日期，每个存货一行，金额为含税返利），并标记中间表已生成
CREATE PROCEDURE [dbo].[U_BATCH_CREATE_TPLUS_SALEDELIVERY] @StartVoucherDate datetime, @EndVoucherDate datetime, @CurrentUserCode nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO sa_saledelivery (code, voucherdate, idcustomer, idbusinesstype, voucherstate, isfanli, maker)
    SELECT N'FL-' + MAX(m.tp_ref_doccode), @EndVoucherDate, m.customerID, MAX(m.idbusinesstype), N'未审核', 'Y', @CurrentUserCode
    FROM sm_mid_saledelivery m JOIN sm_mid_saledelivery_lines1 l ON l.docUUID = m.UUID
    WHERE m.voucherdate >= @StartVoucherDate AND m.voucherdate <= @EndVoucherDate AND m.tp_back_flag = 'N'
    GROUP BY m.customerID HAVING SUM(l.fl_tax_mny) <> 0;
    INSERT INTO sa_saledelivery_b (idsaledelivery, idinventory, idunit, idwarehouse, quantity, taxrate, discountamount, taxamount, ispresent)
    SELECT h.id, l.invID, MAX(l.unitID), MAX(l.whID), 0, MAX(l.fl_tax_rate), SUM(l.fl_notax_mny), SUM(l.fl_tax_mny), 0
    FROM sa_saledelivery h JOIN sm_mid_saledelivery m ON m.customerID = h.idcustomer
        JOIN sm_mid_saledelivery_lines1 l ON l.docUUID = m.UUID
    WHERE h.isfanli = 'Y' AND h.id NOT IN (SELECT idsaledelivery FROM sa_saledelivery_b)
      AND m.voucherdate >= @StartVoucherDate AND m.voucherdate <= @EndVoucherDate AND m.tp_back_flag = 'N'
    GROUP BY h.id, l.invID HAVING SUM(l.fl_tax_mny) <> 0;
    UPDATE sm_mid_saledelivery SET tp_back_flag = 'Y', cUpdate = @CurrentUserCode, dUpdate = GETDATE()
    WHERE voucherdate >= @StartVoucherDate AND voucherdate <= @EndVoucherDate AND tp_back_flag = 'N'
      AND UUID IN (SELECT docUUID FROM sm_mid_saledelivery_lines1 GROUP BY docUUID HAVING SUM(fl_tax_mny) <> 0);
    SELECT 0
END
GO
-- 发票回写标记还原：期间内发货单的返利标记设回 'N'
CREATE PROCEDURE [dbo].[UF_UPDATE_BACK_INVOICE_FLAG] @StartDate datetime, @EndDate datetime
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE sm_mid_saledelivery SET tp_back_flag = 'N' WHERE voucherdate >= @StartDate AND voucherdate <= @EndDate AND tp_back_flag = 'Y';
    SELECT 0
END
GO
