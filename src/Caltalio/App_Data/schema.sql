CREATE TABLE ProductLevel (
    ProductLevelID INT NOT NULL PRIMARY KEY,
    ProductLevelName VARCHAR(100) NOT NULL
);

CREATE TABLE StaffRoleInventory (
    StaffRoleID INT NOT NULL,
    ProductLevelID INT NOT NULL,
    PRIMARY KEY (StaffRoleID, ProductLevelID)
);

CREATE TABLE Languages (
    LangID INT NOT NULL PRIMARY KEY,
    CultureString VARCHAR(20) NOT NULL,
    MaterialQtyFormat VARCHAR(50) NOT NULL,
    FullDateFormat VARCHAR(50) NOT NULL
);

CREATE TABLE DocumentType (
    DocumentTypeID INT NOT NULL PRIMARY KEY,
    DocumentTypeName VARCHAR(100) NOT NULL,
    MovementInStock INT NOT NULL
);

CREATE TABLE Document (
    DocumentID INT NOT NULL,
    ShopID INT NOT NULL,
    DocumentTypeID INT NOT NULL,
    DocumentStatus INT NOT NULL,
    DocumentDate DATETIME NOT NULL,
    PRIMARY KEY (DocumentID, ShopID)
);

CREATE TABLE DocDetail (
    DocumentID INT NOT NULL,
    ShopID INT NOT NULL,
    ProductID INT NOT NULL,
    ProductDiscount DECIMAL(18,4) NOT NULL DEFAULT 0,
    ProductAmount DECIMAL(18,4) NOT NULL DEFAULT 0,
    UnitName VARCHAR(50) NOT NULL DEFAULT ''
);

CREATE TABLE DocDetailTemp LIKE DocDetail;

CREATE TABLE Materials (
    MaterialID INT NOT NULL PRIMARY KEY,
    MaterialCode VARCHAR(50) NOT NULL,
    MaterialName VARCHAR(200) NOT NULL,
    StockCountUnitName VARCHAR(50) NOT NULL,
    StockCountUnitRatio DECIMAL(18,4) NOT NULL DEFAULT 1
);

INSERT INTO ProductLevel VALUES (1, 'Main Inventory');

INSERT INTO Languages VALUES (2, 'en-US', '#,##0.00', 'dd MMMM yyyy');

INSERT INTO DocumentType VALUES
    (1, 'Receive', 1),
    (2, 'Sale', -1),
    (3, 'Transfer In', 1),
    (4, 'Transfer Out', -1),
    (5, 'Stock Adjustment', 1),
    (10, 'Monthly Stock Counting', 0);
