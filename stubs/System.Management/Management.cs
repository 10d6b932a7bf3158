// Stand-in for the framework's System.Management, the client of Windows Management Instrumentation
// (WMI), as the installer and GalsaLix use it (Mono's own assembly throws NotImplementedException).
// Objects are named by WMI paths ("Win32_Share.Name='x'") and found by WQL queries
// ("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'"); the classes, their
// properties and their methods are answered by Machine.cs. Only the members the code calls are here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
	public class ManagementBaseObject : IDisposable
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object this[string propertyName]
		{
			get
			{
				object v;
				if (!Values.TryGetValue(propertyName, out v))
					throw new ManagementException("Not found");
				return v;
			}
			set { Values[propertyName] = value; }
		}

		public PropertyDataCollection Properties
		{
			get { return new PropertyDataCollection(Values.Select(kv => new PropertyData(kv.Key, kv.Value)).ToList()); }
		}

		public void Dispose()
		{
		}
	}

	public class ManagementObject : ManagementBaseObject
	{
		internal string ClassName;
		internal string KeyName;
		internal string KeyValue;
		private readonly string path;

		public ManagementObject(string path)
		{
			this.path = path;
			int dot = path.IndexOf('.');
			ClassName = dot < 0 ? path : path.Substring(0, dot);
			if (dot >= 0)
			{
				string[] kv = path.Substring(dot + 1).Split(new[] { '=' }, 2);
				KeyName = kv[0].Trim();
				KeyValue = kv[1].Trim().Trim('\'', '"');
			}
			int colon = ClassName.LastIndexOf(':');
			if (colon >= 0)
				ClassName = ClassName.Substring(colon + 1);
		}

		/// <summary>
		/// The scope string and options are ignored, so every path resolves against Machine.cs,
		/// whereas the framework connects to the named scope.
		/// </summary>
		public ManagementObject(string scopeString, string pathString, ObjectGetOptions options) : this(pathString)
		{
		}

		public ManagementObject(ManagementPath path) : this(path.Path)
		{
		}

		public void Get()
		{
			ManagementObject found = Machine.Instances(ClassName).FirstOrDefault(IsMe);
			if (found == null)
				throw new ManagementException("Not found");
			foreach (KeyValuePair<string, object> kv in found.Values)
				Values[kv.Key] = kv.Value;
		}

		internal bool IsMe(ManagementObject o)
		{
			return string.Equals(Convert.ToString(o.Values[KeyName]), KeyValue, StringComparison.OrdinalIgnoreCase);
		}

		public ManagementBaseObject GetMethodParameters(string methodName)
		{
			// Returns an empty bag in which any name may be set, whereas the framework's object
			// carries the method's declared in-parameters.
			return new ManagementBaseObject();
		}

		public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
		{
			ManagementBaseObject result = new ManagementBaseObject();
			result["ReturnValue"] = Machine.Invoke(this, methodName, inParameters ?? new ManagementBaseObject());
			return result;
		}

		public override string ToString()
		{
			return path;
		}
	}

	public class ManagementClass : ManagementObject
	{
		public ManagementClass(string path) : base(path)
		{
		}

		public ManagementClass(string scope, string path, ObjectGetOptions options) : base(path)
		{
		}

		public ManagementObjectCollection GetInstances()
		{
			return new ManagementObjectCollection(Machine.Instances(ClassName));
		}
	}

	public class ManagementObjectSearcher
	{
		private readonly string query;

		public ManagementObjectSearcher(string queryString)
		{
			query = queryString;
		}

		public ManagementObjectSearcher(string scope, string queryString) : this(queryString)
		{
		}

		// SELECT <properties> FROM <class> [WHERE <property> = '<value>']
		public ManagementObjectCollection Get()
		{
			// The property list after SELECT and any scope are ignored, so every property comes
			// back, and only one "property = 'value'" test is understood, whereas the framework
			// evaluates full WQL.
			string[] w = query.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int from = Array.FindIndex(w, s => s.Equals("FROM", StringComparison.OrdinalIgnoreCase));
			IEnumerable<ManagementObject> found = Machine.Instances(w[from + 1]);
			int where = query.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase);
			if (where >= 0)
				found = found.Where(new ManagementObject("x." + query.Substring(where + 7)).IsMe);
			return new ManagementObjectCollection(found.ToList());
		}
	}

	public class ManagementObjectCollection : IEnumerable, IDisposable
	{
		private readonly List<ManagementObject> list;

		internal ManagementObjectCollection(List<ManagementObject> list)
		{
			this.list = list;
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void Dispose()
		{
		}
	}

	public class PropertyData
	{
		public string Name { get; }
		public object Value { get; }

		internal PropertyData(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}

	public class PropertyDataCollection : IEnumerable
	{
		private readonly List<PropertyData> list;

		internal PropertyDataCollection(List<PropertyData> list)
		{
			this.list = list;
		}

		public PropertyData this[string propertyName]
		{
			get
			{
				PropertyData p = list.FirstOrDefault(d => d.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
				if (p == null)
					throw new ManagementException("Not found");
				return p;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class ManagementPath
	{
		public string Path { get; }

		public ManagementPath(string path)
		{
			Path = path;
		}
	}

	public class ObjectGetOptions
	{
	}

	public class InvokeMethodOptions
	{
	}

	public class ManagementException : SystemException
	{
		public ManagementException(string message) : base(message)
		{
		}
	}
}

namespace System.Management.Instrumentation
{
	// The installer names this namespace in a using directive and uses nothing from it.
	public static class Instrumentation
	{
	}
}
