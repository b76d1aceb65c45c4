// Stand-in for small parts of the host framework (Topos): exceptions, the connection, the provider and
// acquisition types, and numeric utilities.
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
		File = 0,
		Db = 1
	}

	public enum AcquisitionType
	{
		AcquireNew = 0,
		Append = 1,
		Requery = 2,
		Thaw = 3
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
