/*
 * Turns a resource header ID into a concrete resource object by reading its type ID and resource
 * ID. An optional static cache, shared by all callers, returns the same instance for repeated
 * header IDs. The cache exists only while CacheDataFromDB is true.
 */
using DatabaseLibrary;
using static DatabaseLibrary.Tools.Measure;
using System;
using System.Collections.Generic;
using WindowsControlLibrary.Globalization;
using PPS.Ressourcen.Pool;

namespace PPS.Ressourcen;
#pragma warning disable

/// <summary>
/// RessourcenFactory: Erstellen der Ressourcen, abstrakt!
/// </summary>
public abstract class RessourcenFactory
{
	private static Dictionary<int, Ressource> ht_cacheRessourcen;

	public static bool CacheDataFromDB
	{
		get
		{
			return ht_cacheRessourcen != null;
		}
		set
		{
			// Switching off discards all cached resources. Switching on starts with an empty cache
			// and keeps one that already exists.
			if (value == false && ht_cacheRessourcen != null)
			{
				ht_cacheRessourcen = null;
			}
			else if (value && ht_cacheRessourcen == null)
			{
				ht_cacheRessourcen = new Dictionary<int, Ressource>();
			}
		}
	}

	/// <summary>
	/// Erstellt eine neuen Ressource
	/// </summary>
	/// <param name="ressourcenHeadID"></param>
	/// <returns></returns>
	public static Ressource CreateRessource(int ressourcenHeadID)
	{
		using (UsingSpan("RessourceFactory.CreateRessource", () => "RessourcenHeaderID: " + ressourcenHeadID))
		{
			// A cache hit skips the database query.
			if (ht_cacheRessourcen != null && ht_cacheRessourcen.ContainsKey(ressourcenHeadID))
			{
				return ht_cacheRessourcen[ressourcenHeadID];
			}
			else
			{
				Ressource ressource = null;
				try
				{
					using (IDataReaderEx dataReader = DbConnection.Current.getResultReaderEx("SELECT typID, ressourcenID " +
							" FROM Ressourcenheader WHERE RessourcenHeaderID=" + ressourcenHeadID))
					{
						if (!dataReader.Read())
						{
							// A missing header is not caught by the handlers below, so it reaches
							// the caller as an exception rather than as null.
							throw new ApplicationException(Sprachtools.Translate("Ressource nicht gefunden!"));
						}

						var typid = WindowsControlLibrary.Interfaces.FapTyp.GetByID(dataReader.GetInt32("TypID"));

						if (typid == WindowsControlLibrary.Interfaces.FapTyp.Maschine)
						{
							ressource = new Ressourcen.Maschinen.Maschine(dataReader.GetInt32("RessourcenID"));
						}
						else if (typid == WindowsControlLibrary.Interfaces.FapTyp.Werkzeug)
						{
							ressource = new Werkzeug.Werkzeug(dataReader.GetInt32("RessourcenID"));
						}
						else if (typid == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraft)
						{
							ressource = new Mitarbeiter.Arbeitskraft(dataReader.GetInt32("RessourcenID"));
						}
						else if (typid == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftgruppe)
						{
							ressource = new Mitarbeiter.ArbeitskraftGruppe(dataReader.GetInt32("RessourcenID"));
						}
						else if (typid == WindowsControlLibrary.Interfaces.FapTyp.Maschinenpool)
						{
							// Both pool types are built by the pool manager from the resource ID.
							ressource = PoolManager.CreatePool(dataReader.GetInt32("RessourcenID"));
						}
						else if (typid == WindowsControlLibrary.Interfaces.FapTyp.Arbeitskraftpool)
						{
							ressource = PoolManager.CreatePool(dataReader.GetInt32("RessourcenID"));
						}
						else
						{
							// Unknown types return null and are not cached.
							return null;
						}
					}
				}
				catch (System.NullReferenceException)
				{
					// Null-reference and format failures while reading yield null. That result is
					// not cached either, so the next call queries again.
					return null;
				}
				catch (FormatException)
				{
					return null;
				}

				// The key check keeps Add from throwing on a duplicate key.
				if (ht_cacheRessourcen != null && ht_cacheRessourcen.ContainsKey(ressourcenHeadID) == false)
				{
					ht_cacheRessourcen.Add(ressourcenHeadID, ressource);
				}

				return ressource;
			}
		}
	}

}
#pragma warning restore
