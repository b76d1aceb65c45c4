/*
 * Holds the query settings of a sample browser and persists them with custom binary serialization.
 * The settings are a date selection mode with day and week counts, user and method lists, a
 * compound sort order, a calibration type, a manual filter string, and flags for fetching compound
 * and calibration data. GetObjectData writes each value under a named key together with a version
 * number. The private deserialization constructor reads the values back under the same keys, and
 * reads the two newer values only from version 2 streams. After loading, the date mode decides
 * which counters are reset and whether the start and end dates are moved to the current time.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using Sherpa.DataTierInterface;

using ToposExceptions = Topos.ToposExceptions;

namespace PelveVex.Data
{
	/// <summary>
	/// Additional parameters for Sample browser.
	/// </summary>
	[Serializable]
	public class SampleBrowserParam: BrowserParam, ISerializable
	{
		#region nested enumeration types

		public enum CalibrationType
		{
			Quant,
			SemiQuant,
		}

		public enum CompoundSortType
		{
			NoSort,
			Area,
			Compound,
			RetentionTime
		}

		#endregion	// nested enumeration types
		#region Private members ----------------------------------------

		private CalibrationType	mCalibType;
		/// <summary>
		/// New instances sort by area; deserialization replaces this with the stored value.
		/// </summary>
		private CompoundSortType	mCompoundSort = CompoundSortType.Area;
		private ArrayList	mUserNames;
		private ArrayList	mMethodNames;
		/// <summary>
		/// Holds one of the mode strings checked during deserialization: TodaySelect, DaySelect,
		/// WeekSelect or RangeSelect.
		/// </summary>
		private string	mDateSelectType;
		private int		mDaysSelected;
		private int		mWeeksSelected;
		private string mManualWhereList;
		/// <summary>
		/// Format version written with every save; streams below version 2 lack the CalibType and
		/// ManualWhereList keys.
		/// </summary>
		private int mVersion = 2;
		private bool mGetCompoundData = true;
		private bool mGetCalibData = true;

		#endregion Private members

		#region constructors ----------------------------------------

		/// <summary>
		/// Initialize default values.
		/// </summary>
		public SampleBrowserParam ()
		{
			// New instances start in today mode, with both counters at one and empty user and
			// method lists.
			mDateSelectType = "TodaySelect";
			mDaysSelected = 1;
			mWeeksSelected = 1;
			mUserNames = new ArrayList ();
			mMethodNames = new ArrayList ();
		}

		#endregion constructors

		#region deserialization ----------------------------

		private SampleBrowserParam (SerializationInfo info, StreamingContext ctxt): base (info, ctxt)
		{
			// The version is read first because it decides which of the later keys exist in the
			// stream.
			int serialVersion = (int)info.GetValue("SampleBrowserVersion", typeof(int));

			mUserNames = new ArrayList ();
			mMethodNames = new ArrayList ();
			mGetCompoundData = info.GetBoolean("GetCompoundData");
			mGetCalibData = info.GetBoolean("GetCalibData");
			// Enums are stored as int, so the value is read as int and cast back.
			mCompoundSort = (CompoundSortType)info.GetValue("CompoundSort", typeof (int));
			mMethodNames = (ArrayList)info.GetValue("MethodNames", typeof (ArrayList));
			mUserNames = (ArrayList)info.GetValue("UserNames", typeof (ArrayList));

			mDateSelectType = info.GetString("DateSelectType");
            mDaysSelected = info.GetInt32("DaysSelected");
            mWeeksSelected = info.GetInt32("WeeksSelected");
			// Version 1 streams carry no CalibType or ManualWhereList, so those fields keep their
			// defaults of Quant and null.
			if (serialVersion > 1)
			{
				mCalibType = (CalibrationType)info.GetInt32("CalibType");
				mManualWhereList = info.GetString("ManualWhereList");
			}

			// Relative modes are re-anchored to the moment of loading. For example, a stream saved
			// in DaySelect with DaysSelected 3 loads with DaysSelected 3, WeeksSelected 1, and
			// both dates set to now.
			if (mDateSelectType == "TodaySelect")
			{
				DaysSelected = 1;
				WeeksSelected = 1;
				StartDate = System.DateTime.Now;
				EndDate = System.DateTime.Now;
				return;
			}
			if (mDateSelectType == "DaySelect")
			{
				WeeksSelected = 1;
				StartDate = System.DateTime.Now;
				EndDate = System.DateTime.Now;
				return;
			}
			if (mDateSelectType == "WeekSelect")
			{
				DaysSelected = 1;
				StartDate = System.DateTime.Now;
				EndDate = System.DateTime.Now;
                return;
			}
			// Range mode keeps the start and end dates as they stand after base deserialization
			// and only resets the unused counters; a mode string matching none of the four changes
			// nothing.
			if (mDateSelectType == "RangeSelect")
			{
				DaysSelected = 1;
				WeeksSelected = 1;
				return;
			}
		}
		#endregion	// Deserialization
		#region ISerializable interface ----------------------------

		/// <summary>
		/// Every key written here must match a name read in the deserialization constructor, and
		/// the version from mVersion tells the reader that CalibType and ManualWhereList are
		/// present.
		/// </summary>
		public override void GetObjectData (SerializationInfo info, StreamingContext ctxt)
		{
			// Save base class private data.
			base.GetObjectData (info, ctxt);

			// Save any private data this class may have
			info.AddValue("SampleBrowserVersion", mVersion);
			info.AddValue("GetCompoundData", mGetCompoundData);
			info.AddValue("GetCalibData", mGetCalibData);
			// Enums are written as int so that the reader can cast them back.
			info.AddValue("CompoundSort", (int)mCompoundSort);
			info.AddValue("MethodNames", mMethodNames);
			info.AddValue("UserNames", mUserNames);
			info.AddValue("DateSelectType", mDateSelectType);
			info.AddValue("DaysSelected", mDaysSelected);
			info.AddValue("WeeksSelected", mWeeksSelected);
			info.AddValue("CalibType", (int)mCalibType);
			info.AddValue("ManualWhereList", mManualWhereList);
		}


		#endregion	// ISerializable interface

		#region Properties ----------------------------

		public string DateSelectType
		{
			get { return mDateSelectType; }
			set { mDateSelectType = value; }
		}

		public int DaysSelected
		{
			get { return mDaysSelected; }
			set { mDaysSelected = value; }
		}

		public int  WeeksSelected
		{
			get { return mWeeksSelected; }
			set { mWeeksSelected = value; }
		}

		public bool GetCompoundData
		{
			get { return mGetCompoundData; }
			set { mGetCompoundData = value; }
		}

		public bool GetCalibData
		{
			get { return mGetCalibData; }
			set { mGetCalibData = value; }
		}

		public CompoundSortType  CompoundSort
		{
			get { return mCompoundSort; }
			set { mCompoundSort = value; }
		}

		public CalibrationType  CalibType
		{
			get { return mCalibType; }
			set { mCalibType = value; }
		}

		/// <summary>
		/// Returns the live list, so changes a caller makes alter this object and what it later
		/// serializes; MethodList behaves the same way.
		/// </summary>
		public ArrayList UserList
		{
			get { return mUserNames; }
			set { mUserNames = value; }
		}

		public ArrayList MethodList
		{
			get { return mMethodNames; }
			set { mMethodNames= value; }
		}

		public string ManualWhereList
		{
			get { return mManualWhereList; }
			set { mManualWhereList = value; }
		}
		#endregion

		#region public methods

        public override void Save(System.IO.Stream stream)
        {
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // BinaryFormatter serializes through GetObjectData, so the stream holds the base
                // class data plus the versioned keys written there.
                formatter.Serialize(stream, this);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new ToposExceptions.BSTierException("Failed Saving Session Query params", e);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw new ToposExceptions.BSTierException("Failed Saving Session Query params", e);
            }
            catch (System.SystemException e)
            {
                // Any other SystemException, such as an I/O error from the stream, is wrapped the
                // same way after the two specific handlers above have had the chance to catch
                // their own types.
                throw new ToposExceptions.BSTierException("Failed Saving Session Query Params", e);
            }
        }
        #endregion public methods
    }            // class SampleBrowserParam
}	// namespace PelveVex.Data
