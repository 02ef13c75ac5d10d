/*
 * Holds an empty module class and the document-type number for monthly stock counting.
 */
namespace POSInventoryPOROModule
{
    public class POSInventoryPOROModule
    {
    }

    public class DocumentType
    {
        public enum DocumentTypeEnum
        {
            MonthlyStockCounting = 10
        }
    }
}
