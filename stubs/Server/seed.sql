-- The company server's database (stand-in for the company's ERP tables behind /pda/cedata*.php):
-- the tables the program downloads, with the columns and types of its local database, and the tables
-- where the server keeps what the devices send. Seeded with a small company; dates are relative to today.
-- Beyond the local schema: ISHOP_DELIVERY address columns and the price/discount value columns
-- (PRICE, DISC1, DISC2, QUA1, QUA2) of the pricing tables, whose names the program's tree does not show.

CREATE TABLE AGENTS (AGENTID INT PRIMARY KEY, LPATH NVARCHAR(255));
CREATE TABLE AGENT_MAIN (AGENTID INT, PNAME NVARCHAR(50), PVALUE NVARCHAR(255), PRIMARY KEY (AGENTID, PNAME));
CREATE TABLE RESELLER (AGENTID INT, RESELID INT PRIMARY KEY, PASSWD NVARCHAR(50), RE_NAME NVARCHAR(100), WAREHOUSEID INT);
CREATE TABLE RESELPREF (RESELID INT, PNAME NVARCHAR(50), PVALUE NVARCHAR(255), PRIMARY KEY (RESELID, PNAME));
CREATE TABLE MENUREP (AGENTID INT, MENUTYPE INT, MENUID INT, MENUDES NVARCHAR(100), PRIMARY KEY (AGENTID, MENUTYPE, MENUID));
CREATE TABLE ISSUEDOC (AGENTID INT, ISSUEID INT, DOCID INT, ISSUESEQ NVARCHAR(10), PRIMARY KEY (AGENTID, ISSUEID));
CREATE TABLE RESELDOC (AGENTID INT, RESELID INT, ISSUEID INT, PRIMARY KEY (AGENTID, RESELID, ISSUEID));
CREATE TABLE ISHOP_MBR (AGENTID INT, LOGIN NVARCHAR(20), RESELID INT, COMPANY NVARCHAR(100), NAME NVARCHAR(100),
	JOB NVARCHAR(100), ADDR1 NVARCHAR(100), ADDR2 NVARCHAR(100), CITY NVARCHAR(50), STATE NVARCHAR(50), ZIP NVARCHAR(10),
	COUNTRY NVARCHAR(50), VATNO NVARCHAR(20), DOY NVARCHAR(50), PHONE NVARCHAR(20), FAX NVARCHAR(20), VATCODE TINYINT,
	VATPER NUMERIC(18,4), PRLISTNO INT, CSALESGRP1 INT, DLVMETHOD INT, PAYMETHOD INT, BASEDISC NUMERIC(18,4),
	PRIMARY KEY (AGENTID, LOGIN));
CREATE TABLE ISHOP_MBR_PROP (AGENTID INT, MBR_LOGIN NVARCHAR(20), GCAT INT, PNAME NVARCHAR(50), PVALUE NVARCHAR(255),
	PRIMARY KEY (AGENTID, MBR_LOGIN, GCAT, PNAME));
CREATE TABLE ISHOP_DELIVERY (AGENTID INT, MBR_LOGIN NVARCHAR(20), RESELID INT, BRANCH NVARCHAR(100), ADDR1 NVARCHAR(100),
	ADDR2 NVARCHAR(100), CITY NVARCHAR(50), ZIP NVARCHAR(10), PHONE NVARCHAR(20), FAX NVARCHAR(20), STATE NVARCHAR(50),
	COUNTRY NVARCHAR(50), EMAIL NVARCHAR(100));
CREATE TABLE ISHOP_TPLAN (PLANID INT, UNSENT TINYINT, AGENTID INT, RESELID INT, PLANDATE DATETIME, PLANTIME INT,
	LOGIN NVARCHAR(20), PLACE NVARCHAR(50), LASTUPDATE DATETIME, PRIMARY KEY (AGENTID, RESELID, PLANDATE, PLANTIME, LOGIN));
CREATE TABLE ISHOP_CUVISIT (AGENTID INT, RESELID INT, LOGIN NVARCHAR(20), VISDAYTIME DATETIME, REASON INT,
	COMMENT NVARCHAR(50), LASTUPDATE DATETIME, PRIMARY KEY (AGENTID, RESELID, LOGIN, VISDAYTIME));
