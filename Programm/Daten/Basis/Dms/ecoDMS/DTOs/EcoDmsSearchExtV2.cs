using Newtonsoft.Json;
using System.Collections.Generic;

namespace Daten.Basis.Dms.ecoDMS.DTOs
{
  public class EcoDmsSearchExtv2
  {
    [JsonProperty("filter")]
    public HashSet<EcoDmsSearchFilter> Suchfilter { get; set; }

    [JsonProperty("sortOrder")]
    public HashSet<EcoDmsSearchSortOrder> Sortierrichtung { get; set; }

    /// <summary>
    /// Maps to the search endpoint's JSON names; the German property names are only used in code.
    /// </summary>
    [JsonProperty("readRoles")]
    public bool LeseRollen { get; set; } = false; // gibt es auch als Property aber unter Globals

    [JsonProperty("trashedDocuments")]
    public bool Mülldokumente { get; set; } = false; // Nur Dokumente im Papierkorb

    [JsonProperty("personalDocumentsOnly")]
    public bool PersönlicheDoks { get; set; } = false; // vom Wert außerhalb der API

    /// <summary>
    /// Serialised as 0 when left unset.
    /// </summary>
    [JsonProperty("maxDocumentCount")]
    public int MaxDokumentAnzahl { get; set; } // der Wert wird außerhalb gesetzt
  }

  public class EcoDmsSearchFilter
  {
    /// <summary>
    /// Der Klassifizierungsname kann optional den Bildschirmnamen enthalten, zum Beispiel: Aktenzeichen oder Archiv.Aktenzeichen
    /// </summary>
    [JsonProperty("classifyAttribut")]
    public string KlassifizierungsAttribut { get; set; }

    /// <summary>
    /// Mögliche Suchoperatoren sind: EQUAL ('='), GREATER_THEN ('>'), SMALLER_THEN ('<'), LIKE ('%'), NULL ('?'), EMPTY ('_')
    /// </summary>
    [JsonProperty("searchOperator")]
    public string Suchoperator { get; set; }

    /// <summary>
    /// Außer bei der NULL und EMPTY Klassifizierung muss immer ein Suchwert vorhanden sein. Wird mit Wert bei NULL und EMPTY aufgerufen wird dieser auch redundant gesucht.
    /// </summary>
    [JsonProperty("searchValue")]
    public string Suchwert { get; set; }
  }

  public class EcoDmsSearchSortOrder
  {
    /// <summary>
    /// Same attribute naming rules as in EcoDmsSearchFilter.
    /// </summary>
    [JsonProperty("classifyAttribut")]
    public string KlassifizierungsAttribut { get; set; }

    /// <summary>
    /// Kann "ASC" für aufsteigende oder "DESC" Sortierreihenfolge enthalten.
    /// </summary>
    [JsonProperty("sortDirection")]
    public string Sortierrichtung { get; set; }
  }
}
