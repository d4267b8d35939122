/*
 * Writes finished measurement sequences to the database log as XML and switches measuring on or
 * off. The static constructor subscribes to Measure.SequenceFinished once. Both flags call
 * ConfigMeasure whenever they change, which keeps Measure enabled while either flag is on. Only
 * LogIsEnabled makes the handler write anything.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using DatabaseLibrary;
using DatabaseLibrary.Misc;
using DatabaseLibrary.Tools;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WindowsControlLibrary.ZephirEinrichtung;

public static class MeasureLog
{
	private static bool _logIsEnabled;

	private static bool _dialogIsEnabled;

	public static bool LogIsEnabled
	{
		get
		{
			return _logIsEnabled;
		}
		set
		{
			if (_logIsEnabled != value)
			{
				_logIsEnabled = value;
				ConfigMeasure();
			}
		}
	}

	public static bool DialogIsEnabled
	{
		get
		{
			return _dialogIsEnabled;
		}
		set
		{
			if (_dialogIsEnabled != value)
			{
				_dialogIsEnabled = value;
				ConfigMeasure();
			}
		}
	}

	static MeasureLog()
	{
		Measure.SequenceFinished += delegate(Measure.Span root)
		{
			if (LogIsEnabled)
			{
				// Ticks divided by Stopwatch.Frequency give seconds. For example, 30,000 ticks at
				// 10,000,000 per second are 3.0 ms, which still passes the check below.
				double durationMs = root.ElapsedTicksRecursive / (double)Stopwatch.Frequency * 1000.0;
				// Sequences shorter than 3 ms, or with fewer than two spans in total, are not
				// logged.
				if (!(durationMs < 3.0) && root.CountRecursive >= 2)
				{
					XmlDocument xmlDocument = new XmlDocument();
					XmlElement xmlElement = xmlDocument.CreateElement("seq");
					xmlDocument.AppendChild(xmlElement);
					xmlElement.SetAttribute("v", "1");
					xmlElement.SetAttribute("k", root.Key ?? string.Empty);
					xmlElement.SetAttribute("c", root.CountRecursive.ToString());
					xmlElement.SetAttribute("t", root.StartTime.ToString("ddMMyyHHmmssfff", CultureInfo.InvariantCulture));
					xmlElement.SetAttribute("d", durationMs.ToString("0.000", CultureInfo.InvariantCulture));
					xmlElement.SetAttribute("i1", root.Description1 ?? string.Empty);
					xmlElement.SetAttribute("i2", root.Description2 ?? string.Empty);
					xmlElement.SetAttribute("i3", root.Description3 ?? string.Empty);
					// One g element per span key over all descendants, holding the summed duration
					// and one s element per span.
					foreach (IGrouping<string, Measure.Span> item in from g in root.GetChildrenRecursive()
						group g by g.Key)
					{
						// Sums every span of the group, including any past the cap below.
						double groupDurationMs = item.Sum((Measure.Span s) => s.Stopwatch.ElapsedTicks) / (double)Stopwatch.Frequency * 1000.0;
						XmlElement groupElement = xmlDocument.CreateElement("g");
						xmlElement.AppendChild(groupElement);
						groupElement.SetAttribute("k", item.Key ?? string.Empty);
						groupElement.SetAttribute("d", groupDurationMs.ToString("0.000", CultureInfo.InvariantCulture));
						int spanCount = 0;
						foreach (Measure.Span current in item)
						{
							XmlElement spanElement = xmlDocument.CreateElement("s");
							groupElement.AppendChild(spanElement);
							spanElement.SetAttribute("d", (current.Stopwatch.ElapsedTicks / (double)Stopwatch.Frequency * 1000.0).ToString("0.000", CultureInfo.InvariantCulture));
							string description = current.Description1;
							if (description != null)
							{
								spanElement.SetAttribute("i1", description);
							}
							string description2 = current.Description3;
							if (description2 != null)
							{
								spanElement.SetAttribute("i3", description2);
							}
							spanElement.AppendChild(xmlDocument.CreateTextNode(current.Description2 ?? string.Empty));
							spanCount++;
							// Stops the group after its 100,001st span.
							if (spanCount > 100000)
							{
								break;
							}
						}
					}
					string outerXml = xmlDocument.OuterXml;
					DateTime fromZeitpunkt = DateTime.Now;
					// The XML is cut into pieces of 65,000 characters, each written with a running
					// number that starts at 1. For example, 140,000 characters give pieces of
					// 65,000, 65,000 and 10,000, numbered 1 to 3, all with the same time stamp.
					int chunkSize = 65000;
					int chunkNumber = 1;
					for (int i = 0; i < outerXml.Length; i += chunkSize)
					{
						LogHelper.FügeHinzuDatenbankLog(GlobalGroup.Measure, "1", fromZeitpunkt, (i + chunkSize < outerXml.Length) ? outerXml.Substring(i, chunkSize) : outerXml.Substring(i), "M" + fromZeitpunkt.Millisecond, chunkNumber.ToString());
						chunkNumber++;
					}
				}
			}
		};
	}

	internal static void ConfigMeasure()
	{
		if (LogIsEnabled || DialogIsEnabled)
		{
			// The delegate builds a context string from the current user and connection; any
			// exception while doing so yields "(?)" instead.
			Measure.Enable(delegate
			{
				try
				{
					return User.Current.PersonID.ToString() + "/" + User.Current.Username + "/" + DbConnection.Current.Server + "/" + DbConnection.Current.Database;
				}
				catch (Exception)
				{
					return "(?)";
				}
			});
		}
		else
		{
			Measure.Disable();
		}
	}
}
