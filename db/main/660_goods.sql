-- Goods notes: the party's name and address as written on a goods note (GoodsMast in 420_inventory.sql);
-- InvDALHelperDB.getVchWiseDailyTransaction lists goods notes with it.
CREATE TABLE GoodsAdd (
    GoodsAddId varchar(50) NOT NULL PRIMARY KEY,
    GoodsMastId varchar(50) NULL,
    Name nvarchar(200) NULL,
    Add1 nvarchar(200) NULL,
    Add2 nvarchar(200) NULL,
    Add3 nvarchar(200) NULL,
    Post nvarchar(200) NULL,
    PinCode varchar(20) NULL,
    LocId varchar(50) NULL,
    mid varchar(50) NULL,
    uid varchar(50) NULL,
    SlNo int NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO
