/// <summary>
/// Holds only the back reference to its panel and adds no layout code of its own.
/// </summary>
[System.Serializable]
public class Layout_ShopLogOut : Layout {
   internal GO_ShopLogOut go;
}