CREATE TABLE ISHOP_CTG (AGENTID INT, PAGENO NVARCHAR(20), TITLE NVARCHAR(100), PRIMARY KEY (AGENTID, PAGENO));
CREATE TABLE ISHOP_ITEM (AGENTID INT, CODE NVARCHAR(20), NAME NVARCHAR(100), UNIT NVARCHAR(10), PRICE2 NUMERIC(18,4),
	PAGENO NVARCHAR(20), BARCODE NVARCHAR(40), LISTINCAT INT, SWEIGHT NUMERIC(18,4), SVOLUME NUMERIC(18,4),
	PRIMARY KEY (AGENTID, CODE));
CREATE TABLE ISHOP_SUBITEM (AGENTID INT, CODE NVARCHAR(20), SUBCODE NVARCHAR(20), SUBCOLOR NVARCHAR(50), SUBSIZE NVARCHAR(50),
	SUBWIDTH NUMERIC(18,4), SUBHEIGHT NUMERIC(18,4), SUBDEPTH NUMERIC(18,4), PRIMARY KEY (AGENTID, CODE, SUBCODE));
CREATE TABLE ISHOP_S81 (AGENTID INT, S81WAREHOUSE INT, S81COD1 NVARCHAR(20), S81SUBCOD NVARCHAR(20), S81QUA1 NUMERIC(18,4),
	S81ORDQ1 NUMERIC(18,4), S81SUPQ1 NUMERIC(18,4), PRIMARY KEY (AGENTID, S81WAREHOUSE, S81COD1, S81SUBCOD));
CREATE TABLE ISHOP_PRICING (AGENTID INT, PRLISTNO INT, CODE NVARCHAR(20), PRICE NUMERIC(18,4), PRIMARY KEY (AGENTID, PRLISTNO, CODE));
CREATE TABLE ISHOP_CPRICE (AGENTID INT, MBR_LOGIN NVARCHAR(20), ICODE NVARCHAR(20), DATEFROM DATETIME, DATETO DATETIME,
	PRICE NUMERIC(18,4), DISC1 NUMERIC(18,4), PRIMARY KEY (AGENTID, MBR_LOGIN, ICODE, DATEFROM, DATETO));
CREATE TABLE ISHOP_DISCOUNT (AGENTID INT, CSALESGRP1 INT, ISALESGRP1 INT, DATEFROM DATETIME, DATETO DATETIME,
	DISC1 NUMERIC(18,4), DISC2 NUMERIC(18,4), PRIMARY KEY (AGENTID, CSALESGRP1, ISALESGRP1, DATEFROM, DATETO));
CREATE TABLE ISHOP_QUAPOLICY (AGENTID INT, ICODE NVARCHAR(20), DATEFROM DATETIME, DATETO DATETIME,
	QUA1 NUMERIC(18,4), QUA2 NUMERIC(18,4), PRICE NUMERIC(18,4), DISC1 NUMERIC(18,4));
CREATE TABLE ISHOP_CGDISC (AGENTID INT, MBR_LOGIN NVARCHAR(20), ISALESOMA1 NVARCHAR(20), DATEFROM DATETIME, DATETO DATETIME,
	DISC1 NUMERIC(18,4), PRIMARY KEY (AGENTID, MBR_LOGIN, ISALESOMA1, DATEFROM, DATETO));
CREATE TABLE G1100 (G11ROW INTEGER PRIMARY KEY AUTOINCREMENT, AGENTID INT, G11IDN INT, WEBIO SMALLINT, G11DAT DATETIME,
	G11CAT SMALLINT, G11ACC NVARCHAR(20), G11TYP2 SMALLINT, G11FDC SMALLINT, G11RFD DATETIME, G11DUD DATETIME,
	G11RFN1 NVARCHAR(20), G11VAL NUMERIC(18,4), G11VAT NUMERIC(18,4), G11VAS NUMERIC(18,4), G11COM NVARCHAR(100));
