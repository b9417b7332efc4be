-- Database maintenance: the procedures of MaintenanceDB that bring back into line what posts keep in
-- more than one place. The stock and account summaries are views here (420_inventory.sql, 500_balances.sql),
-- so what can go stale is what a document's rows copy from each other: the bill's totals, the state, date and
-- voucher type that its lines repeat from it, the item that a lot's movement repeats from the lot, and the
-- id and transaction-number counters of Control.

-- The accounting side of the bills: the lines of a deleted bill (Billmast R = 5) are deleted with it; the
-- other lines take their bill's date, voucher type and state T (a cancelled bill's lines leave the balances);
-- and each bill's totals are the sums of its lines in the same state (R) as the bill.
CREATE PROCEDURE RebuildVoucher
AS
BEGIN
    UPDATE Voucher SET R = 5 FROM Voucher INNER JOIN Billmast ON Voucher.BillmastId = Billmast.BillmastId
    WHERE Billmast.R = 5 AND Voucher.R <> 5
    UPDATE AcRefDet SET R = 5 FROM AcRefDet INNER JOIN Billmast ON AcRefDet.BillmastId = Billmast.BillmastId
    WHERE Billmast.R = 5 AND AcRefDet.R <> 5
    UPDATE AcRefMast SET R = 5 FROM AcRefMast INNER JOIN Billmast ON AcRefMast.BillmastId = Billmast.BillmastId
    WHERE Billmast.R = 5 AND AcRefMast.R <> 5

    UPDATE Voucher SET Dt = Billmast.Dt, VcTypeId = Billmast.VcTypeId, T = Billmast.T
    FROM Voucher INNER JOIN Billmast ON Voucher.BillmastId = Billmast.BillmastId
    WHERE Billmast.R <> 5 AND Voucher.R <> 5
    UPDATE AcRefDet SET Dt = Billmast.Dt, T = Billmast.T
    FROM AcRefDet INNER JOIN Billmast ON AcRefDet.BillmastId = Billmast.BillmastId
    WHERE Billmast.R <> 5 AND AcRefDet.R <> 5

    UPDATE Billmast SET TotDr = ISNULL(Lines.Dr, 0), TotCr = ISNULL(Lines.Cr, 0)
    FROM Billmast LEFT OUTER JOIN (SELECT BillmastId, R, SUM(ISNULL(Dr, 0)) AS Dr, SUM(ISNULL(Cr, 0)) AS Cr FROM Voucher GROUP BY BillmastId, R) AS Lines
        ON Lines.BillmastId = Billmast.BillmastId AND Lines.R = Billmast.R
    WHERE Billmast.R <> 5 AND Billmast.BillmastId IN (SELECT BillmastId FROM Voucher)
END
GO

