namespace InventorySys
{
    /// <summary>
    /// One entry of the ItemAttributeList asset.
    /// </summary>
    [System.Serializable]
    public class ItemAttribute
    {
        public string attributeName;
    }
}
