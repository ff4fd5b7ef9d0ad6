/*
 * Names six batch jobs. No member has an explicit value, so each one's integer is its position,
 * from 0 for Get_Fanli_Detail_Datas to 5.
 */
namespace ReadExcel.CSharp.Fanli.LiteForm
{
    /// <summary>
    /// FormExecuteStoreProcedure 执行的批处理作业
    /// </summary>
    public enum Enum_StoreProcedureType
    {
        Get_Fanli_Detail_Datas,
        Upgrade_Get_Fanli_Detail_Datas,
        Get_SaleDeliveryOrder_By_Vouch_Date,
        Compute_Fanli_Amount_By_Vouch_Date,
        Batch_Create_Fanli_SaleDeliveryOrder,
        Update_Invoice_Flag_By_Vouch_Date
    }
}