-- The stock side of the bills and goods notes: the item lines (BillDet), lots (ItRefMast) and stock movement
-- (ItRefDet) of a deleted document are deleted with it, and the others take their document's date and state
-- (a cancelled bill's stock leaves the stock figures). A movement line belongs to its bill where it has one,
-- else to its goods note.
CREATE PROCEDURE RebuildInventory
AS
BEGIN
    UPDATE BillDet SET R = 5 FROM BillDet INNER JOIN Billmast ON BillDet.BillmastId = Billmast.BillmastId
    WHERE Billmast.R = 5 AND BillDet.R <> 5
    UPDATE ItRefMast SET R = 5 FROM ItRefMast INNER JOIN Billmast ON ItRefMast.BillmastId = Billmast.BillmastId
    WHERE Billmast.R = 5 AND ItRefMast.R <> 5
    UPDATE ItRefMast SET R = 5 FROM ItRefMast INNER JOIN GoodsMast ON ItRefMast.GoodsMastId = GoodsMast.GoodsMastId
    WHERE ItRefMast.BillmastId IS NULL AND GoodsMast.R = 5 AND ItRefMast.R <> 5
    UPDATE ItRefDet SET R = 5 FROM ItRefDet INNER JOIN Billmast ON ItRefDet.BillmastId = Billmast.BillmastId
    WHERE Billmast.R = 5 AND ItRefDet.R <> 5
    UPDATE ItRefDet SET R = 5 FROM ItRefDet INNER JOIN GoodsMast ON ItRefDet.GoodsMastId = GoodsMast.GoodsMastId
    WHERE ItRefDet.BillmastId IS NULL AND GoodsMast.R = 5 AND ItRefDet.R <> 5

    UPDATE BillDet SET Dt = Billmast.Dt, VcTypeId = Billmast.VcTypeId, T = Billmast.T
    FROM BillDet INNER JOIN Billmast ON BillDet.BillmastId = Billmast.BillmastId
    WHERE Billmast.R <> 5 AND BillDet.R <> 5
    UPDATE ItRefMast SET Dt = Billmast.Dt, T = Billmast.T
    FROM ItRefMast INNER JOIN Billmast ON ItRefMast.BillmastId = Billmast.BillmastId
    WHERE Billmast.R <> 5 AND ItRefMast.R <> 5
    UPDATE ItRefMast SET Dt = GoodsMast.Dt, T = GoodsMast.T
    FROM ItRefMast INNER JOIN GoodsMast ON ItRefMast.GoodsMastId = GoodsMast.GoodsMastId
    WHERE ItRefMast.BillmastId IS NULL AND GoodsMast.R <> 5 AND ItRefMast.R <> 5
    UPDATE ItRefDet SET Dt = Billmast.Dt, VcTypeId = Billmast.VcTypeId, T = Billmast.T
    FROM ItRefDet INNER JOIN Billmast ON ItRefDet.BillmastId = Billmast.BillmastId
    WHERE Billmast.R <> 5 AND ItRefDet.R <> 5
    UPDATE ItRefDet SET Dt = GoodsMast.Dt, VcTypeId = GoodsMast.VcTypeId, T = GoodsMast.T
    FROM ItRefDet INNER JOIN GoodsMast ON ItRefDet.GoodsMastId = GoodsMast.GoodsMastId
    WHERE ItRefDet.BillmastId IS NULL AND GoodsMast.R <> 5 AND ItRefDet.R <> 5
END
GO

-- The current stock of the items (Trig_CurItem) counts each movement line under the item it carries: a line
-- of a lot takes the lot's item, so that a lot whose item was corrected on its purchase bill moves the sales
-- made from it to the corrected item as well.
CREATE PROCEDURE sp_Rebuild_CurItem
AS
BEGIN
    UPDATE ItRefDet SET ItMastId = ItRefMast.ItMastId
    FROM ItRefDet INNER JOIN ItRefMast ON ItRefDet.ItRefMastId = ItRefMast.ItRefMastId
    WHERE ItRefDet.R <> 5 AND ItRefMast.ItMastId IS NOT NULL AND ISNULL(ItRefDet.ItMastId, '') <> ItRefMast.ItMastId
END
GO

-- Repairs the counters that new ids and transaction numbers are taken from (after a restore or an import they
-- can fall behind what is in the tables, and every post then fails on a duplicate key): makes the missing
-- Control rows, moves each table's counter up to the highest id of that table in its prefix-and-ten-digits
-- form (GetNewPrimaryID), and the TNO counter up to the highest transaction number of any table.
CREATE PROCEDURE RepaireDB
AS
BEGIN
    DECLARE @id varchar(50), @name sysname, @prefix varchar(20), @col sysname, @sql nvarchar(max), @part nvarchar(300), @no bigint, @maxNo bigint
    EXEC RecreateControl

    DECLARE ctl CURSOR LOCAL FAST_FORWARD FOR
        SELECT Control.ControlID, sysobjects.name, ISNULL(Control.tblPrefix, ''), syscolumns.name
        FROM Control INNER JOIN sysobjects ON sysobjects.name = Control.ControlID AND sysobjects.xtype = 'U'
        INNER JOIN syscolumns ON syscolumns.id = sysobjects.id AND syscolumns.name = sysobjects.name + 'Id'
    OPEN ctl
    FETCH NEXT FROM ctl INTO @id, @name, @prefix, @col
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @part = N'SUBSTRING(' + QUOTENAME(@col) + N', LEN(@prefix) + 1, 10)'
        SET @sql = N'SELECT @no = MAX(CASE WHEN LEFT(' + QUOTENAME(@col) + N', LEN(@prefix)) = @prefix AND LEN(' + @part + N') = 10'
            + N' AND ISNUMERIC(' + @part + N') = 1 AND ' + @part + N' NOT LIKE ''%[^0-9]%'' THEN CAST(' + @part + N' AS bigint) END) FROM ' + QUOTENAME(@name)
        SET @no = NULL
        EXEC sp_executesql @sql, N'@prefix varchar(20), @no bigint OUTPUT', @prefix, @no OUTPUT
        UPDATE Control SET LastNo = @no WHERE ControlID = @id AND LastNo < @no
        FETCH NEXT FROM ctl INTO @id, @name, @prefix, @col
    END
    CLOSE ctl
    DEALLOCATE ctl

    SET @maxNo = 0
    DECLARE tnos CURSOR LOCAL FAST_FORWARD FOR
        SELECT sysobjects.name FROM sysobjects INNER JOIN syscolumns ON sysobjects.id = syscolumns.id
        WHERE sysobjects.xtype = 'U' AND syscolumns.name = 'TNo'
    OPEN tnos
    FETCH NEXT FROM tnos INTO @name
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @sql = N'SELECT @no = MAX(CASE WHEN LEN(TNo) = 12 AND ISNUMERIC(TNo) = 1 AND TNo NOT LIKE ''%[^0-9]%'' THEN CAST(TNo AS bigint) END) FROM '
            + QUOTENAME(@name)
        SET @no = NULL
        EXEC sp_executesql @sql, N'@no bigint OUTPUT', @no OUTPUT
        IF @no > @maxNo SET @maxNo = @no
        FETCH NEXT FROM tnos INTO @name
    END
    CLOSE tnos
    DEALLOCATE tnos
    UPDATE Control SET LastNo = @maxNo WHERE ControlID = 'TNO' AND LastNo < @maxNo
END
GO
