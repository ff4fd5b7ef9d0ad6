using System;
using ReadExcel.CSharp.BusinessApplications.Common;

namespace ReadExcel.CSharp.BusinessApplications.Fanli
{
    public class FanliDetailConfigApp : TPlusSystemApplication
    {
        public bool ExecuteStoreProcduce_GetFanliDetailDatas(DateTime StartDate, DateTime EndDate, DateTime BizDate)
        {
            throw new NotImplementedException();
        }

        public bool ExecuteStoreProcduce_UpgradeGetFanliDetailDatas(DateTime StartDate, DateTime EndDate, DateTime BizDate)
        {
            throw new NotImplementedException();
        }
    }
}
