/*
 * Builds the initialization packet for a form that shows one resource at a time from an MPP file.
 * A constructor picks the mode: show the first resource, step to the next or previous position, or
 * jump to a resource given by unique ID. GetSwitchViewPacket then resolves the resource, its
 * position in AllResources, the navigation flags and the resource's fields. Failures inside that
 * method come back as a packet with Error set rather than as a thrown exception.
 */
using System;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.View
{
    public class ResourceFormView : ISwitchView
    {
        private MPPFile m_file;
        private ViewData m_view;
        private Boolean isSelectedResource;
        private Boolean isNext;
        private Boolean isLower;
        /// <summary>
        /// Holds a list position in step mode but a unique ID in jump (isLower) mode.
        /// </summary>
        private int SelectedResource;
        private String defaultFilterName;

        public ResourceFormView(MPPFile file, ViewData view, String defaultFilterName)
        {
            m_file = file;
            m_view = view;
            isSelectedResource = false;
            this.defaultFilterName = defaultFilterName;
        }

        /// <summary>
        /// Step mode: resId is the current position in AllResources and next chooses the direction;
        /// defaultFilterName is left null.
        /// </summary>
        public ResourceFormView(MPPFile file, ViewData view, int resId, Boolean next)
        {
            m_file = file;
            m_view = view;
            isSelectedResource = true;
            isNext = next;
            SelectedResource = resId;
        }

        /// <summary>
        /// Jump mode: resId is a unique ID, and the position is found later by scanning
        /// AllResources.
        /// </summary>
        public ResourceFormView(MPPFile file, ViewData view, int resId)
        {
            m_file = file;
            m_view = view;
            isSelectedResource = true;
            isLower = true;
            SelectedResource = resId;
        }

        public SwitchViewPacket GetSwitchViewPacket()
        {
            ResourceFormsInitializationPacket pkt = new ResourceFormsInitializationPacket(m_view.Name, defaultFilterName);

            try
            {

                Lang en = Utils.LoadLanguage();
                ArrayList col = m_file.AllResources;

                // An empty file yields a packet holding only the view name, the filter name and
                // the screen type.
                if (col.Count == 0)
                {
                    pkt.viewType = m_view.ScreenType;
                    return pkt;
                }

                int index = 0;
                Resource res = null;

                if (!isSelectedResource)
                {
                    res = (Resource)col[0];
                }

                else
                {

                    if (isLower)
                    {
                        res = m_file.getResourceByUniqueID(SelectedResource);

                        // Linear scan that matches on ID; if nothing matches, i ends equal to the
                        // resource count, and the navigation flags are computed from that value.
                        int i = 0;
                        foreach (Resource temp in m_file.AllResources)
                        {

                            if (temp.ID == res.ID)
                            {
                                break;
                            }

                            ++i;
                        }

                        index = i;
                    }

                    else
                    {

                        // Example: with 5 resources at position 2, next gives index 3 and previous
                        // gives index 1. At either end (position 4 going next, or 0 going back)
                        // neither branch runs and res stays null, so reading res.ID sends the
                        // packet back through the catch block with Error set.
                        if (isNext && SelectedResource < col.Count - 1)
                        {
                            res = (Resource)col[SelectedResource + 1];
                            index = SelectedResource + 1;
                        }

                        else if (!isNext && SelectedResource > 0)
                        {
                            res = (Resource)col[SelectedResource - 1];
                            index = SelectedResource - 1;
                        }
                    }
                }

                pkt.ID = index;
                pkt.viewType = m_view.ScreenType;
                pkt.ResourceID = res.ID;
                pkt.viewType = m_view.ScreenType;
                pkt.Name = res.Name;

                // HasNext is false only at the last position; with 5 resources, index 3 gives true
                // and index 4 gives false.
                if (pkt.ID < col.Count - 1)
                {
                    pkt.HasNext = true;
                }

                else
                {
                    pkt.HasNext = false;
                }

                if (pkt.ID > 0)
                {
                    pkt.HasPrevious = true;
                }

                else
                {
                    pkt.HasPrevious = false;
                }
                pkt.Initials = res.Initials;
                pkt.MaxUnits = res.MaxUnits.ToString();
                // Rates are formatted with the loaded language, while MaxUnits and CostPerUse use
                // plain ToString.
                pkt.StdRate = res.StandardRate.ToString(en);
                pkt.OvtRate = res.OvertimeRate.ToString(en);
                pkt.PerUse = res.CostPerUse.ToString();
                pkt.AccruAt = res.AccrueAt.AccrueAt.ToString();

                // The calendar and its base calendar must both exist before the name is read;
                // otherwise the field is sent empty.
                if (res.ResourceCalendar != null && res.ResourceCalendar.BaseCalendar != null)
                {
                    pkt.BaseCalendar = res.ResourceCalendar.BaseCalendarName;
                }

                else
                {
                    pkt.BaseCalendar = "";
                }

                pkt.Group = res.Group;
                pkt.Code = res.Code;

                return pkt;

            }

            catch (Exception e)
            {
                pkt.Error = true;
                pkt.ErrorMessage = e.Message;

                return pkt;
            }

        }
    }
}
