/*
 * A packet carrying a list of UsageViewItem entries, each a Period and Action string pair; the
 * constructor starts with an empty list and clears the inherited error state.
 */
using System;
using System.Web;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class UsageViewItemsPacket : Packet
    {
        public ArrayList Items;

        public UsageViewItemsPacket()
        {
            Items = new ArrayList();
            Error = false;
            ErrorMessage = "";
        }
    }

    public class UsageViewItem
    {
        public string Period;
        public string Action;
        
        public UsageViewItem()
        {
        }
    }
}
