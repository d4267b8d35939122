namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Art einer Kategorie ("type"): Seite, Ordner oder Verweis.
    /// </summary>
    public enum ShopwareKategorieTyp
    {
        page,
        folder,
        link
    }
}
