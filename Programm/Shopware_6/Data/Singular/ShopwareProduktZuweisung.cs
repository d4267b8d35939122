namespace Shopware_6.Data.Singular
{
    /// <summary>
    /// Wie Produkte einer Kategorie zugeordnet werden ("productAssignmentType"): einzeln oder über einen dynamischen Produktstrom.
    /// </summary>
    public enum ShopwareProduktZuweisung
    {
        product,
        product_stream
    }
}
