using SQLite;

namespace POS_FORMS
{
    /// <summary>
    /// Product category; Inventario.Category holds its Id. Color is a "#RRGGBB" string.
    /// </summary>
    public class Categorias
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public bool Active { get; set; }
        public int Count { get; set; }
        public int Position { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
