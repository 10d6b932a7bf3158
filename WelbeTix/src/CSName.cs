/*
 * Holds string constants whose values equal their own field names, such as CUST_NUM = "CUST_NUM".
 * Code can use CSName.X wherever the literal key or command "X" is expected. The fields are static
 * and not readonly, so any code can reassign them.
 */
namespace WelbeTix
{
	public class CSName
	{
		/// <summary>
		/// Every member is static, so an instance carries no state.
		/// </summary>
		public CSName()
		{
			
		}
		public static string NAME="NAME";
		public static string OK="OK";
		
		public static string DATA="DATA";
		public static string FIND_URL="FIND_URL";
		public static string APPL_NAME="APPL_NAME";
		public static string STR_NUM="STR_NUM";
		public static string APPL_URL="APPL_URL";
		public static string PORT_NUM="PORT_NUM";
		public static string GET_UPDATE="GET_UPDATE";
		public static string SEND_ERROR="SEND_ERROR";
		public static string SEND_DATA="SEND_DATA";
		public static string SEND_INVOICE="SEND_INVOICE";
		public static string FILE_DATA="FILE_DATA";
		public static string FILE_NAME="FILE_NAME";
		public static string SEND_DATA1="SEND_DATA1";
		
		public static string INVOICE_NUM="INVOICE_NUM";
		public static string CUST_NUM="CUST_NUM";
		public static string INV_DATE="INV_DATE";
		public static string DVL_DATE="DVL_DATE";
		public static string TOTAL_AMT="TOTAL_AMT";
		public static string INV_TYPE_IID="INV_TYPE_IID";
		public static string DETAIL_NUM="DETAIL_NUM";
		public static string QUANTITY="QUANTITY";
		public static string UNIT_PRICE="UNIT_PRICE";
		public static string DETAIL_HASH="DETAIL_HASH";
		public static string VENDOR_ID="VENDOR_ID";
        public static string ERR_MSG = "ERR_MSG";

	}
}
