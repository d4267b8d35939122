/*
 * Gives cached access to categories, and maps the page categories under a chosen root to their
 * breadcrumb text. Aufdroeselei filters Basics.Categories and keeps the ones whose path lies below
 * the root. It keys each one by its breadcrumb with the root's leading levels cut off, and it also
 * fills an ID lookup.
 */
using Shopware_6.Base;
using Shopware_6.Data.Base;
using Shopware_6.Data.Singular;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Shopware_6.Data.Plural
{
  public class Kategorien : Cacher<Kategorie>
  {
    public static CacheMode CacheMode = CacheMode.Temporary; 
    public static int CacheRefresh = 24 * 60 * 60; // alle 24 Stunden

    static Kategorien()
    {
      LadeItemDlgt = dlgt4Laden;
      DictCacheTO.Add(typeof(Kategorie), (CacheMode, CacheRefresh));
    }

    public static Kategorie[] Alle() => GetAllItems(HttpHelper2<Kategorie>.AllObjects("category", SwDeliveryRangeUrl.Q500P1));

    public static SortedDictionary<string, Kategorie> Aufdroeselei(Kategorie RootKat, out Dictionary<Guid, Kategorie> DictCatsId, char Separator = '/')
    {
      SortedDictionary<string, Kategorie> result = new SortedDictionary<string, Kategorie>();
      
      DictCatsId = new Dictionary<Guid, Kategorie>();
      
      var AlleSucessfulSecureCtegorys = from x in Basics.Categories
                                        where x.IsPage && x.ProductAssignmentType == "product"
                                        select x;

      string rootPath = "";
      // A root without a path is at the top, so its descendants' paths start with only its own ID
      // between bars. For example, root path |a| with ID b gives |a|b|, which matches children and
      // deeper levels but not the root itself.
      if (RootKat.Path is null) rootPath = $"|{RootKat.Id.ToHexString()}|";
      else rootPath = $"{RootKat.Path}{RootKat.Id.ToHexString()}|";

      int levelToRemove = RootKat.Level;
      string separator = Separator.ToString();
      foreach (Kategorie kat in AlleSucessfulSecureCtegorys)
      {
        if (kat.Path?.StartsWith(rootPath) ?? false)  // wenn Kategorie zum richtigen Pfad gehört
        {
          DictCatsId.Add(kat.Id, kat);  // merken, damit bei der Produktzuordnung diese Pfäde bekannt sind
          var bc = kat.Breadcrumb.Values<string>().ToList();   // Liste der Ebenennamen (wie im Breadcrumb)
          // For example, with root Level 2 the breadcrumb Home, Shop, Shirts, Red becomes Shirts,
          // Red. A breadcrumb shorter than the level throws here, outside the try.
          bc.RemoveRange(0, levelToRemove); // von oben bis zum Basspunkt löschen (sind i.d.R.: leftmost)
          string aufgedroedelt = "";
          try
          {
            aufgedroedelt = String.Join(separator, bc);
            // Two categories with the same joined path make Add throw; the key is traced and the
            // exception is rethrown.
            result.Add(aufgedroedelt, kat);   // dictionary weiter aufbauen
          }
          catch (Exception x)
          {
            Trace.WriteLine("Key=" + aufgedroedelt + " / Exc.=" + x.Message);
            throw;
          }

        }
      }
      return result;
    }

    static Kategorie? dlgt4Laden(Guid ID, bool Caching = true) => AdminApi_Loader.Load<Kategorie>(ID);
  }
}
