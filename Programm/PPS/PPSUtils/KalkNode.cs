/*
 * Holds one node of a calculation. The TechnologiePosition, KalkAGGrundlagen, parent
 * BaugruppenPosition and ProduktionsTyp are fixed by the constructor and exposed read-only.
 * Arbeitsgänge, SollMenge and start and end times are plain settable values. Nothing here computes
 * them, so they stay at their defaults until code outside assigns them.
 */
using System;
using PPS.Planung.Technologien.PositionenUndCollections.MaterialZuordnung;
using PPS.Planung.Technologien.PositionenUndCollections;
using PPS.Planung.Technologien.Kalkulation.Datenklassen;
using WindowsControlLibrary.SpecialControls.Einheiten;

namespace PPS.PPSUtils
{
    public class KalkNode
    {
        public enum ProduktionsTyp { Eigenfertigung, Fremdfertigung, Lagerentnahme }

        /// <summary>
        /// Internal, so only code in the same assembly can mark the node; it starts as false.
        /// </summary>
        internal bool kalkuliert;
        private readonly TechnologiePosition techPos;
        private readonly KalkAGGrundlagen kalkAgGrundl;
        private readonly BaugruppenPosition oberBGPos;

        private decimal arbeitsgänge;
        private WertEinheit sollmenge;
        /// <summary>
        /// Unsigned 64-bit values that read 0 until StartZeit and EndeZeit are assigned.
        /// </summary>
        private UInt64 start_time;
        private UInt64 end_time;

        private readonly ProduktionsTyp typ;

        public KalkNode(TechnologiePosition techPos, KalkAGGrundlagen kalkAGGrundl, BaugruppenPosition bgPos, ProduktionsTyp typ)
        {
            this.techPos = techPos;
            kalkAgGrundl = kalkAGGrundl;
            this.oberBGPos = bgPos;
            this.typ = typ;
        }

        public int KalkID
        {
            get
            {
                // A node built with null KalkAGGrundlagen reports KalkID 0 instead of throwing.
                return kalkAgGrundl == null ? 0 : kalkAgGrundl.ID;
            }
        }

        public TechnologiePosition TechPos
        {
            get
            {
                return techPos;
            }
        }

        public KalkAGGrundlagen KalkAGGrundlagen
        {
            get
            {
                return kalkAgGrundl;
            }
        }

        public BaugruppenPosition OberBGPos
        {
            get
            {
                return oberBGPos;
            }
        }

        public ProduktionsTyp Typ
        {
            get
            {
                return typ;
            }
        }

        /// <summary>
        /// Kept as decimal, so the setter accepts fractional counts as well as whole ones.
        /// </summary>
        public decimal Arbeitsgänge
        {
            get
            {
                return arbeitsgänge;
            }
            set
            {
                arbeitsgänge = value;
            }
        }

        public WertEinheit SollMenge
        {
            get
            {
                return sollmenge;
            }
            set
            {
                sollmenge = value;
            }
        }

        public UInt64 StartZeit
        {
            get { return start_time; }
            set { start_time = value; }
        }

        public UInt64 EndeZeit
        {
            get { return end_time; }
            set { end_time = value; }
        }
    }
}
