/*
 * Reflection helpers over the schema assembly. GetTableNames lists the types of namespace
 * "Fenvito.Dal.Schema" in the assembly containing MandantTable, computing the list once and
 * keeping names and types in static fields. GetTableType maps a table name to one of those types
 * by a naming convention. GetFieldNames lists a type's public field names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using WindowsControlLibrary.Misc;

namespace DatabaseLibrary.Dal.Schema
	{
	public class Support
		{
		/// <summary>
		/// Stays null until the first GetTableNames call; it is assigned only after dictTables has
		/// been filled.
		/// </summary>
		private static List<String> tableNames = null;
		private static ZDictionary<String, Type> dictTables = new ZDictionary<String, Type>();

		public static List<String> GetFieldNames(Type table)
			{
			List<String> fieldNames = new List<String>();
			// Any exception is swallowed, returning the names collected so far, possibly an empty
			// list.
			try
				{
				foreach (FieldInfo fi in table.GetFields())
					fieldNames.Add(fi.Name);
				}
			catch { }
			return fieldNames;
			}

		public static IList<String> GetTableNames()
			{
			if (tableNames == null)
				{
				List<String> names = new List<String>();
				System.Type[] types = new System.Type[0];
				// Up to three attempts with 250 ms pauses; on the third failure the first non-null
				// loader exception is wrapped as inner exception, otherwise the original exception
				// is rethrown.
				for (int i = 0; i < 3; i++)
					{
					try { types = typeof(Fenvito.Dal.Schema.MandantTable).Assembly.GetTypes(); break; }
					catch (ReflectionTypeLoadException e)
						{
						if (i == 2)
							{
							var allEx = e.LoaderExceptions;
							if (allEx != null && allEx.Length > 0)
								for (int j = 0; j < allEx.Length; j++)
									if (allEx[j] != null)
										throw new ApplicationException(e.Message, allEx[j]);
							throw e;
							}
						Thread.Sleep(250);
						}
					}
				foreach (System.Type type in types)
					{
					// Only an exact namespace match counts; types in sub-namespaces are skipped.
					if (type.Namespace == "Fenvito.Dal.Schema")
						{
						names.Add(type.Name);
						dictTables.Add(type.Name, type);
						}
					}
				tableNames = names;
				}
			return tableNames.AsReadOnly();
			}

		public static Type GetTableType(String TableName)
			{
			// "mandant", "MANDANT" and "mAnDaNt" all become "MandantTable"; an empty name throws
			// on Substring.
			String helpString = TableName.Substring(0, 1).ToUpper() + TableName.Substring(1).ToLower() + "Table";
			foreach (String name in GetTableNames())
				{
				if (helpString == name)
					return dictTables[name];
				}
			return null;
			}
		}
	}
