-- Schema of the add-in's database (ISTDeconv.mdb): the tables that the add-in reads and saves,
-- typed as it binds them. AutoNumber keys are INTEGER PRIMARY KEY AUTOINCREMENT.
CREATE TABLE Samples (
	SplID INTEGER PRIMARY KEY AUTOINCREMENT,
	DataFile TEXT(255), Operator TEXT(50), DataDir TEXT(255), InletType TEXT(50),
	AcqDate DATETIME, MethodName TEXT(255), VialNum TEXT(20), SampleName TEXT(255),
	Comment TEXT(255), Calibration TEXT(255), CalibDate TEXT(50), CalibType TEXT(20),
	HighestAreaCompound TEXT(255), HighestArea INTEGER, InternalStdCompound TEXT(255),
	InternalStdConc SINGLE
);
CREATE TABLE Compounds (
	CompID INTEGER PRIMARY KEY AUTOINCREMENT,
	SplID INTEGER, Compound TEXT(255), Area INTEGER, RetTime SINGLE, Concentration SINGLE,
	PercentOfTotalArea SINGLE, PercentOfHighestArea SINGLE, ResponseFactor SINGLE, ConcSemiQuant SINGLE
);
CREATE TABLE CalibStandards (
	CalibStdID INTEGER PRIMARY KEY AUTOINCREMENT,
	SplID INTEGER, CalibRepConc TEXT(50), CalibFile TEXT(255)
);
