/*
 * Serializable parameter whose GetParam and SetParam pass the inherited mSource through, casting
 * to ParamSource.
 */
using System;
using Sherpa.BSTierInterface;

namespace PelveVex.Data
{
	[Serializable()]
	public class FileCmpdlDataParam : SampleBrowserParam
	{
		public FileCmpdlDataParam()
		{
		}

		public	override	object	GetParam()
		{
			return (mSource);
		}
		public	override	void	SetParam(object param)
		{
			mSource = (ParamSource)param;
		}
	}
}
