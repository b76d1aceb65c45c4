// Stand-in for the host framework's data tier (Topos.TPDataTier): providers, the text-file reader the
// IFD parsers derive from, the file connection test, and the data-tier exceptions.
using System;
using System.IO;
using Sherpa.DataTierInterface;

namespace Topos.TPDataTier
{
	public class DataTierException : Exception
	{
		public DataTierException(string message) : base(message) { }
		public DataTierException(string message, Exception inner) : base(message, inner) { }
		public DataTierException(string message, string cause) : base(message) { Cause = cause; }
		public DataTierException(string message, string cause, Exception inner) : base(message, inner) { Cause = cause; }
		public string Cause { get; private set; }
	}

	public class DataTierEndOfFile : DataTierException
	{
		public DataTierEndOfFile(string message) : base(message) { }
	}

	public class DataTierEndOfLine : DataTierException
	{
		public DataTierEndOfLine(string message) : base(message) { }
	}

	public class DataTierConcurrencyException : DataTierException
	{
		public DataTierConcurrencyException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>Base of the data providers; the host hands it the session's connection string.</summary>
	public abstract class Provider
	{
		public string ConnectionString { get; set; }
		public bool IsCriticalEncryption { get { return false; } }
	}

	/// <summary>A provider whose connection is a file path (it may name a pattern such as *.csv).</summary>
	public class ProviderFileTxt : Provider
	{
		public string Connection { get { return ConnectionString; } }
	}

	public class GenPurposeTxtFile : IGenPurpose
	{
		private string mConnection;

		public GenPurposeTxtFile(string connection) { mConnection = connection; }

		public bool RestrictConnectionErrorMsg { get; set; }

		public void TestConnection()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(mConnection));
			if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(mConnection)).Length == 0)
				throw new DataTierException("File not found - " + mConnection);
		}
	}

	/// <summary>A column ordinal and name, as MakeDataTbl records them.</summary>
	public class DBField
	{
		public DBField(int ordinal, string name) { GetOrdinal = ordinal; Name = name; }
		public int GetOrdinal { get; private set; }
		public string Name { get; private set; }
	}

	/// <summary>
	/// Line and token reader: GetLine reads the next line (LineNum counts lines read) and past the last
	/// line returns null and sets IsEndOfFile; Tokenize splits the current line; GetToken returns the
	/// next field, and the call after the last field returns null and sets IsEndOfLine.
	/// </summary>
	public class FileTxt
	{
		private string mFile;
		private StreamReader mReader;
		private string mLine;
		private string[] mTokens = new string[0];
		private int mTokenIdx;

		public FileTxt(string connection) { mFile = connection; }

		public bool RestrictConnectionErrorMsg { get; set; }
		public int LineNum { get; private set; }
		public bool IsEndOfFile { get; private set; }
		public bool IsEndOfLine { get; private set; }

		public void Open()
		{
			mReader = new StreamReader(mFile);
			LineNum = 0;
			IsEndOfFile = false;
			IsEndOfLine = false;
		}

		public void Close()
		{
			if (mReader != null)
				mReader.Close();
			mReader = null;
		}

		public string GetLine()
		{
			mLine = mReader.ReadLine();
			if (mLine == null)
				IsEndOfFile = true;
			else
				LineNum++;
			return mLine;
		}

		public void SkipLine()
		{
			GetLine();
		}

		public void Tokenize(string separators)
		{
			mTokens = mLine == null ? new string[0] : mLine.Split(separators.ToCharArray());
			mTokenIdx = 0;
			IsEndOfLine = false;
		}

		public string GetToken()
		{
			if (mTokenIdx < mTokens.Length)
				return mTokens[mTokenIdx++];
			IsEndOfLine = true;
			return null;
		}
	}
}
