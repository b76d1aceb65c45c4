using System;
using System.Data;

namespace PelveVex.Data
{
	/// <summary>
	/// Used to parse the csv output file from the Instrument Terminal Software
	/// </summary>
	public class IFDCmpdFile : Topos.TPDataTier.FileTxt, Sherpa.DataTierInterface.IGetData
	{
		#region Public Member Operations
		public IFDCmpdFile( string connection): 
            base(connection)
		{}

        public void GetBrowserData(System.Data.DataSet dataSet, Sherpa.BSTierInterface.ISetupParams setupParam)
        {
        }

        public void GetSessionData(System.Data.DataSet dataSet, Sherpa.BSTierInterface.ISetupParams setupParam)
        {
            string line, token;
            // Stays 1 for the whole call, so the sample, calibration and compound rows all share
            // this key.
            System.Int32 splId = 1;

            try
            {
                base.Open();

                MakeDataTbl SampleWrk, CalibWrk, CompoundWrk;

                //Create Smaple Table and Writer
                DataTable SampleTbl = new DataTable("Samples");
                // DataSet.Tables.Add throws DuplicateNameException if a table of that name already
                // exists, so the caller must pass a DataSet without these three tables; the catch
                // below reports that as a parsing error.
                dataSet.Tables.Add(SampleTbl);
                SampleWrk = new MakeDataTbl(SampleTbl);

                //Create Compounds Table and Writer            
                SampleTbl = new DataTable("Compounds");
                dataSet.Tables.Add(SampleTbl);
                CompoundWrk = new MakeDataTbl(SampleTbl); 

                //Create a Calibration Standards Table and Writer
                SampleTbl = new DataTable("CalibStandards");
                dataSet.Tables.Add(SampleTbl);
                CalibWrk = new MakeDataTbl(SampleTbl);  

                // Setting Data for Sample
                SampleWrk.AddCol("SplID", "System.Int32", false);
                SampleWrk.AddCol("DataDir", "System.String", false);
                SampleWrk.AddCol("MethodName", "System.String", false);
                // Four fields: SplID takes the first slot, leaving three for values from the file;
                // a fourth value makes AddData throw.
                SampleWrk.AddCol("MethodDate", "System.String", false);

                // Setting Data for Calibration (location not known in this file)
                CalibWrk.AddCol("SplID", "System.Int32", false);
                CalibWrk.AddCol("CalibRepConc", "System.String", false);
                CalibWrk.AddCol("CalibFile", "System.String", false);

                // Skip the compound rows

                base.SkipLine();
                base.SkipLine();
                // After two skipped lines, the third line is read and split on commas to supply
                // the sample fields.
                line = base.GetLine();
                base.Tokenize(",");

                // Setting Sample Data
                SampleWrk.NewRecord();
                SampleWrk.AddData(splId.ToString());

                // Get, Parse and store sample data
                int cnt = 0;
                // Runs until LineNum reaches 5 or the file ends; cnt counts tokens across lines
                // and is never reset.
                while (!base.IsEndOfFile && base.LineNum < 5)
                {
                    token = null;

                    if (!base.IsEndOfLine)
                    {
                        token = base.GetToken();

                        cnt++;
                        switch (cnt)
                        {
                            // The third token is not stored; it only moves reading to the next
                            // line, whose tokens continue from cnt 4.
                            case 3:
                                // Move on to the next line of fields
                                line = base.GetLine();
                                base.Tokenize(",");
                                break;
                            default:
                                // Token 1 is dropped too, so in AddData order token 2 fills
                                // DataDir and the next stored tokens fill MethodName and
                                // MethodDate.
                                if (!base.IsEndOfLine && cnt != 1)
                                {
                                    if (token != null)
                                    {
                                        token = token.Replace("\"", "");
                                    }
                                    SampleWrk.AddData(token);
                                }
                                break;
                        }
                    }
                    else
                    {
                        line = base.GetLine();
                        base.Tokenize(",");
                    }
                }
                SampleWrk.NewRecordEnd();

                // Skip the information lines
                while (!base.IsEndOfFile && base.LineNum < 25)
                {
                    line = base.GetLine();
                    if (line != "")
                    {
                        // Stops at the header line beginning with Compound; otherwise the scan
                        // ends at LineNum 25 or end of file and the current line is used as the
                        // header anyway.
                        if (line.StartsWith("Compound"))
                            break;

                        // Read and store calibration standards
                        if (base.LineNum == 6)
                        {
                            System.Collections.ArrayList calibRepConcs =
                                new System.Collections.ArrayList();

                            base.Tokenize(",");
                            token = base.GetToken();

                            while (!base.IsEndOfLine)
                            {
                                calibRepConcs.Add(token);
                                token = base.GetToken();
                            }

                            line = base.GetLine();
                            base.Tokenize(",");
                            token = base.GetToken();

                            // Pairs the i-th concentration with the i-th token of the following
                            // line, stopping when the line ends or the concentrations run out; a
                            // null token makes no row but still uses up its concentration, so
                            // later pairs stay aligned by column.
                            for (int i = 0; !base.IsEndOfLine && i < calibRepConcs.Count; i++)
                            {
                                if (token != null)
                                {
                                    CalibWrk.NewRecord();
                                    // Each calibration row is SplID, concentration, then the
                                    // quote-stripped CalibFile value, in the order the three
                                    // columns were added.
                                    CalibWrk.AddData(splId.ToString());
                                    CalibWrk.AddData(calibRepConcs[i].ToString());

                                    if (token != null)
                                    {
                                        token = token.Replace("\"", "");
                                    }
                                    CalibWrk.AddData(token);
                                    CalibWrk.NewRecordEnd();
                                }
                                token = base.GetToken();
                            }
                        }
                    }
                }

                // curr. line = compound fields
                base.Tokenize(",");

                // Create fields using first row
                CompoundWrk.AddCol("SplID", "System.Int32", false);

                // SplID is the first column, then one nullable string column per non-null header
                // name, so column order follows the file.
                while (!base.IsEndOfLine)
                {
                    token = base.GetToken();
                    // Null or Skipped column, continue on
                    if (token != null && !base.IsEndOfLine)
                    {
                        // A name that already exists, such as SplID, adds no column but still
                        // takes a field slot that writes to the existing column.
                        CompoundWrk.AddCol(token, "System.String", true);
                    }
                }

                // Setting Compound Data
                line = base.GetLine();
                while (!base.IsEndOfFile)
                {
                    base.Tokenize(",");
                    CompoundWrk.NewRecord();
                    CompoundWrk.AddData(splId.ToString());

                    bool first = true;
                    while (!base.IsEndOfLine)
                    {
                        token = base.GetToken();
                        // Null tokens add no data, matching the header loop that made no column
                        // for null names.
                        if (token != null)
                        {
                            if (first)
                            {
                                first = false;
                                //Some compounds have a comma in their name so we need to handle that
                                if (token.Length > 1 && token[0] == '"')
                                {
                                    // A first token that opens with a quote but does not close one
                                    // is joined with up to five following tokens until it ends in
                                    // a quote; e.g. tokens "A and B" become "A,B", then A,B once
                                    // quotes are removed.
                                    for (int i = 0;
                                        token[token.Length - 1] != '"' && i < 5;
                                        i++)
                                    {
                                        string token1 = base.GetToken();
                                        token = token + "," + token1;
                                    }
                                }
                            }
                            if (token != null)
                            {
                                token = token.Replace("\"", "");
                            }
                            CompoundWrk.AddData(token);
                        }
                    }

                    CompoundWrk.NewRecordEnd();
                    line = base.GetLine();
                }
            }
            catch (Topos.TPDataTier.DataTierEndOfFile e)
            {
                // Each catch wraps the error in a DataTierException with the same cause text and
                // keeps the original as the inner exception, so callers see one exception type.
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file " +
                    "or file format has been modified ", e);
            }
            catch (Topos.TPDataTier.DataTierEndOfLine e)
            {
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file " +
                    "or file format has been modified ", e);
            }
            catch (Topos.TPDataTier.DataTierException e)
            {
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file " +
                    "or file format has been modified ", e);
            }
            catch (System.Exception e)
            {
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file " +
                    "or file format has been modified ", e);
            }
            finally
            {
                // Closes the file whether parsing finished or threw.
                base.Close();
            }
        }
        #endregion
    }
}
