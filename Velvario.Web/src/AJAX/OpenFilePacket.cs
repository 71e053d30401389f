/*
 * Describes a freshly opened project file to the client: the window split, the upper and lower
 * default views, the currency settings and localized value lists. It is marked serializable and
 * built through its parameterless constructor. Initialize then copies values from an MPPFile.
 * Fields that Initialize does not touch, such as viewBarItems, bookingTypeValues, the
 * external-link and resource-pool flags and the page text, are left for callers to set.
 */
using System;
using System.Web;

using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;


namespace Velvario.Web.AJAX
{
    [Serializable]
    public class OpenFilePacket : Packet
    {
        //general info
        public ViewBarItemsCollection viewBarItems;
        public bool isWindowSplit;

        public bool hasExternalLinks;
        public bool hasResourcePool;
        public string upperView;
        public string lowerView;

        public string mppFileName;

        public string pageTitle;
        public string pageHeader;
        public string[] accrueAtValues;
        public string[] bookingTypeValues;
        public CurrencySettings currencySettings;
        public string[] resourceTypeValues;

        //IMPORTANT:: DO NOT PUT ANY CONSTRUCTOR HERE WITH ARGUMENTS!! THIS PACKET IS SERIALIZED VIA WEBSERVICE
        public OpenFilePacket()
        {
            
        }
        
        /// <summary>
        /// Needs a non-null mppFile. The array order fixes each choice's position: start, prorated
        /// and finish for accrual (0 to 2), and work then material for resource type (0 and 1).
        /// </summary>
        public void Initialize(MPPFile mppFile)
        {
            this.isWindowSplit = mppFile.WindowSplit;
            this.upperView = mppFile.DefaultViewName;
            this.lowerView = mppFile.DefaultViewBottomName;
            accrueAtValues = new string[3];
            accrueAtValues[0] = mppFile.Lang.HPVDictionary["kAccrue_Start"].ToString();
            accrueAtValues[1] = mppFile.Lang.HPVDictionary["kAccrue_Prorated"].ToString();
            accrueAtValues[2] = mppFile.Lang.HPVDictionary["kAccrue_Finish"].ToString();
            this.currencySettings = mppFile.CurrencySettings;
            resourceTypeValues = new string[2];
            resourceTypeValues[0] = mppFile.Lang.HPVDictionary["kFRMResSheet_Work"].ToString();
            resourceTypeValues[1] = mppFile.Lang.HPVDictionary["kFRMResSheet_Material"].ToString();
        }
    }
}
