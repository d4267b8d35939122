/*
 * Builds a precedence graph of the operations in a cost calculation and uses it to derive
 * operation counts and lead times. The constructor sizes the base matrix from a recursive count of
 * operations. It then numbers the operations in post-order, so each subassembly's operations come
 * before the operation that consumes them and predecessors get lower indices. Links are written
 * symmetrically, and their value encodes how far a predecessor must be finished. BerechneMengen or
 * BerechneMengen2 walk backwards from Leaf through prevNodes to fill each node's quantities and
 * cache their inputs in fields, while BerechneDurchlaufzeit and BerechneDurchlaufzeitNetto walk
 * forwards from Roots through nextNodes to add up seconds. The TRACE define keeps the Trace call
 * in nextNodes active.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pps_db = DatabaseLibrary;
using DatabaseLibrary;
using WindowsControlLibrary.Misc;
using PPS.Planung;
using PPS.Planung.Technologien;
using PPS.Planung.Technologien.Kalkulation;
using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using WindowsControlLibrary.SpecialControls.Einheiten;
using WindowsControlLibrary.Base;
using WindowsControlLibrary.Interfaces;
using WindowsControlLibrary.Globalization;


namespace PPS.PPSUtils
{
	/// <summary>
	/// An implementation of a directed graph by adjacency matrix ideas
	/// </summary>
    public  class KalkulationMatrix: AdjazenzMatrix<KalkNode, short>, IKalkulationMatrix
    {
        /// <summary>
        /// Link value for a Gleichzeitig condition. prevNodes and nextNodes only follow values
        /// above OFFSET, so such links are stored but never traversed, like the value 0 that other
        /// condition types leave.
        /// </summary>
        const short GLEICHZEITIG = 1; 
        /// <summary>
        /// Added to a percent-finished value so that 0 % stays distinct from no link: a 50 %
        /// condition is stored as 51, and a plain sequence link as 101, meaning 100 % done. It also
        /// serves as the step from index back to the last assigned slot.
        /// </summary>
        const short OFFSET = 1;
  
        /// <summary>
        /// Output quantity of the most recently created node. Because nodes are created in
        /// post-order, after construction it holds the value of the final top-level operation:
        /// MengeVar times its Bearbeitungsmenge plus MengeFix.
        /// </summary>
        WertEinheit letzte_ausbringmenge;

        /// <summary>
        /// True when construction left no output quantity or a zero one; BerechneMengen returns
        /// false in the same case.
        /// </summary>
        public bool LetzteAusbringmenge0
        {
            get
            {
                return (letzte_ausbringmenge == null || letzte_ausbringmenge.Wert == 0);
            }
        }

		/// <summary>
		/// The graph is created with number of KalkNodes equal to the number of technology positions (processing procedures).
		/// </summary>
		/// <param name="kalkulation"></param>
        public KalkulationMatrix(Kalkulation kalkulation)
            : base(GetKalkulationPosCount(kalkulation))
        {
			CreateMatrixFromKalkulation(kalkulation, kalkulation.AktuelleTechnologie);
        }

        public KalkulationMatrix(Kalkulation kalkulation, Technologie technologie)
            : base(GetKalkulationPosCount(kalkulation))
        {
			CreateMatrixFromKalkulation(kalkulation, technologie);
        }

        /// <summary>
        /// Returns the indices below node_index that are linked to it by a value above OFFSET, i.e.
        /// the operations that must be at least partly done first. Only lower indices are scanned,
        /// which relies on predecessors being numbered first.
        /// </summary>
        public int[] prevNodes(int node_index)
        {
            List<int> nodes = new List<int>();
            for (int i = 0; i < node_index; i++)
                if (this[node_index, i] > OFFSET)
                    nodes.Add(i);

            return nodes.ToArray();
        }

        /// <summary>
        /// Mirror of prevNodes: scans node_index and the indices above it for links above OFFSET,
        /// yielding the operations that wait on this one. Because the scan starts at node_index,
        /// the node itself is included only if its diagonal holds such a value.
        /// </summary>
        public int[] nextNodes(int node_index)
        {
            // Writes the whole matrix on every call, so the recursive lead-time walks emit it once
            // per visited node.
            Trace.WriteLine(this.ToString());

            List<int> nodes = new List<int>();
            for (int i = node_index; i < this.Rows; i++)
                if (this[i, node_index] > OFFSET)
                    nodes.Add(i);

            return nodes.ToArray();
        }

        /// <summary>
        /// Nodes without any predecessor, which are the start points of the forward lead-time
        /// walks. An unfilled slot also qualifies, because prevNodes looks only at matrix values.
        /// </summary>
        public int[] Roots
        {
            get
            {
                List<int> nodes = new List<int>();
                for (int i = 0; i < this.Rows; i++)
                {
                    if (prevNodes(i).Length == 0)
                        nodes.Add(i);
                }
                return nodes.ToArray();
            }
        }

        /// <summary>
        /// Last slot of the matrix. Post-order numbering puts the final top-level operation here
        /// when every counted slot was used; the quantity calculations start here and check the
        /// slot for null.
        /// </summary>
        public int Leaf
        {
            get
            {
                return (this.Rows - 1);
            }
        }

		/// <summary>
		/// prev_ag_index starts at int.MaxValue so the first top-level operation gets no sequence
		/// link. index is shared by reference across the whole recursion, so each created node
		/// takes the next free slot.
		/// </summary>
		protected void CreateMatrixFromKalkulation(Kalkulation kalkulation, Technologie technologie)
		{
            int index = 0;
            int prev_ag_index = int.MaxValue;
            foreach (KalkAGGrundlagen kalkAGGrundl in kalkulation.KalkulationsGrundlagen)
            {
                CreateMatrixFromKalkAGGrundlagen(kalkAGGrundl, technologie, null, ref index, ref prev_ag_index);
            }
		}

        /// <summary>
        /// Creates one node for kalkAGGrundl after first recursing into its material subassemblies,
        /// so their operations take lower indices. Each subassembly chain runs with its own
        /// prev_ag_index, and its last created node becomes a child linked with 101. The node is
        /// then linked either to the positions named in its conditions or, when it has none, to the
        /// previous operation of the same chain. Null input, a missing technology or an unknown
        /// position skip the node without using an index.
        /// </summary>
        protected void CreateMatrixFromKalkAGGrundlagen(KalkAGGrundlagen kalkAGGrundl, Technologie technologie, BaugruppenPosition oberBGPos, ref int index, ref int prev_ag_index)
        {
            if (kalkAGGrundl == null || technologie == null || technologie.Positioncollection == null) return;

            TechnologiePosition techPos = technologie.Positioncollection.PositionByID(kalkAGGrundl.TechnologiePositionID);
            if (techPos == null) return;
			System.Collections.ArrayList children_nodes = new System.Collections.ArrayList();

			foreach (KalkBgGrundlagen kalkBG in kalkAGGrundl.KalkBaugruppen)
			{
				BaugruppenPosition bgpos = GetBaugruppenPosition(techPos.BaugruppenCollection, kalkBG.TechPosMatZuOrdnungID);
				if (bgpos != null && kalkBG.Baugruppenbezugsart == BaugruppenBezugsArt.Material)
				{
					int bg_prev_ag_index = int.MaxValue;
					int last_index_before_bg = index;
					foreach (KalkAGGrundlagen ag in kalkBG.KalkArbeitsgänge)
						CreateMatrixFromKalkAGGrundlagen(ag, bgpos.Technologie, bgpos, ref index, ref bg_prev_ag_index);

					// A child is registered only when the subassembly created at least one node;
					// the child is the last of them. Example: entering at 3 and leaving with index
					// 6 registers node 5.
					if (last_index_before_bg < index)
						children_nodes.Add(index - OFFSET);
				}
			}

            // A node counts as external production exactly when its calculation entry carries a
            // KalkFremdleistung.
            KalkNode.ProduktionsTyp produktionstyp = (kalkAGGrundl.KalkFremdleistung == null ? KalkNode.ProduktionsTyp.Eigenfertigung : KalkNode.ProduktionsTyp.Fremdfertigung);

			// create this node
			this[index] = new KalkNode(techPos, kalkAGGrundl, oberBGPos, produktionstyp);
			// set the children with 101
			foreach (int child in children_nodes)
			{
				// Child links are written in both directions, as are all links here; direction
				// comes only from index order in prevNodes and nextNodes.
				this[child, index] = 101;
				this[index, child] = 101;
			}

			// connect all conditions for this technology position
			BedingungCollection bedingungCollection = techPos.BedingungCollection;
			if (bedingungCollection != null && bedingungCollection.Count > 0)
			{
                foreach (BedingungPosition condition in bedingungCollection)
                {
                    // Only nodes that already exist can be found. A condition naming a position
                    // that comes later, or not at all, returns -1 and is skipped; with duplicate
                    // positions the lowest index wins.
                    int bedPosIndex = this.GetTechPositionIndex(condition.PositionID);
                    if (bedPosIndex > -1)
                    {
                        // ProzentFertig stores OFFSET plus the percent, e.g. 30 % becomes 31. Any
                        // other condition type keeps 0 and so adds no link that the traversals
                        // follow.
                        short connChar = 0;
                        if (condition.BedingungsTyp == BedingungsTyp.ProzentFertig)
                            connChar = (short)(OFFSET + condition.BedingungswertProzent);
                        else if (condition.BedingungsTyp == BedingungsTyp.Gleichzeitig)
                            connChar = GLEICHZEITIG;

                        this[bedPosIndex, index] = connChar;
                        this[index, bedPosIndex] = connChar;
                    }
                }
			}
			else // setze bedingung nach dem letzten AG (Index = prev_ag_index)
			{
				// True for every operation after the first of a chain, since prev_ag_index stays
				// int.MaxValue until a node of this chain exists. The value 101 means the previous
				// operation must be 100 % finished.
				if (index > prev_ag_index)
				{
					this[prev_ag_index, index] = 101;
					this[index, prev_ag_index] = 101;
				}
			}

			// calc the out-mass of this node-agrechnung
			letzte_ausbringmenge = techPos.MengeVar * techPos.Arbeitsgang.Bearbeitungsmenge;
            // MengeFix is added to the raw value without unit conversion: MengeVar 2 times
            // Bearbeitungsmenge 50 plus MengeFix 5 gives 105.
            letzte_ausbringmenge.Wert += techPos.MengeFix;
			// Updating the ref parameters here lets the caller's next sibling link to this node
			// and take the following index.
			prev_ag_index = index;
			index++;
		}

		/// <summary>
		/// Linear search for the subassembly position with the given material assignment ID;
		/// returns the first match or null.
		/// </summary>
		protected BaugruppenPosition GetBaugruppenPosition(TechPosBaugruppenCollection coll, int TechPosMatZuordnungID)
		{
			foreach (BaugruppenPosition bgpos in coll)
				if (bgpos.MatZuOrdnungID == TechPosMatZuordnungID)
					return bgpos;
			return null;
		}

		/// <summary>
		/// Get the index for the TechPosition
		/// </summary>
		/// <param name="TechPosID"></param>
		/// <returns></returns>
		protected int GetTechPositionIndex(int TechPosID)
		{
			// Scans every slot, including slots not yet filled, which the null check skips.
			for (int i = 0; i < this.NodeCount; ++i)
			{
                KalkNode node = this[i];
                if (node != null && node.TechPos != null)
                    if (node.TechPos.ID == TechPosID)
					    return i;
			}
			return -1;
		}

        /// <summary>
        /// Linear search that returns the first node whose KalkID matches, or null.
        /// </summary>
        public KalkNode GetKalkNode(int KalkID)
        {
            for (int i = 0; i < this.NodeCount; ++i)
                if (this[i].KalkID == KalkID)
                    return this[i];
            return null;
        }

        /// <summary>
        /// Sizes the matrix before any node exists by summing the recursive count over all
        /// top-level entries.
        /// </summary>
        protected static int GetKalkulationPosCount(Kalkulation kalkulation)
        {
            int poscount = 0;
            foreach (KalkAGGrundlagen kalkAGGrundl in kalkulation.KalkulationsGrundlagen)
                poscount += GetKalkulationPosCountProAG(kalkAGGrundl);
            return poscount;
        }

        /// <summary>
        /// Counts an entry as one node plus the nodes of its subassembly operations, leaving out
        /// subassemblies taken from stock. Creation only descends into material subassemblies with
        /// a known position, so slots counted here but not created stay null, which is why later
        /// loops test nodes for null.
        /// </summary>
        protected static int GetKalkulationPosCountProAG(KalkAGGrundlagen kalkAGGrundl)
        {
            int poscount = 0;
            if (kalkAGGrundl != null)
            {
                poscount = 1;
                foreach (KalkBgGrundlagen kalkBG in kalkAGGrundl.KalkBaugruppen)
                {
                    if (kalkBG.Baugruppenbezugsart != BaugruppenBezugsArt.Lagerentnahme)
                        foreach (KalkAGGrundlagen ag in kalkBG.KalkArbeitsgänge)
                            poscount += GetKalkulationPosCountProAG(ag);
                }
            }
            return poscount;
        }

		/// <summary>
		/// Returns the duration of one operation in seconds, truncated to uint: Menge times the
		/// per-piece time, plus TA. The per-piece time is the machine time if given, otherwise the
		/// labour time, plus waiting and transport time. Example: Menge 10, TSMasch 30 s, Wartezeit
		/// 5 s, no transport and TA 60 s give 10 * 35 + 60 = 410.
		/// </summary>
		public static uint CalcAGDuration(decimal Menge, WertEinheit TA, WertEinheit TSMasch, WertEinheit TSLohn, WertEinheit Wartezeit, WertEinheit Transportzeit)
		{
            // TE: 0.0
			WertEinheit te = new WertEinheit(new decimal(0, 0, 0, false, 1), EinheitenTabelle.GetEinheitByID(11));

			// TS
            WertEinheit ts = te;
            // Machine and labour time are alternatives, not summed; labour time counts only when
            // no machine time is given.
            if (TSMasch != null)
                ts += TSMasch;
            else if (TSLohn != null)
                ts += TSLohn;
            if (Wartezeit != null)
                ts += Wartezeit;
            if (Transportzeit != null)
                ts += Transportzeit;                

			// TZ
            WertEinheit tz = Menge * ts;
            if (TA != null)
                tz += TA;

            // Unit 11 is the seconds unit of the result; every time conversion in this class
            // targets it.
            tz.ConvertTo(EinheitenTabelle.GetEinheitByID(11)); // convert to Sekunden
			return (uint)tz.Wert;
		}

        /// <summary>
        /// Maps a Zeitobjekt onto the parameters above: TS is passed as TA, TMP as machine time,
        /// TWP as labour time, TQ as waiting time and TT as transport time. A null object yields 0.
        /// </summary>
        public static uint CalcAGDuration(decimal Menge, Zeitobjekt zo)
        {
            if (zo == null) return 0;
            return CalcAGDuration(Menge, zo.TS, zo.TMP, zo.TWP, zo.TQ, zo.TT);
        }

        /// <summary>
        /// Variant of BerechneMengen that passes the target quantity itself backwards instead of a
        /// number of technology runs, leaving the per-node count to MengenVerrechner. It shares the
        /// cache fields with BerechneMengen, so a call to one can satisfy a later call to the other
        /// with the same inputs.
        /// </summary>
        public bool BerechneMengen2(Kalkulation kalkulation, WertEinheit sollmenge,
                                    bool bAusschussNachProduktionsmenge)
        {
            // Returns early when the calculation ID, the target quantity and the scrap flag equal
            // those of the last successful call; the quantity is compared with ==.
            if (kalkulation.ID == bereitsBerechnetKalkID &&
                sollmenge == bereitsBerechnetSollmenge &&
                bAusschussNachProduktionsmenge == bereitsBerechnetAusschuss) return true;

            // Each failure resets the cached ID to 0, so the next call recomputes instead of
            // returning early.
            if (this.NodeCount <= 0 || this[Leaf] == null)
            {
                bereitsBerechnetKalkID = 0;
                return false;
            }

            KalkNode leaf = this[Leaf];
            if (leaf.TechPos == null ||
                leaf.TechPos.Technologie == null ||
                sollmenge == null)
            {
                bereitsBerechnetKalkID = 0;
                return false;
            }

            if (kalkulation.Losgröße == null || sollmenge == null) throw new ApplicationException(Sprachtools.Translate("Eine Werteinheit ist nicht initialisiert!"));
            
            if (kalkulation.Losgröße.AktEinheit.Kategorie.ID != sollmenge.AktEinheit.Kategorie.ID)
                throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));
                

            // Counts are reset first, because node values would otherwise survive from an earlier
            // calculation.
            for (int i = 0; i < this.NodeCount; ++i)
            {
                KalkNode node = this[i];
                if (node != null) node.Arbeitsgänge = 0;
            }

            leaf.SollMenge = sollmenge;

            // Walking down from Leaf makes the first call recurse through every predecessor of
            // Leaf and mark it kalkuliert. Later iterations return at once for those nodes and
            // only compute nodes that Leaf does not reach, using the full target quantity.
            // Clearing kalkuliert after each node's turn leaves all flags false for the next run.
            for (int i = Leaf; i >= 0; --i)
            {
                BerechneMengenRückwärts2(kalkulation, i, sollmenge, 0, bAusschussNachProduktionsmenge);
                KalkNode node = this[i];
                if (node != null) node.kalkuliert = false;
            }

			bereitsBerechnetAusschuss = bAusschussNachProduktionsmenge;
            bereitsBerechnetKalkID = kalkulation.ID;
            bereitsBerechnetSollmenge = sollmenge;

            return true;
        }

        /// <summary>
        /// Inputs of the last successful quantity calculation, used by both BerechneMengen methods
        /// to skip repeated work.
        /// </summary>
        int bereitsBerechnetKalkID;
        WertEinheit bereitsBerechnetSollmenge;
        bool bereitsBerechnetAusschuss;

        /// <summary>
        /// Computes how often each operation must run to deliver Sollmenge. The number of
        /// technology runs is derived at Leaf from its Bearbeitungsmenge and passed backwards with
        /// a growing scrap share. Leaf's SollMenge is set first because BerechneMengenRückwärts
        /// compares its output against it. Returns false without throwing when the graph or the
        /// Leaf output is missing or zero.
        /// </summary>
        public bool BerechneMengen(Kalkulation kalkulation, WertEinheit Sollmenge,
            bool bAusschussNachProduktionsmenge)
        {
            if (kalkulation.ID == bereitsBerechnetKalkID && 
                Sollmenge == bereitsBerechnetSollmenge &&
                bAusschussNachProduktionsmenge == bereitsBerechnetAusschuss) return true;

			if (this.NodeCount <= 0 || this[Leaf] == null)
            {
                bereitsBerechnetKalkID = 0;
                return false;
            }

            KalkNode leaf = this[Leaf];  //LetzterAG
            if (leaf.TechPos == null ||
                leaf.TechPos.Technologie == null ||
                Sollmenge == null)
            {
                bereitsBerechnetKalkID = 0;
                return false;
            }

			Technologie tech = leaf.TechPos.Technologie;

			if (kalkulation.Losgröße == null || Sollmenge == null) throw new ApplicationException(Sprachtools.Translate("Eine Werteinheit ist nicht initialisiert!"));

			if (kalkulation.Losgröße.AktEinheit.Kategorie != Sollmenge.AktEinheit.Kategorie)
				throw new InvalidOperationException(Sprachtools.Translate("Die herzustellende Menge besitzt eine andere Einheit als die Losgröße der Technologie!"));

            if (letzte_ausbringmenge == null || letzte_ausbringmenge.Wert == 0)
            {
                bereitsBerechnetKalkID = 0;
                return false;
            }

            WertEinheit letzte_bearbm = leaf.TechPos.BearbeitungsMenge;

            decimal technologie_durchläufe;
            try
            {
                // Rounded up to whole runs: Sollmenge 250 with a Leaf Bearbeitungsmenge of 100
                // gives 3. A failed division is reported as mismatched unit categories, naming the
                // technology.
                technologie_durchläufe = Math.Ceiling(WertEinheit.Dividieren(Sollmenge, letzte_bearbm));
            }
            catch (ArithmeticException)
            {
                throw new ApplicationException(
                    Sprachtools.Translate("Technologie {0} - {1}: Die Einheiten der Ausbringmenge des letzten Arbeitsganges (Kategorie: {2}) und der Losgröße der Technologie (Kategorie: {3}) sind verschieden!\r\n",
                    tech.TechnologieNummer, tech.Bezeichnung, letzte_bearbm.AktEinheit.Kategorie.Bezeichnung, Sollmenge.AktEinheit.Kategorie.Bezeichnung));
            }

			for (int i = 0; i < this.NodeCount; ++i)
			{
				KalkNode node = this[i];
				if (node != null) node.Arbeitsgänge = 0;
			}

            leaf.SollMenge = Sollmenge;

            for (int i = Leaf; i >= 0; --i)
            {
                BerechneMengenRückwärts(kalkulation, i, technologie_durchläufe, 0, bAusschussNachProduktionsmenge);
                KalkNode node = this[i];
                if (node != null) node.kalkuliert = false;
            }

			bereitsBerechnetAusschuss = bAusschussNachProduktionsmenge;
            bereitsBerechnetKalkID = kalkulation.ID;
            bereitsBerechnetSollmenge = Sollmenge;
            return true;
        }

        /// <summary>
        /// Depth-first search from one entry through its subassembly operations for the entry of
        /// techPos; returns the first match in pre-order, or null.
        /// </summary>
        protected KalkAGGrundlagen GetKalkAGGrundlagen(KalkAGGrundlagen kalkAGGrundl, TechnologiePosition techPos)
        {
            KalkAGGrundlagen result = null;
            if (kalkAGGrundl.TechnologiePositionID == techPos.ID)
                return kalkAGGrundl;

            foreach (KalkBgGrundlagen bgGrundlagen in kalkAGGrundl.KalkBaugruppen)
                foreach (KalkAGGrundlagen child in bgGrundlagen.KalkArbeitsgänge)
                    if ( (result = GetKalkAGGrundlagen(child, techPos)) != null)
                        return result;
            return result;
        }

        /// <summary>
        /// Runs the search over all top-level entries. Each node calculation calls it, so every
        /// step scans the tree from the top.
        /// </summary>
        protected KalkAGGrundlagen GetKalkAGGrundlagen(Kalkulation kalkulation, TechnologiePosition techPos)
        {
            KalkAGGrundlagen result = null;
            foreach (KalkAGGrundlagen agGrundlagen in kalkulation.KalkulationsGrundlagen)
                if ( (result = GetKalkAGGrundlagen(agGrundlagen, techPos)) != null)
                    return result;
            return null;
        }

        /// <summary>
        /// Sets node.Arbeitsgänge from the quantity required of it, then recurses into its
        /// predecessors. MengenVerrechner works out the count and returns an updated scrap quote
        /// through the ref parameter, and that quote is handed on to every predecessor.
        /// </summary>
        protected void BerechneMengenRückwärts2(Kalkulation kalkulation, int node_index,
                                                WertEinheit Sollmenge,
                                                decimal ausschuss_quote,
                                                bool bAusschussNachProduktionsmenge)
        {
            // Rundungsfehler auf Datenbankebene ausgleichen (insb. mySQL)
            ausschuss_quote = FMath.TruncateLastDigits(ausschuss_quote, 16);

            WertEinheit folgemenge = null; // die Menge des aktuellen Arbeitsgangs

            // Negative quotes are clamped to 0 before use.
            if (ausschuss_quote < 0) ausschuss_quote = 0;
            KalkNode node = this[node_index];
            if (node == null || node.kalkuliert) return;

            TechnologiePosition techPos = node.TechPos;
            if (techPos == null) return;

            KalkAGGrundlagen kalkAGGrundl = GetKalkAGGrundlagen(kalkulation, techPos);
            if (kalkAGGrundl == null) return;

            decimal agquote = kalkAGGrundl.AusschussQuote;
            WertEinheit agausschuss = kalkAGGrundl.Ausschuss;

            // Wieviel Mengen muss der AG produzieren um die Sollmenge zu liefern?
            decimal arbeitsgänge = PPS.Planung.Technologien.MengenVerrechner.ArbeitsgangSollMehrMengeBerechnen(
               techPos.Technologie.Losgröße, Sollmenge, techPos.BearbeitungsMenge, techPos.BenötigteMenge, techPos.MengeFix, 
               agausschuss, agquote, true, techPos.Technologie.AusschussNachProduktionsmenge, ref ausschuss_quote, ref folgemenge);

            // The count is scaled per entry: 4 runs with MengeVar 1.5 and MengeFix 2 become 8. A
            // negative result is stored as 0.
            arbeitsgänge = arbeitsgänge * kalkAGGrundl.MengeVar;
            arbeitsgänge += kalkAGGrundl.MengeFix;

            if (arbeitsgänge < 0)
                node.Arbeitsgänge = 0;
            else
                node.Arbeitsgänge = arbeitsgänge;

            node.kalkuliert = true;

			foreach (int prev_index in this.prevNodes(node_index))
			{
				KalkNode prev_node = this[prev_index];	


				WertEinheit folgmenge = null;
				// Entering a different subassembly converts the quantity into a material quantity.
				// The base is the target quantity when the subassembly refers to output size,
				// otherwise this node's count; it is multiplied by MengeVar and MengeFix is added.
				// Within the same subassembly the target quantity passes on unchanged.
				if (prev_node.OberBGPos != null && node.OberBGPos != prev_node.OberBGPos)
				{
                    folgmenge = BerechneMaterialMenge(
                        prev_node.OberBGPos.MaterialBaugruppenBezug == Enumerations.MatBgBezug.BezugAufAusbringgröße ? Sollmenge.Wert : node.Arbeitsgänge, 
                        prev_node.OberBGPos.GetMengeVar(), prev_node.OberBGPos.MengeFix, null);
				}
                else 
                    folgmenge = Sollmenge;

				this.BerechneMengenRückwärts2(kalkulation, prev_index, folgmenge, ausschuss_quote, bAusschussNachProduktionsmenge);
			}      
			
        }
        

		/// <summary>
		/// Computes each operation's quantity and count from a number of technology runs and a
		/// scrap share that grows towards earlier operations. At each node, runs times
		/// Bearbeitungsmenge is inflated by the inherited share and by this operation's absolute
		/// and percentage scrap, then rounded up to whole batches. The gap between the rounded and
		/// the unrounded quantity becomes the share passed on.
		/// </summary>
		protected void BerechneMengenRückwärts(Kalkulation kalkulation, int node_index, 
			decimal technologie_durchläufe, decimal ausschuss_quote, bool bAusschussNachProduktionsmenge)
		{
		    // Rundungsfehler auf Datenbankebene ausgleichen (insb. mySQL)
            ausschuss_quote = FMath.TruncateLastDigits(ausschuss_quote, 16);

			if (ausschuss_quote < 0) ausschuss_quote = 0;
			KalkNode node = this[node_index];
			if (node == null || node.kalkuliert) return;

			TechnologiePosition techPos = node.TechPos;
			if (techPos == null) return;

			KalkAGGrundlagen kalkAGGrundl = GetKalkAGGrundlagen(kalkulation, techPos);
			if (kalkAGGrundl == null) return; 

			WertEinheit letzteBearbeitungsmenge = techPos.Arbeitsgang.Bearbeitungsmenge;
			decimal agquote = kalkAGGrundl.AusschussQuote;
		    WertEinheit agausschuss = kalkAGGrundl.Ausschuss;

			// prod_menge is what this operation must deliver before any scrap is added.
			WertEinheit prod_menge = technologie_durchläufe * letzteBearbeitungsmenge;
			WertEinheit folgemenge = null; // die Menge des aktuellen Arbeitsgangs
			// At the last operation, its own scrap is dropped when the output after that scrap
			// still reaches the target. Example: 3 runs of 100 with 5 % scrap leave 285, enough
			// for a target of 250, so no extra quantity is added. Mismatched unit categories only
			// raise a dialog message and keep the scrap.
			if (node_index == Leaf)
			{ // letzter AG
				WertEinheit prod_menge_with_agquote = (1 - (agquote / 100)) * prod_menge;
				if (agausschuss != null)
					if (agausschuss.AktEinheit.Kategorie == prod_menge_with_agquote.AktEinheit.Kategorie)
						prod_menge_with_agquote -= agausschuss;

				if (prod_menge_with_agquote.AktEinheit.Kategorie != node.SollMenge.AktEinheit.Kategorie)
				{
                    Daten.VerweisManager.SendMessage(
						Sprachtools.Translate("Die Einheit der Ausbringmenge ({0}) des letzten Arbeitsganges und der Losgröße ({1}) stimmen nicht überein!", prod_menge_with_agquote.AktEinheit.ToString(), node.SollMenge.AktEinheit.ToString()),
						null, null, null, null, Daten.MessageOutput.Dialog);
				}
				else if (prod_menge_with_agquote >= node.SollMenge)
				{
					if (agausschuss != null)
						agausschuss = null;
					agquote = 0;
				}
			}

            // The inherited share inflates the quantity: 100 with a share of 0.2 becomes 125. A
            // share of 1 or more yields 0 instead of dividing by zero or going negative.
            if (ausschuss_quote < 1)
                folgemenge = prod_menge / (1 - ausschuss_quote);
            else
                folgemenge = new WertEinheit(0, prod_menge.AktEinheit);

            if (agausschuss != null)
                if (agausschuss.AktEinheit.Kategorie == folgemenge.AktEinheit.Kategorie)
                    folgemenge += agausschuss;

			// der arbeitsgang ist nun aufgerundet -> man weis nun ganz genau wieviel stunden wirklich gebraucht werden
			// bzw. wieviel Monitypen produziert werden müssen
			if (agquote > 0)
			{
                // With scrap counted on the production quantity the amount is divided, otherwise
                // the percentage is added: 100 with 10 % becomes about 111.11 or 110.
                if (bAusschussNachProduktionsmenge)
                    folgemenge /= (1 - (agquote / 100));
                else
				    folgemenge += folgemenge * agquote / 100;
			}


			// The count uses whole batches: 111.11 with Bearbeitungsmenge 50 needs 3 batches, so
			// with MengeVar 1 and MengeFix 0 the count is 3 and SollMenge becomes 150.
			decimal arbeitsgänge = kalkAGGrundl.MengeVar;
			arbeitsgänge *= Math.Ceiling(WertEinheit.Dividieren(folgemenge, letzteBearbeitungsmenge));
            
            folgemenge = letzteBearbeitungsmenge * Math.Ceiling(WertEinheit.Dividieren(folgemenge, letzteBearbeitungsmenge));
            arbeitsgänge += kalkAGGrundl.MengeFix;

			// Only raises the stored count, which the caller reset to 0; the clamp below keeps it
			// non-negative.
			if (arbeitsgänge > node.Arbeitsgänge)
				node.Arbeitsgänge = arbeitsgänge;

            node.SollMenge = folgemenge;
			if (node.Arbeitsgänge < 0)
				node.Arbeitsgänge = 0;

            // The new share is the part of the rounded quantity not needed downstream: prod_menge
            // 100 and folgemenge 150 give 1 - 100/150, about 0.33, so predecessors produce about
            // 1.5 times their base.
            ausschuss_quote = (folgemenge.Wert <= 0) ? 0 : (1 - WertEinheit.Dividieren(prod_menge, folgemenge));
			node.kalkuliert = true;

			foreach (int prev_index in this.prevNodes(node_index))
			{
				KalkNode prev_node = this[prev_index];	
				// Crossing into another subassembly restarts the calculation for its operations.
				// Runs become ceil((SollMenge * MengeVar + MengeFix) / predecessor
				// Bearbeitungsmenge); for example (150 * 2 + 10) / 100 = 3.1 gives 4. The share
				// starts again at 0.
				if (prev_node.OberBGPos != null && node.OberBGPos != prev_node.OberBGPos
					&& prev_node.TechPos != null)
				{
					// Mengenvariable ist pro Ausbringmenge
					// Mengenfix ist pro Bearbeitungsmenge (aus der rechten Tabelle in TP-Bearb)
					technologie_durchläufe = Math.Ceiling((node.SollMenge.Wert * prev_node.OberBGPos.MengeVar.Wert
								+ prev_node.OberBGPos.MengeFix.Wert) / prev_node.TechPos.BearbeitungsMenge.Wert);
					ausschuss_quote = 0;
				}

				this.BerechneMengenRückwärts(kalkulation, prev_index, technologie_durchläufe, ausschuss_quote, bAusschussNachProduktionsmenge);
			}
		}

        /// <summary>
        /// Material needed for an output quantity is ausbringmenge times mengeVar plus mengeFix.
        /// With a positive MaterialFaktor, the result is rounded up to whole material units, where
        /// one unit covers as many output pieces as fit into it. Example: 10 pieces at 0.3 each
        /// need 3; one unit of 1 covers floor(1 / 0.3) = 3 pieces, i.e. 0.9, and ceil(3 / 0.9) = 4
        /// gives 4 units.
        /// </summary>
        public static WertEinheit BerechneMaterialMenge(decimal ausbringmenge, WertEinheit mengeVar, WertEinheit mengeFix, WertEinheit MaterialFaktor)
        {
            // Ausbringmenge = Mengenvariable * Ausbringmenge + Mengenfix
            WertEinheit Wert = ausbringmenge * mengeVar + mengeFix;

            if (MaterialFaktor != null && MaterialFaktor.Wert > 0 && Wert.Wert > 0)
            {
                // Wieviel müsste normalerweise für eine Ausbringmenge gebucht werden? Muss abgerundet
                // (und EINE Ausbringmenge wird noch zusätzlich gebraucht) werden, da die Ausbr.Mge. im Dialog immer als Eingabe 
                // vorkommt
                decimal eineAusbringmenge =
                    Math.Floor(WertEinheit.Dividieren(MaterialFaktor.Convert(mengeVar.AktEinheit), mengeVar)); // AktEinheit der MengeVar

                // If one material unit is smaller than the need of a single piece, nothing is
                // rounded and the quantity is simply multiplied by the factor.
                if (eineAusbringmenge == 0) // Falls Materialfaktor kleiner als eine Ausbringmenge ist
                {
                    return ausbringmenge * mengeVar * MaterialFaktor + mengeFix;
                }

                // Brauche Material zum Aufrunden auf den Materialfaktor?
                WertEinheit countAusbringmengen = eineAusbringmenge * mengeVar;
                // Converted to the result's unit so that the division below works on like units.
                countAusbringmengen.ConvertTo(Wert.AktEinheit); // AktEinheit = Wert.AktEinheit
                Wert = Math.Ceiling(WertEinheit.Dividieren(Wert, countAusbringmengen)) * MaterialFaktor;
            }

            return Wert;
        }

		/// <summary>
		/// Looks up the unit of the base article behind a variant; returns -1 when the query finds
		/// no row.
		/// </summary>
		public static int GetPPSEinheitID(int VariantenID)
		{
			int einheit = -1;
			string cmd = "SELECT ba.PPSEinheitID FROM Basisartikel ba INNER JOIN Varianten v ON v.BasisArtikelID=ba.BasisArtikelID WHERE v.VariantenID=" + VariantenID.ToString();
			using (IDataReaderEx reader = DbConnection.Current.getResultReaderEx(cmd))
				if (reader.Read())
					einheit = reader.GetInt32("PPSEinheitID");
			return einheit;
		}

		/// <summary>
		/// Lead time of the whole graph in seconds, taken as the longest path from any root. With
		/// nurFL set, own-production nodes add no time of their own.
		/// </summary>
		public ulong BerechneDurchlaufzeit(bool nurFL)
		{
			if (this.NodeCount <= 0) return 0;
			ulong max = 0;
			foreach (int i in this.Roots)
			{
				ulong curr = BerechneDurchlaufzeit(i, 0, 0, nurFL);
				if (curr > max) max = curr;
			}
			return max;
		}

		/// <summary>
		/// Net processing time as a plain sum over all roots of the times of every node reached,
		/// without overlap or waiting.
		/// </summary>
		public ulong BerechneDurchlaufzeitNetto()
		{
			if (this.NodeCount <= 0) return 0;
			ulong durchlaufzeit = 0;
			foreach (int i in this.Roots)
				durchlaufzeit += BerechneDurchlaufzeitNetto(i);
			return durchlaufzeit;
		}

		/// <summary>
		/// For own production without a calculation lock, takes TPMax per run times the run count
		/// plus TS, in seconds, then adds the results of all successors recursively. Other nodes
		/// contribute only their successors. Example: TPMax 20 s, 5 runs and TS 60 s give 160.
		/// </summary>
		private ulong BerechneDurchlaufzeitNetto(int node_index)
		{
            decimal ta = 0;
			KalkNode node = this[node_index];
			if (node == null) return 0;
			var pos = node.TechPos;
			if (node.Typ == KalkNode.ProduktionsTyp.Eigenfertigung && pos != null && !pos.Kalkulationssperre)
			{
				WertEinheit TPMax = pos.Arbeitsgang.Eigenleistung.Zeitobjekt.TPMax;
				WertEinheit TS = pos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS;
				if (TPMax != null)
					ta = TPMax.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert * node.Arbeitsgänge;
				if (TS != null)
					ta += TS.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;
			}
			int[] alle_folge_nodes = this.nextNodes(node_index);
			ulong durchlaufzeit = 0;
			for (int i = 0; i < alle_folge_nodes.Length; i++)
				durchlaufzeit += BerechneDurchlaufzeitNetto(alle_folge_nodes[i]);
			return (ulong)ta + durchlaufzeit;
		}

		/// <summary>
		/// Stores this node's start and end time and returns the longest time from start to the end
		/// of any path through it. prev_durchlaufzeit is the part of the predecessor's time still
		/// running when this node starts. Each successor starts once its link's percentage of this
		/// node's runs is done.
		/// </summary>
		protected ulong BerechneDurchlaufzeit(int node_index, ulong start, ulong prev_durchlaufzeit, bool nurFremdleistung)
		{
			KalkNode node = this[node_index];
			if (node == null) return 0;
			TechnologiePosition techPos = node.TechPos;

            decimal durchlaufzeit_in_sekunden = 0;
            decimal twp = 0;
            decimal tmp = 0;
            decimal tq = 0;
            decimal tt = 0;
            decimal ts = 0;
            decimal durchlaufZeit = 0;
			if (node.Typ == KalkNode.ProduktionsTyp.Eigenfertigung && !nurFremdleistung && techPos != null)
			{
				if (techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP != null)
					twp = techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TWP.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;

				if (techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP != null)
					tmp = techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TMP.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;

				if (techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TQ != null)
					tq = techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TQ.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;

				if (techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TT != null)
					tt = techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TT.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;

				if (techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS != null)
					ts = techPos.Arbeitsgang.Eigenleistung.Zeitobjekt.TS.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;

				// Per-run time is TMP when positive, otherwise TWP, and a count of 0 is treated as
				// one run. Example: TS 60, 10 runs of 30, TQ 0 and TT 0 give 360.
				durchlaufZeit = twp;
				if (tmp > 0) durchlaufZeit = tmp;

				if (node.Arbeitsgänge != 0)
					durchlaufzeit_in_sekunden = ts + node.Arbeitsgänge * durchlaufZeit + tq + tt;
				else
					durchlaufzeit_in_sekunden = ts + durchlaufZeit + tq + tt;
			}
			else if (node.Typ == KalkNode.ProduktionsTyp.Fremdfertigung && node.KalkAGGrundlagen.KalkFremdleistung != null)
				if (node.KalkAGGrundlagen.KalkFremdleistung.Lieferzeit != null)
					durchlaufzeit_in_sekunden = node.KalkAGGrundlagen.KalkFremdleistung.Lieferzeit.Convert(EinheitenTabelle.GetEinheitByID(11)).Wert;
				else
					durchlaufzeit_in_sekunden =  0;

            // A node that overlaps its predecessor and would end before it instead ends one run
            // after the predecessor's remaining time.
            if (durchlaufzeit_in_sekunden <= prev_durchlaufzeit)
                durchlaufzeit_in_sekunden = prev_durchlaufzeit + durchlaufZeit;

			node.StartZeit = start;
			node.EndeZeit = start + (ulong)durchlaufzeit_in_sekunden;

			// A node under calculation lock adds no time of its own to the result.
			ulong ende_max = (node.TechPos != null && !node.TechPos.Kalkulationssperre) ? (ulong)durchlaufzeit_in_sekunden : 0;
			foreach (int i in nextNodes(node_index))
			{
				ulong startnode_durchlaufzeit = 0;
				ulong durchlzeit;
				// Locked nodes, and own production while only external work counts, hand the same
				// start time and no remaining time to their successors.
				if (node.TechPos != null && node.TechPos.Kalkulationssperre
					|| node.Typ == KalkNode.ProduktionsTyp.Eigenfertigung && nurFremdleistung)
				{
					durchlzeit = BerechneDurchlaufzeit(i, start, 0, nurFremdleistung);
				}
				else
				{
					// The link value minus OFFSET is the percentage of this node that must be
					// done; a plain sequence link gives 100.
					decimal matVarFaktor = this[node_index, i] - OFFSET;
					if (node.Typ == KalkNode.ProduktionsTyp.Fremdfertigung)
						startnode_durchlaufzeit = (ulong) durchlaufzeit_in_sekunden;
					else if (!nurFremdleistung)
					{
	                    // Number of runs to finish before the successor may start. Example: 10
	                    // runs at 50 % give 5, so the offset is TS 60 + 5 * 30 = 210 seconds; if
	                    // the number rounds down to 0, one run is assumed. External production
	                    // instead holds successors until its whole delivery time has passed.
	                    decimal doppelter_tq_tt = Math.Floor(node.Arbeitsgänge * matVarFaktor / 100);
						if (doppelter_tq_tt > 0)
							startnode_durchlaufzeit = (uint) ts
								+ ((uint) doppelter_tq_tt * (uint) durchlaufZeit + (uint) tq + (uint) tt);
						else
							startnode_durchlaufzeit = (uint) ts + (uint) durchlaufZeit + (uint) tq + (uint) tt;
					}
					else
						startnode_durchlaufzeit = 0;

					// The successor starts after the offset and inherits the rest of this node's
					// time, at least 0. Its path plus the offset is compared against the current
					// maximum.
					ulong neue_start1 = start + startnode_durchlaufzeit;
					ulong neue_durchlzeit = (ulong) Math.Max(durchlaufzeit_in_sekunden - startnode_durchlaufzeit, 0);
					durchlzeit = BerechneDurchlaufzeit(i, neue_start1, neue_durchlzeit, nurFremdleistung);
				}
				if (durchlzeit + startnode_durchlaufzeit > ende_max)
					ende_max = durchlzeit + startnode_durchlaufzeit;
			}
			return ende_max;
		}

        /// <summary>
        /// Prints one line per row, with values read as this[column, row]; since links are stored
        /// symmetrically this matches the row view.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder t = new System.Text.StringBuilder();
            t.Append("[");

            for (int cur_row = 0; cur_row < Rows; cur_row++)
            {
                List<short> s = new List<short>();
                for (int cur_col = 0; cur_col < Columns; cur_col++)
                    s.Add(this[cur_col, cur_row]);

                t.Append(String.Join<short>(", ", s));
                t.Append("\n");
            }
                
            t.Append("]");
            return t.ToString();
        }
    }

}
