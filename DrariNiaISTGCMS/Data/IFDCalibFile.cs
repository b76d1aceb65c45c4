using System;
using System.Data;

namespace PelveVex.Data
{
	/// <summary>
	/// Used to parse the csv output file from the Instrument Terminal Software
	/// </summary>
	public class IFDCalibFile: Topos.TPDataTier.FileTxt, Sherpa.DataTierInterface.IGetData
	{
		#region Public Member Operations
		public IFDCalibFile( string connection ): 
            base(connection )
		{}
        #endregion


        public void GetBrowserData(System.Data.DataSet dataSet, Sherpa.BSTierInterface.ISetupParams setupParam)
        {
        }

        /// <summary>
        /// Reads one sample into Samples and its compound lines into Compounds, linked by SplID.
        /// Tables and columns are created on first use and reused when the data set already has
        /// them, so repeated calls append to the same tables.
        /// </summary>
        public void GetSessionData(System.Data.DataSet dataSet, Sherpa.BSTierInterface.ISetupParams setupParam)
        {
            string line, token;

            //Here i am assuming the tables created from the browser data will
            //create a structure where splid is the first column of the table
            //The splid is the automatic index key.
            //This is what is used to ensure session data comes out with the correct
            //browser sample info in the correct tables

            System.Int32 splId = 1;

            MakeDataTbl SampleWrk, CompWrk;
            DataTable SampleTbl = null;

            try
            {
                base.Open();

                if (!dataSet.Tables.Contains("Samples"))
                {
                    SampleTbl = new DataTable("Samples");
                    dataSet.Tables.Add(SampleTbl);
                }
                else
                {
                    SampleTbl = dataSet.Tables["Samples"];
                }
                SampleWrk = new MakeDataTbl(SampleTbl);

                DataTable CompTbl;
                if (!dataSet.Tables.Contains("Compounds"))
                {
                    CompTbl = new DataTable("Compounds");
                    dataSet.Tables.Add(CompTbl);
                    CompWrk = new MakeDataTbl(CompTbl);
                }
                else
                {
                    CompWrk = new MakeDataTbl(dataSet.Tables["Compounds"]);
                }

                //Could pass datables to the class constructor, but decided to create the functions just the way they need to be 
                SampleWrk.AddCol("DataFile", "System.String", false);
                SampleWrk.AddCol("Operator", "System.String", false);
                SampleWrk.AddCol("DataDir", "System.String", false);
                SampleWrk.AddCol("InletType", "System.String", false);
                // AcqDate is typed DateTime while the file supplies strings; the row converts the
                // value on store, and a value it cannot convert throws, which is reported as the
                // parse error below.
                SampleWrk.AddCol("AcqDate", "System.DateTime", false);
                SampleWrk.AddCol("MethodName", "System.String", false);
                SampleWrk.AddCol("VialNum", "System.String", false);
                SampleWrk.AddCol("SampleName", "System.String", false);
                SampleWrk.AddCol("Comment", "System.String", false);
                SampleWrk.AddCol("Calibration", "System.String", false);
                SampleWrk.AddCol("CalibDate", "System.String", false);
                SampleWrk.AddCol("CalibRepConc", "System.String", false);
                SampleWrk.AddCol("CalibDir", "System.String", false);
                // SplID must stay the last Samples field: the read loop fills every field but the
                // last, leaving this one to auto-increment.
                SampleWrk.AddCol("SplID", "System.Int32", false);

                DataColumn dCol;
                if (SampleTbl != null)
                {
                    dCol = SampleTbl.Columns["SplID"];
                    // Set after the column exists, so the table numbers each added row itself: 1
                    // for the first row, then 2, 3 and so on.
                    dCol.AutoIncrement = true;
                    dCol.AutoIncrementStep = 1;
                    dCol.AutoIncrementSeed = 1;
                }

                CompWrk.AddCol("SplID", "System.Int32", false);
                CompWrk.AddCol("Compound", "System.String", false);

                // The five value columns accept nulls, so a compound line with fewer values still
                // makes a valid row.
                CompWrk.AddCol("RetTime", "System.String", true);  
                CompWrk.AddCol("CalConc", "System.String", true);
                CompWrk.AddCol("RepConc", "System.String", true);
                CompWrk.AddCol("RespFactor", "System.String", true);
                CompWrk.AddCol("Area", "System.String", true);

                // Skip [Results]
                base.SkipLine();
                line = base.GetLine();
                //Skip Header Row
                base.Tokenize(",");
                SampleWrk.NewRecord();

                // With 14 Samples fields, lastCol is 13, so the loop stops once fields 0 to 12 are
                // filled and SplID is never written from the file.
                int lastCol = SampleWrk.TotalFieldCnt - 1;
                while (!base.IsEndOfFile && SampleWrk.FieldCnt < lastCol)
                {
                    if (!base.IsEndOfLine)
                    {
                        token = base.GetToken();
                        // A token is stored only when the tokenizer is still short of the end of
                        // the line after reading it.
                        if (!base.IsEndOfLine)
                        {
                            if (token != null)
                            {
                                token = token.Replace("\"", "");
                            }
                            SampleWrk.AddData(token);
                        }
                    }
                    else
                    {
                        // Sample fields may span several lines; reading moves to the next line
                        // until enough fields are filled or the file ends.
                        line = base.GetLine();
                        base.Tokenize(",");
                    }
                }
                SampleWrk.NewRecordEnd();

                //get the splID for this sample
                //Actually the last splID

                int rowCnt = SampleTbl.Rows.Count;
              
                // Rows.Count is at least one here, since NewRecordEnd has just added a row, and
                // the last row is that one.
                if (rowCnt > 0)
                {
                    splId = (Int32)SampleTbl.Rows[rowCnt-1]["SplID"];
                }


                //splid is reset for each data set
                //--when we use the splid again, the data is saved.
                //Need to then skip lines until [Results is found]

                //this is to compensate for skip lines that may or may not have a value for compounds
                while (!base.IsEndOfFile)
                {
                    // Skips every line up to the compound section, however many lie between.
                    line = base.GetLine();
                    if (line != "" && line.StartsWith("[Results"))
                        break;
                }
                                
                line = base.GetLine();
                while (!base.IsEndOfFile)
                {
                    base.Tokenize(",");

                    //Beginning the Compound data for a sample
                    CompWrk.NewRecord();

                    //compound table doesn't have a splid as field[0]
                    //so we move the tables so both tables will have 
                    //a unique key for the same sample
                    CompWrk.AddData(splId.ToString());

                    // Only the first token, the compound name, is checked for quoting.
                    bool first = true;
                    while (!base.IsEndOfLine)
                    {
                        token = base.GetToken();
                        if (token != null)
                        {
                            if (first)
                            {
                                first = false;
                                //Some compounds have a comma in their name so we need to handle that
                                if (token.Length > 1 && token[0] == '"')
                                {
                                    // Rejoins a quoted name the tokenizer split at commas: "A and
                                    // B" become "A,B". At most five extra tokens are joined, so a
                                    // name with no closing quote stops at six pieces.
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
                            // CompWrk holds seven fields (SplID, Compound and five values); a line
                            // with more tokens makes AddData throw, which surfaces as the file
                            // parsing error below.
                            CompWrk.AddData(token);
                        }
                    }

                    CompWrk.NewRecordEnd();
                    line = base.GetLine();
                } //is end of file
            } //end of try block
            catch (Topos.TPDataTier.DataTierEndOfFile e)
            {
                // Every failure, whatever its type, is rethrown as the same DataTierException with
                // the original as inner exception, so callers only need to catch that type.
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file " +
                    "or file format has been modified ", e);
            }
            catch (Topos.TPDataTier.DataTierEndOfLine e)
            {
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file "+
                    "or file format has been modified ", e);
            }
            catch (Topos.TPDataTier.DataTierException e)
            {
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file "+
                    "or file format has been modified ", e);
            }
            catch (System.Exception e)
            {
                throw new Topos.TPDataTier.DataTierException("File parsing error",
                    "Possible Cause: File doesn't exist, Attempt to parse incorrect file "+
                    "or file format has been modified ", e);
            }
            finally
            {
                // Runs on success and on failure, so the file is closed even when parsing throws.
                base.Close();
            }       
        }
    }
}