CREATE TABLE S8000 (S80ROW INTEGER PRIMARY KEY AUTOINCREMENT, AGENTID INT, WEBIO SMALLINT, S80COD1 NVARCHAR(20),
	S80SUBCOD NVARCHAR(20), S80DAT DATETIME, S80QUA1 NUMERIC(18,4), S80PRI1 NUMERIC(18,4), S80VAL1 NUMERIC(18,4),
	S80VAL3 NUMERIC(18,4), S80VAL5 NUMERIC(18,4), S80MCO SMALLINT, S80SLC SMALLINT, S80SMN INT, S80RNU NVARCHAR(20),
	S80RNU1 SMALLINT, S80RDA DATETIME, S80DES NVARCHAR(100), S80NAM NVARCHAR(100), S80IDN INT, S80CAT SMALLINT, S80ACC NVARCHAR(20));
CREATE TABLE D3200 (AGENTID INT, WEBIO SMALLINT, G11ROW INT, D32DAT DATETIME, D32DRAFTNR NVARCHAR(20), D32BANK NVARCHAR(50),
	D32AMOUNT NUMERIC(18,4), D32DUE DATETIME);

-- what the devices send: orders and documents keyed by TRANSID (the answer's TRANSID), QUAEXEC = executed quantity,
-- TODO = how it was sent, CANCELED = 1 when cancelled (CancelOrder) or voided (by the DOCID 5 document VOIDEDBY)
CREATE TABLE ORDER_MAIN (TRANSID INTEGER PRIMARY KEY AUTOINCREMENT, RESELID INT, TODO NVARCHAR(20), CANCELED INT DEFAULT 0,
	VOIDEDBY INT, RECEIVED DATETIME, ORDERID INT, AGENTID INT, LOGTIME DATETIME, STATE INT, MBR_LOGIN NVARCHAR(20),
	RE_RESELID INT, CNAME NVARCHAR(100), NETTOTAL NUMERIC(18,4), VATTOTAL NUMERIC(18,4), GRANDTOTAL NUMERIC(18,4),
	DLVCOST NUMERIC(18,4), DOCID INT, DLVREASON NVARCHAR(100), COMMENT NVARCHAR(250), CREDITDAYS INT,
	DISCOUNT NUMERIC(18,4), DISCOUNTCALC SMALLINT);
CREATE TABLE ORDER_LINE (TRANSID INT, ORDERID INT, ORDLINE INT, ICODE NVARCHAR(20), ISUBCODE NVARCHAR(20), INAME NVARCHAR(100),
	QUANTITY NUMERIC(18,4), PRICE NUMERIC(18,4), DISCOUNT NUMERIC(18,4), VATPER NUMERIC(18,4), UNIT NVARCHAR(10),
	CREDITDAYS INT, SWEIGHT NUMERIC(18,4), SVOLUME NUMERIC(18,4), QUAEXEC NUMERIC(18,4), PRIMARY KEY (TRANSID, ORDLINE));
CREATE TABLE ORDER_PROP (TRANSID INT, ORDERID INT, PNAME NVARCHAR(50), PVALUE NVARCHAR(255), PRIMARY KEY (TRANSID, PNAME));
CREATE TABLE ORDER_SIG (TRANSID INT PRIMARY KEY, ORDERID INT, ORDSIGN IMAGE);
CREATE TABLE ISHOP_TRANSACT (AGENTID INT, RESELID INT, FTRANID INT, ULOGIN NVARCHAR(20), ICODE NVARCHAR(20),
	IUNIT NVARCHAR(10), IQUA INT, SENT INT);
CREATE TABLE EAFDSS_SIG (SIGID INTEGER PRIMARY KEY AUTOINCREMENT, RESELID INT, SIGTIME DATETIME, SIGNATURE NVARCHAR(100), SRCTEXT NTEXT);

-- the company, its two salesmen (login 10/1234 and 20/4321), their warehouses and document series
INSERT INTO AGENTS VALUES (1, '\Program Files\PocketERP');
INSERT INTO AGENT_MAIN VALUES (1, 'TITLE', 'ΔΙΑΝΟΜΕΣ ΑΙΓΑΙΟΥ Α.Ε.'), (1, 'VATDATA', '24 13 6 17 9 4 0 0'),
	(1, 'EMPORIKI_POLITIKI', '1'), (1, 'DISCOUNTCALC', '0'), (1, 'QUADECIMAL', '2'), (1, 'SYNC_CUSTOMER', '1');
INSERT INTO RESELLER VALUES (1, 10, '1234', 'Παπαδόπουλος Γιώργος', 1), (1, 20, '4321', 'Νικολάου Μαρία', 2);
INSERT INTO RESELPREF VALUES (10, 'AREA', 'Αττική'), (10, 'MOBILE', '6944000010'), (20, 'AREA', 'Μακεδονία'), (20, 'MOBILE', '6944000020');
INSERT INTO MENUREP VALUES (1, 1, 1, 'Κεντρική αποθήκη Αθηνών'), (1, 1, 2, 'Αποθήκη Θεσσαλονίκης'),
	(1, 2, 1, 'Με φορτηγό της εταιρείας'), (1, 2, 2, 'Με μεταφορική'), (1, 2, 3, 'Παραλαβή από τον πελάτη'),
	(1, 3, 1, 'Μετρητοίς'), (1, 3, 2, 'Επιταγή'), (1, 3, 3, 'Επί πιστώσει 30 ημερών'),
	(1, 4, 1, 'Πώληση'), (1, 4, 2, 'Επιστροφή'), (1, 4, 3, 'Δειγματισμός'), (1, 4, 4, 'Αντικατάσταση');
WITH d(docid, pre) AS (VALUES (1, 'ΔΑ'), (2, 'ΤΔ'), (3, 'ΔΠ'), (4, 'ΠΤ'), (5, 'ΑΚ'), (7, 'ΑΛ'), (11, 'ΑΕ')),
	r(id, suf) AS (VALUES (10, 'Α'), (20, 'Β'))
INSERT INTO ISSUEDOC SELECT 1, r.id * 100 + d.docid, d.docid, d.pre || r.suf FROM d, r;
INSERT INTO RESELDOC SELECT 1, ISSUEID / 100, ISSUEID FROM ISSUEDOC;

-- customers C001-C006 of salesman 10, C007-C012 of salesman 20
WITH c(n, company, name, job, addr, city, state, zip, doy) AS (VALUES
	(1, 'ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.', 'Αλεξίου Νίκος', 'Σούπερ μάρκετ', 'Πατησίων 120', 'Αθήνα', 'Αττική', '11257', 'Ζ΄ Αθηνών'),
	(2, 'ΚΑΦΕ ΑΚΡΟΠΟΛΙΣ', 'Βλάχου Ελένη', 'Καφετέρια', 'Διονυσίου Αρεοπαγίτου 8', 'Αθήνα', 'Αττική', '11742', 'ΙΓ΄ Αθηνών'),
	(3, 'ΠΕΡΙΠΤΕΡΟ ΣΥΝΤΑΓΜΑΤΟΣ', 'Γεωργίου Κώστας', 'Περίπτερο', 'Πλατεία Συντάγματος 1', 'Αθήνα', 'Αττική', '10563', 'Α΄ Αθηνών'),
	(4, 'ΔΕΛΤΑ ΠΑΝΤΟΠΩΛΕΙΟ', 'Δημητρίου Άννα', 'Παντοπωλείο', 'Θησέως 45', 'Πειραιάς', 'Αττική', '18537', 'Α΄ Πειραιά'),
	(5, 'ΕΨΙΛΟΝ ΚΑΒΑ Ε.Π.Ε.', 'Ευαγγέλου Πέτρος', 'Κάβα ποτών', 'Λεωφ. Κηφισίας 210', 'Μαρούσι', 'Αττική', '15124', 'Αμαρουσίου'),
	(6, 'ΡΟΔΟΣ ΤΟΥΡΙΣΤΙΚΑ', 'Ζαχαρίου Σοφία', 'Μίνι μάρκετ', 'Αμμοχώστου 12', 'Ρόδος', 'Δωδεκάνησα', '85100', 'Ρόδου'),
	(7, 'ΘΕΡΜΑΪΚΟΣ Α.Ε.', 'Θεοδώρου Γιάννης', 'Σούπερ μάρκετ', 'Εγνατίας 88', 'Θεσσαλονίκη', 'Κεντρική Μακεδονία', '54630', 'Α΄ Θεσσαλονίκης'),
	(8, 'ΚΑΦΕ ΛΕΥΚΟΣ ΠΥΡΓΟΣ', 'Ιωάννου Μαρία', 'Καφετέρια', 'Νίκης 20', 'Θεσσαλονίκη', 'Κεντρική Μακεδονία', '54624', 'Δ΄ Θεσσαλονίκης'),
	(9, 'ΚΑΠΠΑ ΚΑΤΑΣΤΗΜΑΤΑ', 'Κωνσταντίνου Λευτέρης', 'Παντοπωλείο', 'Τσιμισκή 101', 'Θεσσαλονίκη', 'Κεντρική Μακεδονία', '54622', 'Γ΄ Θεσσαλονίκης'),
	(10, 'ΛΑΜΔΑ ΜΙΝΙ ΜΑΡΚΕΤ', 'Λαζάρου Χρήστος', 'Μίνι μάρκετ', 'Βενιζέλου 5', 'Κατερίνη', 'Κεντρική Μακεδονία', '60100', 'Κατερίνης'),
	(11, 'ΜΥΛΟΣ ΑΝΑΨΥΚΤΙΚΑ', 'Μιχαηλίδου Κατερίνα', 'Κάβα ποτών', 'Μητροπόλεως 33', 'Σέρρες', 'Κεντρική Μακεδονία', '62122', 'Σερρών'),
	(12, 'ΝΙΚΗ ΚΥΛΙΚΕΙΟ', 'Νικολαΐδης Στέλιος', 'Κυλικείο', 'Πλατεία Ελευθερίας 2', 'Καβάλα', 'Ανατολική Μακεδονία', '65302', 'Καβάλας'))
INSERT INTO ISHOP_MBR SELECT 1, printf('C%03d', n), CASE WHEN n <= 6 THEN 10 ELSE 20 END, company, name, job, addr, '', city,
	state, zip, 'ΕΛΛΑΔΑ', printf('09%07d', n * 7654321 % 10000000), doy, printf('2%09d', n * 13579 + 100000000), '',
	CASE WHEN city = 'Ρόδος' THEN 4 ELSE 1 END, CASE WHEN city = 'Ρόδος' THEN 17 ELSE 24 END, 1 + n % 2, 1 + n % 2,
	1 + n % 3, 1 + n % 3, (n % 3) * 2.5 FROM c;
WITH p(pname, f) AS (VALUES ('PRO_XRH_TZI', 1375.5), ('TRE_XRH_TZI', 612.25), ('TRE_XRH_YPOL_A', 187.4))
INSERT INTO ISHOP_MBR_PROP SELECT 1, LOGIN, 1, p.pname, printf('%.2f', (rowid % 7 + 1) * p.f) FROM ISHOP_MBR, p;
INSERT INTO ISHOP_DELIVERY VALUES
	(1, 'C001', 0, 'Υποκατάστημα Κυψέλης', 'Φωκίωνος Νέγρη 30', '', 'Αθήνα', '11361', '2108230001', '', 'Αττική', 'ΕΛΛΑΔΑ', 'kypseli@alfamarket.gr'),
	(1, 'C001', 10, 'Αποθήκη Ρέντη', 'Πειραιώς 200', '', 'Ρέντης', '18233', '2104830002', '', 'Αττική', 'ΕΛΛΑΔΑ', ''),
	(1, 'C004', NULL, 'Κατάστημα Νίκαιας', 'Π. Ράλλη 15', '', 'Νίκαια', '18450', '2104900003', '', 'Αττική', 'ΕΛΛΑΔΑ', ''),
	(1, 'C007', 0, 'Υποκατάστημα Καλαμαριάς', 'Κομνηνών 40', '', 'Καλαμαριά', '55131', '2310440004', '', 'Κεντρική Μακεδονία', 'ΕΛΛΑΔΑ', ''),
	(1, 'C009', 20, 'Αποθήκη Σίνδου', 'ΒΙΠΕ Σίνδου, Οδός 5', '', 'Σίνδος', '57022', '2310790005', '', 'Κεντρική Μακεδονία', 'ΕΛΛΑΔΑ', '');

-- items, subcodes, stock per warehouse, price lists and the pricing policy
INSERT INTO ISHOP_CTG VALUES (1, '01', 'Αναψυκτικά'), (1, '02', 'Χυμοί'), (1, '03', 'Σνακ'), (1, '04', 'Καθαριστικά'), (1, '05', 'Διαφημιστικά');
INSERT INTO ISHOP_ITEM VALUES
	(1, 'F100', 'Πορτοκαλάδα 330ml', 'ΤΕΜ', 0.65, '01', '5201234001001', 1, 0.35, 0.33),
	(1, 'F101', 'Λεμονάδα 330ml', 'ΤΕΜ', 0.65, '01', '5201234001018', 1, 0.35, 0.33),
	(1, 'F102', 'Κόλα 1,5lt', 'ΤΕΜ', 1.60, '01', '5201234001025', 1, 1.55, 1.5),
	(1, 'G200', 'Χυμός πορτοκάλι 1lt', 'ΤΕΜ', 1.90, '02', '5201234002008', 1, 1.05, 1),
	(1, 'G201', 'Χυμός μήλο 1lt', 'ΤΕΜ', 1.85, '02', '5201234002015', 1, 1.05, 1),
	(1, 'G202', 'Χυμός ανάμεικτος 250ml', 'ΤΕΜ', 0.80, '02', '5201234002022', 0, 0.27, 0.25),
	(1, 'C300', 'Πατατάκια 90g', 'ΤΕΜ', 1.20, '03', '5201234003005', 1, 0.09, 0.8),
	(1, 'C301', 'Κριτσίνια ολικής 200g', 'ΤΕΜ', 1.45, '03', '5201234003012', 1, 0.2, 0.6),
	(1, 'C302', 'Σοκολάτα γάλακτος 100g', 'ΤΕΜ', 1.10, '03', '5201234003029', 0, 0.1, 0.1),
	(1, 'D400', 'Υγρό πιάτων 750ml', 'ΤΕΜ', 2.30, '04', '5201234004002', 1, 0.8, 0.75),
	(1, 'D401', 'Καθαριστικό τζαμιών 500ml', 'ΤΕΜ', 1.95, '04', '5201234004019', 1, 0.55, 0.5),
	(1, 'L500', 'Μπλουζάκι διαφημιστικό', 'ΤΕΜ', 5.00, '05', '5201234005009', 1, 0.15, 0);
INSERT INTO ISHOP_SUBITEM VALUES (1, 'L500', 'RD-M', 'Κόκκινο', 'M', 50, 70, 0.2), (1, 'L500', 'RD-L', 'Κόκκινο', 'L', 55, 74, 0.2),
	(1, 'L500', 'BL-M', 'Μπλε', 'M', 50, 70, 0.2), (1, 'L500', 'BL-L', 'Μπλε', 'L', 55, 74, 0.2);
INSERT INTO ISHOP_S81 SELECT 1, w.id, i.CODE, IFNULL(s.SUBCODE, ''), 40 + (i.rowid * 37 + w.id * 53) % 160, 0, 10 * w.id
	FROM ISHOP_ITEM i CROSS JOIN (SELECT 1 AS id UNION SELECT 2) w LEFT JOIN ISHOP_SUBITEM s ON s.CODE = i.CODE;
INSERT INTO ISHOP_PRICING SELECT 1, 1, CODE, PRICE2 FROM ISHOP_ITEM;
INSERT INTO ISHOP_PRICING SELECT 1, 2, CODE, round(PRICE2 * 0.92, 2) FROM ISHOP_ITEM;
INSERT INTO ISHOP_CPRICE VALUES
	(1, 'C001', 'F100', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 0.58, 0),
	(1, 'C003', 'C300', datetime('now', 'localtime', 'start of day', '-10 days'), datetime('now', 'localtime', 'start of day', '+20 days'), 1.05, 0),
	(1, 'C008', 'G200', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+90 days'), 0, 5),
	(1, 'C005', 'F102', datetime('now', 'localtime', 'start of day', '-90 days'), datetime('now', 'localtime', 'start of day', '-31 days'), 1.40, 0);
INSERT INTO ISHOP_DISCOUNT VALUES
	(1, 1, 1, datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 3, 0),
	(1, 2, 1, datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 5, 2),
	(1, 2, 2, datetime('now', 'localtime', 'start of day', '-7 days'), datetime('now', 'localtime', 'start of day', '+7 days'), 10, 0);
INSERT INTO ISHOP_QUAPOLICY VALUES
	(1, 'F100', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 1, 23, 0.65, 0),
	(1, 'F100', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 24, 999999, 0.60, 0),
	(1, 'D400', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 12, 999999, 0, 8);
INSERT INTO ISHOP_CGDISC VALUES
	(1, 'C002', '01', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 4),
	(1, 'C009', '03', datetime('now', 'localtime', 'start of day', '-30 days'), datetime('now', 'localtime', 'start of day', '+60 days'), 6);

-- plan entries for the coming days and visits of the past days
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 8)
INSERT INTO ISHOP_TPLAN SELECT i, 0, 1, CASE WHEN i <= 4 THEN 10 ELSE 20 END,
	datetime('now', 'localtime', 'start of day', '+' || ((i - 1) % 4) || ' days'), 93000 + ((i - 1) % 2) * 30000,
	printf('C%03d', CASE WHEN i <= 4 THEN i ELSE i + 2 END), CASE WHEN i % 2 THEN 'Έδρα πελάτη' ELSE 'Υποκατάστημα' END,
	datetime('now', 'localtime') FROM n;
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 12)
INSERT INTO ISHOP_CUVISIT SELECT 1, CASE WHEN i <= 6 THEN 10 ELSE 20 END, printf('C%03d', i),
	datetime('now', 'localtime', 'start of day', '-' || i || ' days', '+11 hours'), i % 3,
	CASE i % 3 WHEN 0 THEN 'Ενημέρωση για νέα προϊόντα' WHEN 1 THEN 'Παραγγελία εβδομάδας' ELSE 'Είσπραξη υπολοίπου' END,
	datetime('now', 'localtime', 'start of day', '-' || i || ' days', '+12 hours') FROM n;

