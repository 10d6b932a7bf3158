/*
 * Carries a status string and a data table, printed as text under CSName.OK and CSName.DATA
 * through CSPrinter. The string constructor parses that same layout back with CSParser, so the two
 * key sets must stay in step.
 */
using System;
using System.Collections;

namespace WelbeTix
{
	public class CSResponse
	{
		public string responseOK = null;
		public Hashtable dataHash = null;

		public virtual bool Ok
		{
			get
			{
				return CSName.OK.Equals(responseOK);
			}
		}
        
		public virtual string Serilize
		{
			get
			{
				Hashtable printHash = new Hashtable();
				if (responseOK != null)
				{
					SupportClass.PutElement(printHash, CSName.OK, responseOK);
				}
				if (dataHash != null)
				{

					SupportClass.PutElement(printHash, CSName.DATA, dataHash);
				}
				CSPrinter p = new CSPrinter();
				return p.printToScreen(printHash);
			}
			
		}

		public CSResponse(string responseOK, System.String data)
		{
			this.responseOK = responseOK;
			this.dataHash = (new CSParser(data)).Hashtable;
		}
		public CSResponse(string responseOK, System.Collections.Hashtable hash)
		{
			this.responseOK = responseOK;
			this.dataHash = hash;
		}
		internal CSResponse(string hashString)
		{
			// Missing keys leave the fields null, and a value of the wrong type under either key
			// throws InvalidCastException.
			Hashtable grphash = (new CSParser(hashString)).Hashtable;
			dataHash = (Hashtable) grphash[CSName.DATA];
			responseOK = (string) grphash[CSName.OK];
		}
	}
}
