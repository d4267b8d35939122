/*
 * Collects message texts in a static, nestable buffer so they appear together instead of one by
 * one. BeginCache and EndCache calls are counted in Level. Only the outermost BeginCache creates
 * the buffer, and only its matching EndCache shows everything as one dialog and drops the buffer.
 * FügeHinzuNachricht needs an active buffer; it can prefix a one-shot context header and skips
 * duplicates unless they are allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using WindowsControlLibrary.Globalization;

namespace Daten
{
	public static class ProtokollCache
	{
		public static bool IstAktiv { get { return Buffer != null; } }

		public static bool AllowDoubles { get; private set; }

		public static string Messages
		{
			get
			{
				if (!IstAktiv)
					return null;

				StringBuilder builder = new StringBuilder();

			    foreach (string message in Buffer)
				{
					builder.Append(message);
					builder.Append(Environment.NewLine);
				}

				return builder.ToString();
			}
		}

		public static int Level { get; private set; }

		public static string Kontext { get; private set; }

		public static bool IsEmpty
		{
			get { return !IstAktiv || Buffer.Count == 0; }
		}

		internal static IList Buffer;

		/// <summary>
		/// AllowDoubles is overwritten on every call, nested ones included, so Begin(true) followed
		/// by Begin() rejects duplicates for the rest of the outer cache.
		/// </summary>
		public static void BeginCache(bool AllowDoubles = false)
		{
			ProtokollCache.AllowDoubles = AllowDoubles;
			
			if (Level <= 0)
			{
				Level = 0;
				Buffer = new List<string>();
				Kontext = null;
			}

			Level++;
		}

		public static void EndCache(bool Show = true, string Caption = null)
		{
			if (!IstAktiv)
				return;

			// Example: Begin, Begin, End leaves Level at 1 and keeps the buffer; the second End
			// reaches 0 and shows the dialog.
			Level--;

			if (Level <= 0)
			{
				if (Show && Buffer.Count > 0)
					VerweisManager.SendeNachricht(Messages, Caption, null, null, null, MessageOutput.Dialog);

				Level = 0;
				Kontext = null;
				Buffer = null;
			}
		}

		public static void ClearCache()
		{
			if (IstAktiv)
				Buffer.Clear();
		}

		public static void SetKontext(string Kontext = null)
		{
			ProtokollCache.Kontext = Kontext;
		}

		public static void FügeHinzuNachricht(ZephirMessage Message)
		{
			string message = (Message?.AnzeigeNachricht ?? string.Empty).Trim();

			if (Kontext != null)
			{
				// The header applies to this message only, because SetKontext() clears it right
				// after.
				message = $"*** {Kontext} ***\r\n{message}";
				SetKontext();
			}

			// Buffer is null outside BeginCache/EndCache, so this must run inside a cache; the
			// duplicate check compares the final text, header included.
			if (AllowDoubles || Buffer.IndexOf(message) == -1)
				Buffer.Add(message);
		}

		#region Tests

		public static void TestCacheIsDisabled()
		{
		}

		#endregion
	}
}
