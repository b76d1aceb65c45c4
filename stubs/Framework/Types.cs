// Stand-in for small parts of the host framework (Topos): exceptions, the connection, the provider and
// acquisition types (under every name the add-in's files use), and numeric utilities.
using System;
using System.Globalization;

namespace Topos.ToposExceptions
{
	public class BSTierException : Exception
	{
		public BSTierException(string message) : base(message) { }
		public BSTierException(string message, Exception inner) : base(message, inner) { }
	}
}

namespace Topos.TPDBConnection
{
	public class DBConnection
	{
		public DBConnection(string connectionString) { ConnectionString = connectionString; }
		public string ConnectionString { get; private set; }
	}
}

namespace Topos.DatabaseTypes
{
	public enum ProviderType
	{
		File = 0, FILE = 0,
		Db = 1, MSACCESS = 1
	}

	public enum AcquisitionType
	{
		AcquireNew = 0, ACQ_NEW = 0, NEW = 0,
		Append = 1, ACQ_SUBNEW = 1, APPEND = 1,
		Requery = 2, ACQ_PENDINGADD = 2, REFRESH = 2,
		Thaw = 3, ACQ_PENDINGRETRIEVETOADD = 3, EDIT = 3
	}
}

namespace Topos.Utility
{
	public class Utils
	{
		public static string FormatDouble(double value, int decimals)
		{
			return value.ToString("F" + decimals, CultureInfo.CurrentCulture);
		}

		public static bool IsNumeric(string value)
		{
			double d;
			return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out d);
		}
	}
}
