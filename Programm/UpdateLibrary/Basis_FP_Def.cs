/*
 * Holds a stored procedure or function definition read from a MySQL server and turns it back into
 * SQL scripts. The constructor runs SHOW CREATE and passes the third column of the result to the
 * virtual Baue, which parses it and returns the object's name. The base Baue only returns an empty
 * string, so subclasses fill in the fields. LöschSkript and Gen_Skript build their text in one
 * static StringBuilder shared by every instance, clearing it on each call.
 */
using System;
using System.IO;
using System.Text;
using DatabaseLibrary;

namespace UpdateLibrary
{
  [Serializable]
  public class Basis_FP_Def
  {
    [NonSerialized]
    protected static StringBuilder sb = new StringBuilder(512);
    [field: NonSerialized]
    public StatusTag Tag;
    public bool deterministic;
    public string charakteristik = "";
    public string kommentar = ""; // Comment
    public string defin = ""; // Definer
    public string definition = ""; // Prozedur
    public string ergebnis = "";
    protected string name = "";
    public string prok_label = "";
    public string sicherheits_typ = "";
    public string sprache = "";

    public Basis_FP_Def() { }

    public Basis_FP_Def( DbConnection DBC, string ObjType, string ObjName )
    {
      var R = DBC.getSingleRow_Raw( "SHOW CREATE " + ObjType + " `" + ObjName + "`" );
      // The CREATE text can arrive as a byte array instead of a string, so it is decoded with the
      // system default encoding before parsing.
      if ( R[2] is byte[] ) // Reorganisation von MySQL
      {
        var TMEMS = new MemoryStream( (byte[])R[2] );
        var SR = new StreamReader( TMEMS, Encoding.Default );
        name = Baue( SR.ReadToEnd() );
        SR.Close();
        TMEMS.Close();
      }
      else
        name = Baue( R[2].ToString() );
    }

    public string Name
    {
      get
      {
        return name;
      }
    }

    protected virtual string Baue( string SQL )
    {
      return "";
    }

    public string LöschSkript( )
    {
      sb.Length = 0;
      sb.Append( "DROP " );
      // Any object that is not a ProzedurDef is dropped as a FUNCTION.
      if ( this is ProzedurDef ) sb.Append( "PROCEDURE" );
      else sb.Append( "FUNCTION" );
      sb.AppendFormat( " `{0}`;", name );
      return sb.ToString();
    }

    public void LöschStatus( StatusTag ST )
    {
      // Clears only the flags set in ST and leaves the other Tag flags as they are.
      Tag &= ~ST;
    }

    protected string Gen_Skript( string Modus, string Header )
    {
      sb.Length = 0;
      sb.Append( Modus );
      if ( defin != "" ) sb.AppendFormat( " DEFINER={0}", defin );
      // Header is appended right after the optional DEFINER clause, so it must bring its own
      // leading space and line break.
      sb.Append( Header );
      if ( sprache != "" ) sb.AppendFormat( "  LANGUAGE {0}\r\n", sprache );
      if ( charakteristik != "" ) sb.AppendFormat( "  {0}\r\n", charakteristik );
      if ( sicherheits_typ != "" ) sb.AppendFormat( "  SQL SECURITY {0}\r\n", sicherheits_typ );
      if ( kommentar != "" ) sb.AppendFormat( "  COMMENT {0}\r\n", kommentar );
      if ( prok_label != "" ) sb.AppendFormat( "  {0}:\r\n", prok_label );
      if ( definition != "" )
      {
        // Splitting on '\n' and trimming '\r' accepts both LF and CRLF bodies. For example,
        // "BEGIN\r\nSELECT 1;\r\nEND" becomes "  BEGIN\r\n   SELECT 1;\r\n  END;". BEGIN and END
        // get two spaces of indent, other lines get three, and no break follows the last line.
        var SL = definition.Split( '\n' );
        for ( int i = 0; i < SL.Length; i++ )
        {
          var Stx = SL[ i ].TrimEnd( '\r' );
          if ( Stx == "BEGIN" || Stx == "END" ) sb.Append( "  " ).Append( Stx );
          else sb.Append( "   " ).Append( Stx );
          if ( i < SL.Length - 1 ) sb.Append( "\r\n" );
        }
        // The label is repeated directly after the last body line, so a labelled body ends with
        // "END  label;".
        if ( prok_label != "" )
          sb.AppendFormat( "  {0}", prok_label );
      }
      sb.Append( ';' );
      return sb.ToString();
    }

    public void Wiederherstellen()
    {
      Tag = StatusTag.None;
    }
  }
}
