/*
 * Parses one MySQL foreign key clause, already split into tokens, into a BedingungDef that holds
 * the foreign key, the referenced key and the ON DELETE / ON UPDATE actions. FügeHinzu_Skript and
 * Lösch_Skript then render it as ALTER TABLE list items, each ending in a comma and CRLF. After
 * every table is loaded, Update_R_Tabellen links the constraint to matching keys in its own table
 * and in the referenced table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace UpdateLibrary
{
  [Serializable]
  public class BedingungDef
  {
    internal SchlüsselDef fremdschlüssel;
    internal SchlüsselDef referenzierterSchlüssel;
    internal Integrität Löschen;
    internal Integrität Aktualisieren;
    [NonSerialized]
    internal StatusTag Tag;
    [NonSerialized]
    internal TabellenDef ref_r_tabelle;

    internal BedTyp typ = BedTyp.Foreign;
    internal string Name = "";

    [NonSerialized]
    internal TabellenDef tabdef;
    [NonSerialized]
    internal List<SchlüsselDef> ref_f_key;
    [NonSerialized]
    internal List<SchlüsselDef> ref_r_key;

    /// <summary>
    /// Token layout expected: [CONSTRAINT name] FOREIGN KEY ... ) REFERENCES ... ) followed by ON
    /// DELETE/UPDATE clauses. An unexpected token throws an Exception.
    /// </summary>
    public BedingungDef( TabellenDef Tabellen_def, string[] Def )
    {
      int I = 0;
      int AnzT = Def.Length;
      tabdef = Tabellen_def;
      if ( Def[ I ].ToUpper() == "CONSTRAINT" )
      {
        I++;
        Name = Toolz.Säuberer( Def[ I ] );
        I++;
      }
      if ( Def[ I ].ToUpper() != "FOREIGN" || Def[ I + 1 ].ToUpper() != "KEY" )
        throw new Exception( "FK error #1." );
      I++;
      string FOS = "";
      do
      {
        I++;
        FOS += Def[ I ];
      } while ( Def[ I ].IndexOf( ')' ) == -1 );
      fremdschlüssel = new SchlüsselDef( Tabellen_def, FOS );
      fremdschlüssel.SchlüsselTyp = SchlüsselTyp.Foreign;

      I++;
      if ( Def[ I ].ToUpper() != "REFERENCES" )
        throw new Exception( "FK error #3." );
      FOS = "";
      // These tokens, starting right after REFERENCES, form the referenced key. RefTabelle later
      // reads its Name as the referenced table.
      do
      {
        I++;
        FOS += Def[ I ];
      } while ( Def[ I ].IndexOf( ')' ) == -1 );
      referenzierterSchlüssel = new SchlüsselDef( Tabellen_def, FOS );
      referenzierterSchlüssel.SchlüsselTyp = SchlüsselTyp.Reference;

      I++;
      // Each ON clause needs at least three tokens (ON, DELETE or UPDATE, action). With one or two
      // tokens left, the loop stops and the check below throws.
      while ( I + 3 <= AnzT )
      {
        if ( Def[ I ].ToUpper() == "ON" )
        {
          I++;
          if ( Def[ I ].ToUpper() == "DELETE" )
          {
            I++;
            Restriktion_Lader( Def, ref I, ref Löschen );
          }
          else if ( Def[ I ].ToUpper() == "UPDATE" )
          {
            I++;
            Restriktion_Lader( Def, ref I, ref Aktualisieren );
          }
        }
        else
          throw new Exception( "Unbekanntes Token (#3): " + Def[ I ] );
        I++;
      }//while
      if ( I != AnzT )
        throw new Exception( "Unbekanntes Token (#4): " + Def[ I ] );
    }

    public string[] FreSchlüsselSpalten
    {
      get
      {
        return fremdschlüssel.Spalten;
      }
    }
    public string[] RefSpalten
    {
      get
      {
        return referenzierterSchlüssel.Spalten;
      }
    }
    public string FreSchüsselName
    {
      get
      {
        return fremdschlüssel.Name;
      }
    }
    public string RefSpalten_Str
    {
      get
      {
        return referenzierterSchlüssel.Spalten_Str;
      }
    }
    public string RefTabelle
    {
      get
      {
        return referenzierterSchlüssel.Name;
      }
    }

    /// <summary>
    /// BedingungenNamen is shared by every constraint added in one script. When Name is already
    /// taken, the smallest free "&lt;table&gt;_ibfk_n" is used, so with "fk" and "t_ibfk_1" both
    /// taken in table t, the name becomes "t_ibfk_2". The chosen name is recorded in the list. An
    /// empty Name writes no name and records nothing.
    /// </summary>
    public string FügeHinzu_Skript( ref List<string> BedingungenNamen )
    {
      StringBuilder Add_Skript = new StringBuilder( 128 );
      Add_Skript.Append( "  ADD CONSTRAINT ");
      if ( Name != "" )
      {
        var N = Name;
        if ( BedingungenNamen.Contains( N )  )
        {
          var BN = tabdef.Name + "_ibfk_";
          int I = 0;
          do
          {
            ++I;
            N = BN + I.ToString();
          } while ( BedingungenNamen.Contains( N ) );
        }
        Add_Skript.Append( " `" + N + "`" );
        BedingungenNamen.Add( N );
      }
      Add_Skript.Append( " FOREIGN KEY" );
      Add_Skript.Append( " (" );
      foreach ( string Sp in fremdschlüssel.Spalten )
        Add_Skript.Append( "`" + Sp + "`," );
      // Overwrites the comma after the last column with ')'. This assumes the key has at least one
      // column.
      Add_Skript[ Add_Skript.Length - 1 ] = ')';

      Add_Skript.Append( " REFERENCES `" + RefTabelle + "` (" );
      foreach ( string Sp in referenzierterSchlüssel.Spalten )
        Add_Skript.Append( "`" + Sp + "`," );
      Add_Skript[ Add_Skript.Length - 1 ] = ')';

      if ( Löschen != Integrität.None )
      {
        Add_Skript.Append( " ON DELETE " + Restriktionzuweisen( Löschen ) );
      }
      if ( Aktualisieren != Integrität.None )
      {
        Add_Skript.Append( " ON UPDATE " + Restriktionzuweisen( Aktualisieren ) );
      }
      return Add_Skript.Append( ",\r\n" ).ToString();
    }

    public string Lösch_Skript()
    {
      if ( Tag != StatusTag.Modify )
        return "  DROP FOREIGN KEY `" + Name + "`,\r\n";
      else
        return "  /* M */ DROP FOREIGN KEY `" + Name + "`,\r\n";
    }

    /// <summary>
    /// Collects the keys of the own table whose column string starts with the foreign key's column
    /// string, compared case-insensitively. An exact match of the same length goes first.
    /// </summary>
    private void Update_F_SchlüsselRef()
    {
      var Anzahl = fremdschlüssel.Spalten_Str.Length;
      ref_f_key = new List<SchlüsselDef>( tabdef.Schlüssel.Length );
      foreach ( var K in tabdef.Schlüssel )
      {
        if ( Anzahl <= K.Spalten_Str.Length )
        {
          if ( String.Compare( fremdschlüssel.Spalten_Str, 0, K.Spalten_Str, 0,
            Anzahl, true ) == 0 ) // Teilschlüssel wird hinzugefügt
          {
            if ( Anzahl == K.Spalten_Str.Length ) // Schlüssel selbst
              ref_f_key.Insert( 0, K );
            else
              ref_f_key.Add( K );
          }
        }
      }
      ref_f_key.TrimExcess();
      if ( ref_f_key.Count == 0 )
        Trace.Assert( false, "Kein FrgnKey für FKey " + tabdef.Name );
    }

    private void Update_R_SchlüsselRef()
    {
      // Works like Update_F_SchlüsselRef but searches the referenced table. More than one
      // candidate is only traced.
      var Anzahl = referenzierterSchlüssel.Spalten_Str.Length;
      ref_r_key = new List<SchlüsselDef>( ref_r_tabelle.Schlüssel.Length );
      foreach ( var K in ref_r_tabelle.Schlüssel )
      {
        if ( Anzahl <= K.Spalten_Str.Length )
        {
          // Teilschlüssel     &&  Teilschlüsseltest am KeyAnfang  
          if ( String.Compare( referenzierterSchlüssel.Spalten_Str, 0, K.Spalten_Str, 0,
            Anzahl, true ) == 0 ) // Teilschlüssel wird hinzugefügt
          {
            if ( Anzahl == K.Spalten_Str.Length ) // Schlüssel selbst
              ref_r_key.Insert( 0, K );
            else
              ref_r_key.Add( K );
          }
        }
      }
      ref_r_key.TrimExcess();
      if ( ref_r_key.Count == 0 )
      {
        Trace.Assert( false, "Kein RefKey für FKey " + tabdef.Name );
        return;
      }
      if ( ref_r_key.Count > 1 )
        Trace.WriteLine( tabdef.Name + ": " + ref_r_key.Count, "FKEYCNT_R: " );
    }

    /// <summary>
    /// ref_r_tabelle must be set before Update_R_SchlüsselRef runs, because that method reads its
    /// keys. If RefTabelle is not in Tabellen, only an assertion fires and ref_r_key stays unset.
    /// </summary>
    internal void Update_R_Tabellen( SortedList<string, TabellenDef> Tabellen )
    {
      Update_F_SchlüsselRef();
      var Ind = Tabellen.IndexOfKey( RefTabelle );
      if ( Ind >= 0 )
      {
        ref_r_tabelle = Tabellen.Values[ Ind ];
        Update_R_SchlüsselRef();
      }
      else
        Trace.Assert( false, "ConstraintDef.Update_R_Table: RefTable " + RefTabelle + " not found !" );
    }

    [NonSerialized]
    static StringBuilder sb = new StringBuilder( 128 );
    private static void Restriktion_Lader( string[] SL, ref int I, ref Integrität Upd_Lös )
    {
      switch ( SL[ I ].ToUpper() )
      {
        case "CASCADE":
          Upd_Lös = Integrität.Cascade;
          break;
        case "RESTRICT":
          Upd_Lös = Integrität.Restrict;
          break;
        // SET reads one more token to choose between NULL and DEFAULT.
        case "SET":
          I++;
          switch ( SL[ I ].ToUpper() )
          {
            case "NULL":
              Upd_Lös = Integrität.SetNull;
              break;
            case "DEFAULT":
              Upd_Lös = Integrität.SetDefault;
              break;
            default:
              throw new Exception( "Unbekanntes Token (#1): " + SL[ I ] );
          }
          break;
        // NO only skips the following token and leaves Upd_Lös unchanged.
        case "NO":
          I++;
          break;
        default:
          throw new Exception( "Unbekanntes Token (#2): " + SL[ I ] );
      }
    }

    /// <summary>
    /// Any value other than the four listed, including None, becomes "NO ACTION". FügeHinzu_Skript
    /// never passes None.
    /// </summary>
    private static string Restriktionzuweisen( Integrität Upd_Del )
    {
      if ( Upd_Del == Integrität.Cascade )
        return "CASCADE";
      else if ( Upd_Del == Integrität.Restrict )
        return "RESTRICT";
      else if ( Upd_Del == Integrität.SetDefault )
        return "SET DEFAULT";
      else if ( Upd_Del == Integrität.SetNull )
        return "SET NULL";
      else
        return "NO ACTION";
    }
  }
}