-- ledger and stock-card entries: 720 each over the last year, 360 per salesman (more than one page of 300)
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 720),
	e AS (SELECT i, round(20 + (i * 73) % 480 + (i % 7) * 0.35, 2) AS v,
		datetime('now', 'localtime', 'start of day', '-' || (i / 2) || ' days', '+9 hours') AS d FROM n)
INSERT INTO G1100 (AGENTID, G11IDN, WEBIO, G11DAT, G11CAT, G11ACC, G11TYP2, G11FDC, G11RFD, G11DUD, G11RFN1, G11VAL, G11VAT, G11VAS, G11COM)
SELECT 1, i, 0, d, 1, printf('C%03d', i % 12 + 1), CASE WHEN i % 4 = 0 THEN 200 ELSE 100 END, CASE WHEN i % 4 = 0 THEN 1 ELSE 0 END,
	d, datetime(d, '+30 days'), printf(CASE WHEN i % 4 = 0 THEN 'ΑΕ%05d' ELSE 'ΤΔ%05d' END, i), v, round(v * 24 / 124, 2),
	v - round(v * 24 / 124, 2), CASE WHEN i % 4 = 0 THEN 'Είσπραξη' ELSE 'Τιμολόγιο πώλησης' END FROM e;
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 720),
	e AS (SELECT i, i % 12 + 1 AS c, 1 + i % 9 AS q,
		datetime('now', 'localtime', 'start of day', '-' || (i / 2 + 1) || ' days', '+9 hours') AS d FROM n)
INSERT INTO S8000 (AGENTID, WEBIO, S80COD1, S80SUBCOD, S80DAT, S80QUA1, S80PRI1, S80VAL1, S80VAL3, S80VAL5, S80MCO, S80SLC, S80SMN,
	S80RNU, S80RNU1, S80RDA, S80DES, S80NAM, S80IDN, S80CAT, S80ACC)
SELECT 1, CASE WHEN i % 10 = 0 THEN 2 ELSE 1 END, t.CODE, CASE WHEN t.CODE = 'L500' THEN 'RD-M' ELSE '' END, d, q, t.PRICE2,
	round(q * t.PRICE2, 2), round(q * t.PRICE2 * 0.24, 2), 0, 0, CASE WHEN c <= 6 THEN 1 ELSE 2 END, CASE WHEN c <= 6 THEN 10 ELSE 20 END,
	printf('ΤΔ%05d', i / 3), i % 3 + 1, d, CASE WHEN i % 10 = 0 THEN 'Επιστροφή' ELSE 'Πώληση' END, t.NAME, i, 1, printf('C%03d', c)
	FROM e JOIN ISHOP_ITEM t ON t.rowid = (i * 5) % 12 + 1;
