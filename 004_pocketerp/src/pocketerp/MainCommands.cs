/*
 * Builds parameterized SQL Server Compact commands on the iFunc.DB connection lazily and caches
 * each one in its own field, so later reads of a property return the same command object. Each
 * getter prepares a statement with positional ? markers. It adds parameters in marker order and
 * fixes agent, reseller or warehouse values from the owning form when the command is built.
 * Callers then set the remaining parameter values and execute. The statements cover orders and
 * their lines, signatures and properties; stock quantities; the S8000, G1100 and D3200 rows;
 * visits; the visit plan; and several price lookups. The ORDER_LINE, ORDER_SIG and ORDER_PROP
 * inserts take an ORDERID, which GetLastOrderIDCommand reads back from ORDER_MAIN.
 */
using System.Data.SqlServerCe;
using com.bratanix;

namespace pocketerp
{
	#region MainCommands
	/// <summary>
	/// Holds one cached command per statement, tied to a single owning form whose identifiers are
	/// built into the commands.
	/// </summary>
	class MainCommands
	{
		/// <summary>
		/// Source of AgentID, ReselID and WarehouseID. Each is read once, when a command is first
		/// built, and is not read again for that cached command.
		/// </summary>
		private Form1 Owner;
		/// <summary>
		/// Scratch references. Every getter overwrites cmd, and most overwrite p, so after a build
		/// they point at the last command built rather than at any one statement.
		/// </summary>
		private SqlCeParameterCollection p;
		private SqlCeCommand cmd;
		
		/// <summary>
		/// Backing fields for the lazy getters. A field stays null until its command builds without
		/// throwing, and that is what makes a later access try again.
		/// </summary>
		private SqlCeCommand FOrderMainInsertCommand;
		private SqlCeCommand FGetLastOrderIDCommand;
		private SqlCeCommand FOrderLineInsertCommand;
		private SqlCeCommand FUpdateQuantitiesCommand;
		private SqlCeCommand FInsertQuantitiesCommand;
		private SqlCeCommand FUpdateIssueNrCommand;
		private SqlCeCommand FS80Command;
		private SqlCeCommand FG11Command;
		private SqlCeCommand FOrderPropInsertCommand;
		private SqlCeCommand FOrderSignInsertCommand;
		private SqlCeCommand FGetLastG11RowCommand;
		private SqlCeCommand FCustomerSelectionCommand;
		private SqlCeCommand FGetInsertD32LineCommand;
		private SqlCeCommand FReadMenuRepCommandById;
		private SqlCeCommand FReadMenuRepCommandByDes;
		private SqlCeCommand FGetLastS80Command;
		private SqlCeCommand FInsertRecToSendCommand;
		private SqlCeCommand FGetCustomerItemPrice;
		private SqlCeCommand FGetCategoryPrice;
		private SqlCeCommand FGetItemPrice;
		private SqlCeCommand FVisitCountCmd;
		private SqlCeCommand FNewVisitCmd;
		private SqlCeCommand FLastVisitCmd;
		private SqlCeCommand FInsertToPlanCmd;
		private SqlCeCommand FDeleteFromPlanCmd;
		private SqlCeCommand FGetCustomerSalesGrpPriceCmd;
		private SqlCeCommand FGetPricingCmd;
		private SqlCeCommand FInvCmd;
		private SqlCeCommand FGetCategoryPriceWithTimeDifference = null;

		/// <summary>
		/// Keeps the owning form and resets the cached commands. The commands themselves are built
		/// only when their properties are first read.
		/// </summary>
		internal MainCommands(Form1 mf)
		{
			Owner = mf;
			ClearCommands();
		}

