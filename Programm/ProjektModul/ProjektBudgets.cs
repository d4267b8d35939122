/*
 * Compares a project's planned costs with the costs actually booked against it. The two private
 * helpers add up the yearly planned material and personnel amounts from projektPlanung over an
 * inclusive range of years. Materialkosten and Personalkosten add up actual costs between two
 * dates: booked purchase positions for material, and recorded hours times a rate for personnel.
 * The Saldo methods subtract the actual costs from the plan. The plan side covers whole calendar
 * years, while the actual side uses the exact dates.
 */
using System;
using DatabaseLibrary;
using WindowsControlLibrary.Globalization;
using System.Data;

namespace ProjektModul
{
	/// <summary>
	/// Zusammenfassende Beschreibung für ProjektBudgets.
	/// </summary>
	public class ProjektBudgets
	{
		//Methoden für Berechnung der Gesamtplanung Material- und Personalkosten

		private static decimal GetGesamtPlanMaterialkosten(Projekt Projekt,int JahrVon,int JahrBis)
		{
			// Adds the planned material cost of every planning row of the project whose year lies
			// from JahrVon to JahrBis, both ends included. The join with projekte only keeps rows
			// whose project exists.
			string sql="SELECT SUM(fpMaterialkosten) FROM projektPlanung p, projekte e WHERE p.projektID = e.projektID AND p.projektID = "
				+Projekt.ID.ToString()+" AND p.Jahr >= "+JahrVon.ToString()+" AND p.Jahr <= "+JahrBis.ToString();

			// SUM returns NULL when no planning row matches, and gettext passes that on as null,
			// so the result is zero. If a value exists, the same query runs a second time to read
			// it.
			if(DbConnection.Current.gettext(sql)==null)
			{
				return Decimal.Zero;
			}

			return Decimal.Parse(DbConnection.Current.gettext(sql));
		}

		/// <summary>
		/// Works like GetGesamtPlanMaterialkosten, but adds up the fpPersonalkosten column.
		/// </summary>
		private static decimal GetGesamtPlanPersonalkosten(Projekt Projekt,int JahrVon,int JahrBis)
		{
			string sql="SELECT SUM(fpPersonalkosten) FROM projektPlanung p, projekte e WHERE p.projektID=e.ProjektID AND p.projektID = "
				+Projekt.ID.ToString()+" AND p.Jahr >= "+JahrVon.ToString()+" AND p.Jahr <= "+JahrBis.ToString();

			if(DbConnection.Current.gettext(sql)==null)
			{
				return Decimal.Zero;
			}

			return Decimal.Parse(DbConnection.Current.gettext(sql));
		}

		/// <summary>
		/// Adds up the total price of order positions linked to this project, reached through
		/// purchase-document positions. It counts only documents of one fixed type that are booked
		/// (bVerbucht = 1) and whose creation date lies between DatumVon and DatumBis inclusive.
		/// </summary>
		public static decimal Materialkosten(Projekt Projekt,DateTime DatumVon,DateTime DatumBis)
		{
			// Only documents whose BelegTyp equals this value are counted.
			double arbeitseinsatzid=1610612741;
			// The chain runs bestellungartikelpositionen → einkaufartikelpositionen →
			// einkaufbeleg. The project filter is on the order position, and the type, date and
			// booking filters are on the document.
			string sql = "SELECT sum(bp.fpgesamtpreis)"+
				         "FROM  einkaufbeleg e, projekte p , `einkaufartikelpositionen`ep ,bestellungartikelpositionen bp "+
						 "WHERE bp.ProjektID = p.projektID AND p.projektID = "+Projekt.ID.ToString()+" AND e.BelegTyp = "+arbeitseinsatzid.ToString()+" AND e.dateErstellung >= '"+DbConnection.DateTimeToDBString(DatumVon)+"' AND e.dateErstellung <= '"+DbConnection.DateTimeToDBString(DatumBis)+"' AND e.bVerbucht = 1 "+
						 "AND bp.Bestellungartikelpositionenid = ep.Bestellungartikelpositionenid AND ep.belegid = e.belegid";

			if(DbConnection.Current.gettext(sql)==null)
			{
				return Decimal.Zero;
			}

			return Decimal.Parse(DbConnection.Current.gettext(sql));
		}

		/// <summary>
		/// Two queries add up the same project's hours: one for hours booked by own staff and one
		/// for hours booked by temporary workers. The two sums are then added together.
		/// </summary>
		public static decimal Personalkosten(Projekt Projekt,DateTime DatumVon,DateTime DatumBis)
		{
			decimal betrag=0;


			// For own staff, cost = hours × personal.verrechnung. ifnull turns an empty sum into
			// 0, so the reader always returns one row.
			string sql=@"SELECT ifnull(sum(ps.fpstunden*p.verrechnung),0)as kosten 
					FROM projektstunden ps, 
					projektressourcen pr,
					personal p
					WHERE ps.ProjektRessourcenID=pr.ProjektRessourcenID
					AND pr.persid=p.persid and pr.projektID="+Projekt.ID.ToString()+" AND ps.datedatum >= '"+DbConnection.DateTimeToDBString(DatumVon)+"'AND ps.datedatum <= '"+DbConnection.DateTimeToDBString(DatumBis)+"'";
			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
			{
				if (reader.Read())
				{
					betrag = betrag + reader.GetDecimal("kosten");
				}
			}


			// For temporary workers, cost = hours × leiharbeiter.fpkostensatz. The resource row
			// links to leiharbID instead of persid.
			sql=@"SELECT ifnull(sum(ps.fpstunden*l.fpkostensatz),0)as kosten 
					FROM projektstunden ps, 
					projektressourcen pr,
					leiharbeiter l
					WHERE ps.ProjektRessourcenID=pr.ProjektRessourcenID
					AND pr.leiharbID=l.leiharbID and pr.projektID="+Projekt.ID.ToString()+" AND ps.datedatum >= '"+DbConnection.DateTimeToDBString(DatumVon)+"'AND ps.datedatum <= '"+DbConnection.DateTimeToDBString(DatumBis)+"'";
			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(sql))
			{
				if (reader.Read())
				{
					betrag = betrag + reader.GetDecimal("kosten");
				}
			}

			// Example: 10 staff hours at 50 plus 4 temporary hours at 30 give 500 + 120 = 620.
			return betrag;
		}

		public static decimal SaldoMaterialkosten(Projekt Projekt,DateTime DatumVon,DateTime DatumBis)
		{
			// Only the years of the two dates reach the plan side. A range from March of one year
			// to June of the next compares two full years of plan with about sixteen months of
			// actual cost.
			return ProjektBudgets.GetGesamtPlanMaterialkosten(Projekt,DatumVon.Year,DatumBis.Year)-ProjektBudgets.Materialkosten(Projekt,DatumVon,DatumBis);
		}

		public static decimal SaldoPersonalkosten(Projekt Projekt,DateTime DatumVon,DateTime DatumBis)
		{
			return ProjektBudgets.GetGesamtPlanPersonalkosten(Projekt,DatumVon.Year,DatumBis.Year)-ProjektBudgets.Personalkosten(Projekt,DatumVon,DatumBis);
		}
	}
}
