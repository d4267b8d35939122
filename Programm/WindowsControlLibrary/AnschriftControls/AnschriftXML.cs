using System.Data;
using DatabaseLibrary;

namespace WindowsControlLibrary.AnschriftControls
{

    /// <summary>
    /// Stellt Methoden und Eigenschaften zur Verfügung um einen Anschrift in einer XML-Datei zu speichern oder von ihr zu lesen.
    /// </summary>
   public class AnschriftXML
   {
       #region Membervariablen

       /// <summary>
       /// Zeigt auf den Anschrift.
       /// </summary>
       public int AnschriftID;
       /// <summary>
       /// Zeigt auf das Bundesland.
       /// </summary>
       public string aBundesland = "";

       /// <summary>
       /// Zeigt auf den Ort.
       /// </summary>
       public string aOrt = "";

       /// <summary>
       /// Zeigt auf die Postleitzahl.
       /// </summary>
       public string aPLZ = "";

       /// <summary>
       /// Zeigt auf das Postfach.
       /// </summary>
       public string aPostfach = "";

       /// <summary>
       /// Zeigt auf die Straße.
       /// </summary>
       public string aStrasse = "";

       /// <summary>
       /// Zeigt auf das land.
       /// </summary>
       public string Land = "";

       #endregion

       #region Methoden

      /// <summary>
      /// Ermittelt einen Anschrift aus einem Datensatz.
      /// </summary>
      /// <param name="DT"></param>
      /// <param name="Index"></param>
       public AnschriftXML(DataTable DT, int Index)
       {
           // Direct casts throw on DBNull or a wrong column type, so every column must hold a
           // value of the expected type; Index must be a valid row index.
           AnschriftID = (int)DT.Rows[Index][DT.Columns[ColName_AnschriftID]];
           Land = (string)DT.Rows[Index][DT.Columns[ColName_Land]];
           aPostfach = (string)DT.Rows[Index][DT.Columns[ColName_aPostfach]];
           aStrasse = (string)DT.Rows[Index][DT.Columns[ColName_aStrasse]];
           aPLZ = (string)DT.Rows[Index][DT.Columns[ColName_aPLZ]];          
           aOrt = (string)DT.Rows[Index][DT.Columns[ColName_aOrt]];
           aBundesland = (string)DT.Rows[Index][DT.Columns[ColName_aBundesland]];
       }

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "AnschriftID"
       /// </summary>
       public static readonly string ColName_AnschriftID = Fenvito.Dal.Schema.Tables.Anschrift.AnschriftID.ColumnName.ToUpper();

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "aBundesland"
       /// </summary>
       public static readonly string ColName_aBundesland = Fenvito.Dal.Schema.Tables.Anschrift.aBundesland.ColumnName.ToUpper();

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "aOrt"
       /// </summary>
       public static readonly string ColName_aOrt = Fenvito.Dal.Schema.Tables.Anschrift.aOrt.ColumnName.ToUpper();

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "aPLZ"
       /// </summary>
       public static readonly string ColName_aPLZ = Fenvito.Dal.Schema.Tables.Anschrift.aPLZ.ColumnName.ToUpper();

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "aPostfach"
       /// </summary>
       public static readonly string ColName_aPostfach = Fenvito.Dal.Schema.Tables.Anschrift.aPostfach.ColumnName.ToUpper();

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "aStraße"
       /// </summary>
       public static readonly string ColName_aStrasse = Fenvito.Dal.Schema.Tables.Anschrift.aStrasse.ColumnName.ToUpper();

       /// <summary>
       /// Zeigt auf den Namen der Recordspalte "Land"
       /// </summary>
       public static readonly string ColName_Land = "_LAND";

       /// <summary>
       /// Zeigt auf den Namen der Datentabelle
       /// </summary>
       public static readonly string TableName = Fenvito.Dal.Schema.Tables.Anschrift.TableName.ToUpper();



       /// <summary>
       /// Fügt Daten in eine Anschrift Tabelle hinzu.
       /// </summary>
       /// <param name="DS">Zeigt auf Datenset</param>
       /// <param name="Anschrift">Zeigt auf Anschrift</param>
       public static void AddAnschrift(DataSet DS, WindowsControlLibrary.AnschriftControls.Anschrift Anschrift)
       {
           // Appends one row to the upper-cased address table, creating the table with its seven
           // columns on first use.
           DataTable DT = null;
           DataColumn DCAnschriftID, DCLand, DCaPostfach, DCaStrasse, DCaPLZ, DCaOrt, DCaBundesland;

           // An existing table is reused by name, so a table with that name but without these
           // columns gives null columns, and the row assignments then fail.
           if (DS.Tables.Contains(TableName))
           {
               DT = DS.Tables[TableName];
               DCAnschriftID = DT.Columns[ColName_AnschriftID];
               DCLand = DT.Columns[ColName_Land];
               DCaPostfach = DT.Columns[ColName_aPostfach];
               DCaStrasse = DT.Columns[ColName_aStrasse];
               DCaPLZ = DT.Columns[ColName_aPLZ];
               DCaOrt = DT.Columns[ColName_aOrt];
               DCaBundesland = DT.Columns[ColName_aBundesland];
           }
          
           else
           {
               DT = new DataTable(TableName);
               DCAnschriftID = DT.Columns.Add(ColName_AnschriftID, typeof(int));
               DCLand = DT.Columns.Add(ColName_Land, typeof(string));
               DCaPostfach = DT.Columns.Add(ColName_aPostfach, typeof(string));
               DCaStrasse = DT.Columns.Add(ColName_aStrasse, typeof(string));
               DCaPLZ = DT.Columns.Add(ColName_aPLZ, typeof(string));
               DCaOrt = DT.Columns.Add(ColName_aOrt, typeof(string));
               DCaBundesland = DT.Columns.Add(ColName_aBundesland, typeof(string));
               
               // The table is added only after all columns exist, so the data set never holds a
               // partial schema.
               DS.Tables.Add(DT);
           }

           DataRow DR = DT.NewRow();
           DR[DCAnschriftID] = Anschrift.ID;
           // The country name is stored, not an ID, so reading it back yields only text.
           DR[DCLand] = Anschrift.Landname; 
           DR[DCaPostfach] = Anschrift.Postfach;
           DR[DCaStrasse] = Anschrift.Straße;
           DR[DCaPLZ] = Anschrift.Plz;
           DR[DCaOrt] = Anschrift.Ort;   
           DR[DCaBundesland] = Anschrift.Bundesland;
         
           DT.Rows.Add(DR);
       }
       
       #endregion

   }
}
