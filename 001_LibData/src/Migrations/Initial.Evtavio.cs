/*
 * Builds the first SQLite schema for RichDbContext through EF Core: Up creates twenty-two evtavio_
 * tables and Down drops the same twenty-two. Every table has an autoincrement integer Id as its
 * only key. No foreign key, index or unique constraint is declared anywhere, so tables relate only
 * through string identifier columns that the database never checks, and the order of creation or
 * removal does not matter. Dates are stored as TEXT, flags as INTEGER and money or rates as REAL.
 * Many tables repeat the _ChangeType, _Status and _LocalDateCreated columns. Most identifiers are
 * NOCASE, some are exact, and that decides how cross-table comparisons behave.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LibData.Migrations;

/// <inheritdoc />
[global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::LibData.classes.zendeno.RichDbContext))]
[global::Microsoft.EntityFrameworkCore.Migrations.Migration("20220929090718_Initial")]
public partial class Initial : global::Microsoft.EntityFrameworkCore.Migrations.Migration
{
    /// <inheritdoc />
    protected override void Up(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {
        // Creates the branch table with every column NOT NULL, so an insert must supply all
        // sixteen values. The identifying and naming columns are NOCASE, while nodeCode,
        // PersonUpkid and authorisedBy compare exactly. dateCreated, dateSent, dateReceived and
        // lastUpdateDate are TEXT, so SQL ordering on them is by character and matches time order
        // only if every value uses the same fixed-width layout. cost and price are 8-byte floating
        // REAL values, so 0.1 plus 0.2 is stored as slightly more than 0.3.
        migrationBuilder.CreateTable(
            name: "evtavio_Branch",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                branchUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                branchCode = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                branchName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                nodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                nodeCode = table.Column<string>(type: "TEXT", nullable: false),
                cost = table.Column<double>(type: "REAL", nullable: false),
                price = table.Column<double>(type: "REAL", nullable: false),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                dateSent = table.Column<string>(type: "TEXT", nullable: false),
                dateReceived = table.Column<string>(type: "TEXT", nullable: false),
                serverNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                PersonUpkid = table.Column<string>(type: "TEXT", nullable: false),
                authorised = table.Column<bool>(type: "INTEGER", nullable: false),
                authorisedBy = table.Column<string>(type: "TEXT", nullable: false),
                lastUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // The Sqlite:Autoincrement annotation makes Id INTEGER PRIMARY KEY AUTOINCREMENT.
                // Ids then keep rising and a deleted row's Id is not handed out again. This key is
                // the table's only constraint, so two rows may share a branchUpkId or branchCode.
                table.PrimaryKey("PK_evtavio_Branch", x => x.Id);
            });

        // Here only productUpkId is NOCASE. branchUpkId compares exactly, while
        // evtavio_Branch.branchUpkId is NOCASE. In a comparison between two columns SQLite uses
        // the collation of the left-hand one. So Branch.branchUpkId = BranchProduct.branchUpkId
        // matches 'ab' with 'AB', and the reversed order does not. The six balance columns are
        // separate integers; no constraint links them or keeps them at zero or above.
        migrationBuilder.CreateTable(
            name: "evtavio_BranchProduct",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                EnterpriseUpkId = table.Column<string>(type: "TEXT", nullable: false),
                NetworkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                branchProductUpkid = table.Column<string>(type: "TEXT", nullable: false),
                branchUpkId = table.Column<string>(type: "TEXT", nullable: false),
                branchName = table.Column<string>(type: "TEXT", nullable: false),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productName = table.Column<string>(type: "TEXT", nullable: false),
                allocatedBalance = table.Column<int>(type: "INTEGER", nullable: false),
                lastUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                lastUpdateNetworkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                availableBalance = table.Column<int>(type: "INTEGER", nullable: false),
                committedBalance = table.Column<int>(type: "INTEGER", nullable: false),
                historyBalance = table.Column<int>(type: "INTEGER", nullable: false),
                soldBalance = table.Column<int>(type: "INTEGER", nullable: false),
                soldReserveBalance = table.Column<int>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // This is the only constraint on the table. Nothing stops two rows from having the
                // same branchProductUpkid, or two rows from covering the same branch and product
                // pair. Code that reads a branch product by those identifiers should expect more
                // than one match.
                table.PrimaryKey("PK_evtavio_BranchProduct", x => x.Id);
            });

        // No column here carries NOCASE, so every identifier compares exactly. A comparison
        // ignores case only when a NOCASE column from another table is on the left.
        // allocatedQuantity is a signed integer with no check. consolidationMonth and
        // consolidationYear are separate unbounded integers, so month 13 or 0 can be stored.
        // IsAcceptedToBranch is written as 0 or 1. Message is NOT NULL, so a row with nothing to
        // report still needs a string there.
        migrationBuilder.CreateTable(
            name: "evtavio_BranchProductAllocation",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                branchProductAllocationUpkId = table.Column<string>(type: "TEXT", nullable: false),
                branchProductUpkId = table.Column<string>(type: "TEXT", nullable: false),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false),
                productName = table.Column<string>(type: "TEXT", nullable: false),
                branchUpkId = table.Column<string>(type: "TEXT", nullable: false),
                branchName = table.Column<string>(type: "TEXT", nullable: false),
                DateCreated = table.Column<string>(type: "TEXT", nullable: false),
                createdByNetworkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                allocatedQuantity = table.Column<int>(type: "INTEGER", nullable: false),
                consolidationMonth = table.Column<int>(type: "INTEGER", nullable: false),
                consolidationYear = table.Column<int>(type: "INTEGER", nullable: false),
                LastUpdated = table.Column<string>(type: "TEXT", nullable: false),
                IsAcceptedToBranch = table.Column<bool>(type: "INTEGER", nullable: false),
                Message = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // As in the other tables, this key does not make branchProductAllocationUpkId
                // unique, and one branch product can have any number of allocation rows.
                table.PrimaryKey("PK_evtavio_BranchProductAllocation", x => x.Id);
            });

        // Branch sales carry the _ChangeType, _Status and _LocalDateCreated columns shared with
        // many tables here. CreatedByUsrUID and _CreatedByUsrUID are separate columns: the first
        // compares exactly and the second is NOCASE, so the two can hold different values.
        // productUpkId is exact while branchUpkId and networkNodeUpkId are NOCASE. quantity is a
        // signed integer. amountAtTimeTaken is a REAL stored beside it and not computed from any
        // other column.
        migrationBuilder.CreateTable(
            name: "evtavio_BranchSale",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                branchSaleUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false),
                name = table.Column<string>(type: "TEXT", nullable: false),
                CreatedByUsrUID = table.Column<string>(type: "TEXT", nullable: false),
                date = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                branchUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                branchName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                quantity = table.Column<int>(type: "INTEGER", nullable: false),
                LastUpdateNetworkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                LastServerUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                LastLocalUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                referenceId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                _CreatedByUsrId = table.Column<string>(type: "TEXT", nullable: false),
                _CreatedByUsrUID = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                consolidationMonth = table.Column<int>(type: "INTEGER", nullable: false),
                consolidationYear = table.Column<int>(type: "INTEGER", nullable: false),
                amountAtTimeTaken = table.Column<double>(type: "REAL", nullable: false),
            },
            constraints: table =>
            {
                // A sale is found by its own Id here. branchSaleUpkId and referenceId are NOCASE
                // but have no uniqueness, so a repeated reference can be inserted twice.
                table.PrimaryKey("PK_evtavio_BranchSale", x => x.Id);
            });

        // Both columns compare case-sensitively, unlike the NOCASE identifiers in most other
        // tables. An EnterpriseUpkId match in SQL, here or against evtavio_BranchProduct, must
        // therefore agree in case.
        migrationBuilder.CreateTable(
            name: "evtavio_Enterprise",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                EnterpriseUpkId = table.Column<string>(type: "TEXT", nullable: false),
                EnterpriseName = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // This key is the only rule on the enterprise table, so duplicate EnterpriseUpkId
                // values and duplicate names can both be stored.
                table.PrimaryKey("PK_evtavio_Enterprise", x => x.Id);
            });

        // Master products use the same money columns as evtavio_Product: price, cost, rebate and
        // commission as REAL. No check relates them, so cost may exceed price. The three image
        // file columns are NOT NULL, so a product without images still needs a string in each.
        // enterprise is exact-case text. isVatInclusive is stored as 0 or 1 and is the only VAT
        // marker on this table.
        migrationBuilder.CreateTable(
            name: "evtavio_MasterProduct",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                masterProductUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productCode = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                dateReceived = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                nodeCode = table.Column<string>(type: "TEXT", nullable: false),
                price = table.Column<double>(type: "REAL", nullable: false),
                cost = table.Column<double>(type: "REAL", nullable: false),
                rebate = table.Column<double>(type: "REAL", nullable: false),
                commission = table.Column<double>(type: "REAL", nullable: false),
                description = table.Column<string>(type: "TEXT", nullable: false),
                productIconFile = table.Column<string>(type: "TEXT", nullable: false),
                productPackShotFile = table.Column<string>(type: "TEXT", nullable: false),
                productBigImageFileName = table.Column<string>(type: "TEXT", nullable: false),
                enterprise = table.Column<string>(type: "TEXT", nullable: false),
                isVatInclusive = table.Column<bool>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // Only Id is keyed. masterProductUpkId and productCode are NOCASE without a unique
                // rule, so 'P1' and 'p1' can both exist and both match a NOCASE lookup for either.
                table.PrimaryKey("PK_evtavio_MasterProduct", x => x.Id);
            });

        // Each row links a node to a parent through parentNetworkUpkId and parentNode. Both are
        // plain exact-case text with no foreign key. A link can name a parent that exists in no
        // table, and the schema cannot prevent a chain of links from looping back to its start.
        // networkNodeType is an unbounded integer.
        migrationBuilder.CreateTable(
            name: "evtavio_NetworkLink",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                networkLinkUpkId = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeCode = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeName = table.Column<string>(type: "TEXT", nullable: false),
                parentNetworkUpkId = table.Column<string>(type: "TEXT", nullable: false),
                parentNode = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeType = table.Column<int>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // Nothing beyond Id is keyed, so one node can appear in several link rows, each
                // possibly naming a different parent.
                table.PrimaryKey("PK_evtavio_NetworkLink", x => x.Id);
            });

        // networkNodeUpkId here has no collation, while most other tables declare their
        // networkNodeUpkId NOCASE. The left-hand-column rule described for evtavio_BranchProduct
        // decides how joins against this table behave. Longitude and latitude are text, so SQL
        // sorting on them is by character: '10.5' sorts before '9.1'. Every column is NOT NULL, so
        // a node without a location still needs a string in both.
        migrationBuilder.CreateTable(
            name: "evtavio_NetworkNode",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                description = table.Column<string>(type: "TEXT", nullable: false),
                address = table.Column<string>(type: "TEXT", nullable: false),
                personUpkId = table.Column<string>(type: "TEXT", nullable: false),
                personCellphone = table.Column<string>(type: "TEXT", nullable: false),
                nodeCode = table.Column<string>(type: "TEXT", nullable: false),
                storeLongitude = table.Column<string>(type: "TEXT", nullable: false),
                storeLatitude = table.Column<string>(type: "TEXT", nullable: false),
                type = table.Column<int>(type: "INTEGER", nullable: false),
                powerProduct = table.Column<string>(type: "TEXT", nullable: false),
                powerProductUpkId = table.Column<string>(type: "TEXT", nullable: false),
                powerProductName = table.Column<string>(type: "TEXT", nullable: false),
                USSD_MSISDN = table.Column<string>(type: "TEXT", nullable: false),
                USSD_PIN = table.Column<string>(type: "TEXT", nullable: false),
                allowVending = table.Column<bool>(type: "INTEGER", nullable: false),
                allowVendingOnLoan = table.Column<bool>(type: "INTEGER", nullable: false),
                fulfillmentType = table.Column<int>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // The node table gets no other constraint. type and fulfillmentType are integers
                // that take any value, and allowVending and allowVendingOnLoan are independent 0
                // or 1 flags, so the schema allows loan vending to be on while vending is off.
                table.PrimaryKey("PK_evtavio_NetworkNode", x => x.Id);
            });

        // Here the node column is spelled networkNodeUpkid and is NOCASE, as is productUpkId,
        // while EnterpriseUpkId compares exactly. allowZeroDealer is an int column, not a bool, so
        // it can hold values other than 0 and 1. The three activeInMotion columns are bools stored
        // as 0 or 1. productPrice is a REAL kept per node and product, separate from the prices in
        // the product tables.
        migrationBuilder.CreateTable(
            name: "evtavio_NetworkNodeProduct",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                EnterpriseUpkId = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeProductUpkid = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkid = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                allowZeroDealer = table.Column<int>(type: "INTEGER", nullable: false),
                productPrice = table.Column<double>(type: "REAL", nullable: false),
                activeInMotionUSSD = table.Column<bool>(type: "INTEGER", nullable: false),
                activeInMotionShopPrice = table.Column<bool>(type: "INTEGER", nullable: false),
                activeInMotionCustomerPrice = table.Column<bool>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // No unique rule covers the node and product pair, so one node can hold several
                // price rows for the same product. A lookup must then pick among them.
                table.PrimaryKey("PK_evtavio_NetworkNodeProduct", x => x.Id);
            });

        // Products keep two parallel sets of settings: product* and Destination*. Each set has a
        // JSON settings text, an info message and three quantity limits. SQLite stores the JSON
        // text as given without parsing it. No check keeps a minimum below its maximum, so
        // productMinSaleQty 10 with productMaxSaleQty 5 is accepted. _UpdatedBy and _UpdatedDate
        // are NOT NULL, so a newly created row needs values there too.
        migrationBuilder.CreateTable(
            name: "evtavio_Product",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productCode = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                price = table.Column<double>(type: "REAL", nullable: false),
                cost = table.Column<double>(type: "REAL", nullable: false),
                rebate = table.Column<double>(type: "REAL", nullable: false),
                commission = table.Column<double>(type: "REAL", nullable: false),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                dateSent = table.Column<string>(type: "TEXT", nullable: false),
                createdBy = table.Column<string>(type: "TEXT", nullable: false),
                productJsonSettings = table.Column<string>(type: "TEXT", nullable: false),
                productAddInfoMsg = table.Column<string>(type: "TEXT", nullable: false),
                productMaxBuyQty = table.Column<int>(type: "INTEGER", nullable: false),
                productMinSaleQty = table.Column<int>(type: "INTEGER", nullable: false),
                productMaxSaleQty = table.Column<int>(type: "INTEGER", nullable: false),
                DestinationProductJsonSettings = table.Column<string>(type: "TEXT", nullable: false),
                DestinationProductAddInfoMsg = table.Column<string>(type: "TEXT", nullable: false),
                DestinationProductMaxBuyQty = table.Column<int>(type: "INTEGER", nullable: false),
                DestinationProductMinSaleQty = table.Column<int>(type: "INTEGER", nullable: false),
                DestinationProductMaxSaleQty = table.Column<int>(type: "INTEGER", nullable: false),
                _UpdatedBy = table.Column<string>(type: "TEXT", nullable: false),
                _UpdatedDate = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // productUpkId, productName and productCode are NOCASE but not unique, so a code
                // lookup may return more than one product row.
                table.PrimaryKey("PK_evtavio_Product", x => x.Id);
            });

        // No constraint ties a networkNodeUpkId and productUpkId pair to a single row, so one node
        // can hold several stock rows for the same product. Quantity can also go negative. None of
        // these identifiers are NOCASE, while evtavio_ProductStockMovement's are, so matching the
        // two depends on which column is on the left.
        migrationBuilder.CreateTable(
            name: "evtavio_ProductStock",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                productStockUpkId = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false),
                Quantity = table.Column<int>(type: "INTEGER", nullable: false),
                lastDateUpdated = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // This key is the table's only constraint. lastDateUpdated is TEXT, so finding the
                // most recent of several rows for one node and product relies on its text
                // ordering.
                table.PrimaryKey("PK_evtavio_ProductStock", x => x.Id);
            });

        // Stock movements record a signed quantity per node and product, with a NOCASE
        // referenceId. The schema keeps no link between these rows and
        // evtavio_ProductStock.Quantity. Any total derived from movements has to be worked out and
        // written by code. LastServerUpdateDate and LastLocalUpdateDate are separate TEXT stamps,
        // both required.
        migrationBuilder.CreateTable(
            name: "evtavio_ProductStockMovement",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                productStockMovementUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                name = table.Column<string>(type: "TEXT", nullable: false),
                CreatedByUsrUID = table.Column<string>(type: "TEXT", nullable: false),
                date = table.Column<string>(type: "TEXT", nullable: false),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                referenceId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                quantity = table.Column<int>(type: "INTEGER", nullable: false),
                LastUpdateNetworkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                LastServerUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                LastLocalUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // Movement rows are keyed only by Id. productStockMovementUpkId is NOCASE without
                // uniqueness, so a repeated insert of the same movement adds a second row.
                table.PrimaryKey("PK_evtavio_ProductStockMovement", x => x.Id);
            });

        // roleName is NOCASE but not unique, so 'Admin' and 'admin' can be two rows that compare
        // equal in queries. level is an unbounded integer. roleUpkId here and in evtavio_User are
        // both NOCASE, so joins between them ignore case in either order.
        migrationBuilder.CreateTable(
            name: "evtavio_Role",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                roleUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                roleName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                level = table.Column<int>(type: "INTEGER", nullable: false),
                jsonData = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // jsonData is NOT NULL text that SQLite stores as given. Only Id is keyed here, so
                // two roles may share a roleUpkId.
                table.PrimaryKey("PK_evtavio_Role", x => x.Id);
            });

        // Stock holders store discount settings as two REALs, discountPercentage and
        // discountValueGreaterThan, with no range checks, so negative values or values above 100
        // are accepted. The card-provider bank name, BIN, merchant and terminal numbers are NOCASE
        // TEXT. Stored as text, they keep leading zeros that an integer column would drop.
        // defaultDiscountProductUpkId and discountOnProductUpkId are NOCASE and are not tied to
        // any product row.
        migrationBuilder.CreateTable(
            name: "evtavio_StockHolder",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                stockHolderUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                stockHolderCode = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                stockHolderName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                defaultDiscountProductUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                discountOnProductUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                discountPercentage = table.Column<double>(type: "REAL", nullable: false),
                discountValueGreaterThan = table.Column<double>(type: "REAL", nullable: false),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                dateSent = table.Column<string>(type: "TEXT", nullable: false),
                dateReceived = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                cppmProviderBankUpkid = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                cppmProviderBankName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                cppmProviderBinNumber = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                cppmProviderMerchantNumber = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                cppmTerminalNumber = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
            },
            constraints: table =>
            {
                // Only Id is keyed, so stockHolderCode and stockHolderUpkId can repeat across
                // rows.
                table.PrimaryKey("PK_evtavio_StockHolder", x => x.Id);
            });

        // Bond limits are separate rows keyed by their own identifier, with stockHolderUpkId
        // pointing back by NOCASE text. Nothing limits a holder to one row, so several limits can
        // exist for a holder. Telling which one applies has to rest on dateCapped or the status
        // columns. stockHolderBondAmount is a REAL with no sign check.
        migrationBuilder.CreateTable(
            name: "evtavio_StockHolderBondLimit",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                stockHolderBondLimitUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                stockHolderBondAmount = table.Column<double>(type: "REAL", nullable: false),
                stockHolderUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                dateCapped = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // No unique rule links stockHolderUpkId to a single bond limit row, as noted
                // above.
                table.PrimaryKey("PK_evtavio_StockHolderBondLimit", x => x.Id);
            });

        // Stock holder sales mirror branch sales but use amount instead of amountAtTimeTaken. They
        // have no consolidation month or year and no _CreatedByUsrId or _CreatedByUsrUID columns.
        // productUpkId compares exactly while the holder and node identifiers are NOCASE. quantity
        // and amount are independent columns, so amount is not derived from quantity inside the
        // database.
        migrationBuilder.CreateTable(
            name: "evtavio_StockHolderSale",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                stockHolderSaleUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false),
                name = table.Column<string>(type: "TEXT", nullable: false),
                CreatedByUsrUID = table.Column<string>(type: "TEXT", nullable: false),
                date = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                stockHolderUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                stockHolderName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                quantity = table.Column<int>(type: "INTEGER", nullable: false),
                LastUpdateNetworkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                LastServerUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                LastLocalUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                referenceId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                amount = table.Column<double>(type: "REAL", nullable: false),
            },
            constraints: table =>
            {
                // The key is Id alone, so stockHolderSaleUpkId and referenceId can both repeat.
                table.PrimaryKey("PK_evtavio_StockHolderSale", x => x.Id);
            });

        // rebateType, tenderType and _AccountMonth are unchecked integers, and _CashValue is a
        // double. _CreatedByUsrUID here compares exactly, unlike the NOCASE column of the same
        // name in evtavio_BranchSale.
        migrationBuilder.CreateTable(
            name: "evtavio_Tender",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                tenderUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                name = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                description = table.Column<string>(type: "TEXT", nullable: false),
                rebate = table.Column<double>(type: "REAL", nullable: false),
                rebateType = table.Column<int>(type: "INTEGER", nullable: false),
                baseCurrencyUpkId = table.Column<string>(type: "TEXT", nullable: false),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                createdBy = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                tenderType = table.Column<int>(type: "INTEGER", nullable: false),
                nodeCode = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeName = table.Column<string>(type: "TEXT", nullable: false),
                _CashUpDate = table.Column<string>(type: "TEXT", nullable: false),
                _AccountMonth = table.Column<int>(type: "INTEGER", nullable: false),
                _CashValue = table.Column<double>(type: "REAL", nullable: false),
                _CreatedByUsrId = table.Column<string>(type: "TEXT", nullable: false),
                _CreatedByUsrUID = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // Tenders are keyed only by Id. tenderUpkId and name are NOCASE without
                // uniqueness, so two tenders can share a name that matches either way. _CashUpDate
                // is required text.
                table.PrimaryKey("PK_evtavio_Tender", x => x.Id);
            });

        // tenderType is an integer shared in name with evtavio_Tender.tenderType. No constraint
        // ties the two, so an option can carry a type that no tender uses.
        migrationBuilder.CreateTable(
            name: "evtavio_TenderOption",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                tenderOptionUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                tenderType = table.Column<int>(type: "INTEGER", nullable: false),
                tenderOption = table.Column<string>(type: "TEXT", nullable: false),
                optionDescription = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // The key is Id alone, so several options may share tenderType and tenderOption.
                // Readers that expect one option per pair must choose among them.
                table.PrimaryKey("PK_evtavio_TenderOption", x => x.Id);
            });

        // Only four columns here may be NULL: transactionSummaryUpkId, amountExcludingVat, vat
        // and vatRate. A transaction row can therefore exist without a summary, and with
        // amountWithVat set but no VAT breakdown. Readers must handle null for those values. The
        // unit columns and amount are separate doubles, each rounded independently.
        migrationBuilder.CreateTable(
            name: "evtavio_Transaction",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                transactionUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                description = table.Column<string>(type: "TEXT", nullable: false),
                transactionType = table.Column<int>(type: "INTEGER", nullable: false),
                transactionState = table.Column<int>(type: "INTEGER", nullable: false),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                nodeCode = table.Column<string>(type: "TEXT", nullable: false),
                lineItemUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                productUpcCode = table.Column<string>(type: "TEXT", nullable: false),
                productUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                stockHolderUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                quantity = table.Column<int>(type: "INTEGER", nullable: false),
                unitPrice = table.Column<double>(type: "REAL", nullable: false),
                unitCost = table.Column<double>(type: "REAL", nullable: false),
                unitRebate = table.Column<double>(type: "REAL", nullable: false),
                unitCommission = table.Column<double>(type: "REAL", nullable: false),
                unitDiscount = table.Column<double>(type: "REAL", nullable: false),
                serverSent = table.Column<bool>(type: "INTEGER", nullable: false),
                lastUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                amount = table.Column<double>(type: "REAL", nullable: false),
                number = table.Column<string>(type: "TEXT", nullable: false),
                referenceId = table.Column<string>(type: "TEXT", nullable: false),
                transactionSummaryUpkId = table.Column<string>(type: "TEXT", nullable: true),
                amountWithVat = table.Column<double>(type: "REAL", nullable: false),
                amountExcludingVat = table.Column<double>(type: "REAL", nullable: true),
                vat = table.Column<double>(type: "REAL", nullable: true),
                vatRate = table.Column<double>(type: "REAL", nullable: true),
            },
            constraints: table =>
            {
                // Transactions are keyed only by Id. transactionUpkId and lineItemUpkId are NOCASE
                // without uniqueness. number and referenceId are exact-case text. serverSent is a
                // 0 or 1 flag. transactionType and transactionState are integers with no
                // allowed-value list.
                table.PrimaryKey("PK_evtavio_Transaction", x => x.Id);
            });

        // A summary names its transaction through transactionUpkId, which is NOT NULL and NOCASE
        // here, while a transaction names its summary through a nullable transactionSummaryUpkId.
        // Neither direction is enforced. transactionId is a TEXT column separate from the integer
        // Id. tenderUpkType is an integer and tenderUpkId is NOCASE text. networkNodeUpkId
        // compares exactly here but is NOCASE in evtavio_Transaction.
        migrationBuilder.CreateTable(
            name: "evtavio_TransactionSummary",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                transactionSummaryUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                transactionUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                transactionId = table.Column<string>(type: "TEXT", nullable: false),
                amount = table.Column<double>(type: "REAL", nullable: false),
                number = table.Column<string>(type: "TEXT", nullable: false),
                tenderUpkType = table.Column<int>(type: "INTEGER", nullable: false),
                tenderUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                tenderTerminalId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                tenderMerchantNumber = table.Column<string>(type: "TEXT", nullable: false),
                tenderDescription = table.Column<string>(type: "TEXT", nullable: false),
                createdDate = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false),
                serverSent = table.Column<bool>(type: "INTEGER", nullable: false),
                lastUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
            },
            constraints: table =>
            {
                // Only Id is keyed, so one transactionUpkId can have several summary rows, for
                // example one per tender used.
                table.PrimaryKey("PK_evtavio_TransactionSummary", x => x.Id);
            });

        // Each row pairs a code with a network node and an integer currentValue. The model maps
        // currentValue to int, so the column holds numbers in the 32-bit range. code compares
        // exactly and networkNodeUpkId is NOCASE.
        migrationBuilder.CreateTable(
            name: "evtavio_UPkType",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                uPkTypeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                code = table.Column<string>(type: "TEXT", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                currentValue = table.Column<int>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // No unique rule covers code and networkNodeUpkId together, so two rows for the
                // same code and node can hold different currentValue numbers.
                table.PrimaryKey("PK_evtavio_UPkType", x => x.Id);
            });

        // Users hold a NOCASE userUpkId, roleUpkId, userName, names and email, none unique, so
        // 'Ann' and 'ann' can both be inserted and then match the same lookup. userCode compares
        // exactly. l0Access, l1Access and l2Access are three independent 0 or 1 flags.
        // accessFailedCounter is a signed integer with no bound. _SyncOrder is an integer that
        // appears only in this table.
        migrationBuilder.CreateTable(
            name: "evtavio_User",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                _ChangeType = table.Column<int>(type: "INTEGER", nullable: false),
                _Status = table.Column<int>(type: "INTEGER", nullable: false),
                _LocalDateCreated = table.Column<string>(type: "TEXT", nullable: false),
                userUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                roleUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                userName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                userCode = table.Column<string>(type: "TEXT", nullable: false),
                fullNames = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                lastName = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                email = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                password = table.Column<string>(type: "TEXT", nullable: false),
                receivesSMSNotification = table.Column<bool>(type: "INTEGER", nullable: false),
                receivesEmailNotification = table.Column<bool>(type: "INTEGER", nullable: false),
                networkNodeUpkId = table.Column<string>(type: "TEXT", nullable: false, collation: "NOCASE"),
                activated = table.Column<bool>(type: "INTEGER", nullable: false),
                dateActivated = table.Column<string>(type: "TEXT", nullable: false),
                dateCreated = table.Column<string>(type: "TEXT", nullable: false),
                createdBy = table.Column<string>(type: "TEXT", nullable: false),
                accessFailedCounter = table.Column<int>(type: "INTEGER", nullable: false),
                l0Access = table.Column<bool>(type: "INTEGER", nullable: false),
                l1Access = table.Column<bool>(type: "INTEGER", nullable: false),
                l2Access = table.Column<bool>(type: "INTEGER", nullable: false),
                lastUpdateDate = table.Column<string>(type: "TEXT", nullable: false),
                jsonData = table.Column<string>(type: "TEXT", nullable: false),
                _CashUpDate = table.Column<string>(type: "TEXT", nullable: false),
                _CashValue = table.Column<double>(type: "REAL", nullable: false),
                _AccountMonth = table.Column<int>(type: "INTEGER", nullable: false),
                _CreatedByUsrId = table.Column<string>(type: "TEXT", nullable: false),
                _CreatedByUsrUID = table.Column<string>(type: "TEXT", nullable: false),
                _SyncOrder = table.Column<int>(type: "INTEGER", nullable: false),
            },
            constraints: table =>
            {
                // The key is Id alone, so neither userName nor email is made unique by the schema.
                table.PrimaryKey("PK_evtavio_User", x => x.Id);
            });
    }

    /// <inheritdoc />
    protected override void Down(global::Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {
        // Down removes the tables in the same order Up creates them. Because no table references
        // another through a constraint, any order works. Dropping a table deletes all of its rows,
        // so running Down and then Up again leaves an empty database.
        migrationBuilder.DropTable(
            name: "evtavio_Branch");

        // The six balance columns go with the table. Nothing else in the schema holds a copy of
        // them.
        migrationBuilder.DropTable(
            name: "evtavio_BranchProduct");

        // Allocation rows go here. They were tied to branch products only by text identifiers, so
        // no other drop depends on this one.
        migrationBuilder.DropTable(
            name: "evtavio_BranchProductAllocation");

        // Branch sale rows are removed with their amountAtTimeTaken values.
        migrationBuilder.DropTable(
            name: "evtavio_BranchSale");

        // The enterprise rows go here. EnterpriseUpkId values copied into evtavio_BranchProduct
        // and evtavio_NetworkNodeProduct are removed only when those tables are dropped.
        migrationBuilder.DropTable(
            name: "evtavio_Enterprise");

        // Master products are dropped separately from evtavio_Product, which comes later in this
        // sequence.
        migrationBuilder.DropTable(
            name: "evtavio_MasterProduct");

        // Parent links between nodes disappear with this table.
        migrationBuilder.DropTable(
            name: "evtavio_NetworkLink");

        // Drops the node table. Tables that name a node by networkNodeUpkId have no foreign key to
        // it, so none of them blocks this drop.
        migrationBuilder.DropTable(
            name: "evtavio_NetworkNode");

        // Drops the per-node product prices and flags.
        migrationBuilder.DropTable(
            name: "evtavio_NetworkNodeProduct");

        // Drops product rows, including both sets of JSON settings and quantity limits.
        migrationBuilder.DropTable(
            name: "evtavio_Product");

        // Stock quantities are dropped before their movements. Either order works here.
        migrationBuilder.DropTable(
            name: "evtavio_ProductStock");

        // Drops the movement history that was kept beside the stock rows.
        migrationBuilder.DropTable(
            name: "evtavio_ProductStockMovement");

        // Roles go before users. With no foreign key between roleUpkId columns, this order is not
        // required.
        migrationBuilder.DropTable(
            name: "evtavio_Role");

        // Drops stock holders, along with their discount and card-provider columns.
        migrationBuilder.DropTable(
            name: "evtavio_StockHolder");

        // Drops bond limits. Any rows still naming a stockHolderUpkId from the dropped holder
        // table raise no error.
        migrationBuilder.DropTable(
            name: "evtavio_StockHolderBondLimit");

        // Drops stock holder sales.
        migrationBuilder.DropTable(
            name: "evtavio_StockHolderSale");

        // Drops the tender table. evtavio_TransactionSummary.tenderUpkId values are not checked
        // against it, so this drop succeeds while summaries still exist.
        migrationBuilder.DropTable(
            name: "evtavio_Tender");

        // Drops tender options, which share only the tenderType number with tenders.
        migrationBuilder.DropTable(
            name: "evtavio_TenderOption");

        // Drops transactions, including the four nullable VAT and summary columns.
        migrationBuilder.DropTable(
            name: "evtavio_Transaction");

        // Drops summaries after transactions. The nullable link between the two carries no
        // constraint, so either order works.
        migrationBuilder.DropTable(
            name: "evtavio_TransactionSummary");

        // Drops each code's currentValue along with the table.
        migrationBuilder.DropTable(
            name: "evtavio_UPkType");

        // The user table is the last of the twenty-two that Up created. After this, none of them
        // remain.
        migrationBuilder.DropTable(
            name: "evtavio_User");
    }
}
