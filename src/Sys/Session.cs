/*
 * Static holders for the current session's state, plus Snapshot, which saves and restores a
 * class's public static fields by reflection. Backup in Version, SysOption, Account, Domain and
 * DefaultValue stores that class's fields under its Type and replaces any earlier copy. Restore
 * writes the stored copy back. Restore before any Backup leaves the fields unchanged. The
 * DataAccess class here only reports whether the proxy's Url and RemotingUrl are non-empty.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Business.Sys
{
	/// <summary>
	/// 代理的两种远程状态
	/// </summary>
	public class DataAccess
	{
		/// <summary>
		/// 远程连接：代理正指向远程服务器
		/// </summary>
		public static bool IsRemotingLogin()
		{
			// A null Url also counts as true here, since only the exact empty string gives false.
			return XmlForm.DataAccessProxy.DataAccess.Url != "";
		}

		/// <summary>
		/// 远程进入：保留着远程服务器的连接
		/// </summary>
		public static bool IsRemotingConnect()
		{
			return XmlForm.DataAccessProxy.User.RemotingUrl != "";
		}
	}

	public class Version
	{
		public static bool IsRemoting;
		public static void Backup() { Snapshot.Backup(typeof(Version)); }
		public static void Restore() { Snapshot.Restore(typeof(Version)); }
	}

	public class SysOption
	{
		public static Hashtable Options = new Hashtable();
		public static void Backup() { Snapshot.Backup(typeof(SysOption)); }
		public static void Restore() { Snapshot.Restore(typeof(SysOption)); }

		public static bool GetBoolOption(string Name)
		{
			object Value = Options[Name];
			// A missing option counts as false. A stored "True" or 1 gives true, but a string such
			// as "0" makes Convert.ToBoolean throw FormatException.
			return Value != null && Convert.ToBoolean(Value);
		}
	}

	public class Account
	{
		public static int Number;
		public static void Backup() { Snapshot.Backup(typeof(Account)); }
		public static void Restore() { Snapshot.Restore(typeof(Account)); }
	}

	public class Domain
	{
		public static string Name = "";
		public static void Backup() { Snapshot.Backup(typeof(Domain)); }
		public static void Restore() { Snapshot.Restore(typeof(Domain)); }
	}

	public class DefaultValue
	{
		public static Hashtable Values = new Hashtable();
		public static void Backup() { Snapshot.Backup(typeof(DefaultValue)); }
		public static void Restore() { Snapshot.Restore(typeof(DefaultValue)); }

		public static void SetDefault(string TableName, object Value)
		{
			Values[TableName] = Value;
		}
	}

	public class CostMode
	{
		public static void Backup() { }
		public static void Restore() { }
	}

	public class Storehouse
	{
		public static void Backup() { }
		public static void Restore() { }
	}

	public class Table
	{
		public static void Backup() { }
		public static void Restore() { }
	}

	public class Collection
	{
		public static void ArrayListCopy(ArrayList To, ArrayList From)
		{
			// Appends to To, keeping what it already holds; the items themselves are shared, not
			// copied.
			To.AddRange(From);
		}
	}

	/// <summary>
	/// Backup 存下一个类的公共静态字段（可复制的先复制），Restore 放回
	/// </summary>
	internal class Snapshot
	{
		private static Hashtable Saved = new Hashtable();

		public static void Backup(Type Type)
		{
			Hashtable Values = new Hashtable();
			foreach (FieldInfo Field in Type.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				object Value = Field.GetValue(null);
				// Cloning a Hashtable keeps later changes to the live field out of the snapshot,
				// but Hashtable.Clone is shallow, so objects inside it stay shared.
				Values[Field.Name] = Value is ICloneable ? ((ICloneable)Value).Clone() : Value;
			}
			Saved[Type] = Values;
		}

		public static void Restore(Type Type)
		{
			Hashtable Values = (Hashtable)Saved[Type];
			if (Values == null)
				return;
			foreach (FieldInfo Field in Type.GetFields(BindingFlags.Public | BindingFlags.Static))
				Field.SetValue(null, Values[Field.Name]);
		}
	}
}
