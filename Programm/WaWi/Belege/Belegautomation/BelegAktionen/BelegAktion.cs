/*
 * Models a document automation action: a named set of triggers and a set of effects. Execute runs
 * every effect when at least one trigger matches the type pair (Alle, Alle). Save writes the
 * action name, then each trigger and each effect as XML text into its own table using the captured
 * connection. A trigger matches on an exact from/to document type pair; an effect carries a type,
 * a name and a string dictionary.
 */
using System;
using System.Collections.Generic;

using DatabaseLibrary;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using System.Linq;

namespace WaWi.Belege.Belegautomation.BelegAktionen
{
    /// <summary>
    /// Eine reine Datenklasse, dient nur dazu, die Zuordnung der Parameter im Auslöser zu speichern
    /// </summary>
    public class BelegAktion
    {


        List<BelegAktionTrigger> triggers;
        List<BelegAktionEffekt> effekte;

        /// <summary>
        /// Connection taken when the action is created, used by Save even if the current connection
        /// changes later.
        /// </summary>
        DbConnection dbConn;

        int id;
        string bezeichnung;



       

        public BelegAktion(string Name)
        {
            triggers = new List<BelegAktionTrigger>();
            effekte = new List<BelegAktionEffekt>();
            bezeichnung = Name;
            dbConn = DbConnection.Current;
        }

        public List<BelegAktionTrigger> Triggers
        {
            get { return triggers; }
            set { triggers = value; }
        }
        public List<BelegAktionEffekt> Effekte
        {
            get { return effekte; }
            set { effekte = value; }
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Bezeichnung
        {
            get { return bezeichnung; }
            set { bezeichnung = value; }
        }

        public bool Execute()
        {
            // Triggers are tested only against the pair (Alle, Alle), so only triggers with
            // exactly that pair fire here. True means the effects were run, false means none were.
            if (Triggers.Any(t => t.IsTriggered(BelegAktionBelegTyp.Alle, BelegAktionBelegTyp.Alle)))
            {
                effekte.ForEach(e => e.Execute());
                return true;

            }
            return false;
        }


        public void Save()
        {
            // Updates the name of the row whose ID is embedded in the condition text.
            dbConn.UpdateValues("belegaktionen", $"BelegAktionsID = {ID}", new Parameter("aName", Bezeichnung));


            // Each trigger is serialized into its own invariant-culture string and stored as
            // TriggerData, together with the action ID and trigger type, in the row with the
            // trigger's ID.
            var triggerSerializer = new XmlSerializer(typeof(BelegAktionTrigger));
            if(Triggers.Count > 0)
            {
                foreach (var trigger in Triggers)
                {
                    StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture);
                    triggerSerializer.Serialize(textWriter, trigger);
                    var txt = textWriter.ToString();
                    dbConn.UpdateValues("belegaktiontrigger", $"BelegAktionTriggerID = {trigger.ID}",
                        new Parameter("BelegAktionID", this.ID), new Parameter("eTriggerType", trigger.TriggerTyp), new Parameter("TriggerData", txt));
                }

            }
            else
            {
                // Rows are deleted only when the list is empty. With a non-empty list, only the
                // rows with the listed IDs are updated and other rows of this action stay.
                dbConn.DeleteMultipleRows("belegaktiontrigger", $"BelegAktionID = {ID}");
            }
            var effektSerializer = new XmlSerializer(typeof(BelegAktionEffekt));
            if (Effekte.Count > 0)
            {
                foreach (var effekt in Effekte)
                {
                    StringWriter textWriter = new StringWriter(CultureInfo.InvariantCulture);
                    effektSerializer.Serialize(textWriter, effekt);
                    var txt = textWriter.ToString();
                    // Effect rows use the same column names as trigger rows, eTriggerType and
                    // TriggerData, here holding the effect type and XML.
                    dbConn.UpdateValues("belegaktioneffekte", $"BelegAktionEffektID = {effekt.ID}",
                        new Parameter("BelegAktionID", this.ID), new Parameter("eTriggerType", effekt.EffektTyp), new Parameter("TriggerData", txt));

                }

            }
            else
            {
                dbConn.DeleteMultipleRows("belegaktioneffekte", $"BelegAktionID = {ID}");
            }


        }

    }

    public class BelegAktionEffekt
    {

        BelegAktionEffektTyp aktionsTyp;

        Dictionary<string, string> values;

        int id;
        string name;

        public BelegAktionEffekt(int ID, string Name, BelegAktionEffektTyp AktionsTyp)
        {
            this.id = ID;
            this.name = Name;
            this.aktionsTyp = AktionsTyp;
        }

        public BelegAktionEffektTyp EffektTyp
        {
            get { return aktionsTyp; }
            set { aktionsTyp = value; }
        }

        public Dictionary<string, string> Values
        {
            get { return values; }
            set { values = value; }
        }
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public void Execute()
        {
        }


    }

    public class BelegAktionTrigger
    {
        BelegAktionTriggerTyp triggerTyp;

        /// <summary>
        /// Stored as (Von, Zu); both properties below read from it.
        /// </summary>
        Tuple<BelegAktionBelegTyp, BelegAktionBelegTyp> triggerKondition;

        int id;
        string name;

        public BelegAktionTrigger(int ID, string Name, BelegAktionTriggerTyp TriggerTyp, BelegAktionBelegTyp Von, BelegAktionBelegTyp Zu)
        {
            this.id = ID;
            this.name = Name;
            this.triggerTyp = TriggerTyp;
            this.triggerKondition = Tuple.Create(Von, Zu);
        }


        public BelegAktionTriggerTyp TriggerTyp
        {
            get { return triggerTyp; }
            set { triggerTyp = value; }
        }

        public BelegAktionBelegTyp Von
        {
            get { return triggerKondition.Item1; }
        }
        public BelegAktionBelegTyp Zu
        {
            get { return triggerKondition.Item2; }
        }

        public string Bezeichnung
        {
            get { return name; }
            set { name = value; }
        }
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }



        /// <summary>
        /// Both types must be equal. Alle is compared like any other value and is not treated as a
        /// wildcard here.
        /// </summary>
        public bool IsTriggered(BelegAktionBelegTyp Von, BelegAktionBelegTyp Zu)
        {
            return Von == this.Von && Zu == this.Zu;
        }

    }

}
