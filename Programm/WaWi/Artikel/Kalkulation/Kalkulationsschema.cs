/*
 * Loads every row of the kalkulationsschema table and wraps each in a Kalkulationsschema object
 * that is stored back in the row's object column, so enumerating the collection yields those
 * objects. Each scheme reads and writes its name, calculation kind and price-list values directly
 * on its row. Changes stay in the in-memory table until Save calls Update, and Reject resyncs the
 * table and wraps its rows again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DatabaseLibrary;
using WindowsControlLibrary.Benutzerverwaltung;

namespace WaWi.Artikel.Kalkulation
{
   public class KalkulationsschemenCollection : IEnumerable
   {
      internal ZephirDataTable table;

      public KalkulationsschemenCollection()
      {
         // Adds the extra "object" column that holds the wrapper object for each row.
         ColumnDescriptor cdo = new ColumnDescriptor("object");

         // With no current user the constructor returns before loading, and table stays unset.
         if (User.Current == null)
            return;

         table = new ZephirDataTable( DbConnection.Current,
                                       "kalkulationsschema",
                                       "select * from kalkulationsschema",
                                       new ColumnDescriptor[] { cdo }, new string[] { "kalkulationsschemaID" });

         // The result is discarded because the constructor stores itself in the row.
         foreach (ZephirDataRow r in table)
            new Kalkulationsschema(this, r);
      }

      public void Reject()
      {
         table.Resync();
         // Rows are wrapped again after Resync so each row carries a scheme object for
         // enumeration.
         foreach (ZephirDataRow r in table)
            new Kalkulationsschema(this, r);
      }

      public IEnumerator GetEnumerator()
      {
         return new ZephirEnumerator(table);
      }

      public void Save()
      {
         table.Update();
      }

      public void Clear()
      {
         table.DeleteAllRows();
      }

      /// <summary>
      /// Linear search that returns the first scheme whose name matches exactly, or null if none
      /// does.
      /// </summary>
      public Kalkulationsschema GetByName(String name)
      {
         foreach (Kalkulationsschema l in this)
         {
           if (l.Bezeichnung == name)
              return l;
         }
         return null;
      }

      public Kalkulationsschema GetByID(int id)
      {
         foreach (Kalkulationsschema l in this)
         {
            if (l.ID == id)
               return l;
         }
         return null;
      }
   }

public class Kalkulationsschema
{
   private PreislisteI pl;

   DatabaseLibrary.ZephirDataRow row;
   KalkulationsschemenCollection c;

   public KalkulationsschemenCollection Kalkulationsschemen { get { return c; } }

   public bool ExistiertInDB()
   {
      // Queries the database directly rather than the loaded table.
      return DbConnection.Current.getScalar("SELECT KalkulationsschemaID FROM kalkulationsschema WHERE KalkulationsschemaID=" + ID.ToString()) != null;
   }

   internal Kalkulationsschema(KalkulationsschemenCollection c, ZephirDataRow row)
   {
      this.row = row;
      this.c = c;
      // Lookups enumerate the collection and cast each item to Kalkulationsschema, which relies on
      // this slot being set.
      row[row.ObjektIndex] = this;
      pl = new PreislisteI(row);
   }

   public Kalkulationsschema(KalkulationsschemenCollection c)
   {
      // The new row exists only in the in-memory table until the collection is saved.
      row = c.table.AddDataRow();
      row[row.ObjektIndex] = this;
      this.c = c;
      pl = new PreislisteI(row);
      Bezeichnung = "";
      KalkulationsArt = KalkulationsArt.AufschlagAufEP;
      // Zeroes indexes 0 to 5, which are the columns fpPL1Wert through fpPL6Wert.
      for(int i =0; i< 6; i++)
         Werte[i] = 0;
   }

   public String Bezeichnung
   {
      get
      {
         return row.GetString("aBezeichnung");
      }
      set
      {
         row["aBezeichnung"] = value;
      }
   }

   public int ID
   {
      get
      {
         return row.GetInt32("KalkulationsschemaID");
      }
   }

   public KalkulationsArt KalkulationsArt
   {
      get
      {
         return KalkulationsArt.GetByID(row.GetInt32("KalkulationsArtID"));
      }
      set
      {
         row["KalkulationsArtID"] = value.ID;
      }
   }

   public PreislisteI Werte { get { return pl; } }

   public void Delete()
   {
      row.Delete();
   }

   public class PreislisteI
   {
      ZephirDataRow row;

      internal PreislisteI(ZephirDataRow row)
      {
         this.row = row;
      }

      /// <summary>
      /// The index is zero-based: index 0 maps to column "fpPL1Wert" and index 2 maps to
      /// "fpPL3Wert".
      /// </summary>
      public  Decimal this[int index]
      {
         get
         {
            return row.GetDecimal("fpPL" + (index+1) +"Wert");
         }
         set
         {
            row["fpPL" + (index + 1) + "Wert"] = value;
         }
      }
   }
}
}
