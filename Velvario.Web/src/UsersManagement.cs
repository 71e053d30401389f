/*
 * Tracks user GUIDs per session ID in one dictionary and counts them. Count sums every GUID across
 * all sessions when CountAll is set, and otherwise counts the sessions holding at least one GUID;
 * for example, {a:[g1,g2], b:[]} gives 2 in the first case and 1 in the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;

public class UsersManagement
{
    Dictionary<string, ArrayList> Sessions = new Dictionary<string, ArrayList>();

    public UsersManagement(bool mCountAll)
    {
        CountAll = mCountAll;
    }

    bool CountAll;

    public int Count
    {
        get
        {
            int RetVal = 0;
            foreach (var array in Sessions.Values)
            {
                RetVal += CountAll ? array.Count : array.Count > 0 ? 1 : 0;
            }
            return RetVal;
        }
    }

    public void AddSession(string SessionID)
    {
        if (!Sessions.ContainsKey(SessionID)) Sessions.Add(SessionID, new ArrayList());
        // This runs even for an existing session, so calling AddSession again clears that
        // session's GUIDs.
        Sessions[SessionID] = new ArrayList();
    }

    public void RemoveSession(string SessionID)
    {
        if (Sessions.ContainsKey(SessionID)) Sessions.Remove(SessionID);
    }

    public void AddUser(string SessionID, string GUID)
    {
        if (Sessions.ContainsKey(SessionID))
        {
            // A GUID is stored at most once per session, and an unknown session is created before
            // the GUID is added.
            if (!Sessions[SessionID].Contains(GUID)) Sessions[SessionID].Add(GUID);
        }
        else
        {
            AddSession(SessionID);
            Sessions[SessionID].Add(GUID);
        }
    }

    public void RemoveUser(string SessionID, string GUID)
    {
        if (Sessions.ContainsKey(SessionID))
        {
            if (Sessions[SessionID].Contains(GUID)) Sessions[SessionID].Remove(GUID);
        }
    }

}
