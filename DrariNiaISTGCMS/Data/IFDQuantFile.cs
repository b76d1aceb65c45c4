/*
 * Parses one comma-separated quantitation text file into the Samples, Compounds and CalibStandards
 * tables of the caller's DataSet, creating tables and columns when absent and appending rows
 * otherwise. The file is read in three parts: a sample header after one skipped line, a
 * calibration block that ends at a line starting with "[Results", and one compound row per line
 * after that. Rows in the last two parts carry the SplID of the last Samples row, so with
 * MergeSamples set no sample is added and compounds attach to the previous sample. Any failure is
 * rethrown as a DataTierException, and base.Close runs on every exit.
 */
using System;
using System.Data;
using System.Collections;

using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.TPDataTier;

namespace PelveVex.Data
{
	public class IFDQuantFile : FileTxt, IGetData
	{

		public IFDQuantFile(string connection) : base(connection)
		{
		}

		public	void	GetBrowserData(DataSet dataSet, ISetupParams setupParam)
		{
		}

		public	void	GetSessionData(DataSet dataSet, ISetupParams setupParam)
		{
			string				line;
			string				token;
			MakeDataTbl			mdtSmpls;
			MakeDataTbl			mdtCompounds;
			MakeDataTbl			mdtCalibStdsTmp = null;

			// setupParam must be a SetupParams; only its MergeSamples flag is read.
			SetupParams			sp = (SetupParams)setupParam;
			int					uniqueId = 0;

			bool mergeSamples = sp.MergeSamples;

			try
			{
				base.Open();
				//Setup table

				DataTable tblSmpls = null;
				if(!dataSet.Tables.Contains("Samples"))
				{
					tblSmpls = new DataTable("Samples");
					dataSet.Tables.Add(tblSmpls);
				}
				else
					tblSmpls = dataSet.Tables["Samples"];

				mdtSmpls = new MakeDataTbl(tblSmpls);

				if(!dataSet.Tables.Contains("Compounds"))
				{
					DataTable		tblCompounds = new DataTable("Compounds");
					dataSet.Tables.Add(tblCompounds);
					mdtCompounds = new MakeDataTbl(tblCompounds);
				}
				else
					mdtCompounds = new MakeDataTbl(dataSet.Tables["Compounds"]);


				mdtSmpls.AddCol("DataFile", "System.String", false);
				mdtSmpls.AddCol("Operator", "System.String", false);
				mdtSmpls.AddCol("DataDir", "System.String", false);
				mdtSmpls.AddCol("InletType", "System.String", false);
				mdtSmpls.AddCol("AcqDate", "System.DateTime", false);

				mdtSmpls.AddCol("MethodName", "System.String", false);
				mdtSmpls.AddCol("VialNum", "System.String", false);
				mdtSmpls.AddCol("SampleName", "System.String", false);
				mdtSmpls.AddCol("Comment", "System.String", false);
				mdtSmpls.AddCol("Calibration", "System.String", false);
				mdtSmpls.AddCol("CalibDate", "System.String", false);

				mdtSmpls.AddCol("SplID", "System.Int32", false);

				//Added to allow the tablew to grow
				if(tblSmpls != null)
				{
					// SplID is generated by the table: a seed and step of -1 give new samples -1,
					// -2, -3, so ids count down.
					DataColumn autoCol = tblSmpls.Columns["SplID"];
					autoCol.AutoIncrement = true;
					autoCol.AutoIncrementStep = -1;			
					autoCol.AutoIncrementSeed = -1;			
				}

				mdtCompounds.AddCol("SplID", "System.Int32", false);
				mdtCompounds.AddCol("Compound", "System.String", false);
				mdtCompounds.AddCol("Area", "System.Double", true);
				mdtCompounds.AddCol("RetTime", "System.Double", true);
				mdtCompounds.AddCol("Concentration", "System.Double", true);

				base.SkipLine();
				line = base.GetLine();
				base.Tokenize(",");

				if(mergeSamples == false)
				{
					mdtSmpls.NewRecord();
				}
				// The header fills every sample column except the last, SplID, which the
				// auto-increment supplies. When a header line runs out of tokens, the next line is
				// read and tokenized.
				int		maxFields = mdtSmpls.TotalFieldCnt - 1;

				while(base.IsEndOfFile == false &&
					(mdtSmpls.FieldCnt < maxFields) && 
					mergeSamples == false)
				{
					token = base.GetToken();
					if(base.IsEndOfLine == false)
					{
						if (token != null)
						{
							token = token.Replace("\"", "");
						}
						mdtSmpls.AddData(token);
					}
					else
					{
						line = base.GetLine();
						base.Tokenize(",");
					}
				}
				if(mergeSamples == false)
				{
					mdtSmpls.NewRecordEnd();
				}

				// Read after the header record is closed, so uniqueId is the new sample's SplID.
				// In merge mode it is the last existing sample's SplID, and with an empty table it
				// stays 0.
				int		currRow = tblSmpls.Rows.Count;
				if(currRow > 0)
					uniqueId = (int )tblSmpls.Rows[currRow-1]["SplID"];



				while(!base.IsEndOfFile)
				{
					line = base.GetLine();

					if(line != "")
					{
						// The calibration block ends at the "[Results" marker and blank lines are
						// skipped. With merging on, the block's lines are read and discarded.
						if(line.StartsWith("[Results") == true)
						{
							break;
						}
						else
						{
							if(mergeSamples == false)
							{
								DataTable		tblCalibStandards = null;
								if(!dataSet.Tables.Contains("CalibStandards"))
								{
									tblCalibStandards = new DataTable("CalibStandards");
									dataSet.Tables.Add(tblCalibStandards);

									mdtCalibStdsTmp = new MakeDataTbl(tblCalibStandards);
								}
								else
								{
									mdtCalibStdsTmp = new MakeDataTbl(dataSet.Tables["CalibStandards"]);
								}
								mdtCalibStdsTmp.AddCol("SplID", "System.Int32", false);
								mdtCalibStdsTmp.AddCol("CalibRepConc", "System.String", false);
								mdtCalibStdsTmp.AddCol("CalibFile", "System.String", false);
								// Each calibration entry takes two lines. Tokens of the first go
								// to CalibRepConc and tokens of the second to CalibFile, paired by
								// position up to the shorter of the two. For example, lines A,B
								// and f1,f2 give rows (id, A, f1) and (id, B, f2).
								ArrayList		calibStdArray = new ArrayList();
								base.Tokenize(",");
								token = base.GetToken();
								while(!base.IsEndOfLine)
								{
									if (token != null)
									{
										token = token.Replace("\"", "");
									}
									calibStdArray.Add(token);
									token = base.GetToken();
								}
								line = base.GetLine();
								base.Tokenize(",");
								token = base.GetToken();

								for(int i = 0; !base.IsEndOfLine && i < calibStdArray.Count; i++)
								{
									if(token != null)
									{
										mdtCalibStdsTmp.NewRecord();
										mdtCalibStdsTmp.AddData(uniqueId.ToString());
										mdtCalibStdsTmp.AddData(calibStdArray[i].ToString());
										if (token != null)
										{
											token = token.Replace("\"", "");
										}
										mdtCalibStdsTmp.AddData(token);
										mdtCalibStdsTmp.NewRecordEnd();
									}

									token = base.GetToken();
								}
							}
						}
					}
				}


                // Reads the line after the "[Results" marker; from here, every line up to end of
                // file becomes one compound row.
                line = base.GetLine();

				while(!base.IsEndOfFile)
				{		
						base.Tokenize(",");
						mdtCompounds.NewRecord();
						// Each compound row starts with the sample's SplID, followed by the line's
						// tokens in order with quotes removed.
						mdtCompounds.AddData(uniqueId.ToString());
						bool		getAdditionalInfo = true;
						while(!base.IsEndOfLine)
						{
							token = base.GetToken();
							if (token != null)
							{
								if(getAdditionalInfo == true)
								{
									getAdditionalInfo = false;
									// Only the first token of a line is checked for a quoted name
									// containing commas. While that token lacks a closing quote,
									// up to five more tokens are appended with commas between
									// them. Example: the tokens "1 and 2-Dichloro" rejoin as
									// "1,2-Dichloro" and are stored as 1,2-Dichloro.
									if(token.Length > 1 && token[0] == '"')
									{
										//Account for compounds that have a , in the name
										//that was In quotes
										for(int i = 0; token[token.Length-1] != '"' && i < 5; i++)
										{
											string		tmpStr = base.GetToken();
											token +=  "," + tmpStr;
										}
									
									}
								}

								token = token.Replace("\"", "");
								mdtCompounds.AddData(token);
							}
						}
						mdtCompounds.NewRecordEnd();

						line = base.GetLine();
				}
			}

			catch(DataTierEndOfFile e)
			{
				// Every failure, whatever its type, is rethrown with the same parsing message and
				// the original exception as inner exception.
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			catch(DataTierEndOfLine e)
			{
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			catch(DataTierException e)
			{
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			catch(Exception e)
			{
				throw new DataTierException("File parsing error", "Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			finally
			{
				base.Close();
			}
		}
	}
}
