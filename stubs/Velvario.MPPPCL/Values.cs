#pragma warning disable
namespace Velvario.MPPPCL.Mpp
{
    public enum ConstraintTypeEnum { AS_SOON_AS_POSSIBLE, ASAP, AsSoonAsPossible, MustFinishOn, MustStartOn, FinishNoLaterThan, StartNoLaterThan, FinishNoEarlierThan, StartNoEarlierThan, AsLateAsPossible, MSO, MFO, SNLT, FNLT, SNET, FNET }
    public enum DurationType { __Unused }
    public enum LinkTypeEnum { __Unused }
    public class MPPAccrueAt {
        public MPPAccrueAt(global::Velvario.MPPPCL.Mpp.MPPFile p0, int p1) { }
        public int AccrueAt { get; set; }
    }
    public class MPPAccrueType {
        public MPPAccrueType(int p0) { }
    }
    public class MPPBookingType {
        public MPPBookingType(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
    }
    public enum MPPBookingTypeEnum { COMMITTED, Committed, Proposed, ProportionalBooking }
    public class MPPBool {
        public static implicit operator bool(global::Velvario.MPPPCL.Mpp.MPPBool b) { throw null; }
        public MPPBool(global::Velvario.MPPPCL.Mpp.MPPFile p0, bool p1) { }
        public bool Bool { get; set; }
        public static global::Velvario.MPPPCL.Support.Collections.ArrayList GetList(global::Velvario.MPPPCL.Mpp.MPPFile p0) { throw null; }
    }
    public class MPPConstraintType {
        public MPPConstraintType(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
        public global::Velvario.MPPPCL.Mpp.ConstraintTypeEnum Type { get; set; }
    }
    public class MPPCost {
        public static global::Velvario.MPPPCL.Mpp.MPPCost operator -(global::Velvario.MPPPCL.Mpp.MPPCost a, global::Velvario.MPPPCL.Mpp.MPPCost b) { throw null; }
        public MPPCost(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
        public int Cost { get; set; }
    }
    public class MPPCostRateTable {
        public MPPCostRateTable(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
    }
    public enum MPPCostRateTableEnum { CostRateTable0, CostRateTableA }
    public class MPPDate {
        public static implicit operator System.DateTime(global::Velvario.MPPPCL.Mpp.MPPDate d) { throw null; }
        public string ToString(object a) { throw null; }
        public MPPDate(global::Velvario.MPPPCL.Mpp.MPPFile p0, System.DateTime p1) { }
        public System.DateTime Date { get; set; }
        public bool IsValid() { throw null; }
        public long Ticks { get; set; }
        public string ToShortDateString() { throw null; }
    }
    public class MPPDuration {
        public string ToString(object a) { throw null; }
        public MPPDuration(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
        public MPPDuration(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1, int p2) { }
        public MPPDuration(global::Velvario.MPPPCL.Mpp.MPPFile p0, int p1, int p2, bool p3) { }
        public decimal Duration { get; set; }
        public global::Velvario.MPPPCL.Mpp.TimeUnitsEnum Type { get; set; }
    }
    public class MPPEarnedValueMethod {
        public MPPEarnedValueMethod(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
    }
    public enum MPPEarnedValueMethodEnum { PERCENT_COMPLETE }
    public class MPPNumber {
        public MPPNumber(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
        public int Number { get; set; }
    }
    public class MPPPercent {
        public static explicit operator int(global::Velvario.MPPPCL.Mpp.MPPPercent p) { throw null; }
        public MPPPercent(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
        public int Percent { get; set; }
    }
    public class MPPRate {
        public string ToString(object a) { throw null; }
        public MPPRate(global::Velvario.MPPPCL.Mpp.MPPFile p0, double p1) { }
        public MPPRate(global::Velvario.MPPPCL.Mpp.MPPFile p0, double p1, int p2) { }
    }
    public class MPPResourceType {
        public MPPResourceType(global::Velvario.MPPPCL.Mpp.MPPFile p0, int p1) { }
        public global::Velvario.MPPPCL.Mpp.MPPResourceTypeEnum ResourceType { get; set; }
    }
    public enum MPPResourceTypeEnum { MATERIAL, Work, MaterialResource, tyMaterial, Material }
    public class MPPStatusType {  // name invented
        public global::Velvario.MPPPCL.Mpp.MPPStatusTypeEnum StatusType { get; set; }
    }
    public enum MPPStatusTypeEnum { Complete, Late, OnSchedule }
    public class MPPTaskMode {  // name invented
        public global::Velvario.MPPPCL.Mpp.MPPTaskModeEnum TaskMode { get; set; }
    }
    public enum MPPTaskModeEnum { kMPPTaskModeManual }
    public class MPPTaskType {
        public MPPTaskType(global::Velvario.MPPPCL.Mpp.MPPFile p0, int p1) { }
        public static global::Velvario.MPPPCL.Support.Collections.ArrayList GetList(global::Velvario.MPPPCL.Mpp.MPPFile p0) { throw null; }
        public int TaskType { get; set; }
    }
    public class MPPTextList {
        public static global::Velvario.MPPPCL.Support.Collections.ArrayList GetList(int p0, global::Velvario.MPPPCL.Mpp.ClassType p1, global::Velvario.MPPPCL.Mpp.MPPFile p2) { throw null; }
    }
    public class MPPUtility {
        public static int getDurationUnits(int p0) { throw null; }
        public static string getString(byte[] p0) { throw null; }
    }
    public class MPPWork {
        public static global::Velvario.MPPPCL.Mpp.MPPWork operator -(global::Velvario.MPPPCL.Mpp.MPPWork a, global::Velvario.MPPPCL.Mpp.MPPWork b) { throw null; }
        public string ToString(object a) { throw null; }
        public MPPWork(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
        public MPPWork(global::Velvario.MPPPCL.Mpp.MPPFile p0, double p1, global::Velvario.MPPPCL.Mpp.Resource p2) { }
        public int MppValue { get; set; }
        public int Type { get; set; }
        public int Work { get; set; }
    }
    public class MPPWorkContour {
        public MPPWorkContour(global::Velvario.MPPPCL.Mpp.MPPFile p0, int p1) { }
        public int WorkContour { get; set; }
    }
    public class MPPWorkgroup {
        public MPPWorkgroup(global::Velvario.MPPPCL.Mpp.MPPFile p0, object p1) { }
    }
    public enum MPPWorkgroupEnum { DEFAULT, Default }
    public class MPXDuration {
        public string ToString(object a, object b) { throw null; }
        public MPXDuration(double p0, int p1) { }
        public MPXDuration(int p0, int p1, global::Velvario.MPPPCL.Mpp.DurationType p2) { }
        public int Duration { get; set; }
        public bool Overallocated { get; set; }
        public string ResourceMaterialLabel { get; set; }
        public int Type { get; set; }
    }
    public class MPXException {
    }
    public class MPXRate {
        public MPXRate(double p0, int p1) { }
    }
    public enum RelationEnum { FS, FF, SF, SS }
    public enum TimeUnitsEnum { Minutes, Hours, Days, Weeks, Years, Percentage, Months, PERCENT, DAY }
}
