/*
 * Writes a Hashtable as indented XML. Each key/value pair becomes an entry holding a key element
 * named after the key's type, followed by the value. A nested Hashtable recurses, and a nested
 * ArrayList becomes a vector element. The shared writer field w is the output target for all of
 * this. SerializeHash writes into an in-memory string, while SerializeHashToFile first points w at
 * a new UTF-8 file writer.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

namespace WelbeTix
{
	public class CSXMLSerializer
	{
		private System.IO.StringWriter xmlString = new System.IO.StringWriter();
		private System.Collections.Hashtable inputHash = new System.Collections.Hashtable();
		
		private XmlTextWriter w = null;
		
		public CSXMLSerializer()
		{
			w = new XmlTextWriter(xmlString);
		}
		
		/// <summary>
		/// Closes the writer built by the constructor, so this returns the full XML text only once
		/// per instance.
		/// </summary>
		public System.String SerializeHash(System.Collections.Hashtable hash)
		{
			inputHash = hash;
			hashToXML(inputHash);
			w.Close();
			return xmlString.ToString();
		}
		public void  SerializeHashToFile(System.Collections.Hashtable hash, System.IO.FileInfo file)
		{
			inputHash = hash;
			// From here on w targets the file, and the constructor's in-memory writer is left
			// unused.
			w = new XmlTextWriter(file.FullName, System.Text.Encoding.UTF8);
			
			try
			{
				hashToXML(inputHash);
			}
			finally
			{
				w.Close();
			}
		}
		
		
		public void  hashToXML(System.Collections.Hashtable hash)
		{
			w.Formatting = System.Xml.Formatting.Indented;
			w.WriteStartElement("hashtable");
			
			System.Collections.IEnumerator keys;
			// Keys are copied into a list first and come out in the Hashtable's own order, which
			// is not sorted.
			keys = new System.Collections.ArrayList(hash.Keys).GetEnumerator();
			while (keys.MoveNext())
			{
				System.Object key = keys.Current;
				// A null value makes the GetType calls below throw.
				w.WriteStartElement("entry");
				// Each entry is written as a key element followed by either a vector element, a
				// hashtable element or a single typed value element.
				if (hash[key].GetType().Name.Equals("ArrayList"))
				{
					// The element name is the lowercased key type, e.g. a string key "id" gives
					// <string>id</string>.
					w.WriteElementString(key.GetType().Name.ToLower(), key.ToString());
					ArrayListToXML((System.Collections.ArrayList) hash[key], w);
				}
				else if (hash[key].GetType().Name.Equals("Hashtable"))
				{
					w.WriteElementString(key.GetType().Name.ToLower(), key.ToString());
					hashToXML((System.Collections.Hashtable) hash[key]);
				}
				else
				{
					System.String type = hash[key].GetType().Name.ToLower();
					w.WriteElementString(key.GetType().Name.ToLower(), key.ToString());
					// Int16, Int32 and Int64 values are all written as <int>, e.g. a long 5 gives
					// <int>5</int>.
					if (type.StartsWith("int"))
						w.WriteElementString("int", hash[key].ToString());
					else
						w.WriteElementString(hash[key].GetType().Name.ToLower(), hash[key].ToString());
				}
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
		
		/// <summary>
		/// Nested hashtables are written through the field w, so callers pass that same writer
		/// here.
		/// </summary>
		public void  ArrayListToXML(System.Collections.ArrayList array, XmlTextWriter w)
		{
			w.WriteStartElement("vector");
			
			System.Collections.IEnumerator items;
			items = array.GetEnumerator();
			while (items.MoveNext())
			{
				System.Object o = items.Current;
				if (o.GetType().Name.Equals("Hashtable"))
				{
					// A hashtable inside a vector is written as a bare hashtable element, with no
					// entry or key wrapper.
					hashToXML((System.Collections.Hashtable) o);
				}
				else
				{
					System.String typeName = o.GetType().Name;
					if (typeName.StartsWith("Int"))
					{
						w.WriteElementString("int", o.ToString());
					}
					else
					{
						// Any other item, a nested ArrayList included, becomes an element named
						// after its lowercased type, holding its ToString text.
						w.WriteElementString(o.GetType().Name.ToLower(), o.ToString());
					}
				}
			}
			w.WriteEndElement();
		}
	}
}
