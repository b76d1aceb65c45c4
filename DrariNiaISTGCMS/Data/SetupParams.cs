using System;
using System.Collections;
using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.Utility;
using System.IO;


namespace PelveVex.Data
{
	/// <summary>
	/// SetupParams - Custom made bean class to hold program setup properties. 
	/// Implements the methods of ISetupParams interface
	/// </summary>
	[Serializable()]
	public class SetupParams : Sherpa.BSTierInterface.ISetupParams, System.Runtime.Serialization.ISerializable
	{
		public SetupParams() 
		{
			mFileList = new ArrayList();
		}

		/// <summary>
		/// Reads nothing from info and skips the public constructor, so a deserialized instance has
		/// every field at its default, FileList included as null.
		/// </summary>
		protected SetupParams(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext ctxt)
		{
			//Do nothing
			//Placeholder to support Custom Deserialization
		}

		/// <summary>
		/// Writes nothing, so none of these properties survive serialization.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext ctxt)
		{
			//Do nothing
			//Placeholder to support Custom Serialization
		}

		public bool ParamsSave
		{
			// Always false.
			get {return false;} //Let BSTier know whether to save setup parameters
		}
		
		public string Filename
		{
			get {return mFilename;}
			set {mFilename = value;}
		}

		public string RootPath
		{
			get {return mRootPath;}
			set {mRootPath = value;}
		}

		/// <summary>
		/// Holds full paths, which StartupFileBrowserDlg builds by combining RootPath with each
		/// chosen file name.
		/// </summary>
		public ArrayList FileList
		{
			get {return mFileList;}
			set {mFileList = value;}
		}

		public bool MergeSamples
		{
			get {return mMergeSamples;}
			set {mMergeSamples = value;}
		}

		public bool WildCardMode
		{
			get {return mWildCardMode;}
			set {mWildCardMode = value;}
		}
		
		public void Save(Stream stream)
		{
			//Do nothing
			//Placeholder to support ParamsSave interface
		}

		private string mFilename;
		private string mRootPath;
		private ArrayList mFileList;
		private bool mWildCardMode;
		private bool mMergeSamples;
	}
	
}
