namespace Velvario.Web
{
    /// <summary>
    /// What a row of a usage view stands for: a task, a resource or an assignment (the views draw
    /// the _RP forms like the plain ones), or the group of unassigned tasks of the plan or of a
    /// subproject. NONE is a row with no item yet.
    /// </summary>
    public enum UsageItemTypes
    {
        NONE,
        TASK,
        RESOURCE,
        ASSIGNMENT,
        TASK_RP,
        RESOURCE_RP,
        ASSIGNMENT_RP,
        UNASSIGNED,
        UNASSIGNED_SUBPRJ
    }
}
