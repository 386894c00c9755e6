namespace POS_FORMS
{
    /// <summary>
    /// How an article is sold (Inventario.TypeUnit). 4 is sold by length on the scale, under
    /// both names.
    /// </summary>
    public enum TypeUnits
    {
        Default = 0,
        Kilos = 1,
        Litros = 2,
        Grupo = 3,
        Metros = 4,
        ConBascula = 4
    }
}
