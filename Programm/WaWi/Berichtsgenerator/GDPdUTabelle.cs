/*
 * Base for export tables that supply header, format and row text plus a URL and Datenträgernummer,
 * with helpers to quote a text field and join table arrays.
 */
using System;

namespace WaWi.Berichtsgenerator
{
	public abstract class GDPdUTabelle
	{
		protected string datenträgernummer = "";
		protected string url = "";
		public virtual string Datenträgernummer
		{
			set{datenträgernummer = value;}
			get{return datenträgernummer;}
		}
		public virtual string URL
		{
			set{url = value;}
			get{return url;}
		}

		/// <summary>
		/// Wraps the text in double quotes after turning CR, LF and tab into spaces and each double
		/// quote into two single quotes, e.g. a"b becomes "a''b".
		/// </summary>
		public string ReplaceInvalidChars(string Text)
		{
			return "\""+Text.Replace("\r"," ").Replace("\n"," ").Replace("\t"," ").Replace("\r"," ").Replace("\"","''")+"\"";
		}

		/// <summary>
		/// When one side is null or empty, the other array itself is returned, not a copy; only
		/// when both hold items is a new array built, A's items first. Two nulls give an empty
		/// array.
		/// </summary>
		public static GDPdUTabelle[] Concat(GDPdUTabelle[] A, GDPdUTabelle[] B)
		{
			if(A == null && B == null)
			{
				return new GDPdUTabelle[0];
			}
			else if(A == null || A.Length == 0)
			{
				return B;
			}
			else if(B == null || B.Length == 0)
			{
				return A;
			}
			else
			{
				GDPdUTabelle[] res = new GDPdUTabelle[A.Length+B.Length];
				for(int i = 0; i < A.Length; i++)
				{
					res[i] = A[i];
				}
				for(int i = 0; i < B.Length; i++)
				{
					res[i+A.Length] = B[i];
				}
				return res;
			}

		}
		/// <summary>
		/// Gib dir ein ListViewArray zurück indem man Items bekommen und überschreiben kann
		/// </summary>
		public abstract System.Collections.ICollection ListViewItems{get;set;}
		public abstract string Beschreibung{get;}
		public abstract string Bezeichnung{get;}
		public abstract string Format{get;}
		public abstract string Header{get;}
		public abstract string Row{get;}
		public abstract void ResetValues();
	}
}
