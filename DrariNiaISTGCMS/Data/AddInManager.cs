/*
 * Maps an add-in data-type name to the business-tier object that serves it, and lists the names
 * offered to callers. GetBSTier also accepts "Quant", "Method" and "Calibration", which
 * GetDataTypeList does not include.
 */
using System;
using System.Collections;
using Sherpa.SherpaBSTier;
using PelveVex.Intf;

namespace PelveVex.Data
{
    /// <summary>
    /// Creates the business tier components of this add-in
    /// </summary>
    public class AddInManager : IAddInMgr 
    {
        public AddInManager()
        {
        }

        public BSTier GetBSTier(BSTierInfo bsTierInfo)
        {
            BSTier bSTier = null;

			// "Quant File" is tested in its own if, outside the chain below; no later name equals
			// it, so the result stays a BSTIFDQuantMulti.
			if (bsTierInfo.DataTypeName.CompareTo("Quant File") == 0)
			{
				bSTier = new BSTIFDQuantMulti();
			}
			if (bsTierInfo.DataTypeName.CompareTo("SemiQuant File") == 0)
			{
				bSTier = new BSTIFDSemiQuantMulti();
			}
			else if (bsTierInfo.DataTypeName.CompareTo("Quant") == 0)
			{
				bSTier = new BSTIFDQuantMulti();
			}
            else if (bsTierInfo.DataTypeName.CompareTo("Method File") == 0)
            {
                bSTier = new BSTIFDCmpdl();
            }
            else if (bsTierInfo.DataTypeName.CompareTo("Method") == 0)
            {
                bSTier = new BSTIFDCmpdl();
            }
            else if (bsTierInfo.DataTypeName.CompareTo("Calibration File") == 0)
            {
                bSTier = new BSTIFDCalibMulti();
            }
            else if (bsTierInfo.DataTypeName.CompareTo("Calibration") == 0)
            {
                bSTier = new BSTIFDCalibMulti();
            }
			else if (bsTierInfo.DataTypeName.CompareTo("Quant DB") == 0)
			{
				bSTier = new BSTQuantDB();
			}
			else if (bsTierInfo.DataTypeName.CompareTo("Semi Quant DB") == 0)
			{
				bSTier = new BSTSemiQuantDB();
			}

            // The result is null when the name matches none of the cases.
            return(bSTier);
        }

        public ArrayList GetDataTypeList()
        {
            ArrayList dataTypeList = new ArrayList();

            dataTypeList.Add("Quant File");
            dataTypeList.Add("SemiQuant File");
            dataTypeList.Add("Method File");
            dataTypeList.Add("Calibration File");
            dataTypeList.Add("Quant DB");
			dataTypeList.Add("Semi Quant DB");

            return(dataTypeList);
        }

        public byte[] GetWhat()
        {
            // add-in signature placeholder
            byte[] what = new byte[64];

            return(what);
        }
    }
}
