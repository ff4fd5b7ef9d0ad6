/*
 * Wraps two stored procedures on the company database, both run with a 300-second timeout. The
 * first creates rebate delivery documents in bulk for a voucher-date range under the given user
 * code. The second resets the back-invoice flag for a range. Neither method reads what its
 * procedure returns: each reports true when the call completes, and any exception goes to the
 * caller.
 */
using ReadExcel.CSharp.BusinessApplications.Common;
using ReadExcel.CSharp.helper;
using System;
using System.Data.SqlClient;



namespace ReadExcel.CSharp.BusinessApplications.Fanli
{
    /// <summary>
    /// Stateless; each call reads the connection string from TPlusSystemApplication.
    /// </summary>
    public class TplusFanliOrderApp : TPlusSystemApplication
    {
        /// <summary>
        /// 根据范围批量生成TPLUS返利发货单
        /// </summary>
        /// <param name="StartVoucherDate"></param>
        /// <param name="EndVoucherDate"></param>
        /// <param name="CurrentUserCode"></param>
        /// <returns></returns>
        public bool ExecuteStoreProcduce_BatchCreateTplusFanliOrder(DateTime StartVoucherDate, DateTime EndVoucherDate, string CurrentUserCode)
        {
            try
            {
                string sDBConnectionString = base.CompanyDBConnectionString;
                // Uses a 300-second timeout, longer than the 120 or 180 seconds the query methods
                // use.
                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 300);
                string sSql = "EXECUTE [dbo].[U_BATCH_CREATE_TPLUS_SALEDELIVERY] @StartVoucherDate, @EndVoucherDate, @CurrentUserCode ";
                // Both dates are cut to midnight by .Date, and a null user code is sent as an
                // empty string.
                SqlParameter[] parameters = new SqlParameter[] {
                    new SqlParameter("@StartVoucherDate", StartVoucherDate.Date),
                    new SqlParameter("@EndVoucherDate", EndVoucherDate.Date),
                    new SqlParameter("@CurrentUserCode", CurrentUserCode ?? string.Empty)
                };
                // The result table is discarded, so a procedure that reports failure in a result
                // row still gives true here; only an exception signals failure.
                sqlHelper.GetDataTable(sSql, parameters);
                return true;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据返利发货单范围 更新相关发货单，标记为否  
        /// </summary>
        /// <param name="StartVoucherDate"></param>
        /// <param name="EndVoucherDate"></param>
        /// <param name="CurrentUserCode"></param>
        /// <returns></returns>
        public bool ExecuteStoreProcduce_UpdateBackInvoiceFlag(DateTime StartVoucherDate, DateTime EndVoucherDate, string CurrentUserCode)
        {
            try
            {
                string sDBConnectionString = base.CompanyDBConnectionString;
                SqlHelper sqlHelper = new SqlHelper(sDBConnectionString, 300);
                // Dates go as datetime parameters, without their time of day.
                string sSql = "EXECUTE [dbo].[UF_UPDATE_BACK_INVOICE_FLAG] @StartDate, @EndDate ";
                // As with the batch creation, whatever rows the procedure returns are ignored.
                sqlHelper.GetDataTable(sSql, new SqlParameter[] { new SqlParameter("@StartDate", StartVoucherDate.Date), new SqlParameter("@EndDate", EndVoucherDate.Date) });
                return true;                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
