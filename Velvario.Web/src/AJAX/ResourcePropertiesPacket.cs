/*
 * Carries a resource properties dialog to the client. Values sit on ResourcePropertiesPacket and
 * labels on ResourcePropertiesLangPacket, with arrays of custom field rows and availability rows
 * alongside.
 */
using System;
using System.Web;

namespace Velvario.Web.AJAX
{
    public class ResourcePropertiesPacket : Packet
    {
        /// <summary>
        /// The three flags start false.
        /// </summary>
        public bool Generic;
        public bool Budget;
        public bool Inactive;
        public string ResourceName;
        public string Notes;
        public string CostAcrrual;
        public string DefaultAssigmentOwner;
        public string MaterialLabel;
        public string Code;
        public string Initials;
        public string Group;
        public string Type;
        public string Email;
        public string WindowsAccount;
        public string BookingType;
        /// <summary>
        /// Created in the constructor so it is never null. The value strings, CustomFields and
        /// Availability stay null until a caller fills them.
        /// </summary>
        public ResourcePropertiesLangPacket Lang;
        public ResourcePropertiesCustomField[] CustomFields;
        public ResourceAvailabilityPacket[] Availability;

        public ResourcePropertiesPacket() : base()
        {
            Error = false;
            ErrorMessage = "";
            Lang = new ResourcePropertiesLangPacket();
        }
    }

    /// <summary>
    /// Label text for the dialog. Every field starts empty except Email, which starts as the
    /// literal "Email", so that label has text even when no caller sets it.
    /// </summary>
    public class ResourcePropertiesLangPacket
    {
        public string ResourceInformation;
        public string General;
        public string Notes;
        public string CustomField;
        public string Cost;
        public string OK;
        public string Cancel;
        public string ResourceName;
        public string CustomFieldName;
        public string Value;
        public string CostAccrue;
        public string CostRateTable;
        public string CostRateInfo;
        public string Email;
        public string Initials;
        public string Group;
        public string Code;
        public string Type;
        public string WindowsAccount;
        public string BookingType;
        public string MaterialLabel;

        public string Units;
        public string DefaultAssigment;

        public string ResourceAvailability;
        public string AvailableFrom;
        public string AvailableTo;

        public string Generic;
        public string Budget;
        public string Inactive;
        public string EffectiveDate;
        public string StandardRate;
        public string OvertimeRate;
        public string PerUseCost;

        public ResourcePropertiesLangPacket()
        {
            ResourceInformation = "";
            General = "";
            CostAccrue = "";
            CostRateInfo = "";
            CostRateTable = "";
            Initials = "";
            Notes = "";
            CustomField = "";
            Email = "Email";
            WindowsAccount = "";
            Group = "";
            Code = "";
            BookingType = "";
            MaterialLabel = "";
            OK = "";
            Cancel = "";
            Type = "";
            ResourceName = "";
            Units = "";
            Cost = "";
            CustomFieldName = "";
            Value = "";
            DefaultAssigment = "";

            ResourceAvailability = "";
            AvailableFrom = "";
            AvailableTo = "";

            Generic = "";
            Budget = "";
            Inactive = "";
            EffectiveDate = "";
            StandardRate = "";
            OvertimeRate = "";
            PerUseCost = "";
        }
    }

    /// <summary>
    /// One name and value pair for a custom field; both start empty.
    /// </summary>
    public class ResourcePropertiesCustomField
    {
        public string CustomFieldName;
        public string Value;

        public ResourcePropertiesCustomField()
        {
            Value = "";
            CustomFieldName = "";
        }
    }

    /// <summary>
    /// One availability row with from and to text and units, all starting empty, not null.
    /// </summary>
    public class ResourceAvailabilityPacket
    {
        public string AvailableFrom;
        public string AvailableTo;
        public string Units;

        public ResourceAvailabilityPacket()
        {
            AvailableFrom = "";
            AvailableTo = "";
            Units = "";
        }
    }
}
