/*
 * Holds one process-wide account model in a static field: callers store it with
 * SetTPAccountSession and read it back with GetTPAccountSession, which returns null until a value
 * is set.
 */
using ReadExcel.CSharp.BusinessObjects.Common;
using ReadExcel.CSharp.helper;

namespace ReadExcel.CSharp.BusinessApplications.Common
{
    public class TPlusAccountSession
    {
        private static TPlusAccountModel TPAccountSession = null;

        public static TPlusAccountModel GetTPAccountSession()
        {
            return TPAccountSession;
        }

        public static void SetTPAccountSession(TPlusAccountModel session)
        {
            TPAccountSession = session;
        }
    }
}
