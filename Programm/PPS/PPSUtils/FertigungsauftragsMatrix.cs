/*
 * Builds a dependency graph over the work steps of a production order and pushes target
 * quantities, run counts, planned times and lead times along it. The nodes are positions sorted by
 * FertigungsauftragPositionComparer, and the edge weights come from each step's conditions, so a
 * lower index always counts as the predecessor. Static helpers turn a technology into a nested
 * list of MatrixFAP entries, which the private constructor can load. The backward passes start at
 * the last node and raise quantities toward predecessors. The forward passes start at the roots
 * and lower them toward successors, and both then fill the material and sub-assembly children of
 * each position. The lead time walks successors from each root and keeps the longest path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daten;
using DatabaseLibrary;
using WindowsControlLibrary;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Globalization;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Misc;
using WindowsControlLibrary.SpecialControls.Einheiten;
using PPS.Enumerations;
using PPS.Fertigungsaufträge;
using PPS.Planung.Arbeitsgänge;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;

namespace PPS.PPSUtils
{
	/// <summary>
	/// Implementiert eine Adjazenzmatrix für bestimmte Anforderungen von Fertigungsaufträgen.
	/// </summary>
	public class FertigungsauftragsMatrix : AdjazenzMatrix<IFertigungsauftragPositionLight, Int16>
	{
		#region Felder

		/// <summary>
		/// Edge weight for a simultaneous condition, and the base added to a percentage. Keeping 0
		/// free means "no edge", so only weights above 1 are ordering links for prevNodes and
		/// nextNodes. For example, 40 % done gives 41, and a plain chain link uses 101, that is
		/// OFFSET plus 100 %.
		/// </summary>
		private const Int16 OFFSET = 1;

		/// <summary>
		/// Der Fertigungsauftrag, an dem die MatrixFAP-Objekte hängen.
		/// </summary>
		private readonly Fertigungsauftrag auftrag;

		#endregion
		#region Eigenschaften

		/// <summary>
		/// Holt den Index des Knotens, der das Ende der Kette darstellt.
		/// </summary>
		public int Leaf
		{
			// The node with the highest index. After sorting it is the last step, where the
			// backward passes start and the lot size is applied. With zero rows it is -1, so
			// callers check NodeCount first.
			get { return this.Rows - 1; }
		}

		
		#endregion
		#region Konstruktoren

		/// <summary>
		/// Kopiert die Einträge eines Fertigungsauftrages in die Matrix 
		/// und initialisiert die Adjazenzmatrix.
		/// </summary>
		/// <param name="auftrag">Der Fertigungsauftrag, dessen Matrix erzeugt werden soll.</param>
		public FertigungsauftragsMatrix(Fertigungsauftrag auftrag)
			: base(auftrag.HauptPosition.UnterPositionen.Count)
		{
			// Both constructors size the base matrix from the number of positions before the list
			// is loaded. Only this one keeps the order, which the saving passes read for the total
			// quantity, the last position and the main position.
			this.auftrag = auftrag;
			// The cast selects the interface view of the main position, whose UnterPositionen is
			// the list loaded here. The sort in CreateMatrixFromFertigungsauftrag reorders that
			// list in place.
			this.CreateMatrixFromFertigungsauftrag(((IFertigungsauftragPositionLight)auftrag.HauptPosition).UnterPositionen);			
		}

		/// <summary>
		/// Used by MatrixFAPlist2Matrix for a list built from a technology. The auftrag field stays
		/// null here, so only methods that don't read it, such as the node queries and
		/// BerechneSollMengenRückwärtsOhneSpeichern, fit a matrix made this way.
		/// </summary>
		private FertigungsauftragsMatrix(List<IFertigungsauftragPositionLight> positionen) 
			: base(positionen.Count)
		{
			this.CreateMatrixFromFertigungsauftrag(positionen);
		}

		
		#endregion
		#region öffentliche Methoden

		/// <summary>
		/// Turns the positions of a technology into a tree of MatrixFAP entries. Each included step
		/// becomes an entry, with its resources and materials below it, and an in-house
		/// sub-assembly gets the steps of its own technology nested below it. Both dictionaries are
		/// keyed by ID and decide what is included; a position missing from them is left out.
		/// Numbering runs only after the whole tree exists, because the IDs count across all
		/// levels.
		/// </summary>
		public static List<IFertigungsauftragPositionLight> Technologie2MatrixFAPlist(Technologie t, Dictionary<int, KalkulationStatus> ht_StatusTechPos, Dictionary<int, KalkulationStatus> ht_StatusMaterialZuordnung)
		{
			List<IFertigungsauftragPositionLight> positionen = new List<IFertigungsauftragPositionLight>();
			foreach(TechnologiePosition techpos in t.Positioncollection)
			{
				AddTechPosition(techpos, positionen, ht_StatusTechPos, ht_StatusMaterialZuordnung);
			}

			// IDs start at 1, since SetPositionsNummern increments startID before assigning it.
			int startID = 0;
			SetPositionsNummern(positionen, "", ref startID);

			return positionen;
		}

		/// <summary>
		/// The constructor sorts the given list in place, and the resulting matrix has no order
		/// attached.
		/// </summary>
		public static FertigungsauftragsMatrix MatrixFAPlist2Matrix(List<IFertigungsauftragPositionLight> positionen)
		{
			return new FertigungsauftragsMatrix(positionen);
		}
		#endregion
		#region private Methoden
		/// <summary>
		/// Adds one technology step to positionen and recurses through AddMaterialPosition for
		/// in-house sub-assemblies. If the step can be made in-house and IsTechPosEigenOrFremd
		/// returns true for its status, it becomes a node with children. If it can be bought in and
		/// that check returns false, it becomes a node without children. Otherwise nothing is
		/// added.
		/// </summary>
		private static void AddTechPosition(TechnologiePosition techPos, List<IFertigungsauftragPositionLight> positionen, Dictionary<int, KalkulationStatus> ht_StatusTechPos, Dictionary<int, KalkulationStatus> ht_StatusMaterialZuordnung)
		{
			// A step whose ID is absent from the status dictionary is skipped just like one that
			// Einbeziehen rejects, so the indexer below never meets a missing key.
			if(!ht_StatusTechPos.ContainsKey(techPos.ID) || !KalkulationStatus.Einbeziehen(ht_StatusTechPos[techPos.ID])) return;

			//Pruefe ob Technologieposition und Material gewaehlt ist
			if(techPos.CanEigenleistung && KalkulationStatus.IsTechPosEigenOrFremd(ht_StatusTechPos[techPos.ID]))
			{
				MatrixFAP tpFap = new MatrixFAP(techPos);
				positionen.Add(tpFap);

				foreach(EigenleistungRessourcen elr in techPos.Arbeitsgang.Eigenleistung.Ressourcen)
				{
					// Every resource of the in-house operation becomes a child, placed ahead of
					// the materials.
					tpFap.UnterPositionen.Add(new MatrixFAP(elr, techPos));
				}

				foreach(MaterialPosition matPos in techPos.MaterialCollection)
				{
					// Materials are filtered by their own assignment ID in the second dictionary;
					// a missing entry excludes the material.
					if(!ht_StatusMaterialZuordnung.ContainsKey(matPos.MatZuOrdnungID) || !KalkulationStatus.Einbeziehen(ht_StatusMaterialZuordnung[matPos.MatZuOrdnungID])) continue;
					AddMaterialPosition(techPos, matPos, tpFap.UnterPositionen, ht_StatusTechPos, ht_StatusMaterialZuordnung);
				}

			}
			else if(techPos.CanFremdleistung && !KalkulationStatus.IsTechPosEigenOrFremd(ht_StatusTechPos[techPos.ID]))
			{
				// Bought-in steps carry neither resources nor materials.
				MatrixFAP tpFap = new MatrixFAP(techPos);
				positionen.Add(tpFap);
			}
		}

		/// <summary>
		/// Adds a material or sub-assembly node under its step. A sub-assembly is expanded only if
		/// it can be made in-house and its status passes IsBgPosEigenOrLager. In that case the
		/// steps of its own technology are added below this node through AddTechPosition, so the
		/// two methods recurse as deep as the sub-assemblies nest.
		/// </summary>
		private static void AddMaterialPosition(TechnologiePosition techPos, MatZuordnungBase mBase, List<IFertigungsauftragPositionLight> positionen, Dictionary<int, KalkulationStatus> ht_StatusTechPos, Dictionary<int, KalkulationStatus> ht_StatusMaterialZuordnung)
		{
			MatrixFAP matFAP = new MatrixFAP(mBase, techPos);
			positionen.Add(matFAP);

			if(mBase is BaugruppenPosition)
			{
				BaugruppenPosition bg = mBase as BaugruppenPosition;
				// Here a missing status entry only prevents the expansion; the node itself has
				// already been added above.
				if(bg.CanEigenleistung && ht_StatusMaterialZuordnung.ContainsKey(bg.MatZuOrdnungID) && KalkulationStatus.IsBgPosEigenOrLager(ht_StatusMaterialZuordnung[bg.MatZuOrdnungID]))
				{
					foreach(TechnologiePosition techpos in bg.Technologie.Positioncollection)
					{
						AddTechPosition(techpos, matFAP.UnterPositionen, ht_StatusTechPos, ht_StatusMaterialZuordnung);
					}
				}
			}
		}

		/// <summary>
		/// Assigns numbers in steps of 10, joined to the parent's number with "-", and IDs in
		/// depth-first order. Example: two top entries, with two children under the first, get 10,
		/// 10-10, 10-20, 20 and IDs 1, 2, 3, 4. This works because startID is passed by ref and
		/// shared by every level.
		/// </summary>
		private static void SetPositionsNummern(List<IFertigungsauftragPositionLight> positionen, string parentPosNr, ref int startID)
		{
			int intervall = 10;
			int posNr = 0;
			// The loop casts each entry to MatrixFAP, so the list must hold only that type; any
			// other entry throws InvalidCastException.
			foreach(MatrixFAP pos in positionen)
			{
				posNr += intervall;
				// An empty parent number marks the top level, which gets the plain number.
				pos.PositionsNummer = parentPosNr == "" ? posNr.ToString() : parentPosNr + "-" + posNr;
				pos.ID = ++startID;
				SetPositionsNummern(pos.UnterPositionen, pos.PositionsNummer, ref startID);
			}
		}

		/// <summary>
		/// Ersetzt die im Konstruktor aufgerufene nicht virtuelle Methode.
		/// </summary>
		private void CreateMatrixFromFertigungsauftrag(List<IFertigungsauftragPositionLight> fap_array)
		{
			// Liste sortieren
			fap_array.Sort(new FertigungsauftragPositionComparer());

			// Tabellenkoordinaten kopieren
			for(int i = 0; i < fap_array.Count; ++i)
			{
				// The list was sorted in place just above, so from here on index order is step
				// order: a smaller index is a predecessor for prevNodes and nextNodes.
				this[i] = fap_array[i];
			}

			// Relationen einpflegen
			for(int i = 0; i < fap_array.Count; ++i)
			{
				// This loop skips empty slots but reads TechPosition without a check, so every
				// loaded entry needs one.
				IFertigungsauftragPositionLight fap = this[i];
				if(fap == null) continue;

				BedingungCollection bedingungen = fap.TechPosition.BedingungCollection;
				if(bedingungen != null && bedingungen.Count > 0)
				{
					foreach(BedingungPosition bedingung in bedingungen)
					{
						// The condition names a step by its TechPosID, and the first node with
						// that ID is used. A condition whose step isn't in the matrix adds no
						// edge.
						int posIndex = GetFertigungsauftragPositionIndex(bedingung.PositionID);
						if(posIndex > -1)
						{
							Int16 w = 0;
							// Percent-done gives OFFSET plus the percentage, so 30 gives 31.
							// Simultaneous gives OFFSET. Any other type leaves 0, which is still
							// written and clears the cell.
							if(bedingung.BedingungsTyp == BedingungsTyp.ProzentFertig)
							{
								w = (Int16) (FertigungsauftragsMatrix.OFFSET + bedingung.BedingungswertProzent);
							}
							else if(bedingung.BedingungsTyp == BedingungsTyp.Gleichzeitig)
							{
								w = FertigungsauftragsMatrix.OFFSET;
							}

							// The weight is written in both directions. prevNodes and nextNodes
							// read the lower half, while BerechneDurchlaufzeit reads the upper
							// half.
							this[posIndex, i] = w;
							this[i, posIndex] = w;
						}
					}
				}
				else if(i > 0)
				{
					// A step without conditions is chained to the step just before it with weight
					// 101, so it waits until that step is 100 % done. Node 0 gets no such link.
					this[i - 1, i] = 101;
					this[i, i - 1] = 101;
				}
			}
		}

		/// <summary>
		/// Linear search over all nodes. It returns -1 when nothing matches, which the caller
		/// treats as no edge.
		/// </summary>
		protected int GetFertigungsauftragPositionIndex(int techPosID)
		{
			for(int i = 0; i < this.NodeCount; ++i)
			{
				IFertigungsauftragPositionLight fap = this[i];
				if(fap != null && fap.TechPosID == techPosID)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Liefert alle Knoten, die nach diesem Knoten zu 100% fertig sein müssen.
		/// </summary>
		public int[] prevNodes(int node_index)
		{
			List<int> nodes = new List<int>();
			for(int i = 0; i < node_index; i++)
			{
				// Only columns below node_index are read, and only weights above 1 count.
				// Simultaneous links (weight 1) and empty cells are therefore not predecessors.
				if(this[node_index, i] > 1 ) nodes.Add(i);
			}
			return nodes.ToArray();
		}

		/// <summary>
		/// Liefert alle Knoten mit kleinerem Index als diesem Knoten.
		/// </summary>
		public int[] allPrevNodes(int node_index)
		{
			List<int> nodes = new List<int>();
			for(int i = 0; i < node_index; i++)
			{
				// Every lower index is returned, whatever the weights.
				nodes.Add(i);
			}
			return nodes.ToArray();
		}

		/// <summary>
		/// Liefert alle Knoten, vor denen dieser Knoten zu 100% fertig sein muss.
		/// </summary>
		public int[] nextNodes(int node_index)
		{
			List<int> nodes = new List<int>();
			// The loop starts at node_index itself, so a node whose diagonal cell is above 1 lists
			// itself. Only rows at or after the node are read, mirroring prevNodes.
			for(int i = node_index; i < this.Rows; i++)
			{
				if(this[i, node_index] > 1) nodes.Add(i);
			}
			return nodes.ToArray();
		}

		/// <summary>
		/// Gibt alle Wurzelknoten zurück.
		/// </summary>
        public int[] Roots
		{
			get
			{
				List<int> nodes = new List<int>();
        		
				for(int i = 0; i < this.Rows; i++)
				{
					// Node 0 always qualifies, since prevNodes scans no columns for it. Each read
					// of this property costs time quadratic in the node count.
					if(this.prevNodes(i).Length == 0 ) nodes.Add(i);
				}
				return nodes.ToArray();
			}
		}
		
		/// <summary>
		/// Berechnet die SollMengeEF der FAP-Positionen rückwärts 
		/// und speichert die neuen Daten in die DB.
		/// </summary>
		public void Backward(int node_index, WertEinheit SollMenge, Fertigungsauftrag auftrag, bool save)
		{
			// Recomputes one position from a target quantity and recurses to its predecessors, so
			// a call on the last node walks the chain backward. The cast needs entries of type
			// FertigungsauftragPosition. Quantities here can only grow: a smaller computed value
			// leaves the stored one in place.
			FertigungsauftragPosition fap = (FertigungsauftragPosition) this[node_index];
			TechnologiePosition tPos = fap.TechPosition;
			decimal arbeitsgangDurchläufe = new decimal();
			WertEinheit arbeitsgangAusschuss = null;

			// If the position's unit differs from the lot-size unit of the given order's
			// technology, every quantity field is converted. This way the comparisons below work
			// in one unit.
			if(fap.SollMengeEF.AktEinheit.ID != auftrag.Technologie.Losgröße.AktEinheit.ID)
			{
				fap.SollMengeEF = fap.SollMengeEF.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.SollGesamtmenge = fap.SollGesamtmenge.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.IstMenge = fap.IstMenge.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.SollMengeFF = fap.SollMengeFF.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.Entnahme = fap.Entnahme.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.Eingelagert = fap.Eingelagert.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.IstAusschuss = fap.IstAusschuss.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.Nacharbeit = fap.Nacharbeit.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.IstMehrmenge = fap.IstMehrmenge.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.SollMengeLager = fap.SollMengeLager.Convert(auftrag.Technologie.Losgröße.AktEinheit);
			}

			//initialize FapSollzeiten to zero
			fap.SollzeitTWP.Wert = 0.0M;
			// Times and cost start from zero. CalcValues then sets the times again for in-house
			// steps, while the cost stays 0.
			fap.SollzeitTMP.Wert = 0.0M;
			fap.SollzeitTS.Wert = 0.0M;
			fap.SollKosten = 0.0M;

			// Scrap data are read from the in-house part of the operation even for bought-in
			// steps, so that part must exist.
			WertEinheit ausschuss_fix = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussFix;
			decimal ausschuss_quote = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussQuote;

			// Backward totals use the lot size of this.auftrag, which only the public constructor
			// sets; negative totals are clamped to 0 below.
			WertEinheit sollGesamtmengeBackward = MengenVerrechner.OriginSollMengeBerechnen(this.auftrag.Technologie.Losgröße, SollMenge, tPos.BenötigteMenge);
			//Sollmenge auf Gut-Menge rückrechnen !
			if(sollGesamtmengeBackward > fap.SollGesamtmenge)
				fap.SollGesamtmenge = sollGesamtmengeBackward;
			if(fap.SollGesamtmenge.Wert < 0) fap.SollGesamtmenge.Wert = 0;

			//AG-Durchlaufe auf Gut-Menge rückrechnen !
			decimal sollmengeAgDurchläufeBackward = MengenVerrechner.ArbeitsgangSollMehrMengeBerechnen(this.auftrag.Technologie.Losgröße, SollMenge, 
			          tPos.BearbeitungsMenge, 
			          tPos.BenötigteMenge, 
			          tPos.MengeFix, 
			          ausschuss_fix,
			          ausschuss_quote,
			          true,
			          this.auftrag.Technologie.AusschussNachProduktionsmenge,
			          ref arbeitsgangDurchläufe,
			          ref arbeitsgangAusschuss);
			// The call also fills arbeitsgangDurchläufe and arbeitsgangAusschuss by ref. The run
			// count is reused below to build the predecessors' target.
			if(sollmengeAgDurchläufeBackward > fap.SollAgDurchläufe)
				fap.SollAgDurchläufe = sollmengeAgDurchläufeBackward;
			if(fap.SollAgDurchläufe < 0) fap.SollAgDurchläufe = 0;

			// CalcValues must come after both updates, since it derives the in-house or bought-in
			// split, the times and the child quantities from SollGesamtmenge and SollAgDurchläufe.
			CalcValues(fap);

			int[] nodesToUpdate = this.prevNodes(node_index);
			for(int i = 0; i < nodesToUpdate.Length; ++i)
			{
				if(this[node_index, nodesToUpdate[i]] != 1)
				{
					// Each predecessor gets a target built from this position's total, its
					// required quantity, its scrap and its run count. That predecessor is
					// processed before this position is saved.
					WertEinheit newSollMenge = MengenVerrechner.SollMengeBerechnen(fap, this.auftrag.Technologie.Losgröße, fap.SollGesamtmenge, 
					                                                 tPos.BenötigteMenge, 0, 
					                                                 ausschuss_fix, 
					                                                 ausschuss_quote, 
					                                                 arbeitsgangDurchläufe);
					
					this.Backward(nodesToUpdate[i], newSollMenge, auftrag, save);
				}
			}

			// Saving happens after the recursion, so predecessors are written before this
			// position. With save false the position is only marked modified.
			fap.SetModified();
			if(save)
			{
				fap.Save(auftrag.ID, true);
			}
		}

		/// <summary>
		/// Berechnet die SollMengeEF der FAP-Positionen vorwärts
		/// und speichert die neuen Daten in die DB.
		/// </summary>
		public void Forward(int node_index, WertEinheit SollMenge, Fertigungsauftrag auftrag, bool save)
		{
			// Mirror of Backward toward successors. Quantities and run counts can only shrink, and
			// each successor receives this position's new total as its target.
			FertigungsauftragPosition fap = (FertigungsauftragPosition) this[node_index];
			TechnologiePosition tPos = fap.TechPosition;

			if(fap.SollMengeEF.AktEinheit.ID != auftrag.Technologie.Losgröße.AktEinheit.ID)
			{
				fap.SollMengeEF = fap.SollMengeEF.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.SollGesamtmenge = fap.SollGesamtmenge.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.IstMenge = fap.IstMenge.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.SollMengeFF = fap.SollMengeFF.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.Entnahme = fap.Entnahme.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.Eingelagert = fap.Eingelagert.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.IstAusschuss = fap.IstAusschuss.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.Nacharbeit = fap.Nacharbeit.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.IstMehrmenge = fap.IstMehrmenge.Convert(auftrag.Technologie.Losgröße.AktEinheit);
				fap.SollMengeLager = fap.SollMengeLager.Convert(auftrag.Technologie.Losgröße.AktEinheit);
			}

			//initialize FapSollzeiten to zero
			fap.SollzeitTWP.Wert = 0.0M;
			fap.SollzeitTMP.Wert = 0.0M;
			fap.SollzeitTS.Wert = 0.0M;
			fap.SollKosten = 0.0M;

			WertEinheit ausschuss_fix = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussFix;
			decimal ausschuss_quote = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussQuote;

			//Sollmenge auf Gut-Menge rückrechnen !
			WertEinheit sollGesamtmengeForward = MengenVerrechner.RestMengeBerechnen(this.auftrag.Technologie.Losgröße, SollMenge, tPos.BenötigteMenge, ausschuss_fix, ausschuss_quote);
			// Only a smaller computed total replaces the stored one; negative results are then
			// clamped to 0.
			if(sollGesamtmengeForward < fap.SollGesamtmenge)
				fap.SollGesamtmenge = sollGesamtmengeForward;
			if(fap.SollGesamtmenge.Wert < 0) fap.SollGesamtmenge.Wert = 0;

			//AG-Durchlaufe auf Gut-Menge rückrechnen !
			decimal sollmengeAgDurchläufeForward = MengenVerrechner.ArbeitsgangSollMengeBerechnen(
				this.auftrag.Technologie.Losgröße, 
				SollMenge, 
				tPos.BearbeitungsMenge, 
				tPos.BenötigteMenge, 
				tPos.MengeFix,
				ausschuss_fix,
				ausschuss_quote,
				true);
			if(sollmengeAgDurchläufeForward < fap.SollAgDurchläufe)
				fap.SollAgDurchläufe = sollmengeAgDurchläufeForward;
			if(fap.SollAgDurchläufe < 0) fap.SollAgDurchläufe = 0;
			
			CalcValues(fap);

			int[] nodesToUpdate = this.nextNodes(node_index);
			for(int i = 0; i < nodesToUpdate.Length; ++i)
			{
				if( this[node_index, nodesToUpdate[i]] != 1)
				{
					// The successor's target is the total stored here after the minimum and the
					// clamp.
					this.Forward(nodesToUpdate[i], fap.SollGesamtmenge, auftrag, save);
				}
			}

			fap.SetModified();
			if(save)
			{
				fap.Save(auftrag.ID, true);
			}
		}

		/// <summary>
		/// Derives the split and the child quantities of one position from its SollGesamtmenge and
		/// SollAgDurchläufe, so both must be final before the call.
		/// </summary>
		private void CalcValues(FertigungsauftragPosition fap)
		{
			TechnologiePosition tPos = fap.TechPosition;

			//Ist-Werte von rechnerisch verwendeten Einheiten anpassen
			fap.IstMenge = new WertEinheit(fap.IstMenge.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.Nacharbeit = new WertEinheit(fap.Nacharbeit.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.IstMehrmenge = new WertEinheit(fap.IstMehrmenge.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.SollMengeEF = new WertEinheit(fap.SollMengeEF.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.SollMengeFF = new WertEinheit(fap.SollMengeFF.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.SollMengeLager = new WertEinheit(fap.SollMengeLager.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.IstAusschuss = new WertEinheit(fap.IstAusschuss.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.Entnahme = new WertEinheit(fap.Entnahme.Wert, fap.SollGesamtmenge.AktEinheit);
			fap.Eingelagert = new WertEinheit(fap.Eingelagert.Wert, fap.SollGesamtmenge.AktEinheit);

			// In-house steps put the whole total into own production. Setup time TS is copied
			// once, while TWP and TMP scale with the run count: TWP 3 with 4 runs gives 12.
			if(tPos.CanEigenleistung)
			{
				fap.SollMengeEF = fap.SollGesamtmenge;
				fap.SollMengeFF = new WertEinheit(0.0M, fap.SollGesamtmenge.AktEinheit);
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP != null)
					fap.SollzeitTWP = tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP*fap.SollAgDurchläufe;
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP != null)
					fap.SollzeitTMP = tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP*fap.SollAgDurchläufe;
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS != null)
					fap.SollzeitTS = tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS;
			}
			else
			{
				// Steps without in-house capability put the whole total into SollMengeFF.
				fap.SollMengeFF = fap.SollGesamtmenge;
				fap.SollMengeEF = new WertEinheit(0.0M, fap.SollGesamtmenge.AktEinheit);
			}

			//Sollmengen bzw. Mengengrundlagen von Untertechnologien (und
			//Baugruppen) an der Position des Fertigungsauftrags richtig setzen.
			foreach(FertigungsauftragPosition fapUnter in fap.UnterPositionen)
			{
				// Materialkomponetenliste durchgehen
				if(fapUnter.Typ == FapTyp.Material)
				{
					// A material child is matched to a material position by comparing
					// KomponentenID with VariantenID. Each matching position overwrites the
					// child's values, so the last match wins.
					foreach(MaterialPosition matPos in fap.TechPosition.MaterialCollection)
					{
						if(fapUnter.KomponentenID == matPos.VariantenID)
						{
							// The reference is the processing quantity times the runs: 5 per run
							// and 4 runs give 20. It is labelled with the technology's lot-size
							// unit, and GetMengeVar turns it into the material need.
							WertEinheit referenzMengeDurchlaeufe = new WertEinheit(fap.TechPosition.BearbeitungsMenge.Wert * fap.SollAgDurchläufe, fap.TechPosition.Technologie.Losgröße.AktEinheit);
							fapUnter.SollGesamtmenge = matPos.GetMengeVar(fap.TechPosition, referenzMengeDurchlaeufe.Wert);
							if(matPos.MengeFix != null && matPos.MengeFix.Wert > 0)
							{
								// The fixed quantity is added only when it is set and positive.
								fapUnter.SollGesamtmenge += matPos.MengeFix;
							}
							if(fapUnter.SollGesamtmenge.Wert < 0) fapUnter.SollGesamtmenge.Wert = 0;
							// The whole material need is taken from stock.
							fapUnter.SollMengeLager = fapUnter.SollGesamtmenge;

							//Ist-Werte von rechnerisch verwendeten Einheiten anpassen
							fapUnter.IstMenge = new WertEinheit(fapUnter.IstMenge.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Nacharbeit = new WertEinheit(fapUnter.Nacharbeit.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstMehrmenge = new WertEinheit(fapUnter.IstMehrmenge.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeEF = new WertEinheit(fapUnter.SollMengeEF.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeFF = new WertEinheit(fapUnter.SollMengeFF.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeLager = new WertEinheit(fapUnter.SollMengeLager.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstAusschuss = new WertEinheit(fapUnter.IstAusschuss.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Entnahme = new WertEinheit(fapUnter.Entnahme.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Eingelagert = new WertEinheit(fapUnter.Eingelagert.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SetModified();
						}
					}
				}
				// Baugruppenkomponentenliste durchgehen
				else if(fapUnter.Typ == FapTyp.Technologie)
				{
					foreach(BaugruppenPosition bgp in fap.TechPosition.BaugruppenCollection)
					{
						if(fapUnter.KomponentenID == bgp.TechnologieID)
						{
							// Same reference as for materials, but labelled with the unit of this
							// position's total.
							WertEinheit referenzMenge = new WertEinheit(fap.TechPosition.BearbeitungsMenge.Wert * fap.SollAgDurchläufe, fap.SollGesamtmenge.AktEinheit);
							fapUnter.SollGesamtmenge = bgp.GetMengeVar(fap.TechPosition, referenzMenge.Wert);
							if(bgp.MengeFix != null && bgp.MengeFix.Wert > 0)
							{
								fapUnter.SollGesamtmenge += bgp.MengeFix;
							}
							if(fapUnter.SollGesamtmenge.Wert < 0) fapUnter.SollGesamtmenge.Wert = 0;

							// An in-house sub-assembly puts the need into own production, and a
							// bought-in one into stock. A sub-assembly that is neither keeps its
							// previous split.
							if(bgp.CanEigenleistung)
							{
								fapUnter.SollMengeEF = fapUnter.SollGesamtmenge;
							}
							else if(bgp.CanEinkauf)
							{
								fapUnter.SollMengeLager = fapUnter.SollGesamtmenge;
							}

							//Ist-Werte von rechnerisch verwendeten Einheiten anpassen
							fapUnter.IstMenge = new WertEinheit(fapUnter.IstMenge.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Nacharbeit = new WertEinheit(fapUnter.Nacharbeit.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstMehrmenge = new WertEinheit(fapUnter.IstMehrmenge.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeEF = new WertEinheit(fapUnter.SollMengeEF.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeFF = new WertEinheit(fapUnter.SollMengeFF.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeLager = new WertEinheit(fapUnter.SollMengeLager.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstAusschuss = new WertEinheit(fapUnter.IstAusschuss.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Entnahme = new WertEinheit(fapUnter.Entnahme.Wert, fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Eingelagert = new WertEinheit(fapUnter.Eingelagert.Wert, fapUnter.SollGesamtmenge.AktEinheit);

							fapUnter.SetModified();
						}
					}
				}
			}
		}

		/// <summary>
		/// Berechnet rückwärts die Sollmengen.
		/// </summary>
		/// <param name="Sollmenge">Die gewünschten Sollmenge des letzten Arbeitsganges.</param>
		/// <param name="bAusschuss">Gibt an, ob die Positionen Ausschuss einplanen sollen.</param>
		/// <param name="bAusschussNachProduktionsmenge">Beeinflusst die Berechnung, ob der Ausschuss nachträglich auf die Produktionsmenge draufgerechnet wird oder ob man die Gutmenge mit der Produktionssmenge noch durch die (100% - Ausschussquote) teilen muss.</param>
		/// <returns>Eine Hashtable mit MatrixFAP-IDs als Key und die daraus errechnete WertEinheit als Value zurück.</returns>
		public Hashtable BerechneSollMengenRückwärtsOhneSpeichern(WertEinheit Sollmenge, bool bAusschuss, bool bAusschussNachProduktionsmenge)
		{
			// Computes backward quantities for the given scrap options and returns them in a table
			// keyed by position ID, instead of setting them on the positions. This also works on a
			// matrix built from a technology list. An empty matrix, or a last node without a
			// technology, gives an empty table.
			Hashtable mengen = new Hashtable();
			if(!(this.NodeCount > 0 && this[Leaf] != null)) return mengen;

			IFertigungsauftragPositionLight fap = this[Leaf];
			if(fap.TechPosition == null || fap.TechPosition.Technologie == null) return mengen;

			Technologie t = fap.TechPosition.Technologie;

			// A missing lot size or target throws. So does a target whose unit category differs
			// from the lot size or from the last operation's processing quantity, since the
			// division below needs one category.
			if(t.Losgröße == null || Sollmenge == null)
				throw new ApplicationException(Sprachtools.Translate("Technologie {0} - {1}:\n\nEine Werteinheit ist nicht initialisiert!", t.TechnologieNummer, t.Bezeichnung));
			if(t.Losgröße.AktEinheit.Kategorie != Sollmenge.AktEinheit.Kategorie)
				throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));

			WertEinheit arbeitsgangEinheitAufbringmenge = fap.TechPosition.Arbeitsgang.Bearbeitungsmenge;
			if(arbeitsgangEinheitAufbringmenge == null)
				throw new ApplicationException(Sprachtools.Translate("Technologie {0} - {1}:\n\nDie Ausbringmenge des letzten Arbeitsganges ist ungültig!", t.TechnologieNummer, t.Bezeichnung));
			if(arbeitsgangEinheitAufbringmenge.AktEinheit.Kategorie != Sollmenge.AktEinheit.Kategorie)
				throw new ApplicationException(Sprachtools.Translate("Technologie {0} - {1}:\n\nDie Einheiten der Ausbringmenge des letzten Arbeitsganges (Kategorie: {2})\r\nund der Losgröße der Technologie (Kategorie: {3}) sind verschieden!",
				                                                t.TechnologieNummer, t.Bezeichnung, arbeitsgangEinheitAufbringmenge.AktEinheit.Kategorie.Bezeichnung, Sollmenge.AktEinheit.Kategorie.Bezeichnung));

			// Technology runs are rounded up: a target of 250 with 100 per run gives 3.
			decimal technologie_durchläufe = Math.Ceiling(WertEinheit.Dividieren(Sollmenge, arbeitsgangEinheitAufbringmenge, false, false));
			Hashtable mengenAG = new Hashtable();
			for(int i = this.Leaf; i >= 0; i--)
			{
				// The arguments are positional. The fresh table goes into the parameter named
				// mengenAG, and the local mengenAG goes into hKalkulierteKnoten. So the local
				// collects the IDs of calculated nodes across all start indexes, and a node
				// already reached is skipped. Every index from the last down to 0 is started, so
				// nodes unreachable from the last one are still computed.
				this.BerechneMengenRückwärtsOhneSpeichern(i, technologie_durchläufe, 0, bAusschuss, bAusschussNachProduktionsmenge, mengen, new Hashtable(), mengenAG);
			}
			return mengen;
		}

		/// <summary>
		/// Sets the main position's own production to its total and marks it modified. Only this
		/// position is saved here.
		/// </summary>
		private void SaveAuftragHauptPosition(Fertigungsauftrag auftrag, bool save)
		{
			auftrag.HauptPosition.SollMengeEF = auftrag.HauptPosition.SollGesamtmenge;
			auftrag.HauptPosition.SetModified();
			if(save)
			{
				auftrag.HauptPosition.Save(auftrag.ID, true);
			}
		}

		/// <summary>
		/// Berechnet rückwärts die Sollmengen für die Positionen des Fertigungsauftrags.
		/// </summary>
		/// <param name="save">True, um die Daten in die Datenbank zu schreiben, ansonsten False.</param>
		/// <param name="bAusschussNachProduktionsmenge">Beeinflusst die Berechnung, ob der Ausschuss nachträglich auf die Produktionsmenge draufgerechnet wird oder ob man die Gutmenge mit der Produktionssmenge noch durch die (100% - Ausschussquote) teilen muss.</param>
		/// <returns>Wenn die Sollmengen berechnet wurden, dann True, andernfalls False.</returns>
		public bool BerechneSollMengenRückwärts(bool save, bool bAusschussNachProduktionsmenge)
		{
			// With no nodes or an empty last slot, the main position is still updated and the
			// result is false.
			if(!(this.NodeCount > 0 && this[Leaf] != null))
			{
				SaveAuftragHauptPosition(auftrag, save);
				return false;
			}

			// The last position is taken from the order of the last node's entry, not from the
			// matrix slot itself.
			FertigungsauftragPosition fap = ((FertigungsauftragPosition)this[Leaf]).Auftrag.LetztePosition;
			if(fap.TechPosition == null || fap.TechPosition.Technologie == null) return false;
			Technologie technologie = fap.TechPosition.Technologie;
			
			// The order's total quantity is the target. It must share a unit category with the
			// technology's lot size and with the last operation's processing quantity.
			WertEinheit technologieLosgroesse = auftrag.MengeGesamt;
			if(technologie.Losgröße == null || technologieLosgroesse == null)
				throw new ApplicationException(Sprachtools.Translate("Technologie {0} - {1}:\n\nEine Werteinheit ist nicht initialisiert!", technologie.TechnologieNummer, technologie.Bezeichnung));
			if(technologie.Losgröße.AktEinheit.Kategorie != technologieLosgroesse.AktEinheit.Kategorie)
				throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));

			WertEinheit arbeitsgangEinheitAufbringmenge = fap.TechPosition.Arbeitsgang.Bearbeitungsmenge;
			if(arbeitsgangEinheitAufbringmenge == null)
				throw new ApplicationException(Sprachtools.Translate("Technologie {0} - {1}:\n\nDie Ausbringmenge des letzten Arbeitsganges ist ungültig!", technologie.TechnologieNummer, technologie.Bezeichnung));
			if(arbeitsgangEinheitAufbringmenge.AktEinheit.Kategorie != technologieLosgroesse.AktEinheit.Kategorie)
				throw new ApplicationException(Sprachtools.Translate("Technologie {0} - {1}:\n\nDie Einheiten der Ausbringmenge des letzten Arbeitsganges (Kategorie: {2})\r\nund der Losgröße der Technologie (Kategorie: {3}) sind verschieden!",
				                                                technologie.TechnologieNummer, technologie.Bezeichnung, arbeitsgangEinheitAufbringmenge.AktEinheit.Kategorie.Bezeichnung, technologieLosgroesse.AktEinheit.Kategorie.Bezeichnung));

			// A total of 250 with 100 per run gives 3 technology runs, used for every node.
			decimal technologie_durchläufe = Math.Ceiling(WertEinheit.Dividieren(technologieLosgroesse, arbeitsgangEinheitAufbringmenge, false, false));

			fap.SollGesamtmenge = technologieLosgroesse;
			fap.SollGutmenge = technologieLosgroesse;
			fap.SetModified();

			// Run counts are reset to 0 because BerechneMengenRückwärts only ever raises them.
			for(int i = 0; i < this.NodeCount; ++i)
			{
				FertigungsauftragPosition n = (FertigungsauftragPosition) this[i];
				if(n != null)
				{
					n.SollAgDurchläufe = 0;
				}
			}

			// Hashtable<PosID, Node(der bereits kalkuliert wurde)> wird mitgeführt
			Hashtable mengenAG = new Hashtable();
			// Every index is started from the last down to 0, and the shared table of calculated
			// nodes limits each node to one calculation.
			for(int i = this.Leaf; i >= 0; i--)
			{
				BerechneMengenRückwärts(i, technologie_durchläufe, 0, bAusschussNachProduktionsmenge, mengenAG);
			}

			// Matrix positions are only marked modified; save controls only whether the main
			// position is written.
			SaveAuftragHauptPosition(auftrag, save);

			return true;
		}
		
		/// <summary>
		/// Computes one node from the technology runs and the scrap quote of its successor, then
		/// recurses to its predecessors with its own resulting quote. Nodes already in
		/// hKalkulierteKnoten, empty slots and positions without a step are skipped.
		/// </summary>
		protected void BerechneMengenRückwärts(int node_index, decimal technologie_durchläufe, decimal ausschuss_quote, bool bAusschussNachProduktionsmenge, Hashtable hKalkulierteKnoten)
		{
			// The incoming quote is a fraction of the quantity, not a percentage; negative values
			// are treated as 0.
			ausschuss_quote = FMath.TruncateLastDigits(ausschuss_quote, 16);
			if(ausschuss_quote < 0) ausschuss_quote = 0;

			FertigungsauftragPosition fap = (FertigungsauftragPosition) this[node_index];
			if(fap == null || hKalkulierteKnoten.ContainsValue(fap.ID)) return;

			TechnologiePosition tPos = fap.TechPosition;
			if(tPos == null) return;

			fap.SetModified();

			WertEinheit aBearbeitsMenge = tPos.Arbeitsgang.Bearbeitungsmenge;
			// The step's own scrap percentage is clamped to 0 … 99.9999, so dividing by 1 minus it
			// over 100 never divides by zero.
			decimal ausschuss_quote2 = Math.Max(Math.Min(new decimal(999999) / new decimal(10000), tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussQuote), 0.0M);
			WertEinheit ausschuss_fix = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussFix;

			// Output of this node at the planned runs: 3 runs of 50 give 150.
			WertEinheit produktionsMenge = technologie_durchläufe * aBearbeitsMenge;
			// At the last node, scrap is dropped when the output net of percentage and fixed scrap
			// already reaches the target. With 150 produced, 10 % and a fixed 5, the good quantity
			// is 130, so a target of 120 needs no extra scrap.
			if(node_index == Leaf)
			{
				WertEinheit gutMenge2 = ((1 - ausschuss_quote2/100) * produktionsMenge);
				if(ausschuss_fix != null && ausschuss_fix.AktEinheit.Kategorie == gutMenge2.AktEinheit.Kategorie)
                {
					gutMenge2 -= ausschuss_fix;
                }

				// A unit-category mismatch only shows a message, and the scrap then stays in the
				// calculation.
				if(gutMenge2.AktEinheit.Kategorie != fap.SollGesamtmenge.AktEinheit.Kategorie)
					VerweisManager.SendMessage(Sprachtools.Translate("Die Einheit der Ausbringmenge ({0}) des letzten Arbeitsganges und der Losgröße ({1}) stimmen nicht überein!", 
					                                                 gutMenge2.AktEinheit.ToString(), 
					                                                 fap.SollGesamtmenge.AktEinheit.ToString()), null, null, null, null, MessageOutput.Forms);
				else if(gutMenge2 >= fap.SollGesamtmenge)
				{
					// Only the local reference is dropped; the operation's own fixed-scrap object
					// keeps its value.
					if(ausschuss_fix != null)
						ausschuss_fix = null;
					// The percentage is zeroed as well, so the block below adds nothing for this
					// node.
					ausschuss_quote2 = 0;
				}
			}

			// The successor's quote inflates the quantity: 150 produced with quote 0.25 requires
			// 200. A quote of 1 or more yields 0.
			WertEinheit gutMenge = (ausschuss_quote < 1)? produktionsMenge/(1 - ausschuss_quote) : new WertEinheit(0, produktionsMenge.AktEinheit);
			// SollGutmenge is stored before this node's own scrap is added.
			fap.SollGutmenge = new WertEinheit(Math.Round(gutMenge.Wert, 16), gutMenge.AktEinheit);
            if(ausschuss_fix != null && ausschuss_fix.AktEinheit.Kategorie == fap.SollGesamtmenge.AktEinheit.Kategorie)
                {
				gutMenge += ausschuss_fix;
                }
			// The percentage is added in one of two ways, chosen by
			// bAusschussNachProduktionsmenge. Dividing turns 100 at 20 % into 125; adding turns it
			// into 120.
			if(ausschuss_quote2 > 0)
			{
				if(bAusschussNachProduktionsmenge)
				{
					gutMenge /= (1 - ausschuss_quote2/100);
				}
				else
				{
					gutMenge += gutMenge*ausschuss_quote2/100;
				}
			}

			// Runs are rounded up to whole processing quantities and scaled by MengeVar, and the
			// quantity is rounded up to match: 125 at 50 per run gives 3 runs and 150.
			decimal agDurchläufe2 = tPos.MengeVar;
			agDurchläufe2 *= Math.Ceiling(WertEinheit.Dividieren(gutMenge, aBearbeitsMenge, false, false));
			gutMenge = aBearbeitsMenge * Math.Ceiling(WertEinheit.Dividieren(gutMenge, aBearbeitsMenge, false, false));

			//HACK: BenötigteMenge-Eintrag muss auch auf die gerundeten Arbeitsgang-Durchläufe hochgerechnet werden!
			agDurchläufe2 += tPos.MengeFix;

			// Only a larger run count replaces the stored one, which is why
			// BerechneSollMengenRückwärts resets the counts to 0 first.
			if(agDurchläufe2 > fap.SollAgDurchläufe)
				fap.SollAgDurchläufe = agDurchläufe2;
			fap.SollGesamtmenge = new WertEinheit(Math.Round(gutMenge.Wert, 16), gutMenge.AktEinheit);
			if(fap.SollAgDurchläufe < 0) fap.SollAgDurchläufe = 0;

			//Sollmengen bzw. Mengengrundlagen von Untertechnologien (und
			//Baugruppen) an der Position des Fertigungsauftrags richtig setzen.
			this.BerechneMaterialMengen(fap);

			// The quote passed on is the share of this node's quantity beyond its output. 150
			// needed for 100 produced gives 1 - 100/150 ≈ 0.333, so a predecessor producing 100
			// then plans 150.
			ausschuss_quote = (gutMenge.Wert > 0)? (1 - WertEinheit.Dividieren(produktionsMenge, gutMenge, false, false)) : 0;

			// The ID is stored as both key and value. The check above uses ContainsValue, and Add
			// throws if the same ID comes twice.
			hKalkulierteKnoten.Add(fap.ID, fap.ID);

			int[] nodesToUpdate = this.prevNodes(node_index);
			for(int i = 0; i < nodesToUpdate.Length; ++i)
			{
				fap = (FertigungsauftragPosition) this[nodesToUpdate[i]];
				this.BerechneMengenRückwärts(nodesToUpdate[i], technologie_durchläufe, ausschuss_quote, bAusschussNachProduktionsmenge, hKalkulierteKnoten);
			}
		}
		
		/// <summary>
		/// Same arithmetic as BerechneMengenRückwärts, but the results go into mengen (quantities)
		/// and mengenAG (runs), keyed by position ID. Scrap applies only when bAusschuss is true.
		/// The incoming quote is trimmed with 15 as the digit argument instead of 16.
		/// </summary>
		protected void BerechneMengenRückwärtsOhneSpeichern(int node_index, decimal technologie_durchläufe, decimal ausschuss_quote, bool bAusschuss, bool bAusschussNachProduktionsmenge, Hashtable mengen, Hashtable mengenAG, Hashtable hKalkulierteKnoten)
		{
			ausschuss_quote = FMath.TruncateLastDigits(ausschuss_quote, 15);
			if(ausschuss_quote < 0 || !bAusschuss) ausschuss_quote = 0;

			IFertigungsauftragPositionLight fap = this[node_index];
			if(fap == null || hKalkulierteKnoten.ContainsValue(fap.ID)) return;

			TechnologiePosition tPos = fap.TechPosition;
			if(tPos == null) return;

			WertEinheit aBearbeitsMenge = tPos.Arbeitsgang.Bearbeitungsmenge;
			decimal ausschuss_quote2 = 0M;
			// Without scrap, or at the last node, the percentage stays 0 and fixed scrap is left
			// out below.
			if(bAusschuss && node_index != Leaf)
				ausschuss_quote2 = Math.Max(Math.Min(new decimal(999999) / new decimal(10000), tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussQuote), 0.0M);
			WertEinheit ausschuss_fix = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussFix;
			if(!bAusschuss || node_index == Leaf)
			{
				if(ausschuss_fix != null)
					ausschuss_fix = null;
			}

			WertEinheit produktionsMenge = technologie_durchläufe * aBearbeitsMenge;
			if(node_index == Leaf)
			{
				WertEinheit gutMenge2 = ((1 - ausschuss_quote2/100) * produktionsMenge);
                if(ausschuss_fix != null && ausschuss_fix.AktEinheit.Kategorie == gutMenge2.AktEinheit.Kategorie)
				{
					gutMenge2 -= ausschuss_fix;
				}
				
				
				if(gutMenge2.AktEinheit.Kategorie != fap.SollGesamtmenge.AktEinheit.Kategorie)
					VerweisManager.SendMessage(Sprachtools.Translate("Die Einheit der Ausbringmenge ({0}) des letzten Arbeitsganges und der Losgröße ({1}) stimmen nicht überein!", 
					                                                 gutMenge2.AktEinheit.ToString(), 
					                                                 fap.SollGesamtmenge.AktEinheit.ToString()), 
					                           null, 
					                           null, 
					                           null, 
					                           null, 
					                           MessageOutput.Forms);
				else if(gutMenge2 >= fap.SollGesamtmenge)
				{
					if(ausschuss_fix != null)
						ausschuss_fix.Wert = 0;
					ausschuss_quote2 = 0;
				}
			}

			WertEinheit gutMenge = (ausschuss_quote < 1)? produktionsMenge/(1 - ausschuss_quote) : new WertEinheit(0, produktionsMenge.AktEinheit);
            if(ausschuss_fix != null && ausschuss_fix.AktEinheit.Kategorie == fap.SollGesamtmenge.AktEinheit.Kategorie)
				gutMenge += ausschuss_fix;
			if(ausschuss_quote2 > 0)
			{
				if(bAusschussNachProduktionsmenge)
				{
					gutMenge /= (1 - ausschuss_quote2/100);
				}
				else
				{
					gutMenge += gutMenge*ausschuss_quote2/100;
				}
			}

			decimal agDurchläufe2 = tPos.MengeVar;
			agDurchläufe2 *= Math.Ceiling(WertEinheit.Dividieren(gutMenge, aBearbeitsMenge, false, false));
			gutMenge = aBearbeitsMenge * Math.Ceiling(WertEinheit.Dividieren(gutMenge, aBearbeitsMenge, false, false));

			// Hashtable.Add throws on a duplicate key, so each position may be computed only once
			// per table. The table of calculated nodes guards this for the matrix nodes.
			mengen.Add(fap.ID, new WertEinheit(Math.Round(gutMenge.Wert, 16), gutMenge.AktEinheit));
			// Run counts are stored as a WertEinheit in a fixed unit. Unlike the saving variant,
			// MengeFix is not added to them.
			mengenAG.Add(fap.ID, new WertEinheit(agDurchläufe2, EinheitenTabelle.GetEinheitByID(32)));

			this.BerechneMaterialMengenOhneSpeichern(fap, mengen, mengenAG);

			// The quote for predecessors is computed as in the saving variant.
			ausschuss_quote = (gutMenge.Wert > 0)? (1 - WertEinheit.Dividieren(produktionsMenge, gutMenge, false, false)) : 0;

			hKalkulierteKnoten.Add(fap.ID, fap.ID);

			int[] nodesToUpdate = this.prevNodes(node_index);
			for(int i = 0; i < nodesToUpdate.Length; ++i)
			{
				fap = this[nodesToUpdate[i]];
				this.BerechneMengenRückwärtsOhneSpeichern(nodesToUpdate[i], technologie_durchläufe, ausschuss_quote, bAusschuss, bAusschussNachProduktionsmenge, mengen, mengenAG, hKalkulierteKnoten);
			}
		}

		/// <summary>
		/// Berechnet vorwärts die Sollmengen für die Positionen des Fertigungsauftrags.
		/// </summary>
		/// <param name="save">True, um die Daten in die Datenbank zu schreiben, ansonsten False.</param>
		/// <param name="bAusschussNachProduktionsmenge">Beeinflusst die Berechnung, ob der Ausschuss nachträglich auf die Produktionsmenge draufgerechnet wird oder ob man die Gutmenge mit der Produktionssmenge noch durch die (100% - Ausschussquote) teilen muss.</param>
		/// <returns>Wenn die Sollmengen berechnet wurden, dann True, andernfalls False.</returns>
		public bool BerechneSollMengenVorwärts(bool save, bool bAusschussNachProduktionsmenge)
		{
			// An empty matrix returns false without touching the main position.
			if(!(this.NodeCount > 0))
				return false;

			FertigungsauftragPosition fap = (FertigungsauftragPosition) this[0];
			if(fap.TechPosition == null || fap.TechPosition.Technologie == null) return false;
			Technologie t = fap.TechPosition.Technologie;
			

			WertEinheit technologieLosgroesse = auftrag.MengeGesamt;
			if(t.Losgröße == null || technologieLosgroesse == null)
				throw new ApplicationException(Sprachtools.Translate("Eine Werteinheit ist nicht initialisiert!"));
			if(t.Losgröße.AktEinheit.Kategorie != technologieLosgroesse.AktEinheit.Kategorie)
				throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));

			FertigungsauftragPosition letzteFapPosition = auftrag.LetztePosition;
			if(letzteFapPosition == null)
				throw new ApplicationException(Sprachtools.Translate("Es wurde kein letzter Arbeitsgang gefunden!"));

			// The technology runs come from the order's last position, while the first node
			// supplies the technology for the checks.
			WertEinheit arbeitsgangEinheitAufbringmenge = letzteFapPosition.TechPosition.Arbeitsgang.Bearbeitungsmenge;
			if(arbeitsgangEinheitAufbringmenge == null)
				throw new ApplicationException(Sprachtools.Translate("Die Ausbringmenge des letzten Arbeitsganges ist ungültig!"));

			decimal technologie_durchläufe = Math.Ceiling(WertEinheit.Dividieren(technologieLosgroesse, arbeitsgangEinheitAufbringmenge, false, false));

			// Run counts start at decimal.MaxValue, so the first computed count is always smaller
			// and gets stored; BerechneMengenVorwärts only ever lowers them.
			for(int i = 0; i < this.NodeCount; ++i)
			{
				FertigungsauftragPosition node = (FertigungsauftragPosition) this[i];
				if(node != null)
				{
					node.SollAgDurchläufe = decimal.MaxValue;
				}
			}

            // Every root gets the full order quantity and starts its own forward walk. A node
            // reachable on several paths is visited again for each of them.
            int[] roots = this.Roots;
			for(int i = 0; i < roots.Length; ++i)
			{
				FertigungsauftragPosition node = (FertigungsauftragPosition) this[roots[i]];
				node.SollGesamtmenge = technologieLosgroesse;
				node.SetModified();
				BerechneMengenVorwärts(roots[i], technologie_durchläufe, 0, bAusschussNachProduktionsmenge);
			}

			// The main position's own production is set to its total, and save writes only the
			// main position.
			auftrag.HauptPosition.SollMengeEF = auftrag.HauptPosition.SollGesamtmenge;
			auftrag.HauptPosition.SetModified();
			if(save)
			{
				auftrag.HauptPosition.Save(auftrag.ID, true);
			}
			return true;
		}

		/// <summary>
		/// Berechnet Sollmengen vorwärts.
		/// </summary>
		/// <param name="bAusschussNachProduktionsmenge">Beeinflusst die Berechnung, ob der Ausschuss nachträglich auf die Produktionsmenge draufgerechnet wird oder ob man die Gutmenge mit der Produktionssmenge noch durch die (100% - Ausschussquote) teilen muss.</param>
		protected void BerechneMengenVorwärts(int node_index, decimal technologie_durchläufe, decimal ausschuss_quote, bool bAusschussNachProduktionsmenge)
		{
			// Forward counterpart of BerechneMengenRückwärts. The incoming quote lowers what this
			// node can make, its own scrap lowers it further, and the result goes to every
			// successor. There is no table of calculated nodes, so a later visit only takes effect
			// when its run count is smaller.
			FertigungsauftragPosition fap = (FertigungsauftragPosition) this[node_index];
			if(fap == null) return;

			TechnologiePosition tPos = fap.TechPosition;
			if(tPos == null) return;

			fap.SetModified();

			// Quantity per technology run: MengeVar times the processing quantity, or MengeFix
			// times it when MengeVar is 0.
			WertEinheit ag_menge;
			if(tPos.MengeVar != 0)
				ag_menge = tPos.MengeVar * tPos.Arbeitsgang.Bearbeitungsmenge;
			else
				ag_menge = tPos.MengeFix * tPos.Arbeitsgang.Bearbeitungsmenge;

			decimal ausschuss_quote2 = Math.Max(Math.Min(new decimal(999999) / new decimal(10000), tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussQuote), 0.0M);
			WertEinheit ausschuss_fix = tPos.Arbeitsgang.Eigenleistung.AusschussObjekt.AusschussFix;
			decimal agDurchläufe2;

			// Runs at this node: 3 technology runs with MengeVar 1 and MengeFix 0 give 3. When
			// MengeVar is 0, only MengeFix counts.
			if(tPos.MengeVar != 0)
				agDurchläufe2 = ( technologie_durchläufe / tPos.MengeVar + tPos.MengeFix );
			else
				agDurchläufe2 = ( tPos.MengeFix );

			// With 3 runs of 50 the output before scrap is 150. A predecessor quote of 0.2 leaves
			// 120, and 120 / 50 rounded up gives 3 runs.
			WertEinheit gutMenge = agDurchläufe2 * ag_menge;
			WertEinheit sollMenge = (ausschuss_quote < 1)? gutMenge * (1 - ausschuss_quote): gutMenge;
			decimal rundDurchläufe = Math.Ceiling(WertEinheit.Dividieren(sollMenge, ag_menge, false, false));


			// Everything in this block, including the material children, is updated only when the
			// rounded count is smaller than the stored one.
			if(rundDurchläufe < fap.SollAgDurchläufe)
			{
				fap.SollAgDurchläufe = rundDurchläufe;
                
				// Own scrap reduces the total: 120 at 10 % with a fixed 2 gives 106, clamped at 0.
				WertEinheit sollMenge2 = ((ausschuss_quote2/100) < 1)? sollMenge * (1 - ausschuss_quote2/100): sollMenge;
				if(ausschuss_fix != null && ausschuss_fix.AktEinheit.Kategorie == sollMenge2.AktEinheit.Kategorie)
					sollMenge2 -= ausschuss_fix;
				
				
				if(sollMenge2.Wert < 0) sollMenge2.Wert = 0;
				fap.SollGesamtmenge = sollMenge2;

				this.BerechneMaterialMengen(fap);
			}

            
			// The quote passed on is the share lost against the output before scrap: 106 of 150
			// gives about 0.293. When the count was not lowered, the total stored by an earlier
			// visit is used.
			ausschuss_quote = (fap.SollGesamtmenge.Wert > 0)? (1 - WertEinheit.Dividieren(fap.SollGesamtmenge, gutMenge, false, false)) : 0;
			// Steps with MengeVar 0 keep the unreduced output as their total, set only after the
			// quote was taken.
			if(tPos.MengeVar == 0)
				fap.SollGesamtmenge = gutMenge;

			int[] nodesToUpdate = this.nextNodes(node_index);
			for(int i = 0; i < nodesToUpdate.Length; ++i)
			{
				fap = (FertigungsauftragPosition) this[nodesToUpdate[i]];
				this.BerechneMengenVorwärts(nodesToUpdate[i], technologie_durchläufe, ausschuss_quote, bAusschussNachProduktionsmenge);
			}
		}

		/// <summary>
		/// Berechnet die BenötigteMenge von allen Positionen anhand der MaterialMengen oder Baugruppenmengen.
		/// </summary>
		private void BerechneMaterialMengenOhneSpeichern(IFertigungsauftragPositionLight fap, Hashtable mengen, Hashtable mengenAG)
		{
			// Fills mengen and mengenAG for the children of an in-house step; bought-in steps add
			// no child entries. The parent's entries must already be in both tables, since the
			// base quantity is read from one of them.
			if(!fap.TechPosition.CanEigenleistung) return;
            
			foreach(IFertigungsauftragPositionLight fapUnter in fap.UnterPositionen)
			{
				// Materialkomponetenliste durchgehen
				if(fapUnter.Typ == FapTyp.Material)
				{
					foreach(MaterialPosition matPos in fap.TechPosition.MaterialCollection)
					{
						if(fapUnter.KomponentenID == matPos.VariantenID)
						{
							//BUG: Bei Materialzuordnungspositionenen, die an mehreren Baugruppen hängen, werden
							//	falschen TechPositionen zugeordnet!
							if(matPos.VariantenID == 1 && matPos.MatZuOrdnungID != fapUnter.TechPosMatZuordnungID) continue;

							// The factor starts at 0 in the unit of the variable quantity. Only
							// variants above 1 with a known PPS unit (lookup not -1) get
							// MaterialFaktor in that unit.
							WertEinheit faktor = new WertEinheit(0, matPos.GetMengeVar().AktEinheit);
							if(matPos.VariantenID > 1)
							{
								int einheitID = KalkulationMatrix.GetPPSEinheitID(matPos.VariantenID);
								if(einheitID != -1)
								{
									faktor = new WertEinheit(matPos.MaterialFaktor, EinheitenTabelle.GetEinheitByID(einheitID));
								}
							}

							// The base is the parent's quantity when the material refers to output
							// size, and the parent's run count otherwise. So a per-output material
							// uses 150 where a per-run material uses 3.
							WertEinheit sollMenge = KalkulationMatrix.BerechneMaterialMenge((matPos.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)? ((WertEinheit)mengen[fap.ID]).Wert : ((WertEinheit)mengenAG[fap.ID]).Wert, matPos.GetMengeVar(), matPos.MengeFix, faktor);

							if(sollMenge.Wert < 0) sollMenge.Wert = 0;
                                                        
							// The same child quantity goes into both tables, so a child matched
							// twice throws on Add.
							mengen.Add(fapUnter.ID, sollMenge);
							mengenAG.Add(fapUnter.ID, sollMenge);
						}
					}
				}
				// Baugruppenkomponentenliste durchgehen
				else if(fapUnter.Typ == FapTyp.Technologie)
				{
					foreach(BaugruppenPosition bgp in fap.TechPosition.BaugruppenCollection)
					{
						// Only sub-assemblies made in-house get an entry.
						if(bgp.CanEigenleistung && fapUnter.KomponentenID == bgp.TechnologieID)
						{
							WertEinheit sollMenge = KalkulationMatrix.BerechneMaterialMenge((bgp.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)? ((WertEinheit)mengen[fap.ID]).Wert : ((WertEinheit)mengenAG[fap.ID]).Wert, bgp.GetMengeVar(), bgp.MengeFix, null);
							if(sollMenge.Wert < 0) sollMenge.Wert = 0;

							mengen.Add(fapUnter.ID, sollMenge);
							mengenAG.Add(fapUnter.ID, sollMenge);
						}
					}
				}
			}
		}

		/// <summary>
		/// Saving counterpart of BerechneMaterialMengenOhneSpeichern. It sets the split, times and
		/// child quantities directly on the positions and marks the children modified.
		/// </summary>
		private void BerechneMaterialMengen(FertigungsauftragPosition fap)
		{
			TechnologiePosition tPos = fap.TechPosition;

			//Ist-Werte von rechnerisch verwendeten Einheiten anpassen
			fap.IstMenge.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.Nacharbeit.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.IstMehrmenge.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.SollMengeEF.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.SollMengeFF.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.SollMengeLager.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.IstAusschuss.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.Entnahme.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);
			fap.Eingelagert.ConvertToNoException(fap.SollGesamtmenge.AktEinheit);

			if(tPos.CanEigenleistung)
			{
				fap.SollMengeEF = fap.SollGesamtmenge;
				fap.SollMengeFF = new WertEinheit(0.0M, fap.SollGesamtmenge.AktEinheit);

				// Worker time is set from TWP only when FAPHatArbeitskraft returns true, and
				// machine time from TMP only when FAPHatMachinen does. Otherwise the time is 0 in
				// that time's own unit.
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP != null)
					fap.SollzeitTWP = fap.FAPHatArbeitskraft() ?
						tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP * fap.SollAgDurchläufe : 
						new WertEinheit(0, tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP.AktEinheit);
				
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP != null)
					fap.SollzeitTMP = fap.FAPHatMachinen() ? 
						tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP * fap.SollAgDurchläufe : 
						new WertEinheit(0, tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP.AktEinheit);
				// Setup time is copied unchanged, independent of the run count.
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS != null)
					fap.SollzeitTS = tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS;
			}
			else
			{
				fap.SollMengeFF = fap.SollGesamtmenge;
				fap.SollMengeEF = new WertEinheit(0.0M, fap.SollGesamtmenge.AktEinheit);
			}

			//Sollmengen bzw. Mengengrundlagen von Untertechnologien (und
			//Baugruppen) an der Position des Fertigungsauftrags richtig setzen.
			foreach(FertigungsauftragPosition fapUnter in fap.UnterPositionen)
			{
				// Materialkomponetenliste durchgehen
				if(fapUnter.Typ == FapTyp.Material)
				{
					foreach(MaterialPosition matPos in fap.TechPosition.MaterialCollection)
					{
						if(fapUnter.KomponentenID == matPos.VariantenID)
						{
							//BUG: Bei Materialzuordnungspositionenen, die an mehreren Baugruppen hängen, werden
							//	falschen TechPositionen zugeordnet!
							if(matPos.VariantenID == 1 && matPos.MatZuOrdnungID != fapUnter.TechPosMatZuordnungID) continue;

							WertEinheit faktor = new WertEinheit(0, matPos.GetMengeVar().AktEinheit);
							if(matPos.VariantenID > 1)
							{
								int einheitID = KalkulationMatrix.GetPPSEinheitID(matPos.VariantenID);
								if(einheitID != -1)
								{
									faktor = new WertEinheit(matPos.MaterialFaktor, EinheitenTabelle.GetEinheitByID(einheitID));
								}
							}
                            
							// Same choice of base as in the table variant: the total when the
							// material refers to output size, otherwise the run count.
							decimal gewählteMenge = (matPos.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)?
								fap.SollGesamtmenge.Wert :
								fap.SollAgDurchläufe;
                             
						    fapUnter.SollGesamtmenge = KalkulationMatrix.BerechneMaterialMenge(gewählteMenge, matPos.GetMengeVar(), matPos.MengeFix, faktor);
							
							if(fapUnter.SollGesamtmenge.Wert < 0) fapUnter.SollGesamtmenge.Wert = 0;
							// Material needs are taken fully from stock.
							fapUnter.SollMengeLager = fapUnter.SollGesamtmenge;

							//Ist-Werte von rechnerisch verwendeten Einheiten anpassen
							fapUnter.IstMenge.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Nacharbeit.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstMehrmenge.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeEF.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeFF.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeLager.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstAusschuss.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Entnahme.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Eingelagert.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);

							fapUnter.SetModified();
						}
					}
				}
				// Baugruppenkomponentenliste durchgehen
				else if(fapUnter.Typ == FapTyp.Technologie)
				{
					foreach(BaugruppenPosition bgp in fap.TechPosition.BaugruppenCollection)
					{
						if(fapUnter.KomponentenID == bgp.TechnologieID)
						{
							decimal gewählteMenge = (bgp.MaterialBaugruppenBezug == MatBgBezug.BezugAufAusbringgröße)? 
								fap.SollGesamtmenge.Wert :
								fap.SollAgDurchläufe;

							fapUnter.SollGesamtmenge = KalkulationMatrix.BerechneMaterialMenge(gewählteMenge, bgp.GetMengeVar(), bgp.MengeFix, null);
							if(fapUnter.SollGesamtmenge.Wert < 0) fapUnter.SollGesamtmenge.Wert = 0;
							// In-house sub-assemblies are made in full and take nothing from
							// stock.
							if(bgp.CanEigenleistung)
							{
								fapUnter.SollMengeEF = fapUnter.SollGesamtmenge;
								fapUnter.SollMengeLager = new WertEinheit(0.0M, fapUnter.SollGesamtmenge.AktEinheit);
							}
							else if(bgp.CanEinkauf)
							{
								fapUnter.SollMengeLager = fapUnter.SollGesamtmenge;

								// Bought-in sub-assemblies draw on available stock first and leave
								// the rest to own production. A need of 30 with 12 available gives
								// 12 from stock and 18 made; negative stock counts as 0, so all 30
								// are made.
								if(fapUnter.WaWiArtikel.VerfügbarerLagerbestand < fapUnter.SollGesamtmenge)
								{
									decimal lagerMenge = Math.Max(fapUnter.WaWiArtikel.VerfügbarerLagerbestand.Wert, 0.0M);
									decimal eigenFertigungMenge = Math.Max(fapUnter.SollGesamtmenge.Wert - lagerMenge, 0.0M);
									fapUnter.SollMengeLager = new WertEinheit(lagerMenge, fapUnter.SollGesamtmenge.AktEinheit);
									fapUnter.SollMengeEF = new WertEinheit(eigenFertigungMenge, fapUnter.SollGesamtmenge.AktEinheit);
								}
								else
								{
									fapUnter.SollMengeLager = fapUnter.SollGesamtmenge;
									fapUnter.SollMengeEF = new WertEinheit(0.0M, fapUnter.SollGesamtmenge.AktEinheit);
								}
							}

							//Ist-Werte von rechnerisch verwendeten Einheiten anpassen
							fapUnter.IstMenge.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Nacharbeit.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstMehrmenge.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeEF.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeFF.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.SollMengeLager.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.IstAusschuss.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Entnahme.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);
							fapUnter.Eingelagert.ConvertToNoException(fapUnter.SollGesamtmenge.AktEinheit);

							fapUnter.SetModified();
						}
					}
				}
			}
		}
        
        #region Durchlaufzeit Berechnung

		/// <summary>
		/// Berechnet die Durchlaufzeit in Minuten.
		/// </summary>
		/// <returns>Die Gesamtdurchlaufzeit.</returns>
		public uint BerechneDurchlaufzeit()
		{
			// An empty matrix has lead time 0. Otherwise the result is the longest path from any
			// root, each root starting at 0.
			if(!(this.NodeCount > 0))
				return 0;

			uint maximaleDurchlaufzeit = 0;
			int[] roots = this.Roots;
			for(int i = 0; i < roots.Length; ++i)
			{
				uint durchlaufzeit = this.BerechneDurchlaufzeit(roots[i], 0, 0);
				if(durchlaufzeit > maximaleDurchlaufzeit)
					maximaleDurchlaufzeit = durchlaufzeit;
			}
			return maximaleDurchlaufzeit;
		}

		/// <summary>
		/// Berechnet die Durchlaufzeit in Minuten rekursiv.
		/// </summary>
		/// <param name="node_index">Der Index des Knotens.</param>
		/// <param name="start">Die Startzeit in Minuten relativ zum Beginn des Auftrags.</param>
		/// <param name="prev_durchlaufzeit">Die Zeitintervall des vorgänger Ganges in Minuten.</param>
		/// <returns>Die Durchlaufzeit in Minuten, ab Start des Vorgängers.</returns>
		protected uint BerechneDurchlaufzeit(int node_index, uint start, uint prev_durchlaufzeit)
		{
			// Returns this node's span, or each successor's span plus its offset if that is
			// longer. The cast needs FertigungsauftragPosition entries.
			FertigungsauftragPosition fapNode = (FertigungsauftragPosition) this[node_index];
			TechnologiePosition tPos = fapNode.TechPosition;

			uint durchlaufzeit = 0;

			uint ruestZeitIst = 0;
			uint ruestZeitSoll = 0;
			uint lagerZeitIst = 0;
			uint tqZeitIst = 0;
			uint ttZeitIst = 0;
			uint tsZeitIst = 0;

			// Times are converted to one unit and cut to whole numbers by the uint casts; a value
			// outside the uint range throws OverflowException.
			if(!fapNode.TechPosition.CanFremdleistung)
			{
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP != null)
					ruestZeitSoll = fapNode.FAPHatArbeitskraft() ? 
						(uint)tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert : 0;
				
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP != null)
					ruestZeitIst = fapNode.FAPHatMachinen() ? 
						(uint)tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert : 0;
				
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TQ != null)
					tqZeitIst = (uint)tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TQ.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;
				
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TT != null)
					ttZeitIst = (uint)tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TT.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;
				
				if(tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS != null)
					tsZeitIst = (uint)tPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;

				// For each run, the larger of worker time and machine time counts.
				lagerZeitIst = (ruestZeitIst > ruestZeitSoll)? ruestZeitIst : ruestZeitSoll;
				// Span = setup + runs × per-run time + TQ + TT, for example 30 + 4 × 8 + 10 + 20 =
				// 92.
				durchlaufzeit = tsZeitIst + ((uint)fapNode.SollAgDurchläufe)*lagerZeitIst + tqZeitIst + ttZeitIst;
			}
			else // Fremd-Technologie!
			{
				// A step that can be bought in gets a span of 0 from its own data.
				WertEinheit wertEH = new WertEinheit(0, EinheitenTabelle.GetEinheitByID(11));
				durchlaufzeit = (uint)wertEH.Wert;
			}

			// A node never ends within its predecessor's remaining interval. If its span doesn't
			// exceed that interval, one run is added to it: remaining 40 with 8 per run gives 48.
			if(durchlaufzeit <= prev_durchlaufzeit)
				durchlaufzeit = prev_durchlaufzeit + lagerZeitIst;

			// For an in-house sub-assembly position, the matching sub-order, if one is found, gets
			// today as its wish start and end, as a side effect of the calculation.
			if(fapNode.Typ == FapTyp.Technologie && fapNode.TechPosition != null)
			{
				foreach(BaugruppenPosition bgp in fapNode.TechPosition.BaugruppenCollection)
				{
					if(fapNode.WaWiArtikel != null && 
						bgp.VariantenID == fapNode.WaWiArtikel.VariantenID && 
						bgp.CanEigenleistung)
					{
						Fertigungsauftrag unterAuftrag = fapNode.Auftrag.GetUnterAuftrag(fapNode);
						if(unterAuftrag != null)
						{
							unterAuftrag.WunschEnde = new ZephirDate(DateTime.Today);
							unterAuftrag.WunschStart = new ZephirDate(DateTime.Today);
						}
					}
				}
			}

			uint currentDurchlaufZeit = durchlaufzeit;

			int[] nodesToUpdate = this.nextNodes(node_index);
			for(int i = 0; i < nodesToUpdate.Length; ++i)
			{
				uint offset = 0;
				FertigungsauftragPosition fapUpdateNode = (FertigungsauftragPosition) this[nodesToUpdate[i]];
				// The edge weight minus 1 is the percentage of this node that must be done before
				// the successor starts; 101 gives 100.
				decimal the_way = this[node_index, nodesToUpdate[i]] - 1;

				// After a step that can be bought in, the successor waits for that step's whole
				// span.
				if(fapNode.TechPosition.CanFremdleistung)
				{
					offset = durchlaufzeit;
				}
				else
				{
					// The offset counts only the finished runs. Weight 51 means 50 %, so with 4
					// runs, 2 count: 30 + 2 × 8 + 10 + 20 = 76. Fewer than one finished run counts
					// as one.
					decimal tqDurchlaufIst = Math.Floor(fapNode.SollAgDurchläufe*the_way/100.0M);
					if(tqDurchlaufIst > 0)
					{
						offset = tsZeitIst + ((uint)tqDurchlaufIst) * lagerZeitIst + tqZeitIst + ttZeitIst;
					}
					else 
					{
						offset = tsZeitIst + lagerZeitIst + tqZeitIst + ttZeitIst;
					}
				}
              
				// start is only handed on to successors; the returned value is measured from this
				// node's own start.
				uint fapUpdateNodeStart = start + offset;

				// The remaining interval is taken as 0 if offset is larger than durchlaufzeit.
				uint childDurchlaufzeit = this.BerechneDurchlaufzeit(nodesToUpdate[i], fapUpdateNodeStart, (durchlaufzeit > offset) ? durchlaufzeit - offset : 0);
				// The result is the maximum of this node's span and each successor's span plus its
				// offset.
				if(childDurchlaufzeit + offset > currentDurchlaufZeit)
					currentDurchlaufZeit = childDurchlaufzeit + offset;
			}

			return currentDurchlaufZeit;
		}

		#endregion

		#endregion

		/// <summary>
		/// In-memory position used on the technology-list path. It holds only values and children,
		/// with no save or modified state.
		/// </summary>
		internal class MatrixFAP : IFertigungsauftragPositionLight
		{
			private string bezeichnung;
			private List<IFertigungsauftragPositionLight> unterPositionen = new List<IFertigungsauftragPositionLight>();
			private WertEinheit istMenge;
			private WertEinheit sollMenge;
			private WertEinheit ausschuss;
			private WertEinheit nacharbeit;
			private WertEinheit mehrarbeit;
			private WertEinheit istZeit;
			private WertEinheit sollZeit;
			private WertEinheit istZeitMaschine;
			private WertEinheit sollZeitMaschine;
			private WertEinheit rüstzeitIst;
			private WertEinheit rüstzeitSoll;
			private WertEinheit mengeFF;
			private TechnologiePosition techPosition;
			private FapTyp typ;
			private string positionsNummer;
			private int komponentenID;
			private int techPosMatZuordnungID;
			private int id;

			public string Bezeichnung
			{
				get
				{
					return bezeichnung;
				}

				set
				{
					bezeichnung = value;
				}
			}

			public List<IFertigungsauftragPositionLight> UnterPositionen
			{
				get
				{
					return unterPositionen;
				}
				set
				{
					unterPositionen = value;
				}
			}

			public WertEinheit IstMenge
			{
				get
				{
					return istMenge;
				}
				set
				{
					istMenge = value;
				}
			}

			public WertEinheit SollGesamtmenge
			{
				get
				{
					return sollMenge;
				}
				set
				{
					sollMenge = value;
				}
			}

			public WertEinheit IstAusschuss
			{
				get
				{
					return ausschuss;
				}
				set
				{
					ausschuss = value;
				}
			}

			public WertEinheit Nacharbeit
			{
				get
				{
					return nacharbeit;
				}
				set
				{
					nacharbeit = value;
				}
			}

			public WertEinheit IstMehrmenge
			{
				get
				{
					return mehrarbeit;
				}
				set
				{
					mehrarbeit = value;
				}
			}

			public WertEinheit IstzeitTWP
			{
				get
				{
					return istZeit;
				}
				set
				{
					istZeit = value;
				}
			}

			public WertEinheit SollzeitTWP
			{
				get
				{
					return sollZeit;
				}
				set
				{
					sollZeit = value;
				}
			}

			public WertEinheit IstzeitTMP
			{
				get
				{
					return istZeitMaschine;
				}
				set
				{
					istZeitMaschine = value;
				}
			}

			public WertEinheit SollzeitTMP
			{
				get
				{
					return sollZeitMaschine;
				}
				set
				{
					sollZeitMaschine = value;
				}
			}

			public WertEinheit IstzeitTS
			{
				get
				{
					return rüstzeitIst;
				}
				set
				{
					rüstzeitIst = value;
				}
			}

			public WertEinheit SollzeitTS
			{
				get
				{
					return rüstzeitSoll;
				}
				set
				{
					rüstzeitSoll = value;
				}
			}

			public WertEinheit SollMengeFF
			{
				get
				{
					return mengeFF;
				}
				set
				{
					mengeFF = value;
				}
			}

			public TechnologiePosition TechPosition
			{
				get
				{
					return techPosition;
				}
				set
				{
					techPosition = value;
				}
			}

			public FapTyp Typ
			{
				get
				{
					return typ;
				}
				set
				{
					typ = value;
				}
			}

			public string PositionsNummer
			{
				get
				{
					return positionsNummer;
				}
				set
				{
					positionsNummer = value;
				}
			}

			public int TechPosID
			{
				get
				{
					// Read from the technology position, which every constructor sets.
					return this.techPosition.ID;
				}
				// Assignments are ignored; the ID always follows the technology position.
				set {}
			}

			public int KomponentenID
			{
				get
				{
					return komponentenID;
				}
				set
				{
					komponentenID = value;
				}
			}

			public int TechPosMatZuordnungID
			{
				get
				{
					return techPosMatZuordnungID;
				}
				set
				{
					techPosMatZuordnungID = value;
				}
			}

			public int ID
			{
				get
				{
					return id;
				}
				set
				{
					id = value;
				}
			}

			/// <summary>
			/// Node for an operation step, using the unit of its processing quantity.
			/// </summary>
			public MatrixFAP(TechnologiePosition tp)
			{
				this.typ = FapTyp.Arbeitsgang;
				this.techPosition = tp;
				this.bezeichnung = tp.Arbeitsgang.Bezeichnung;
				this.komponentenID = tp.KomponentID;
				this.FillWithEmptyData(tp.Arbeitsgang.Bearbeitungsmenge.AktEinheit);
			}

			/// <summary>
			/// Resource child of an in-house step; its type comes from the resource.
			/// </summary>
			public MatrixFAP(EigenleistungRessourcen elr, TechnologiePosition tp)
			{
				this.typ = elr.Ressource.FapTyp;
				this.techPosition = tp;
				this.bezeichnung = elr.Ressource.Bezeichnung;
				this.komponentenID = elr.Ressource.ID;
				this.FillWithEmptyData(tp.Arbeitsgang.Bearbeitungsmenge.AktEinheit);
			}

			/// <summary>
			/// Material or sub-assembly node. Anything that isn't a MaterialPosition must be a
			/// BaugruppenPosition, or the as-cast yields null and reading TechnologieID throws.
			/// </summary>
			public MatrixFAP(MatZuordnungBase mbase, TechnologiePosition tp)
			{
				this.techPosition = tp;
				if(mbase is MaterialPosition)
				{
					MaterialPosition matPos = mbase as MaterialPosition;
					this.typ = FapTyp.Material;
					this.komponentenID = matPos.Artikel.ID;
					this.bezeichnung = matPos.PrintBezeichnung;
				}
				else
				{
					BaugruppenPosition bgPos = mbase as BaugruppenPosition;
					this.typ = FapTyp.Technologie;
					this.komponentenID = bgPos.TechnologieID;
					this.bezeichnung = mbase.Bezeichnung;
				}

				// The unit comes from the fixed quantity whenever one is set.
				this.FillWithEmptyData(mbase.MengeFix != null ? mbase.MengeFix.AktEinheit : EinheitenTabelle.GetEinheitByID(32) /*Werteinheit*/);
			}

			private void FillWithEmptyData(Einheit einheit)
			{
				// Two shared zero objects: all quantity fields point to one, and all time fields
				// to the other. WertEinheit is a reference type, so change these fields by
				// assigning new objects, not by writing Wert in place. SollMengeFF is not set here
				// and stays null until assigned.
				WertEinheit defaultEH = new WertEinheit(0.0M, einheit);
				WertEinheit defaultAusschussEH = new WertEinheit(0.0M, EinheitenTabelle.GetEinheitByID(12));

				this.IstMenge = defaultEH;
				this.SollGesamtmenge = defaultEH;
				this.Nacharbeit = defaultEH;
				this.IstMehrmenge = defaultEH;
				this.IstAusschuss = defaultEH;
				this.IstzeitTWP = defaultAusschussEH;
				this.SollzeitTWP = defaultAusschussEH;
				this.IstzeitTMP = defaultAusschussEH;
				this.SollzeitTMP = defaultAusschussEH;
				this.IstzeitTS = defaultAusschussEH;
				this.SollzeitTS = defaultAusschussEH;
			}
		}

	}
}