		/// <summary>
		/// Sets the listed command fields back to null, so the next read of their properties builds
		/// fresh commands with the owner's current identifiers.
		/// </summary>
		private void ClearCommands()
		{
			FInvCmd = null;
			FGetPricingCmd = FGetCustomerSalesGrpPriceCmd = FDeleteFromPlanCmd =
				FInsertToPlanCmd = FLastVisitCmd = FNewVisitCmd = FVisitCountCmd =
				FCustomerSelectionCommand = FGetItemPrice = FGetCategoryPrice =
				FGetCustomerItemPrice = FInsertRecToSendCommand = FGetLastS80Command =
				FReadMenuRepCommandByDes = FReadMenuRepCommandById = FGetInsertD32LineCommand =
				FGetLastG11RowCommand = FG11Command = FS80Command = FUpdateIssueNrCommand =
				FUpdateQuantitiesCommand = FOrderSignInsertCommand = FOrderPropInsertCommand =
				FOrderMainInsertCommand = FOrderLineInsertCommand = FGetLastOrderIDCommand = 
				FGetCategoryPriceWithTimeDifference = null;
		}
		/// <summary>
		/// Finds an item for this agent whose CODE or BARCODE equals the supplied value. Both text
		/// parameters must be set, usually to the same search string, because either column may
		/// match.
		/// </summary>
		internal SqlCeCommand InvCmd
		{
			get
			{
				if (FInvCmd == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT * FROM ISHOP_ITEM WHERE AGENTID=? AND (CODE=? OR BARCODE=?)", iFunc.DB);
						p = cmd.Parameters;
						// The Add(name, value) overload fixes AgentID here as the parameter value,
						// with its type inferred from that value.
						p.Add("AGENTID", Owner.AgentID);
						p.Add("CODE", System.Data.SqlDbType.NVarChar, 20);
						p.Add("BARCODE", System.Data.SqlDbType.NVarChar, 40);
						FInvCmd = cmd;
					}
					catch { }
				}
				return FInvCmd;
			}
		}
		/// <summary>
		/// Inserts the order header. The 16 parameters are added in the same order as the 16 ?
		/// markers, because SqlCe binds them by position and not by name.
		/// </summary>
		internal SqlCeCommand OrderMainInsertCommand
		{
			get
			{
				if (FOrderMainInsertCommand == null)
				{
					try
					{
						cmd = new SqlCeCommand("INSERT INTO ORDER_MAIN (AGENTID,LOGTIME,STATE,MBR_LOGIN,RE_RESELID,\r\n" +
							"						CNAME,NETTOTAL,VATTOTAL,GRANDTOTAL,DLVCOST,DOCID,DLVREASON,COMMENT,CREDITDAYS,\r\n" +
							"						DISCOUNT,DISCOUNTCALC) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("LOGTIME", System.Data.SqlDbType.DateTime);
						p.Add("STATE", System.Data.SqlDbType.Int);
						p.Add("MBR_LOGIN", System.Data.SqlDbType.NVarChar);
						// The reseller ID is fixed at build time. Only LOGTIME and the fields
						// after it are left for the caller to fill.
						p.Add("RE_RESELID", Owner.ReselID);
						p.Add("CNAME", System.Data.SqlDbType.NVarChar);
						p.Add("NETTOTAL", System.Data.SqlDbType.Decimal);
						p.Add("VATTOTAL", System.Data.SqlDbType.Decimal);
						p.Add("GRANDTOTAL", System.Data.SqlDbType.Decimal);
						p.Add("DLVCOST", System.Data.SqlDbType.Decimal);
						p.Add("DOCID", System.Data.SqlDbType.Int);
						p.Add("DLVREASON", System.Data.SqlDbType.NVarChar);
						p.Add("COMMENT", System.Data.SqlDbType.NVarChar);
						p.Add("CREDITDAYS", System.Data.SqlDbType.Int);
						p.Add("DISCOUNT", System.Data.SqlDbType.Decimal);
						p.Add("DISCOUNTCALC", System.Data.SqlDbType.SmallInt);
						FOrderMainInsertCommand = cmd;
					}
					catch { }
				}
				return FOrderMainInsertCommand;
			}
		}
		/// <summary>
		/// Lists this agent's and reseller's order IDs, newest LOGTIME first, so the first row or
		/// scalar read is the most recently logged order.
		/// </summary>
		internal SqlCeCommand GetLastOrderIDCommand
		{
			get
			{
				if (FGetLastOrderIDCommand == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT ORDERID FROM ORDER_MAIN WHERE AGENTID=? AND RE_RESELID=? ORDER BY LOGTIME DESC", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("RE_RESELID", Owner.ReselID);
						FGetLastOrderIDCommand = cmd;
					}
					catch { }
				}
				return FGetLastOrderIDCommand;
			}
		}
		/// <summary>
		/// Inserts one order line. ORDERID and ORDLINE together identify the line, and the caller
		/// supplies both.
		/// </summary>
		internal SqlCeCommand OrderLineInsertCommand
		{
			get
			{
				if (FOrderLineInsertCommand == null)
				{
					try
					{
						string s = "INSERT INTO ORDER_LINE (ORDERID,ORDLINE,ICODE,ISUBCODE,INAME,QUANTITY,PRICE,\r\n" +
							"						DISCOUNT,VATPER,UNIT,CREDITDAYS,SWEIGHT,SVOLUME) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("ORDERID", System.Data.SqlDbType.Int);
						p.Add("ORDLINE", System.Data.SqlDbType.Int);
						p.Add("ICODE", System.Data.SqlDbType.NVarChar);
						p.Add("ISUBCODE", System.Data.SqlDbType.NVarChar);
						p.Add("INAME", System.Data.SqlDbType.NVarChar);
						p.Add("QUANTITY", System.Data.SqlDbType.Decimal);
						p.Add("PRICE", System.Data.SqlDbType.Decimal);
						p.Add("DISCOUNT", System.Data.SqlDbType.Decimal);
						p.Add("VATPER", System.Data.SqlDbType.Decimal);
						p.Add("UNIT", System.Data.SqlDbType.NVarChar);
						p.Add("CREDITDAYS", System.Data.SqlDbType.Int);
						p.Add("SWEIGHT", System.Data.SqlDbType.Decimal);
						p.Add("SVOLUME", System.Data.SqlDbType.Decimal);
						FOrderLineInsertCommand = cmd;
					}
					catch { }
				}
				return FOrderLineInsertCommand;
			}
		}
		/// <summary>
		/// Overwrites the stock and ordered quantities for one item, subitem and warehouse of this
		/// agent. If no row matches, nothing changes. InsertQuantitiesCommand writes a row with the
		/// same key columns.
		/// </summary>
		internal SqlCeCommand UpdateQuantitiesCommand
		{
			get
			{
				if (FUpdateQuantitiesCommand == null)
				{
					try
					{
						string s = "UPDATE ISHOP_S81 SET S81QUA1=?,S81ORDQ1=? WHERE AGENTID=? AND S81COD1=? AND S81SUBCOD=? AND S81WAREHOUSE=?";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						// Named QUA, but by position it fills S81QUA1, the first marker in the SET
						// clause.
						p.Add("QUA", System.Data.SqlDbType.Decimal);
						p.Add("ORDQ1", System.Data.SqlDbType.Decimal);
						// AgentID is set here through the typed Add plus Value, which fixes the
						// Int type instead of inferring it.
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("S81COD1", System.Data.SqlDbType.NVarChar);
						p.Add("S81SUBCOD", System.Data.SqlDbType.NVarChar);
						p.Add("S81WAREHOUSE", System.Data.SqlDbType.Int);
						FUpdateQuantitiesCommand = cmd;
					}
					catch { }
				}
				return FUpdateQuantitiesCommand;
			}
		}
		/// <summary>
		/// Creates a quantity row for this agent. The column list puts the warehouse before the
		/// codes, so the parameter order differs from UpdateQuantitiesCommand's.
		/// </summary>
		internal SqlCeCommand InsertQuantitiesCommand
		{
			get
			{
				if (FInsertQuantitiesCommand == null)
				{
					try
					{
						// S81SUPQ1 is written as a literal 0, so it has no parameter. The six
						// parameters line up with the six markers.
						string s = "INSERT INTO ISHOP_S81 (AGENTID,S81WAREHOUSE,S81COD1,S81SUBCOD,S81QUA1,S81ORDQ1,S81SUPQ1)      \r\n" +
								 "\t\t\t\t\t\t\t\t VALUES (?,?,?,?,?,?,0)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("S81WAREHOUSE", System.Data.SqlDbType.Int);
						p.Add("S81COD1", System.Data.SqlDbType.NVarChar);
						p.Add("S81SUBCOD", System.Data.SqlDbType.NVarChar);
						p.Add("S81QUA1", System.Data.SqlDbType.Decimal);
						p.Add("S81ORDQ1", System.Data.SqlDbType.Decimal);
						FInsertQuantitiesCommand = cmd;
					}
					catch { }
				}
				return FInsertQuantitiesCommand;
			}
		}
		/// <summary>
		/// Sets the issue number for one agent, document ID and issue sequence. ISSUESEQ is bound
		/// as text, not as a number.
		/// </summary>
		internal SqlCeCommand UpdateIssueNrCommand
		{
			get
			{
				if (FUpdateIssueNrCommand == null)
				{
					try
					{
						string s = "UPDATE ISSUEDOCNR SET ISSUENR=? WHERE AGENTID=? \r\n" +
							"						AND DOCID=? AND ISSUESEQ=?";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("ISSUENR", System.Data.SqlDbType.Int);
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("DOCID", System.Data.SqlDbType.Int);
						p.Add("ISSUESEQ", System.Data.SqlDbType.NVarChar);
						FUpdateIssueNrCommand = cmd;
					}
					catch { }
				}
				return FUpdateIssueNrCommand;
			}
		}
		/// <summary>
		/// Inserts an S8000 row with 21 columns and 21 markers. Five of its parameters get their
		/// values at build time and the caller fills the rest.
		/// </summary>
		internal SqlCeCommand S80Command
		{
			get
			{
				if (FS80Command == null)
				{
					try
					{
						string s = "INSERT INTO S8000 (AGENTID,WEBIO,S80COD1,S80SUBCOD,S80DAT,S80QUA1,\r\n" +
							"						S80PRI1,S80VAL1,S80VAL3,S80VAL5,S80MCO,S80SLC,S80SMN,S80RNU,S80RNU1,S80RDA,\r\n" +
							"						S80DES,S80NAM,S80IDN,S80CAT,S80ACC) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("WEBIO", System.Data.SqlDbType.SmallInt);
						p.Add("S80COD1", System.Data.SqlDbType.NVarChar);
						p.Add("S80SUBCOD", System.Data.SqlDbType.NVarChar);
						p.Add("S80DAT", System.Data.SqlDbType.DateTime);
						p.Add("S80QUA1", System.Data.SqlDbType.Decimal);
						p.Add("S80PRI1", System.Data.SqlDbType.Decimal);
						p.Add("S80VAL1", System.Data.SqlDbType.Decimal);
						p.Add("S80VAL3", System.Data.SqlDbType.Decimal);
						p.Add("S80VAL5", System.Data.SqlDbType.Decimal);
						p.Add("S80MCO", System.Data.SqlDbType.SmallInt);
						// The warehouse ID goes into S80SLC, and the reseller ID goes into both
						// S80SMN and S80IDN. All three are frozen once the command is cached.
						p.Add("S80SLC", System.Data.SqlDbType.SmallInt).Value = Owner.WarehouseID;
						p.Add("S80SMN", System.Data.SqlDbType.Int).Value = Owner.ReselID;
						p.Add("S80RNU", System.Data.SqlDbType.NVarChar);
						p.Add("S80RNU1", System.Data.SqlDbType.SmallInt);
						p.Add("S80RDA", System.Data.SqlDbType.DateTime);
						p.Add("S80DES", System.Data.SqlDbType.NVarChar);
						p.Add("S80NAM", System.Data.SqlDbType.NVarChar);
						p.Add("S80IDN", System.Data.SqlDbType.Int).Value = Owner.ReselID;
						p.Add("S80CAT", System.Data.SqlDbType.SmallInt);
						p.Add("S80ACC", System.Data.SqlDbType.NVarChar);
						FS80Command = cmd;
					}
					catch { }
				}
				return FS80Command;
			}
		}
		/// <summary>
		/// Returns S80ROW values for this agent, latest S80DAT first. Rows with the same date are
		/// ordered by the higher S80ROW, so the first row is the newest entry.
		/// </summary>
		internal SqlCeCommand GetLastS80Command
		{
			get
			{
				if (FGetLastS80Command == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT S80ROW FROM S8000 WHERE AGENTID=? ORDER BY S80DAT DESC, S80ROW DESC", iFunc.DB);
						cmd.Parameters.Add("AGENTID", Owner.AgentID);
						FGetLastS80Command = cmd;
					}
					catch { }
				}
				return FGetLastS80Command;
			}
		}
		/// <summary>
		/// Customer-specific price rows for one item, valid on the given date. BETWEEN includes
		/// both ends, so a row whose DATETO equals CDATE still matches.
		/// </summary>
		internal SqlCeCommand GetCustomerItemPrice
		{
			get
			{
				if (FGetCustomerItemPrice == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT * FROM ISHOP_CPRICE WHERE AGENTID=? \r\n" +
							"						AND MBR_LOGIN=? AND ICODE=? AND ? BETWEEN DATEFROM AND DATETO", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						// Named CCODE, but by position it binds MBR_LOGIN, so the caller must put
						// the customer login here.
						p.Add("CCODE", System.Data.SqlDbType.NVarChar);
						p.Add("ICODE", System.Data.SqlDbType.NVarChar);
						p.Add("CDATE", System.Data.SqlDbType.DateTime);
						FGetCustomerItemPrice = cmd;
					}
					catch { }
				}
				return FGetCustomerItemPrice;
			}
		}
		/// <summary>
		/// Customer discounts by item sales group (ISALESOMA1) on the given date. It uses the same
		/// date-window rule as the other price lookups.
		/// </summary>
		internal SqlCeCommand GetCustomerSalesGrpPrice
		{
			get
			{
				if (FGetCustomerSalesGrpPriceCmd == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT * FROM ISHOP_CGDISC WHERE AGENTID=?\r\n" +
							"						AND MBR_LOGIN=? AND ISALESOMA1=? AND ? BETWEEN DATEFROM AND DATETO", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("MBR_LOGIN", System.Data.SqlDbType.NVarChar);
						p.Add("ISALESOMA1", System.Data.SqlDbType.NVarChar);
						p.Add("CDATE", System.Data.SqlDbType.DateTime);
						FGetCustomerSalesGrpPriceCmd = cmd;
					}
					catch { }
				}
				return FGetCustomerSalesGrpPriceCmd;
			}
		}
		/// <summary>
		/// Discounts for one customer sales group and one item sales group valid on CDATE. The
		/// order of several matching rows is not specified.
		/// </summary>
		internal SqlCeCommand GetCategoryPrice
		{
			get
			{
				if (FGetCategoryPrice == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT * FROM ISHOP_DISCOUNT WHERE AGENTID=? \r\n" +
							"						AND CSALESGRP1=? AND ISALESGRP1=? AND ? BETWEEN DATEFROM AND DATETO", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("CSALESGRP1", System.Data.SqlDbType.Int);
						p.Add("ISALESGRP1", System.Data.SqlDbType.Int);
						p.Add("CDATE", System.Data.SqlDbType.DateTime);
						FGetCategoryPrice = cmd;
					}
					catch { }
				}
				return FGetCategoryPrice;
			}
		}

		/// <summary>
		/// Same filter as GetCategoryPrice, but it orders matches by window length in seconds,
		/// shortest first. For example, a 2-day window (172800) comes before a 30-day window
		/// (2592000), so the first row is the narrowest matching rule.
		/// </summary>
		internal SqlCeCommand GetCategoryPriceWithTimeDifference
		{
			get
			{
				if (FGetCategoryPriceWithTimeDifference == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT DATEDIFF(s,DATEFROM,DATETO) AS F1,* FROM ISHOP_DISCOUNT WHERE AGENTID=? \r\n" +
							"						AND CSALESGRP1=? AND ISALESGRP1=? AND ? BETWEEN DATEFROM AND DATETO ORDER BY F1", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("CSALESGRP1", System.Data.SqlDbType.Int);
						p.Add("ISALESGRP1", System.Data.SqlDbType.Int);
						p.Add("CDATE", System.Data.SqlDbType.DateTime);
						FGetCategoryPriceWithTimeDifference = cmd;
					}
					catch { }
				}
				return FGetCategoryPriceWithTimeDifference;
			}
		}
		/// <summary>
		/// Quantity policy rows for one item valid on CDATE. No customer or group filter is
		/// applied.
		/// </summary>
		internal SqlCeCommand GetItemPrice
		{
			get
			{
				if (FGetItemPrice == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT * FROM ISHOP_QUAPOLICY WHERE AGENTID=? \r\n" +
							"						AND ICODE=? AND ? BETWEEN DATEFROM AND DATETO", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("ICODE", System.Data.SqlDbType.NVarChar);
						p.Add("CDATE", System.Data.SqlDbType.DateTime);
						FGetItemPrice = cmd;
					}
					catch { }
				}
				return FGetItemPrice;
			}
		}
		/// <summary>
		/// Stores a signature as binary data against an order ID.
		/// </summary>
		internal SqlCeCommand OrderSignInsertCommand
		{
			get
			{
				if (FOrderSignInsertCommand == null)
				{
					try
					{
						string s = "INSERT INTO ORDER_SIG (ORDERID,ORDSIGN) VALUES (?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("ORDERID", System.Data.SqlDbType.Int);
						// The Image type carries a byte array of any length into the ORDSIG
						// column.
						p.Add("ORDSIGN", System.Data.SqlDbType.Image);
						FOrderSignInsertCommand = cmd;
					}
					catch { }
				}
				return FOrderSignInsertCommand;
			}
		}
		/// <summary>
		/// Stores one name/value text pair for an order. Several properties for the same order mean
		/// several executions with different PNAME values.
		/// </summary>
		internal SqlCeCommand OrderPropInsertCommand
		{
			get
			{
				if (FOrderPropInsertCommand == null)
				{
					try
					{
						string s = "INSERT INTO ORDER_PROP (ORDERID,PNAME,PVALUE) VALUES (?,?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("ORDERID", System.Data.SqlDbType.Int);
						p.Add("PNAME", System.Data.SqlDbType.NVarChar);
						p.Add("PVALUE", System.Data.SqlDbType.NVarChar);
						FOrderPropInsertCommand = cmd;
					}
					catch { }
				}
				return FOrderPropInsertCommand;
			}
		}
		/// <summary>
		/// Inserts a G1100 row with 15 columns but only 14 markers. The 14 parameters follow the
		/// markers in order.
		/// </summary>
		internal SqlCeCommand G11Command
		{
			get
			{
				if (FG11Command == null)
				{
					try
					{
						// G11CAT is written as the literal 1, so the parameter after G11DAT binds
						// G11ACC, not G11CAT.
						string s = "INSERT INTO g1100 (AGENTID,G11IDN,WEBIO,G11DAT,G11CAT,G11ACC,\r\n" +
							"						G11TYP2,G11FDC,G11RFD,G11DUD,G11RFN1,G11VAL,G11VAT,G11VAS,G11COM)\r\n" +
							"						VALUES (?,?,?,?,1,?,?,?,?,?,?,?,?,?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("G11IDN", System.Data.SqlDbType.Int);
						p.Add("WEBIO", System.Data.SqlDbType.SmallInt);
						p.Add("G11DAT", System.Data.SqlDbType.DateTime);
						p.Add("G11ACC", System.Data.SqlDbType.NVarChar);
						p.Add("G11TYP2", System.Data.SqlDbType.SmallInt);
						p.Add("G11FDC", System.Data.SqlDbType.SmallInt);
						p.Add("G11RFD", System.Data.SqlDbType.DateTime);
						p.Add("G11DUD", System.Data.SqlDbType.DateTime);
						p.Add("G11RFN1", System.Data.SqlDbType.NVarChar);
						p.Add("G11VAL", System.Data.SqlDbType.Decimal);
						p.Add("G11VAT", System.Data.SqlDbType.Decimal);
						p.Add("G11VAS", System.Data.SqlDbType.Decimal);
						p.Add("G11COM", System.Data.SqlDbType.NVarChar);
						FG11Command = cmd;
					}
					catch { }
				}
				return FG11Command;
			}
		}
		/// <summary>
		/// Returns this agent's G11ROW values, highest first. The first value is the largest
		/// existing row number, which the D3200 insert can use as its G11ROW link.
		/// </summary>
		internal SqlCeCommand GetLastG11RowCommand
		{
			get
			{
				if (FGetLastG11RowCommand == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT G11ROW FROM G1100 WHERE AGENTID=? ORDER BY G11ROW DESC", iFunc.DB);
						cmd.Parameters.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						FGetLastG11RowCommand = cmd;
					}
					catch { }
				}
				return FGetLastG11RowCommand;
			}
		}
		/// <summary>
		/// Inserts a D3200 line tied to a G1100 row. WEBIO is the literal 1, which leaves 7 markers
		/// for the 7 parameters.
		/// </summary>
		internal SqlCeCommand GetInsertD32LineCommand
		{
			get
			{
				if (FGetInsertD32LineCommand == null)
				{
					try
					{
						string s = "INSERT INTO D3200 (AGENTID,WEBIO,G11ROW,D32DAT,D32DRAFTNR,D32BANK,D32AMOUNT,D32DUE) VALUES (?,1,?,?,?,?,?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("G11ROW", System.Data.SqlDbType.Int);
						p.Add("D32DAT", System.Data.SqlDbType.DateTime);
						p.Add("D32DRAFTNR", System.Data.SqlDbType.NVarChar);
						p.Add("D32BANK", System.Data.SqlDbType.NVarChar);
						p.Add("D32AMOUNT", System.Data.SqlDbType.Decimal);
						p.Add("D32DUE", System.Data.SqlDbType.DateTime);
						FGetInsertD32LineCommand = cmd;
					}
					catch { }
				}
				return FGetInsertD32LineCommand;
			}
		}
		/// <summary>
		/// Queues a record type and ID with a SENT flag. Unlike the other getters, this one has no
		/// try block, so a build failure is thrown to the caller.
		/// </summary>
		internal SqlCeCommand InsertRecToSendCommand
		{
			get
			{
				if (FInsertRecToSendCommand == null)
				{
					string s = "INSERT INTO RECTOSEND (RECTYP,RECID,SENT) VALUES (?,?,?)";
					cmd = new SqlCeCommand(s, iFunc.DB);
					p = cmd.Parameters;
					p.Add("RECTYP", System.Data.SqlDbType.Int);
					p.Add("RECID", System.Data.SqlDbType.Int);
					p.Add("SENT", System.Data.SqlDbType.Int);
					FInsertRecToSendCommand = cmd;
				}
				return FInsertRecToSendCommand;
			}
		}
		/// <summary>
		/// Menu entries of one type for this agent, ordered by MENUID. It differs from
		/// ReadMenuRepCommandByDes only in its ORDER BY clause.
		/// </summary>
		internal SqlCeCommand ReadMenuRepCommandById
		{
			get
			{
				if (FReadMenuRepCommandById == null)
				{
					try
					{
						string s = "SELECT * FROM MENUREP WHERE AGENTID=? AND MENUTYPE=? ORDER BY MENUID";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("MENUTYPE", System.Data.SqlDbType.Int);
						FReadMenuRepCommandById = cmd;
					}
					catch { }
				}
				return FReadMenuRepCommandById;
			}
		}
		/// <summary>
		/// The same rows as ReadMenuRepCommandById, sorted by MENUDES instead.
		/// </summary>
		internal SqlCeCommand ReadMenuRepCommandByDes
		{
			get
			{
				if (FReadMenuRepCommandByDes == null)
				{
					try
					{
						string s = "SELECT * FROM MENUREP WHERE AGENTID=? AND MENUTYPE=? ORDER BY MENUDES";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("MENUTYPE", System.Data.SqlDbType.Int);
						FReadMenuRepCommandByDes = cmd;
					}
					catch { }
				}
				return FReadMenuRepCommandByDes;
			}
		}
		/// <summary>
		/// Loads one customer with its property rows. The LEFT JOIN still returns the customer when
		/// there are no properties, with the property columns null. A customer with several
		/// properties yields several rows.
		/// </summary>
		internal SqlCeCommand CustomerSelectionCommand
		{
			get
			{
				if (FCustomerSelectionCommand == null)
				{
					try
					{
						string s = "SELECT * FROM ISHOP_MBR m LEFT JOIN ISHOP_MBR_PROP p \r\n" +
							"						ON (m.AGENTID=p.AGENTID AND m.LOGIN=p.MBR_LOGIN) WHERE m.AGENTID=? AND LOGIN=?";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("LOGIN", System.Data.SqlDbType.NVarChar);
						FCustomerSelectionCommand = cmd;
					}
					catch { }
				}
				return FCustomerSelectionCommand;
			}
		}
		/// <summary>
		/// Counts a customer's visits between DATE_1 and DATE_2, including both ends. DATE_1 must
		/// be the earlier bound, or BETWEEN matches nothing.
		/// </summary>
		internal SqlCeCommand VisitCountCmd
		{
			get
			{
				if (FVisitCountCmd == null)
				{
					try
					{
						string s = "SELECT COUNT(*) FROM ISHOP_CUVISIT WHERE AGENTID=? AND LOGIN=? \r\n" +
							"						AND VISDAYTIME BETWEEN ? AND ?";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("LOGIN", System.Data.SqlDbType.NVarChar);
						p.Add("DATE_1", System.Data.SqlDbType.DateTime);
						p.Add("DATE_2", System.Data.SqlDbType.DateTime);
						FVisitCountCmd = cmd;
					}
					catch { }
				}
				return FVisitCountCmd;
			}
		}
		/// <summary>
		/// Records a visit. Agent and reseller are fixed at build time, and the caller supplies the
		/// login, visit time, reason, comment and update time.
		/// </summary>
		internal SqlCeCommand NewVisitCmd
		{
			get
			{
				if (FNewVisitCmd == null)
				{
					try
					{
						string s = "INSERT INTO ISHOP_CUVISIT (AGENTID,RESELID,LOGIN,VISDAYTIME,REASON,COMMENT,LASTUPDATE)\r\n" +
							"						VALUES (?,?,?,?,?,?,?)";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("RESELID", Owner.ReselID);
						p.Add("LOGIN", System.Data.SqlDbType.NVarChar);
						p.Add("VISDAYTIME", System.Data.SqlDbType.DateTime);
						p.Add("REASON", System.Data.SqlDbType.Int);
						p.Add("COMMENT", System.Data.SqlDbType.NVarChar);
						p.Add("LASTUPDATE", System.Data.SqlDbType.DateTime);
						FNewVisitCmd = cmd;
					}
					catch { }
				}
				return FNewVisitCmd;
			}
		}
		/// <summary>
		/// Returns the latest visit time for a customer. MAX over no rows still gives one row
		/// holding a null value, so callers see DBNull rather than an empty result.
		/// </summary>
		internal SqlCeCommand LastVisitCmd
		{
			get
			{
				if (FLastVisitCmd == null)
				{
					try
					{
						string s = "SELECT MAX(VISDAYTIME) FROM ISHOP_CUVISIT WHERE AGENTID=? AND LOGIN=?";
						cmd = new SqlCeCommand(s, iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("LOGIN", System.Data.SqlDbType.NVarChar);
						FLastVisitCmd = cmd;
					}
					catch { }
				}
				return FLastVisitCmd;
			}
		}
		/// <summary>
		/// Adds a plan entry with PLANID 0 and UNSENT 1 as literals. The remaining seven values
		/// bind in marker order.
		/// </summary>
		internal SqlCeCommand InsertToPlanCommand
		{
			get
			{
				if (FInsertToPlanCmd == null)
				{
					try
					{
						cmd = new SqlCeCommand("INSERT INTO ISHOP_TPLAN \r\n" +
							"							(PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE,LASTUPDATE) \r\n" +
							"							VALUES (0,1,?,?,?,?,?,?,?)", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("RESELID", Owner.ReselID);
						p.Add("PLANDATE", System.Data.SqlDbType.DateTime);
						p.Add("PLANTIME", System.Data.SqlDbType.Int);
						p.Add("LOGIN", System.Data.SqlDbType.NVarChar);
						p.Add("PLACE", System.Data.SqlDbType.NVarChar);
						p.Add("LASTUPDATE", System.Data.SqlDbType.DateTime);
						FInsertToPlanCmd = cmd;
					}
					catch { }
				}
				return FInsertToPlanCmd;
			}
		}
		/// <summary>
		/// Removes plan entries that match the agent, reseller, date, time slot and login. These
		/// are the same values InsertToPlanCommand writes, so an inserted entry can be deleted with
		/// them.
		/// </summary>
		internal SqlCeCommand DeleteFromPlanCommand
		{
			get
			{
				if (FDeleteFromPlanCmd == null)
				{
					try
					{
						cmd = new SqlCeCommand("DELETE FROM ISHOP_TPLAN WHERE AGENTID=? AND RESELID=? AND PLANDATE=? \r\n" +
							"							AND PLANTIME=? AND LOGIN=?", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", Owner.AgentID);
						p.Add("RESELID", Owner.ReselID);
						p.Add("PLANDATE", System.Data.SqlDbType.DateTime);
						p.Add("PLANTIME", System.Data.SqlDbType.Int);
						p.Add("LOGIN", System.Data.SqlDbType.NVarChar);
						FDeleteFromPlanCmd = cmd;
					}
					catch { }
				}
				return FDeleteFromPlanCmd;
			}
		}
		/// <summary>
		/// Reads the price of one code from a numbered price list for this agent. It returns no row
		/// when the code is not on that list.
		/// </summary>
		internal SqlCeCommand GetPricingCommand
		{
			get
			{
				if (FGetPricingCmd == null)
				{
					try
					{
						cmd = new SqlCeCommand("SELECT PRICE FROM ISHOP_PRICING WHERE AGENTID=? AND PRLISTNO=? AND CODE=?", iFunc.DB);
						p = cmd.Parameters;
						p.Add("AGENTID", System.Data.SqlDbType.Int).Value = Owner.AgentID;
						p.Add("PRLISTNO", System.Data.SqlDbType.Int);
						p.Add("CODE", System.Data.SqlDbType.NVarChar);
						FGetPricingCmd = cmd;
					}
					catch { }
				}
				return FGetPricingCmd;
			}
		}
	}
	#endregion MainCommands
}
