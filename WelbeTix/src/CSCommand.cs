/*
 * Holds a command name and its data table. Hash returns them in a new Hashtable under CSName.NAME
 * and CSName.DATA, and Serilize prints that same layout as text through CSPrinter. A null member
 * is left out rather than stored.
 */
using System;
using System.Collections;

namespace WelbeTix
{
	public class CSCommand
	{
		internal string name = null;
		internal Hashtable hashData = null;

		public virtual System.String Serilize
		{
			get
			{
				Hashtable hash = new Hashtable();
				if (name != null)
				{
					SupportClass.PutElement(hash, CSName.NAME, name);
				}
				if (hashData != null)
				{
					SupportClass.PutElement(hash, CSName.DATA, hashData);
				}
				CSPrinter p = new CSPrinter();
				return p.printToScreen(hash);
			}
		}

		public virtual System.Collections.Hashtable Hash
		{
			get
			{
				Hashtable hash = new Hashtable();
				if (name != null)
				{
					SupportClass.PutElement(hash, CSName.NAME, name);
				}
				if (hashData != null)
				{
					SupportClass.PutElement(hash, CSName.DATA, hashData);
				}
				return hash;
			}
		}

	    public CSCommand(string name, Hashtable hashData)
		{
			this.name = name;
			this.hashData = hashData;
		}
	}
}
