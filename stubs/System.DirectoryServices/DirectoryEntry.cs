// Stand-in for the framework's System.DirectoryServices as the installer uses it: the ADSI WinNT
// provider's view of this machine's Windows users and groups (Mono's own assembly speaks LDAP only).
// "WinNT:" holds one workgroup, WORKGROUP, which holds this computer; "WinNT://<computer>,computer"
// holds the local users and groups. They are kept in the file winnt-accounts.txt in the working
// folder, one a line (class, name and properties such as Password=, Description=, UserFlags= and a
// group's Member=, tab separated), so a later run sees the accounts an earlier one made; the
// machine's real users are never touched. Only the members the installer calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.DirectoryServices
{
	public class DirectoryEntry
	{
		internal readonly string SchemaClass;
		internal List<string> Props = new List<string>();
		internal DirectoryEntries Owner;
		public string Name { get; }
		public string Path { get; }
		public string SchemaClassName { get { return SchemaClass; } }

		public DirectoryEntry(string path)
		{
			Path = path;
			if (path == "WinNT:")
				Name = SchemaClass = "Namespace";
			else if (path.StartsWith("WinNT://") && path.EndsWith(",computer"))
			{
				Name = path.Substring(8, path.Length - 17);
				SchemaClass = "Computer";
			}
			else
				throw new NotSupportedException("WinNT stand-in: " + path);
		}

		internal DirectoryEntry(string path, string name, string schemaClass)
		{
			Path = path;
			Name = name;
			SchemaClass = schemaClass;
		}

		public DirectoryEntries Children
		{
			get
			{
				if (SchemaClass == "Namespace")
					return new DirectoryEntries(null, new DirectoryEntry("WinNT://WORKGROUP", "WORKGROUP", "Domain"));
				if (SchemaClass == "Domain")
					return new DirectoryEntries(null, new DirectoryEntry(Path + "/" + Environment.MachineName, Environment.MachineName, "Computer"));
				if (SchemaClass == "Computer")
					return new DirectoryEntries("WinNT://WORKGROUP/" + Name + "/");
				return new DirectoryEntries(null);
			}
		}

		public object Invoke(string methodName, params object[] args)
		{
			if (methodName == "SetPassword")
				Set("Password", args[0]);
			else if (methodName == "Put")
				Set((string)args[0], args[1]);
			else if (methodName == "Add")
			{
				Props.Add("Member=" + args[0]);
				Owner.Save();
			}
			else
				throw new NotSupportedException("WinNT stand-in: " + methodName);
			return null;
		}

		public void CommitChanges()
		{
			if (!Owner.List.Contains(this))
				Owner.List.Add(this);
			Owner.Save();
		}

		private void Set(string key, object value)
		{
			Props.RemoveAll(p => p.StartsWith(key + "="));
			Props.Add(key + "=" + value);
		}
	}

	public class DirectoryEntries : IEnumerable
	{
		private const string StateFile = "winnt-accounts.txt";
		private readonly string prefix;
		internal readonly List<DirectoryEntry> List = new List<DirectoryEntry>();

		internal DirectoryEntries(string accountPathPrefix, params DirectoryEntry[] entries)
		{
			prefix = accountPathPrefix;
			List.AddRange(entries);
			if (prefix == null)
				return;
			string[] lines = File.Exists(StateFile) ? File.ReadAllLines(StateFile)
				: new[] { "user\tAdministrator", "user\tGuest", "group\tAdministrators", "group\tUsers" };
			foreach (string[] f in lines.Select(l => l.Split('\t')))
				List.Add(new DirectoryEntry(prefix + f[1], f[1], f[0]) { Owner = this, Props = f.Skip(2).ToList() });
		}

		public IEnumerator GetEnumerator()
		{
			return List.ToArray().GetEnumerator();
		}

		public DirectoryEntry Add(string name, string schemaClassName)
		{
			return new DirectoryEntry(prefix + name, name, schemaClassName) { Owner = this };
		}

		public DirectoryEntry Find(string name, string schemaClassName)
		{
			DirectoryEntry found = List.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase) && string.Equals(e.SchemaClass, schemaClassName, StringComparison.OrdinalIgnoreCase));
			if (found == null)
				throw new COMException("The " + schemaClassName + " name could not be found.");
			return found;
		}

		public void Remove(DirectoryEntry entry)
		{
			List.Remove(entry);
			foreach (DirectoryEntry e in List)
				e.Props.Remove("Member=" + entry.Path);
			Save();
		}

		internal void Save()
		{
			File.WriteAllLines(StateFile, List.Select(e => string.Join("\t", new[] { e.SchemaClass, e.Name }.Concat(e.Props))));
		}
	}

	public class DirectoryServicesCOMException : COMException
	{
	}
}
